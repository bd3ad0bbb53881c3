// The lesson jobs: the lesson cards over Home (fit16ChooseLessonScene, from the lesson bundle), a lesson's pages
// (fit16LessonsScene): start posted, pages blocked by a quiz until it is answered, completion saved, back.
using System;
using Player;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LessonTests
    {
        static Account Of(string name) => BackEnd.App.Store.Accounts[name];
        static string Status(int lesson) => HomeTests.TextAt("cards/lesson" + lesson + "/lessonStatus");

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
            lock (BackEnd.App.Store.Lock) Of(user).Lessons[2].StartTime = Store.Now - 3600;
            var app = OpenLessons(user);
            Assert.Equal("Completed", Status(1));
            Assert.Equal("New lesson", Status(3));
            Assert.StartsWith("Available on ", Status(4));
            Assert.Null(Status(9));   // after the dated weeks a lesson waits for the earlier ones

            Device.Tap("cards/lesson4");
            app.Run(2);
            Assert.Equal(0, Of(user).Lessons[4].StartTime);
            Assert.Null(Device.Find("Fit16LessonSceneManager"));

            Device.Tap("Fit16LessonsListSceneManager/backButton");
            app.Run(1);
            Assert.Null(Device.Find("Fit16LessonsListSceneManager"));
        }

        [Fact]
        public void ALaterLessonShowsItsDateOnceTheEarlierOnesAreCompleted()
        {
            var user = HomeTests.FreshUser();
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
            app.RunUntil(() => HomeTests.TextAt("topBar/currentPage") == "1", 10, "the lesson");
            Assert.NotEqual(0, Of(user).Lessons[3].StartTime);
            Assert.Contains("Lesson3(Clone)/pages/page1/Text  \"Move more\"", app.Screen);

            Device.Tap("page1/nextButton");
            app.Run(1);
            Device.Tap("page2/nextButton");   // the quiz blocks the way on
            app.Run(1);
            Assert.Equal("2", HomeTests.TextAt("topBar/currentPage"));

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
            Device.Tap("closeButton");
            app.Run(1);
            Assert.Equal("pressed Exit", Device.Dialog("Exit"));
            app.RunUntil(() => Device.Find("Fit16LessonSceneManager") == null, 10, "back to the list");
            Assert.False(Of(user).Lessons[2].Completed);

            Device.Tap("cards/lesson2");
            app.RunUntil(() => HomeTests.TextAt("topBar/currentPage") == "2", 10, "the lesson at its page");
        }
    }
}
