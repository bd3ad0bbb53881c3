// Food logging jobs: snap and submit a meal, the meal's detail (tags, rating, comments, delete),
// the food history by day, and the insights by star rating; against the server stand-in.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class FoodLogTests
    {
        /// <summary>
        /// The meal picture is read from the data folder next to the test binaries, for both the
        /// album and the camera.
        /// </summary>
        static readonly string Picture = Path.Combine(AppContext.BaseDirectory, "data", "food.png");

        /// <summary>Signs in and waits for the app to settle (on HomeScene once the scene table has it).</summary>
        internal static AppSession SignedIn(string account = "demo@example.com", string password = "Demo1234!")
        {
            var app = new AppSession();
            app.SignIn(account, password);
            // Sign-in is done when the user is logged in and, if HomeScene is in the scene table,
            // it is the active scene; accounts or builds without HomeScene stop on the login flag
            // alone.
            app.RunUntil(() => User.I.isLogined && (!SceneManager.table.Has("HomeScene") || SceneManager.GetActiveScene().name == "HomeScene"), 60, "sign-in");
            // Three more seconds let the scene's start-up requests finish before a test taps
            // anything.
            app.Run(3);
            return app;
        }

        /// <summary>Opens a scene on top of what is shown, as its caller in the app does, and waits for it.</summary>
        internal static void Open(AppSession app, string scene)
        {
            SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            // Waiting on isLoaded of that scene, not on the active scene, fits an additive load,
            // which leaves the active scene unchanged.
            app.RunUntil(() => SceneManager.GetSceneByName(scene).isLoaded, 30, scene);
            app.Run(2);
        }

        static void LoadFoodLogs(AppSession app)
        {
            bool loaded = false;
            // The handler is added before GetFoodLog is called, so a reply that comes back during
            // the call is not missed; it marks the load done whether the reply is a success or
            // not.
            FoodLogManager.I.FoodLogDidLoaded += (ok, msg, logs) => loaded = true;
            FoodLogManager.I.GetFoodLog();
            app.RunUntil(() => loaded, 30, "the food logs");
        }

        /// <summary>Taps the card of that meal (the card's click is wired to didClickForDetails) and waits for FoodDetailScene.</summary>
        static void OpenDetail(AppSession app, string title)
        {
            // Cards in FoodDetailScene are skipped so a card from an already open detail is never
            // picked over the list's card.
            var card = UnityEngine.Object.FindObjectsOfType<FoodLogHistoryUIController>().First(c => c.foodLog?.title == title && c.gameObject.scene.name != "FoodDetailScene");
            card.didClickForDetails();
            app.RunUntil(() => SceneManager.GetSceneByName("FoodDetailScene").isLoaded, 30, "FoodDetailScene");
            app.Run(2);
        }

        static ServerStandIn.Account Demo => BackEnd.App.Store.Accounts["demo@example.com"];

        [Fact]
        public void SnapAMealFromTheAlbumAndSubmitIt()
        {
            // The device's album returns this file when the album button is used.
            Environment.SetEnvironmentVariable("DEVICE_ALBUM_PICTURE", Picture);
            var app = SignedIn();
            Open(app, "FoodLogCameraScene");
            // Tap returns the full path it resolved, which shows the short name found the album
            // button of the camera preview.
            Assert.Equal("tapped Canvas/FoodLogCameraSceneManager/CameraPreviewPanel/albumButton", Device.Tap("albumButton"));
            app.RunUntil(() => Device.Find("SubmitFoodLogPanel/submitButton") != null, 10, "the submit panel");
            app.Run(1);
            Device.Tap("SubmitFoodLogPanel/submitButton");
            app.Run(1);
            // Submitting with no title shows the empty-field error; stripping the panel prefix
            // leaves the line as "errorMsg  \"…\"".
            Assert.Contains("errorMsg  \"This field cannot be empty.\"", app.Screen.Replace("Canvas/FoodLogCameraSceneManager/SubmitFoodLogPanel/", ""));

            // The count is taken only after the empty submit, which must not have stored anything.
            int before = Demo.FoodLogs.Count;
            Device.Type("SubmitFoodLogPanel/txtFoodTitle", "Salmon rice bowl");
            Device.Tap("SubmitFoodLogPanel/submitButton");
            app.RunUntil(() => !SceneManager.GetSceneByName("FoodLogCameraScene").isLoaded, 30, "the camera scene to close");
            // After the camera scene closes the app reloads its food logs; the new title in the
            // loaded list shows the reload ran.
            app.RunUntil(() => FoodLogManager.I.lastLoadedFoodlog?.Any(f => f.title == "Salmon rice bowl") == true, 30, "the list to reload");
            var stored = Demo.FoodLogs.Last();
            Assert.Equal(before + 1, Demo.FoodLogs.Count);
            Assert.Equal("Salmon rice bowl", stored.Title);
            Assert.True(stored.Picture.Length > 0);
            // The meal is removed from the store so later tests see the seeded meals only.
            Demo.FoodLogs.Remove(stored);
        }

        [Fact]
        public void FoodHistoryListsTheMealsUnderDayHeaders()
        {
            var app = SignedIn();
            LoadFoodLogs(app);
            Open(app, "FoodHistoryScene");
            var lines = app.Screen.Split('\n').Where(l => l.Contains("DayTitle(Clone)/Text ") || l.Contains("FoodLogCard(Clone)/title ")).Select(l => l.Substring(l.IndexOf("  ") + 2).Trim()).ToList();
            // Day headers and card titles come in screen order, so each seeded meal must sit under
            // its own day header.
            Assert.Equal(new[] { "\"Today\"", "\"Oatmeal with berries\"", "\"Yesterday\"", "\"Chicken salad\"" }, lines);
        }

        static ServerStandIn.FoodLog RatedMeal(string title)
        {
            // The meal is made today, closed, marked as updated, rated 3, with two tags and one
            // coach comment, and is added to the server store before the app loads its logs.
            var log = new ServerStandIn.FoodLog
            {
                Id = BackEnd.App.Store.NewFoodLogId(), Title = title, CreateDate = ServerStandIn.Store.Now, Calories = 380, Rate = "3",
                IsClosed = true, HasUpdated = true, Tags = { "2", "1002" }, Picture = BackEnd.App.Store.FoodPicture,
            };
            log.Comments.Add(("COACH001", "Amy", "Try brown rice next time."));
            Demo.FoodLogs.Add(log);
            return log;
        }

        [Fact]
        public void MealDetailShowsTagsRatingAndCommentsTakesACommentAndDeletes()
        {
            var meal = RatedMeal("Tofu stir-fry");
            meal.Comments.Add(("COACH099", "Ben", "Well done."));   // a former coach's: the server has no picture for it
            var app = SignedIn();
            LoadFoodLogs(app);
            // The app's count of updated meals must equal the closed and updated meals on the
            // server, including the one just added.
            Assert.Equal(Demo.FoodLogs.Count(f => f.HasUpdated && f.IsClosed), FoodLogManager.I.getUpdatedFoodlogCount());
            Open(app, "FoodHistoryScene");
            OpenDetail(app, "Tofu stir-fry");
            // Opening the detail tells the server the meal was read, which clears its updated
            // flag.
            app.RunUntil(() => !meal.HasUpdated, 20, "the meal marked read");
            var screen = app.Screen;
            Assert.Contains("upperScrollRect/content/FoodLogTag(Clone)/Text  \"Rich in fibre\"", screen);
            Assert.Contains("bottomScrollRect/content/FoodLogTag(Clone)/Text  \"High in fat\"", screen);
            Assert.Contains("CoachComment(Clone)/commentText  \"Try brown rice next time.\"", screen);
            var stars = Device.Find("FoodDetailSceneManager/FoodLog/stars").GetComponentsInChildren<UnityEngine.UI.Image>();
            // A rating of "3" colours three star images; the rest stay white.
            Assert.Equal(3, stars.Count(i => i.color != Color.white));
            var former = UnityEngine.Object.FindObjectsOfType<CoachCommentBox>().Single(c => c.commentText.text == "Well done.").profileImageLoader;
            // With no picture for that coach, the loader falls back to its error placeholder.
            app.RunUntil(() => former.image.texture == former.errorPlaceHolder, 10, "the picture's placeholder");

            Device.Tap("sendButton");   // empty: not sent
            app.Run(2);
            // The two comments added before sign-in are still the only ones, so the empty send
            // reached no server.
            Assert.Equal(2, meal.Comments.Count);
            Device.Type("commentInput", "Thanks, will do!");
            Device.Tap("sendButton");
            app.RunUntil(() => Device.Find("MyComment(Clone)/commentText") != null, 20, "my comment");
            Assert.Equal("Thanks, will do!", meal.Comments.Last().Comment);
            // After a sent comment the input field is emptied.
            Assert.Equal("", Device.Find("commentInput").GetComponent<UnityEngine.UI.InputField>().text);

            Device.Tap("FoodDetailSceneManager/deleteButton");
            app.Run(1);
            Assert.Contains("dialog: [alert] Are you sure you want to delete this meal?", app.Screen);
            Device.Dialog("Confirm");
            app.RunUntil(() => !SceneManager.GetSceneByName("FoodDetailScene").isLoaded, 20, "the detail to close");
            app.Run(1);
            Assert.DoesNotContain(meal, Demo.FoodLogs);
            // The meal is gone from the server, the app's loaded list and the screen, so the list
            // was reloaded or updated after the delete.
            Assert.DoesNotContain(FoodLogManager.I.lastLoadedFoodlog, f => f.foodLogId == meal.Id);
            Assert.DoesNotContain("Tofu stir-fry", app.Screen);
        }

        [Fact]
        public void DeletingAMealGoneFromTheServerShowsTheServersMessage()
        {
            var meal = RatedMeal("Noodle soup");
            var app = SignedIn();
            LoadFoodLogs(app);
            Open(app, "FoodHistoryScene");
            OpenDetail(app, "Noodle soup");
            // The meal is removed from the server after the detail opened, so the delete request
            // finds nothing there.
            Demo.FoodLogs.Remove(meal);
            Device.Tap("FoodDetailSceneManager/deleteButton");
            app.Run(1);
            Device.Dialog("Confirm");
            // The server's reply body is shown as the alert text, and the detail stays open.
            app.RunUntil(() => app.Screen.Contains("dialog: [alert] {\"statusCode\":404,\"statusMessage\":\"foodLogNotFound\"}"), 20, "the alert");
            Assert.True(SceneManager.GetSceneByName("FoodDetailScene").isLoaded);
        }

        [Fact]
        public void InsightsGroupTheMealsByStarRating()
        {
            var meal = RatedMeal("Fruit bowl");
            // Rated 5 so it appears only under five stars, next to the seeded meals.
            meal.Rate = "5";
            var app = SignedIn();
            LoadFoodLogs(app);
            Open(app, "ViewInsightsScene");
            Assert.Contains("ViewInsightsListPanel/content/star4Button/Text  \"4 stars\"", app.Screen);
            Device.Tap("star4Button");
            app.Run(2);
            // The seeded four-star meal is listed while the other seeded meal is not, so the list
            // is filtered by rating.
            Assert.Contains("ViewInsightsDetailPanel/foodLogStatContainer/FoodLogCard(Clone)/title  \"Chicken salad\"", app.Screen);
            Assert.DoesNotContain("Oatmeal with berries", app.Screen);
            Device.Tap("ViewInsightsSceneManager/backButton");
            app.Run(2);
            Device.Tap("star5Button");
            app.Run(2);
            Device.Tap("foodLogStatContainer/FoodLogCard(Clone)");
            app.RunUntil(() => SceneManager.GetSceneByName("FoodDetailScene").isLoaded, 20, "FoodDetailScene");
            app.Run(1);
            Assert.Contains("FoodDetailSceneManager/FoodLog/title  \"Fruit bowl\"", app.Screen);
            Device.Tap("FoodDetailSceneManager/backButton");
            app.Run(1);
            Device.Tap("ViewInsightsSceneManager/backButton");
            app.Run(2);
            Device.Tap("star1Button");
            app.Run(2);
            // With no one-star meal the empty text is shown and no card is drawn.
            Assert.Contains("emptyContentText  \"No meals with this rating yet.\"", app.Screen);
            Assert.DoesNotContain("foodLogStatContainer/FoodLogCard(Clone)", app.Screen);
            Demo.FoodLogs.Remove(meal);
        }

        [Fact]
        public void DeletingAMealFromInsightsKeepsTheOtherMeals()
        {
            // This meal is deleted through the app, so the test does not remove it itself.
            RatedMeal("Fish curry");
            var app = SignedIn();
            LoadFoodLogs(app);
            Open(app, "ViewInsightsScene");
            Device.Tap("star3Button");
            app.Run(2);
            OpenDetail(app, "Fish curry");
            Device.Tap("FoodDetailSceneManager/deleteButton");
            app.Run(1);
            Device.Dialog("Confirm");
            app.RunUntil(() => !SceneManager.GetSceneByName("FoodDetailScene").isLoaded, 20, "the detail to close");
            app.Run(1);
            // After deleting the only three-star meal, the app's list still holds every other meal
            // on the server.
            Assert.Equal(Demo.FoodLogs.Count, FoodLogManager.I.lastLoadedFoodlog.Count);   // the app's list is not emptied
            Assert.Contains("emptyContentText  \"No meals with this rating yet.\"", app.Screen);
        }

        [Fact]
        public void SnapAMealWithTheCamera()
        {
            // The device camera returns this file when a photo is taken.
            Environment.SetEnvironmentVariable("DEVICE_CAMERA_PICTURE", Picture);
            var app = SignedIn();
            Open(app, "FoodLogCameraScene");
            Device.Tap("takePhotoButton");
            app.Run(1);
            Device.Type("SubmitFoodLogPanel/txtFoodTitle", "Green smoothie");
            Device.Tap("SubmitFoodLogPanel/submitButton");
            app.RunUntil(() => !SceneManager.GetSceneByName("FoodLogCameraScene").isLoaded, 30, "the camera scene to close");
            var stored = Demo.FoodLogs.Single(f => f.Title == "Green smoothie");
            // The stored picture must hold more than a trivial number of characters, so the photo
            // data was uploaded.
            Assert.True(stored.Picture.Length > 100);
            Demo.FoodLogs.Remove(stored);
        }

        [Fact]
        public void DeletingAMealFromItsCardAfterTheConfirmAlert()
        {
            var meal = RatedMeal("Beef burger");
            var app = SignedIn();
            LoadFoodLogs(app);
            Open(app, "FoodHistoryScene");
            // The card's delete handler is called directly; Cancel on the alert must leave the
            // meal on the server.
            UnityEngine.Object.FindObjectsOfType<FoodLogHistoryUIController>().First(c => c.foodLog?.title == "Beef burger").deleteButtonDidPressed();
            app.Run(1);
            Device.Dialog("Cancel");
            app.Run(2);
            Assert.Contains(meal, Demo.FoodLogs);
            UnityEngine.Object.FindObjectsOfType<FoodLogHistoryUIController>().First(c => c.foodLog?.title == "Beef burger").deleteButtonDidPressed();
            app.Run(1);
            Device.Dialog("Confirm");
            // After Confirm the card disappears from the screen once the server has removed the
            // meal.
            app.RunUntil(() => !app.Screen.Contains("Beef burger"), 20, "the card to go");
            Assert.DoesNotContain(meal, Demo.FoodLogs);
        }
    }
}
