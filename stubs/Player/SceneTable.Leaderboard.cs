// The player's scene table, Leaderboards: LeaderboardScene (the ranking, past winners and prize tabs,
// the terms sheet, sharing my rank).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        static Text KeyText(string name, Transform parent, string key)
        {
            var text = SceneBuilder.Create(name, parent, typeof(Text), typeof(LocalizeText)).GetComponent<Text>();
            text.GetComponent<LocalizeText>().key = key;
            return text;
        }

        /// <summary>A list's row template (hidden by its panel at start): avatar, rank, name and points.</summary>
        static GameObject LeaderboardRow(Transform list)
        {
            var row = SceneBuilder.Create("playerItem", list, typeof(LeaderboardPlayerItemController), typeof(LayoutElement));
            row.GetComponent<LayoutElement>().preferredHeight = 150;
            var item = row.GetComponent<LeaderboardPlayerItemController>();
            item.profileImageLoader = Add<ImageLoader>("profileImage", row.transform);
            item.rankText = Txt("rankText", row.transform);
            item.nameText = Txt("nameText", row.transform);
            item.pointsText = Txt("pointsText", row.transform);
            return row;
        }

        static GameObject PrizeList(string name, Transform parent, string prizes)
        {
            var list = Obj(name, parent);
            Txt("prizes", list).text = prizes;
            return list.gameObject;
        }

        [Scene]
        void LeaderboardScene()
        {
            var (manager, root) = MenuFrame<LeaderboardSceneManager>("LeaderboardSceneManager");

            // the tabs, in the order of the panels: ranking, past winners, prizes
            var tabbar = Add<LeaderboardsTabbar>("tabbar", root);
            manager.tabbar = tabbar;
            tabbar.buttons = new List<Button>();
            string[] tabs = { "leaderboardRanking", "leaderboardWinners", "leaderboardPrizes" };
            for (int i = 0; i < tabs.Length; i++)
            {
                var tab = Button<Button>(tabs[i] + "Tab", tabbar.transform, tabs[i], null);
                tab.transform.localPosition = new Vector3(-360 + 360 * i, 0, 0);
                tabbar.buttons.Add(tab);
            }
            tabbar.selectionIndicator = (RectTransform)Obj("selectionIndicator", tabbar.transform);

            manager.container = Add<LayoutElement>("container", root);
            var ranking = Add<LeaderboardsPlayerController>("LeaderboardsPlayerPanel", manager.container.transform);
            ranking.myRankLabelText = KeyText("myRankLabelText", ranking.transform, "myRank");
            ranking.myRankText = Txt("myRankText", ranking.transform);
            ranking.notRankedText = KeyText("notRankedText", ranking.transform, "notRanked");
            KeyText("myPointsLabelText", ranking.transform, "titlePoints");
            ranking.myPointsText = Txt("myPointsText", ranking.transform);
            ranking.leaderboardStatusHintText = Txt("leaderboardStatusHintText", ranking.transform);
            ranking.container = (RectTransform)Obj("list", ranking.transform);
            ranking.playerPrefab = LeaderboardRow(ranking.container);

            var winners = Add<LeaderboardsWinnersController>("LeaderboardsWinnersPanel", manager.container.transform);
            winners.container = (RectTransform)Obj("list", winners.transform);
            winners.playerPrefab = LeaderboardRow(winners.container);

            var prize = Add<LeaderboardsPrizeController>("LeaderboardsPrizePanel", manager.container.transform);
            prize.prizeListEn = PrizeList("prizeListEn", prize.transform, "Top 3 each month: a fitness tracker");
            prize.prizeListTra = PrizeList("prizeListTra", prize.transform, "每月首三名：健身手環");
            prize.prizeListSim = PrizeList("prizeListSim", prize.transform, "每月前三名：健身手环");
            manager.panelControllers = new List<BasePanelController> { ranking, winners, prize };
            manager.leaderboardsPlayerController = ranking;

            // the terms sheet waits below the screen; sharing my rank uses the profile picture
            manager.tacButton = Button<Button>("tacButton", root, "termsAndConditions", manager.didClickTACButton);
            manager.tacSection = Obj("tacSection", root).gameObject;
            manager.tacCloseButton = Button<CustomButton>("tacCloseButton", manager.tacSection.transform, "close", manager.didClickTACCloseButton);
            manager.shareButton = Button<Button>("shareButton", root, "share", manager.ShareButtonClicked).gameObject;
            var profile = Add<ProfileIndexPanelController>("profileHeader", root);
            profile.gameObject.SetActive(false);
            profile.profilePicImageLoader = Add<ImageLoader>("profilePic", profile.transform);
        }
    }
}
