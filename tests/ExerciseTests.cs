// The exercise jobs: ExerciseVideoScene (landing page, grouped list, details, the video played full screen
// until it ends) and FitnessWorkoutsScene (exercise and playlist panels, back).
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class ExerciseTests
    {
        static bool Shown(string path) => Device.Find(path) != null;

        [Fact]
        public void ListDetailsAndVideoPlayedUntilItEnds()
        {
            var movies = new List<string>();
            // Only lines with the full-screen movie prefix are kept, so movies[0] is the first
            // movie the device was asked to play; the list is locked while a line is added.
            Application.logMessageReceived += (text, stack, type) => { if (text.StartsWith("[device] full-screen movie ")) lock (movies) movies.Add(text); };
            var app = BookingTests.OpenFromMenu("ExerciseVideoScene");
            app.RunUntil(() => Shown("Exercise0HomePanel/startButton"), 30, "the landing page");
            // The landing page has no back button of the scene manager; it only shows the start
            // button.
            Assert.False(Shown("ExerciseVideoSceneManager/backButton"));
            Device.Tap("Exercise0HomePanel/startButton");
            app.RunUntil(() => app.Screen.Contains("\"Plank\""), 10, "the list");
            // Each screen line is a path, two spaces, then the value, so the text after the first
            // double space is the value: "…/list/…/title  \"Plank\"" gives "\"Plank\"".
            var rows = app.Screen.Split('\n').Where(l => l.Contains("Exercise1ListPanel/list/")).Select(l => l.Substring(l.IndexOf("  ") + 2)).ToList();
            // Only quoted values are compared: each group title comes before its rows, and the
            // quoted numbers run on from 1 to 3 across the groups instead of restarting per group.
            Assert.Equal(new[] { "\"Strength\"", "\"1\"", "\"Push-up\"", "\"Beginner\"", "\"2\"", "\"Squat\"", "\"Beginner\"", "\"Core\"", "\"3\"", "\"Plank\"", "\"Intermediate\"" },
                rows.Where(r => r.StartsWith("\"")).ToArray());

            Device.Tap("Exercise1ListPanel/list/ExerciseListItem(Clone)/title");   // the first row: push-up
            app.RunUntil(() => app.Screen.Contains("Keep your body straight"), 10, "the details");
            Assert.Contains("\"Arms\"", app.Screen);
            Assert.Contains("\"Chest\"", app.Screen);
            // Push-up has two tags (Arms, Chest), so no third tag object is shown.
            Assert.False(Shown("Exercise2ContentPanel/tag2"));

            Device.Tap("Exercise2ContentPanel/playButton");
            app.RunUntil(() => movies.Count > 0, 10, "the movie");
            Assert.Equal("[device] full-screen movie https://assets.example/video/push_up_en_540p.mp4", movies[0]);
            // Five seconds into the movie the details must still be hidden, which shows the scene
            // waits for the movie to end rather than for a fixed time.
            app.Run(5);
            Assert.False(Shown("Exercise2ContentPanel/playButton"), "the details wait while the movie plays");
            app.RunUntil(() => Shown("Exercise2ContentPanel/playButton"), 20, "the details after the movie");
            // The trailing newline makes this match the whole value of tag0, not just a prefix of
            // it.
            Assert.Contains("Exercise2ContentPanel/tag0  \"Arms\"\n", app.Screen);
        }

        [Fact]
        public void PushActionOpensTheListDirectlyOnce()
        {
            var app = new AppSession();
            app.SignIn();
            app.WaitForScene("HomeScene");
            // The flag is set before the scene loads, because the scene reads it on start to skip
            // the landing page.
            PlayerPrefs.SetInt("shouldShowExerciseList", 1);   // as the menu sets it for the push action view_my_exercise_video
            // The active HomeScene is unloaded and the exercise scene added, so ExerciseVideoScene
            // ends up the only scene the test waits on.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            SceneManager.LoadSceneAsync("ExerciseVideoScene", LoadSceneMode.Additive);
            app.RunUntil(() => app.Screen.Contains("\"Plank\""), 30, "the list");
            Assert.False(Shown("Exercise0HomePanel"));
            // Reading the flag back as 0 shows the scene clears it, so the next open shows the
            // landing page again.
            Assert.Equal(0, PlayerPrefs.GetInt("shouldShowExerciseList", 0));
        }

        [Fact]
        public void WorkoutsSwitchBetweenExercisesAndPlaylistsAndBackCloses()
        {
            var app = new AppSession();
            app.SignIn();
            app.WaitForScene("HomeScene");
            SceneManager.LoadSceneAsync("FitnessWorkoutsScene", LoadSceneMode.Additive);
            app.RunUntil(() => Shown("ChooseWorkoutPanel/exercisesButton"), 30, "the workouts page");
            Device.Tap("ChooseWorkoutPanel/exercisesButton");
            // Each panel replaces the choice panel rather than opening over it, so both conditions
            // must hold.
            app.RunUntil(() => Shown("ExercisePanel") && !Shown("ChooseWorkoutPanel"), 5, "the exercises");
            Device.Tap("FitnessWorkoutsSceneManager/backButton");
            app.RunUntil(() => Shown("ChooseWorkoutPanel") && !Shown("ExercisePanel"), 5, "the choice again");
            Device.Tap("ChooseWorkoutPanel/playlistsButton");
            app.RunUntil(() => Shown("PlaylistPanel") && !Shown("ChooseWorkoutPanel"), 5, "the playlists");
            Device.Tap("FitnessWorkoutsSceneManager/backButton");
            app.RunUntil(() => Shown("ChooseWorkoutPanel"), 5, "the choice again");
            Device.Tap("FitnessWorkoutsSceneManager/backButton");
            // Back on the choice panel closes the whole scene; every loaded scene is checked by
            // name because the closed scene no longer appears among them.
            app.RunUntil(() => Enumerable.Range(0, SceneManager.sceneCount).All(i => SceneManager.GetSceneAt(i).name != "FitnessWorkoutsScene"), 5, "the scene closed");
        }
    }
}
