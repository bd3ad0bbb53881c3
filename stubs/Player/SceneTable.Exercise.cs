// The player's scene table, exercise: ExerciseVideoScene (landing page, grouped list, an exercise's details,
// its video) and FitnessWorkoutsScene (the exercise and playlist panels).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>
        /// Builds ExerciseVideoScene and FitnessWorkoutsScene in code, where the Unity player would
        /// load saved scene and prefab assets; the exercise groups the list panel shows are also
        /// filled in here rather than read from the scene.
        /// </summary>
        [Scene]
        void ExerciseVideoScene()
        {
            var canvas = Canvas();
            var manager = Add<ExerciseVideoSceneManager>("ExerciseVideoSceneManager", canvas);
            manager.topBarTitle = Label(manager.transform, "exerciseVideos").GetComponent<LocalizeText>();
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.menuBtn = Button<CustomButton>("menuButton", manager.transform, "menu", manager.didClickMenuButton);

            var home = Add<Exercise0HomePanel>("Exercise0HomePanel", manager.transform);
            Button<CustomButton>("startButton", home.transform, "CHOOSE_EXERCISE", () => manager.showPanel(1));
            Button<CustomButton>("termsButton", home.transform, "termsOfService", home.didClickTermsOfServiceButton);

            var list = Add<Exercise1ListPanel>("Exercise1ListPanel", manager.transform);
            list.listParent = SceneBuilder.Create("list", list.transform).transform;
            list.exerciseListTitlePrefab = SceneBuilder.Prefab("ExerciseListTitle", typeof(ExerciseListTitle));
            list.exerciseListTitlePrefab.GetComponent<ExerciseListTitle>().text = Add<LocalizeText>("title", list.exerciseListTitlePrefab.transform);
            list.exerciseListItemPrefab = ExerciseListItemPrefab();
            list.exerciseGroups = new List<ExerciseGroup>
            {
                Group("EXERCISE_GROUP_STRENGTH", new Color(0.95f, 0.55f, 0.3f),
                    Exercise("PUSH_UP", "EXERCISE_LEVEL_BEGINNER", "EXERCISE_TAG_ARMS", "EXERCISE_TAG_CHEST"),
                    Exercise("SQUAT", "EXERCISE_LEVEL_BEGINNER", "EXERCISE_TAG_LEGS")),
                Group("EXERCISE_GROUP_CORE", new Color(0.3f, 0.7f, 0.6f),
                    Exercise("PLANK", "EXERCISE_LEVEL_INTERMEDIATE", "EXERCISE_TAG_CORE")),
            };

            var content = Add<Exercise2ContentPanel>("Exercise2ContentPanel", manager.transform);
            content.title = Add<LocalizeText>("title", content.transform);
            content.content = Add<LocalizeText>("content", content.transform);
            content.tags = new List<RectTransform>();
            for (int i = 0; i < 3; i++)
            {
                content.tags.Add(Add<Text>("tag" + i, content.transform).GetComponent<RectTransform>());
            }
            content.playButton = Button<CustomButton>("playButton", content.transform, "playVideo", () => manager.showPanel(3));
            content.backButton = Button<CustomButton>("backButton", content.transform, "back", manager.backClicked);

            var video = Add<Exercise3VideoPanel>("Exercise3VideoPanel", manager.transform);
            manager.panelControllers = new List<BasePanelController> { home, list, content, video };
        }

        static GameObject ExerciseListItemPrefab()
        {
            var prefab = SceneBuilder.Prefab("ExerciseListItem", typeof(ExerciseListItem), typeof(Button));
            var item = prefab.GetComponent<ExerciseListItem>();
            item.btn = prefab.GetComponent<Button>();
            item.indexLabel = Add<Text>("index", prefab.transform);
            item.titleText = Add<LocalizeText>("title", prefab.transform);
            item.exerciseLevelText = Add<LocalizeText>("level", prefab.transform);
            return prefab;
        }

        static ExerciseGroup Group(string key, Color color, params ExerciseDatum[] exercises)
        {
            for (int i = 0; i < exercises.Length; i++) exercises[i].orderIndex = i + 1;
            return new ExerciseGroup { key = key, bgColor = color, exerciseData = exercises };
        }

        /// <summary>An exercise as the list panel's editor tools fill it: its description key and its three streams.</summary>
        static ExerciseDatum Exercise(string nameKey, string levelKey, params string[] tagKeys)
        {
            string stream(string lang) => "https://assets.example/video/" + nameKey.ToLower() + "_" + lang + "_540p.mp4";
            return new ExerciseDatum
            {
                exerciseNameKey = nameKey, difficultyLevelKey = levelKey, descKey = nameKey + "_DESC", tagKeys = tagKeys,
                enStreamLink = stream("en"), tcStreamLink = stream("tc"), scStreamLink = stream("sc"),
            };
        }

        [Scene]
        void FitnessWorkoutsScene()
        {
            var canvas = Canvas();
            var manager = Add<FitnessWorkoutsSceneManager>("FitnessWorkoutsSceneManager", canvas);
            manager.title = Label(manager.transform, "workouts");
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);

            var choose = Add<ExerciseBasePanel>("ChooseWorkoutPanel", manager.transform);
            Button<CustomButton>("exercisesButton", choose.transform, "exercises", () => { manager.panelWillChangeToExercise(); manager.showPanel(1); });
            Button<CustomButton>("playlistsButton", choose.transform, "playlists", () => { manager.panelWillChangeToPlaylist(); manager.showPanel(1); });
            var exercises = Add<ExerciseBasePanel>("ExercisePanel", manager.transform);
            Label(exercises.transform, "exercises");
            var playlists = Add<ExerciseBasePanel>("PlaylistPanel", manager.transform);
            Label(playlists.transform, "playlists");

            exercises.gameObject.SetActive(false);
            playlists.gameObject.SetActive(false);
            manager.panelControllers = new List<BasePanelController> { choose };
            manager.exercisePanels = new List<BasePanelController> { exercises };
            manager.playListPanels = new List<BasePanelController> { playlists };
        }
    }
}
