// The lesson jobs: the lesson cards over Home (fit16ChooseLessonScene, from the lesson bundle), a lesson's pages
// (fit16LessonsScene): start posted, pages blocked by a quiz until it is answered, completion saved, back; the
// drag-and-drop, sorting, information and video lesson pages.
using System;
using Player;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LessonTests
    {
        /// <summary>
        /// Reads the account straight from the server store. The tests that change it take
        /// Store.Lock first.
        /// </summary>
        static Account Of(string name) => BackEnd.App.Store.Accounts[name];
        /// <summary>
        /// Returns null when the card or its status label is not shown. For example, a lesson
        /// beyond the dated weeks has no card status.
        /// </summary>
        static string Status(int lesson) => HomeTests.TextAt("cards/lesson" + lesson + "/lessonStatus");

        /// <summary>
        /// Opens Home, taps the lessons box and waits until the loading page is gone and card 1 has
        /// a status. It then taps getStarted and returns without waiting, so callers go on to tap a
        /// card.
        /// </summary>
        static AppSession OpenLessons(string account)
        {
            var app = HomeTests.OpenHome(account);
            Device.Tap("lessonsBox");
            app.RunUntil(() => Device.Find("loadingPage") == null && Status(1) != null, 30, "the lesson cards");
            Device.Tap("getStartedButton");
            return app;
        }

        [Fact]
        public void CardsShowCompletedInProgressNewAndLockedLessonsAndALockedOneDoesNotStart()
        {
            var user = HomeTests.FreshUser();
            // A StartTime one hour (3600 s) before now puts lesson 2 in progress. The other
            // statuses come from the fresh account as it is set up.
            lock (BackEnd.App.Store.Lock) Of(user).Lessons[2].StartTime = Store.Now - 3600;
            var app = OpenLessons(user);
            Assert.Equal("Completed", Status(1));
            Assert.Equal("New lesson", Status(3));
            Assert.StartsWith("Available on ", Status(4));
            Assert.Null(Status(9));   // after the dated weeks a lesson waits for the earlier ones

            // Lesson 4 is still dated in the future, so tapping it posts no start (StartTime stays
            // 0) and opens no lesson scene.
            Device.Tap("cards/lesson4");
            app.Run(2);
            Assert.Equal(0, Of(user).Lessons[4].StartTime);
            Assert.Null(Device.Find("Fit16LessonSceneManager"));

            // The list's back button unloads the lesson list.
            Device.Tap("Fit16LessonsListSceneManager/backButton");
            app.Run(1);
            Assert.Null(Device.Find("Fit16LessonsListSceneManager"));
        }

        [Fact]
        public void ALaterLessonShowsItsDateOnceTheEarlierOnesAreCompleted()
        {
            var user = HomeTests.FreshUser();
            // Lesson i is unlocked 9 − i days ago, so lesson 1 was unlocked eight days ago and
            // lesson 8 one day ago. All eight are completed an hour ago. Only then does lesson 9
            // show its date, while lesson 10 still has no status.
            lock (BackEnd.App.Store.Lock)
                for (int i = 1; i <= 8; i++)
                {
                    var l = Of(user).Lessons[i];
                    l.UnlockDate = Store.Now - 86400 * (9 - i);
                    l.Completed = true;
                    l.StartTime = l.CompleteTime = Store.Now - 3600;
                }
            OpenLessons(user);
            Assert.StartsWith("Available on ", Status(9));
            Assert.Null(Status(10));
        }

        [Fact]
        public void ALessonIsStartedPagedThroughPastItsQuizAndCompleted()
        {
            var user = HomeTests.FreshUser();
            var app = OpenLessons(user);
            Device.Tap("cards/lesson3");
            // Page 1 showing means the lesson scene is up. A non-zero StartTime shows the start
            // reached the server.
            app.RunUntil(() => HomeTests.TextAt("topBar/currentPage") == "1", 10, "the lesson");
            Assert.NotEqual(0, Of(user).Lessons[3].StartTime);
            Assert.Contains("Lesson3(Clone)/pages/page1/Text  \"Move more\"", app.Screen);

            Device.Tap("page1/nextButton");
            app.Run(1);
            // Page 2 holds an unanswered quiz, so its next button leaves the current page at 2.
            Device.Tap("page2/nextButton");   // the quiz blocks the way on
            app.Run(1);
            Assert.Equal("2", HomeTests.TextAt("topBar/currentPage"));

            // A wrong answer shows the feedback and a score of 0 of 1. Retry clears that feedback
            // before the right answer, which greets the user by first name and unblocks next.
            Device.Tap("quiz/answer1");
            app.Run(1);
            Assert.Contains("feedback/wrong/Text  \"Not quite. Try again!\"", app.Screen);
            Assert.Equal("0 of 1 correct", HomeTests.TextAt("quiz/score"));
            Device.Tap("retryButton");
            app.Run(1);
            Assert.Null(Device.Find("feedback/wrong"));
            Device.Tap("quiz/answer2");
            app.Run(1);
            Assert.Equal("Well done, Demo!", HomeTests.TextAt("feedback/right/correctAnswer"));
            Device.Tap("page2/nextButton");
            app.Run(1);
            Assert.Equal("3", HomeTests.TextAt("topBar/currentPage"));

            Device.Tap("completeButton");
            // Completion is checked on the server before going back, so the list reloads with
            // "Completed".
            app.RunUntil(() => Of(user).Lessons[3].Completed, 10, "the completion saved");
            app.Run(1);
            Device.Tap("backToLessonsButton");
            app.RunUntil(() => Device.Find("Fit16LessonSceneManager") == null, 10, "back to the list");
            Assert.Equal("Completed", Status(3));
        }

        [Fact]
        public void ExitingALessonKeepsItsPageForNextTime()
        {
            var user = HomeTests.FreshUser();
            var app = OpenLessons(user);
            Device.Tap("cards/lesson2");
            app.RunUntil(() => HomeTests.TextAt("topBar/currentPage") == "1", 10, "the lesson");
            Device.Tap("page1/nextButton");
            app.Run(1);
            // Closing mid-lesson asks for confirmation first, and exiting does not complete the
            // lesson. Reopening it lands on page 2, the page that was reached.
            Device.Tap("closeButton");
            app.Run(1);
            Assert.Equal("pressed Exit", Device.Dialog("Exit"));
            app.RunUntil(() => Device.Find("Fit16LessonSceneManager") == null, 10, "back to the list");
            Assert.False(Of(user).Lessons[2].Completed);

            Device.Tap("cards/lesson2");
            app.RunUntil(() => HomeTests.TextAt("topBar/currentPage") == "2", 10, "the lesson at its page");
        }
        /// <summary>
        /// Opens the lesson list, taps the lesson's card and waits for page 1. The wait fails for a
        /// lesson that is not unlocked, so callers unlock it first.
        /// </summary>
        static AppSession OpenLesson(string user, int lesson)
        {
            var app = OpenLessons(user);
            Device.Tap("cards/lesson" + lesson);
            app.RunUntil(() => HomeTests.TextAt("topBar/currentPage") == "1", 10, "the lesson");
            return app;
        }

        /// <summary>
        /// Lesson i is unlocked upTo + 1 − i days ago, so Unlock(user, 4) opens lesson 1 four days
        /// ago and lesson 4 one day ago. Every lesson before upTo is completed an hour ago, which
        /// leaves lesson upTo open and not started. The writes happen under the store lock.
        /// </summary>
        static void Unlock(string user, int upTo)
        {
            lock (BackEnd.App.Store.Lock)
                for (int i = 1; i <= upTo; i++)
                {
                    var l = Of(user).Lessons[i];
                    l.UnlockDate = Store.Now - 86400 * (upTo + 1 - i);
                    if (i < upTo) { l.Completed = true; l.StartTime = l.CompleteTime = Store.Now - 3600; }
                }
        }

        /// <summary>
        /// Taps the page's next button and runs one second. The caller reads currentPage to see
        /// whether the page let the user move on.
        /// </summary>
        static void TapNext(AppSession app, int page)
        {
            Device.Tap("page" + page + "/nextButton");
            app.Run(1);
        }

        [Fact]
        public void TheDragPageTakesEachFoodOnlyOnItsOwnGroup()
        {
            var user = HomeTests.FreshUser();
            var app = OpenLesson(user, 2);
            // Lesson 2 has four pages. Its quiz on page 2 is answered with answer2 so that page 3,
            // the drag page, can be reached.
            Assert.Equal("4", HomeTests.TextAt("topBar/totalPages"));
            TapNext(app, 1);
            Device.Tap("quiz/answer2");
            app.Run(1);
            TapNext(app, 2);
            Assert.Equal("3", HomeTests.TextAt("topBar/currentPage"));

            // Dropping broccoli on the protein group is refused: the protein counter stays at 0
            // and next keeps page 3. Once each food lies on its own group, both counters read 1 of
            // 1 and next opens page 4.
            Device.Drag("dragNDrop/broccoli", 1300, 0);   // onto the protein group: it springs back
            app.Run(1);
            Assert.Equal("0 of 1 placed", HomeTests.TextAt("dragNDrop/protein/placed"));
            TapNext(app, 3);
            Assert.Equal("3", HomeTests.TextAt("topBar/currentPage"));

            Device.Drag("dragNDrop/broccoli", 700, 0);
            Device.Drag("dragNDrop/chicken", 1300, 0);
            app.Run(1);
            Assert.Equal("1 of 1 placed", HomeTests.TextAt("dragNDrop/vegetables/placed"));
            Assert.Equal("1 of 1 placed", HomeTests.TextAt("dragNDrop/protein/placed"));
            TapNext(app, 3);
            Assert.Equal("4", HomeTests.TextAt("topBar/currentPage"));
        }

        [Fact]
        public void TheSortingPageOpensTheWayOnOnceAllAreInOrder()
        {
            var user = HomeTests.FreshUser();
            // Lesson 4 is made the open lesson. Its page 2 sorting list blocks next until every
            // item is in place.
            Unlock(user, 4);
            var app = OpenLesson(user, 4);
            TapNext(app, 1);
            Assert.Null(Device.Find("sorting/allCorrect"));
            TapNext(app, 2);
            Assert.Equal("2", HomeTests.TextAt("topBar/currentPage"));

            // Moving item1 up puts that item right (it shows a tick) but not the whole list.
            // Moving item3 down then completes the order and shows the all-correct label.
            Device.Tap("item1/upButton");
            app.Run(1);
            Assert.NotNull(Device.Find("item1/tick"));
            Assert.Null(Device.Find("sorting/allCorrect"));
            Device.Tap("item3/downButton");
            app.Run(1);
            Assert.Contains("sorting/allCorrect/Text  \"All in the right order!\"", app.Screen);
            TapNext(app, 2);
            Assert.Equal("3", HomeTests.TextAt("topBar/currentPage"));
        }

        [Fact]
        public void TheInformationPageOpensTheWayOnOnceBothAreRead()
        {
            var user = HomeTests.FreshUser();
            Unlock(user, 5);
            var app = OpenLesson(user, 5);
            // The swipe tutorial appears on the first visit. It is stepped through, left then
            // right, before the page can be used.
            Assert.NotNull(Device.Find("tutorial/sweepLeft"));   // shown the first time
            Device.Tap("tutorial/sweepLeft/nextButton");
            Device.Tap("tutorial/sweepRight/doneButton");
            app.Run(1);
            Assert.Null(Device.Find("tutorial/sweepRight"));
            TapNext(app, 1);
            // Reading only the first info entry leaves next blocked on page 2.
            Device.Tap("infoButton1");
            app.Run(1);
            Assert.Contains("info/info1/Text  \"Sleep steadies the hormones that drive hunger.\"", app.Screen);
            TapNext(app, 2);
            Assert.Equal("2", HomeTests.TextAt("topBar/currentPage"));

            // Opening info 2 replaces info 1. Tapping its button again keeps it open at full scale
            // instead of closing it, and with both read, next opens page 3.
            Device.Tap("infoButton2");
            app.Run(1);
            Assert.Null(Device.Find("info/info1"));
            Assert.NotNull(Device.Find("info/info2"));
            Device.Tap("infoButton2");   // the one shown stays shown
            app.Run(1);
            Assert.NotNull(Device.Find("info/info2"));
            Assert.Equal(UnityEngine.Vector3.one, Device.Find("info/info2/Text").transform.localScale);
            TapNext(app, 2);
            Assert.Equal("3", HomeTests.TextAt("topBar/currentPage"));
        }

        [Fact]
        public void TheVideoLessonCompletesOnceItsVideoHasPlayed()
        {
            var user = HomeTests.FreshUser();
            // Lesson 9 is the video lesson with two pages. Its complete button appears only after
            // the video has played, which can take up to 30 seconds here.
            Unlock(user, 9);
            var app = OpenLesson(user, 9);
            Assert.Equal("2", HomeTests.TextAt("topBar/totalPages"));
            TapNext(app, 1);
            Assert.Null(Device.Find("video/completeButton"));
            Device.Tap("video/videoButton");
            app.RunUntil(() => Device.Find("video/completeButton") != null, 30, "the video played");
            Device.Tap("video/completeButton");
            app.RunUntil(() => Of(user).Lessons[9].Completed, 10, "the completion saved");
        }
    }
}
