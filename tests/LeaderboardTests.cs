// Leaderboards: the H points ranking with names and my rank, the tabs (past winners, prizes in the user's
// language), the terms sheet, sharing my rank, and Home's "see prizes" button, against the server stand-in.
using System.Linq;
using Player;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LeaderboardTests
    {
        /// <summary>
        /// Opens Home for the account, then the menu, then the leaderboard item. It waits until
        /// myPointsText has text, which marks the ranking as loaded, and runs one more second so
        /// the rows are drawn. It returns the running session for further taps.
        /// </summary>
        static AppSession OpenLeaderboard(string account = "demo@example.com")
        {
            var app = HomeTests.OpenHome(account);
            Device.Tap("menuButton");
            app.Run(1);
            Device.Tap("leaderboardButton");
            app.RunUntil(() => Device.Find("LeaderboardsPlayerPanel/myPointsText")?.GetComponent<Text>().text.Length > 0, 20, "the ranking");
            app.Run(1);
            return app;
        }

        /// <summary>
        /// Returns null when nothing is found at the path, so an assert can tell a label that is
        /// missing from one that is empty.
        /// </summary>
        static string TextAt(string path) => Device.Find(path)?.GetComponent<Text>().text;

        [Fact]
        public void RankingListsPlayersByPointsWithMyRankAndPoints()
        {
            var app = OpenLeaderboard();
            var s = BackEnd.App.Store;
            var demo = s.Accounts["demo@example.com"];
            var rows = Device.Find("LeaderboardsPlayerPanel/list").GetComponentsInChildren<LeaderboardPlayerItemController>();
            // Only accounts with ParticipateLeaderboard equal to 1 get a row, so the row count
            // ties the list to the server's opt-in flag.
            Assert.Equal(s.Accounts.Values.Count(a => a.ParticipateLeaderboard == 1), rows.Length);
            // The ranks must read 1, 2, 3 … n in list order, with no gaps.
            Assert.Equal(Enumerable.Range(1, rows.Length).Select(i => i.ToString()), rows.Select(r => r.rankText.text));
            var points = rows.Select(r => int.Parse(r.pointsText.text)).ToList();
            // The points are compared with a copy sorted high to low, so any row out of order
            // fails while equal points are allowed.
            Assert.Equal(points.OrderByDescending(p => p), points);
            // The user's own row is the one with the display name and the rank shown in
            // myRankText. Single fails if no row or more than one row matches both.
            var mine = rows.Single(r => r.nameText.text == "Demo User" && r.rankText.text == TextAt("LeaderboardsPlayerPanel/myRankText"));
            // The list shows the raw integer from PointsSince(demo, 7), while myPointsText uses
            // the "N0" format with group separators, so 12345 reads 12,345 under an English
            // culture.
            Assert.Equal(Store.PointsSince(demo, 7), int.Parse(mine.pointsText.text));
            Assert.Equal(Store.PointsSince(demo, 7).ToString("N0"), TextAt("LeaderboardsPlayerPanel/myPointsText"));
            Assert.Contains("leaderboardStatusHintText  \"You can leave the leaderboard in your profile.\"", app.Screen);
            Assert.DoesNotContain("notRankedText", app.Screen);
        }

        [Fact]
        public void AUserOffTheLeaderboardIsNotRankedAndGetsTheOptInHint()
        {
            var account = HomeTests.FreshUser();
            // This opts the fresh user out before the scene loads, so the ranking is built without
            // them.
            BackEnd.App.Store.Accounts[account].ParticipateLeaderboard = 0;
            var app = OpenLeaderboard(account);
            var ranking = Object.FindObjectOfType<LeaderboardsPlayerController>();
            // myRankText holds "-" but is hidden. The "Not ranked" label and the opt-in hint take
            // its place, and there is no share button without a rank.
            Assert.Equal("-", ranking.myRankText.text);
            Assert.False(ranking.myRankText.gameObject.activeSelf);
            Assert.Contains("notRankedText  \"Not ranked\"", app.Screen);
            Assert.Contains("\"You are not on the leaderboard. Join it in your profile.\"", app.Screen);
            Assert.DoesNotContain("shareButton", app.Screen);
            Assert.Equal(BackEnd.App.Store.Accounts.Values.Count(a => a.ParticipateLeaderboard == 1), ranking.container.GetComponentsInChildren<LeaderboardPlayerItemController>().Length);
        }

        [Fact]
        public void TabsShowPastWinnersAndPrizesTheTermsSheetOpensAndMyRankIsShared()
        {
            var app = OpenLeaderboard();
            // Tab 1 lists ten past winners with hidden names. Each tab hides the previous tab's
            // panel.
            Device.Tap("tabbar/1");
            app.Run(1);
            var winners = Device.Find("LeaderboardsWinnersPanel/list").GetComponentsInChildren<LeaderboardPlayerItemController>();
            Assert.Equal(10, winners.Length);
            Assert.All(winners, w => Assert.Equal("???", w.nameText.text));
            Assert.DoesNotContain("LeaderboardsPlayerPanel", app.Screen);
            Device.Tap("tabbar/2");
            app.Run(1);
            Assert.Contains("prizeListEn/prizes", app.Screen);
            Assert.DoesNotContain("LeaderboardsWinnersPanel", app.Screen);

            // The terms sheet rests at -1720 and moves to 0 when opened. While it is open,
            // tacButton is disabled, and closing the sheet makes the button interactable again.
            var sheet = (RectTransform)Device.Find("tacSection").transform;
            Assert.Equal(-1720f, sheet.anchoredPosition.y);
            Device.Tap("tacButton");
            app.Run(1);
            Assert.Equal(0f, sheet.anchoredPosition.y);
            Assert.Contains("tacButton  [button] (disabled)", app.Screen);
            Device.Tap("tacCloseButton");
            app.Run(1);
            Assert.Equal(-1720f, sheet.anchoredPosition.y);
            Assert.True(Object.FindObjectOfType<LeaderboardSceneManager>().tacButton.interactable);

            // The number of shares is taken before the tap so the wait can detect the new entry.
            // The shared image must carry the same rank as the screen.
            int shared = AndroidPlugin.SocialSharing.shared.Count;
            Device.Tap("shareButton");
            app.RunUntil(() => AndroidPlugin.SocialSharing.shared.Count > shared, 10, "the share sheet");
            Assert.Equal(Object.FindObjectOfType<LeaderboardSceneManager>().leaderboardsPlayerController.myRankText.text, TextAt("SocialSharing/rankText"));
        }

        [Fact]
        public void SeePrizesOnHomeOpensThePrizeTabInTheUsersLanguage()
        {
            var home = HomeTests.OpenHome();
            // the next start: the user picks Traditional Chinese on the launch screen
            var app = new AppSession(home.dataPath);
            // The short run leaves the app on the launch screen, where the language is picked
            // before the start moves on to Home.
            app.Run(0.2f);
            Device.Tap("languageButton");
            Device.Tap("traditionalChineseButton");
            app.WaitForScene("HomeScene");
            app.RunUntil(() => Device.Find("seePrizeButton") != null, 30, "home");
            app.Run(2);
            Device.Tap("seePrizeButton");
            // The test waits on the tab bar's selectedIndex rather than on screen text, because
            // the tab bar exists before the prize tab is chosen.
            app.RunUntil(() => Object.FindObjectOfType<LeaderboardsTabbar>()?.selectedIndex == 2, 20, "the prize tab");
            // the tab is selected at once, without the indicator's slide
            var tabbar = Object.FindObjectOfType<LeaderboardsTabbar>();
            // The indicator sits exactly on button 2 right after the selection, which shows it was
            // placed directly and not mid-slide.
            Assert.Equal(tabbar.buttons[2].transform.localPosition.x, tabbar.selectionIndicator.localPosition.x);
            app.Run(1);
            // The Traditional Chinese prize list and tab label are shown, and the English list is
            // absent.
            Assert.Contains("prizeListTra/prizes  \"每月首三名：健身手環\"", app.Screen);
            Assert.DoesNotContain("prizeListEn", app.Screen);
            Assert.Contains("tabbar/2/Text  \"獎品\"", app.Screen);
        }
    }
}
