/*
 * Drives the results-tracking scene. Awake parks the info group off-screen to the right and the
 * status groups to the left, hides the MCH group, and fills in the username and a regrouped kit
 * code. Start locks both buttons and slides the info and HK status groups in. Once that finishes,
 * the HK group's status animation runs, and its completion starts push notifications and unlocks
 * the buttons. Logout slides everything out and loads LoginScene only after that tween ends.
 */
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultsTrackingSceneManager : MonoBehaviour
{
    public GameObject infoGroup;
    public ResultsTrackingStatusPanelController statusHKGroup;
    public ResultsTrackingStatusPanelController statusMCHGroup;
    public RectTransform navigation;
    public Image logo;
    public RectTransform logoutButton;
    public Button startNowButton;
    public Text username;
    public Text txtKitcode;

    void Awake()
    {
        statusMCHGroup.gameObject.SetActive(false);
        statusHKGroup.gameObject.SetActive(true);

        // These ±2000 off-screen positions are the same ones toLoginScene animates back to on
        // exit.
        infoGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(2000, infoGroup.GetComponent<RectTransform>().anchoredPosition.y);
        statusHKGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2000, statusHKGroup.GetComponent<RectTransform>().anchoredPosition.y);
        statusMCHGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2000, statusMCHGroup.GetComponent<RectTransform>().anchoredPosition.y);

        username.text = User.I.username;

        // The kit code is rebuilt in groups of four with dashes between them. For example,
        // "AB12-CD34EF56" becomes "AB12CD34EF56" and then "AB12-CD34-EF56". Substring(i, 4) needs
        // the dash-free code to be a non-zero multiple of four characters long.
        var kitcode=User.I.kitcode;
        kitcode = kitcode.Replace("-", string.Empty);
        var displayKitcode = string.Empty;
        int i=0;
        do
        {
            if(i>0)
            {
                displayKitcode+="-";
            }
            displayKitcode += kitcode.Substring(i,4);
            i+=4;
        } while (i<kitcode.Length);

        txtKitcode.text = displayKitcode;
    }

    void Start()
    {
        // Both buttons stay locked until the status animation's completion callback re-enables
        // them.
        startNowButton.interactable = false;
        logoutButton.GetComponent<Button>().interactable = false;

        showAnimation();
    }
    private void showAnimation()
    {
        Sequence seq = DOTween.Sequence();
        float duration = .5f;
        seq.Insert(0, infoGroup.GetComponent<RectTransform>().DOAnchorPosX(0, duration));
        seq.Insert(0, statusHKGroup.GetComponent<RectTransform>().DOAnchorPosX(0, duration));
        seq.OnComplete(showReportDetailsAnimation);
        seq.Play();
    }

    void showReportDetailsAnimation()
    {
        statusHKGroup.showStatusAnimation(() =>
        {
            PushNotificationManager.I.initPushNotification();
            startNowButton.interactable = true;
            logoutButton.GetComponent<Button>().interactable = true;
        });
    }

    public void logout()
    {
        // Disabling the button first prevents a second logout while the exit tween is still
        // playing.
        logoutButton.GetComponent<CustomButton>().interactable = false;
        UserManager.I.logout();
        toLoginScene();
    }

    void toLoginScene()
    {
        Sequence seq = DOTween.Sequence();
        float duration = .5f;
        // All four tweens start at time 0, so they move out together over 0.5s with a cubic
        // ease-in.
        seq.Insert(0, navigation.DOAnchorPosY(1000, duration));
        seq.Insert(0, statusHKGroup.GetComponent<RectTransform>().DOAnchorPosX(-2000, duration));

        seq.Insert(0, infoGroup.GetComponent<RectTransform>().DOAnchorPosX(2000, duration));
        seq.Insert(0, logoutButton.DOAnchorPosY(-2000, duration));
        seq.SetEase(Ease.InCubic);
        seq.OnComplete(() =>
        {
            SceneManager.LoadSceneAsync("LoginScene");
        });
        seq.Play();
    }
}
