// The player's scene table, lessons: fit16ChooseLessonScene (the lesson cards, over Home) and fit16LessonsScene
// (one lesson's pages, over the list), and the lesson prefabs of the "lessonassets" asset bundle.
using System.Collections.Generic;
using NewFit16;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Player
{
    public partial class SceneTable
    {
        const int LessonCount = 16;

        [Scene]
        void fit16ChooseLessonScene()
        {
            for (int i = 1; i <= LessonCount; i++)
            {
                if (!lessonPrefabs.TryGetValue(i, out var prefab) || prefab == null) lessonPrefabs[i] = LessonPrefab("Lesson" + i);
            }
            AssetBundle.assets = (name, type) => name.StartsWith("Lesson") && int.TryParse(name.Substring(6), out var id) && lessonPrefabs.ContainsKey(id) ? lessonPrefabs[id] : null;
            var canvas = Canvas();
            var manager = SceneBuilder.Create("Fit16LessonsListSceneManager", canvas, typeof(Fit16LessonsListSceneManager), typeof(ScrollRect)).GetComponent<Fit16LessonsListSceneManager>();
            var cards = Add<RectTransform>("cards", manager.transform);
            manager.GetComponent<ScrollRect>().content = cards;
            for (int i = 1; i <= LessonCount; i++)
            {
                var card = SceneBuilder.Create("lesson" + i, cards, typeof(Fit16LessonPreviewCard), typeof(Button)).GetComponent<Fit16LessonPreviewCard>();
                card.lessonID = i;
                card.totalLessonPages = 3;
                card.lessonX = Add<Text>("lessonX", card.transform);
                card.lessonTitle = Add<Text>("lessonTitle", card.transform);
                card.lessonContent = Add<Text>("lessonContent", card.transform);
                card.lessonStatus = Add<Text>("lessonStatus", card.transform);
                card.GetComponent<Button>().onClick.AddListener(card.OnButtonClicked);
            }
            Button<Button>("backButton", manager.transform, "back", manager.OnBackButtonClicked);

            manager.startingPage = SceneBuilder.Create("startingPage", manager.transform, typeof(CanvasGroup));
            Label(manager.startingPage.transform, "lessons");
            Button<Button>("getStartedButton", manager.startingPage.transform, "getStarted", manager.OnStartingPageButtonClicked);
            manager.loadingPage = SceneBuilder.Create("loadingPage", manager.transform);
            manager.loadingText = Add<Text>("loadingText", manager.loadingPage.transform);
            manager.startingPage.SetActive(false);
            manager.loadingPage.SetActive(false);
        }

        [Scene]
        void fit16LessonsScene()
        {
            var canvas = Canvas();
            var manager = Add<Fit16LessonSceneManager>("Fit16LessonSceneManager", canvas);
            manager.canvasScaler = canvas.GetComponent<CanvasScaler>();
            manager.wholePage = Add<RectTransform>("wholePage", manager.transform);

            var bar = Add<Fit16LessonTopBarController>("topBar", manager.transform);
            bar.currentPageDisplay = Add<Text>("currentPage", bar.transform);
            bar.totalPageDisplay = Add<Text>("totalPages", bar.transform);
            bar.closeButton = Button<Button>("closeButton", bar.transform, "EXIT", bar.onCloseButtonClicked);
            manager.f16ltb = bar;

            var tutorial = Add<TutorialPageController>("tutorial", manager.transform);
            tutorial.sweepLeftGroup = Add<CanvasGroup>("sweepLeft", tutorial.transform);
            Button<Button>("skipButton", tutorial.sweepLeftGroup.transform, "skip", tutorial.skipTutorial);
            Button<Button>("nextButton", tutorial.sweepLeftGroup.transform, "next", tutorial.toSweepRight);
            tutorial.sweepRightGroup = Add<CanvasGroup>("sweepRight", tutorial.transform);
            Button<Button>("doneButton", tutorial.sweepRightGroup.transform, "done", tutorial.doneTutorial);
            tutorial.Bg = tutorial.gameObject;
            manager.tutorial = tutorial.gameObject;
            tutorial.gameObject.SetActive(false);
        }

        /// <summary>The prefabs of the lesson bundle ("LessonN": lesson N's pages), kept across scene loads.</summary>
        static readonly Dictionary<int, GameObject> lessonPrefabs = new Dictionary<int, GameObject>();

        /// <summary>A lesson's three pages: its introduction, a quiz that blocks the way on until answered, and its end.</summary>
        static GameObject LessonPrefab(string name)
        {
            var prefab = SceneBuilder.Prefab(name, typeof(ScrollRect), typeof(ScrollSnap), typeof(Fit16LessonController), typeof(CanvasGroup));
            var snap = prefab.GetComponent<ScrollSnap>();
            var pages = Add<RectTransform>("pages", prefab.transform);
            prefab.GetComponent<ScrollRect>().content = pages;
            var lesson = prefab.GetComponent<Fit16LessonController>();
            lesson.canvasGroup = prefab.GetComponent<CanvasGroup>();

            var intro = Add<RectTransform>("page1", pages);
            Label(intro, name.ToUpper() + "_PREVIEW_TITLE");
            Label(intro, name.ToUpper() + "_PREVIEW_CONTENT");
            Button<Button>("nextButton", intro, "next", () => snap.ChangePage(1));

            var quizPage = Add<RectTransform>("page2", pages);
            var quiz = Add<CheckBoxHelper>("quiz", quizPage);
            quiz.shouldBlock = true;
            quiz.currentPageNumber = 2;
            quiz.ticksAllowed = 1;
            var answers = new List<CheckBoxObject>();
            foreach (var (key, correct) in new[] { ("LESSON_QUIZ_ANSWER1", false), ("LESSON_QUIZ_ANSWER2", true), ("LESSON_QUIZ_ANSWER3", false) })
            {
                var answer = SceneBuilder.Create("answer" + key.Substring(18), quiz.transform, typeof(CheckBoxObject), typeof(Button)).GetComponent<CheckBoxObject>();
                answer.correct = correct;
                answer.thisButton = answer.GetComponent<Button>();
                Label(answer.transform, key);
                answer.thisButton.onClick.AddListener(answer.tickSelf);
                answers.Add(answer);
            }
            quiz.checkBoxObjects = answers.ToArray();
            quiz.xOutOfXCorrectText = Add<Text>("score", quiz.transform);
            var info = Add<ShowInfoController>("feedback", quiz.transform);
            var question = Add<ShowInfoObject>("question", info.transform);
            question.animateObjs = new[] { Label(question.transform, "LESSON_QUIZ_QUESTION").gameObject };
            var wrong = Add<ShowInfoObject>("wrong", info.transform);
            wrong.animateObjs = new[] { Label(wrong.transform, "LESSON_QUIZ_WRONG").gameObject };
            Button<Button>("retryButton", wrong.transform, "retry", quiz.retryTest);
            var right = Add<ShowInfoObject>("right", info.transform);
            quiz.correctAnswerText = Add<Text>("correctAnswer", right.transform);
            right.animateObjs = new[] { quiz.correctAnswerText.gameObject };
            info.allInfoObj = new[] { question, wrong, right };
            quiz.showInfoController = info;
            Button<Button>("nextButton", quizPage, "next", () => snap.ChangePage(2));

            var end = Add<RectTransform>("page3", pages);
            Button<Button>("completeButton", end, "done", lesson.OnLessonCompleted);
            lesson.CongratsPage1 = SceneBuilder.Create("congrats", prefab.transform);
            Label(lesson.CongratsPage1.transform, "COMPLETED");
            Button<Button>("backToLessonsButton", lesson.CongratsPage1.transform, "lessons", lesson.OnBackToLessonsClicked);
            return prefab;
        }
    }
}
