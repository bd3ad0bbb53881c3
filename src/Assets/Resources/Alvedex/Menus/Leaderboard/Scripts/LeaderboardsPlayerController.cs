/*
 * Shows a leaderboard panel. Start sets the user's own rank area and hint text from the
 * participation flag, then requests the ranking list. The ranking callback parses each entry into
 * a Rank and sends a second request for names by service account. The second callback merges names
 * and profile images into those ranks, builds one row per rank, fills in the user's own rank and
 * points, and resizes the enclosing layout to fit. The second callback relies on the ranks list
 * built by the first, so the two requests must complete in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;
using AlreDex;
using System;
using TaldeDor;
using Logger = AlreDex.Logger;

public class LeaderboardsPlayerController : BasePanelController
{
	/// <summary>
	/// Row template. Start hides it, and each instantiated copy is activated separately, so only
	/// the copies are shown.
	/// </summary>
	public GameObject playerPrefab;
	public RectTransform container;
	/// <summary>
	/// Built by getRankingCallback and read by getUserNameCallback, so it stays null until a
	/// successful ranking response arrives.
	/// </summary>
	private List<Rank> ranks;
    public Text myRankText;
    public Text myPointsText;
    public Text myRankLabelText;
	/// <summary>
	/// Both values are read as floats from the ranking response and shown with "N0" formatting only
	/// after the name lookup succeeds.
	/// </summary>
	private float myRank;
	private float myPoints;
    public Text leaderboardStatusHintText;
    public Text notRankedText;

    public override void init(BaseSceneManager manager)
    {
        base.init(manager);
        setObjectX(this.gameObject, 0);
    }

    protected override void Start()
	{
		base.Start();
		this.playerPrefab.gameObject.SetActive(false);
        this.myRankText.text = string.Empty;
        this.myPointsText.text = string.Empty;
        // When the user takes part, the rank fields show and the opt-out hint is used; otherwise
        // only the not-ranked text shows, with the opted-out hint.
        leaderboardStatusHintText.text = User.I.isParticipateLeaderboard ? LocalizationManager.I.getVal("leaderBoardOptOutText") : LocalizationManager.I.getVal("leaderBoardOptedOutText");

        notRankedText.gameObject.SetActive(!User.I.isParticipateLeaderboard);
        myRankText.gameObject.SetActive(User.I.isParticipateLeaderboard);
        myRankLabelText.gameObject.SetActive(User.I.isParticipateLeaderboard);
		getLeaderboardsRanking ();
	}

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        Sequence sq = DOTween.Sequence();

        sq.Insert(0f, gameObject.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.3f));

        return sq;
    }

	public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        Sequence sq = DOTween.Sequence();

        // Moves the panel left by one canvas width, mirroring showPanel's return to x = 0 with the
        // same 0.3 second duration.
        sq.Insert(0f, gameObject.GetComponent<RectTransform>().DOAnchorPosX(-canvasWidth, 0.3f));

        return sq;
    }

	public void getLeaderboardsRanking()
    {
        // The query carries the app identifier and the configured product code; the response is
        // handled by getRankingCallback.
        string fullPath = "hPointsRanking?bundleId=" + Application.identifier;
        fullPath += "&productCode=" + SystemConfigManager.I.currentConfiguration.productCode;

		Singleton<API>.I.getRequest(new APICallback(getRankingCallback), fullPath, APIHost.Renvivel);
    }

    private void getRankingCallback(bool success, string response)
    {

        Debug.Log("response:  "+response);
        try
        {
            if (success)
            {
                ranks = new List<Rank>();
                JSONObject datas = new JSONObject(response);

                JSONObject arr = datas["rankings"];
                Debug.Log("rankings cnt: " + datas["rankings"].Count);
                // With an empty list, no name request is sent, so no rows are built and the user's
                // rank and points stay empty.
                if (datas["rankings"].Count > 0)
                {
                    string[] accounts = new string[arr.Count];
                    for (int i = 0; i < arr.Count; i++)
                    {
                        JSONObject data = arr[i];
                        Rank rank = new Rank();
                        rank.rank = (int)data["rank"].i;
                        rank.serviceAccount = data["serviceAccount"].str;
                        // Points arrive as a string and are parsed here; a parse failure jumps to
                        // the catch, and the name request is never sent.
                        rank.hPoints = float.Parse(data["totalHPoints"].str);
                        ranks.Add(rank);
                        accounts[i] = rank.serviceAccount;
                    }
                    this.myRank = datas["myRank"].f;
                    this.myPoints = datas["myPoints"].f;
                    // Accounts are joined in rank order with commas, for example "a,b,c", so one
                    // request resolves every row.
                    string fullPath = "LeaderboardList?serviceAccounts=" + string.Join(",", accounts);
                    Singleton<API>.I.getRequest(new APICallback(getUserNameCallback), fullPath, "v2", APIHost.Alvedex);
                }
            }
			else
			{
				NativePlugin.I.showAlertDialog (string.Empty, LocalizationManager.I.getVal("connectToServerFail"), null, LocalizationManager.I.getVal("confirm"), null);
			}
        }
        catch (System.Exception e)
        {
            // Errors are only logged, so the panel stays without rows.
            Logger.Log(e.Message + ", " + e.StackTrace, LogLevel.Error);
        }
    }

    private void getUserNameCallback(bool success, string response)
    {
        try
        {
            if (success)
            {
                
                JSONObject res = new JSONObject(response);
                if (res.HasField("data") && res["data"].IsArray)
                {
                    for (int j = 0; j < res["data"].Count; j++)
                    {
                        JSONObject userdata = res["data"][j];
                        // Each returned user is compared against every rank. Every rank with a
                        // matching account gets the name and image, and a later matching entry
                        // overwrites an earlier one.
                        for (int i = 0; i < this.ranks.Count; i++)
                        {
                            Rank rank = this.ranks[i];
                            if (rank.serviceAccount.Equals(userdata["service_account"].str))
                            {
                                rank.displayName = userdata["nick_name"].str;
                                rank.profileImgUrl = userdata["profile_image"].str;
                            }
                        }
                    }
                }
                // Rows are built even when the name data is missing or not an array. Those rows
                // fall back to the localized "player" label.
                foreach (var rank in this.ranks)
                {
                    GameObject player = Instantiate(this.playerPrefab);
                    player.transform.SetParent(this.container, false);
                    player.transform.localScale = Vector3.one;
                    LeaderboardPlayerItemController controller = player.GetComponent<LeaderboardPlayerItemController>();
                    if (string.IsNullOrEmpty(rank.displayName))
                    {
                        controller.nameText.text = LocalizationManager.I.getVal("player");
                    }
                    else
                    {
                        controller.nameText.text = AlreDex.Helper.UnicodeToString(rank.displayName);
                    }
                    controller.rankText.text = rank.rank.ToString();
                    controller.pointsText.text = rank.hPoints.ToString();
                    if (!string.IsNullOrEmpty(rank.profileImgUrl))
                    {
                        // Escaped slashes are turned back into plain slashes before the address is
                        // parsed into a Uri.
                        controller.profileImageLoader.load(new Uri(rank.profileImgUrl.Replace("\\/", "/")), true);
                    }
                    // Each row is named by its rank number.
                    player.gameObject.name = rank.rank.ToString();
                    Debug.Log(rank);
                    player.gameObject.SetActive(true);
                }
                // A user who does not take part sees "-" instead of a rank. N0 drops decimals and
                // adds group separators, so 12345 becomes "12,345" under an English culture.
                this.myRankText.text = User.I.isParticipateLeaderboard ? this.myRank.ToString("N0") : "-";
                this.myPointsText.text = this.myPoints.ToString("N0");
                {
                    // Height is the row height times the row count, so 10 rows of 80 give 800. The
                    // min height and the RectTransform height are set to the same value so the
                    // parent layout keeps that space.
                    LayoutElement currentLayout = this.transform.GetComponentInParent<LayoutElement>();
                    currentLayout.preferredHeight = playerPrefab.GetComponent<LayoutElement>().preferredHeight * ranks.Count;
                    currentLayout.minHeight = currentLayout.preferredHeight;
                    Vector2 containerSize = currentLayout.GetComponent<RectTransform>().sizeDelta;
                    containerSize.y = currentLayout.minHeight;
                    currentLayout.GetComponent<RectTransform>().sizeDelta = containerSize;
                }
            }
            Debug.Log("get Username callback: " + response);
        }
        catch (System.Exception e)
        {
            Logger.Log(e.Message + ", " + e.StackTrace, LogLevel.Error);
        }
    }

    /// <summary>
    /// Holds one leaderboard entry: rank and points from the ranking response, plus the name and
    /// image filled in by the name lookup.
    /// </summary>
    private class Rank
    {
        public int rank;
        public string displayName;
        public string serviceAccount;
        public float hPoints;
        public string profileImgUrl;

        public override string ToString()
        {
            // Placeholders 3 and 2 are swapped, so the output reads rank, account, display name,
            // points, then the image address.
            return string.Format("{0} => {1} {3}, {2}, profile: {4}", rank, serviceAccount, hPoints, displayName, profileImgUrl);
        }
    }
}
