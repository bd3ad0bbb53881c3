// The player's scene table, lessons: fit16ChooseLessonScene (the lesson cards, over Home) and fit16LessonsScene
// (one lesson's pages, over the list), and the lesson prefabs of the "lessonassets" asset bundle.
using System.Collections.Generic;
using NewFit16;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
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
                if (!lessonPrefabs.TryGetValue(i, out var prefab) || prefab == null) lessonPrefabs[i] = LessonPrefab(i);
            }
            // Bundle lookups here are served from the lesson prefabs built in memory above, not
            // read from a loaded bundle file as Unity's AssetBundle does. A name of the form
            // LessonN whose N has a prefab gives that prefab: "Lesson12" drops its six-letter
            // prefix and parses to 12. Any other name gives null, and the requested type is
            // ignored.
            AssetBundle.assets = (name, type) => name.StartsWith("Lesson") && int.TryParse(name.Substring(6), out var id) && lessonPrefabs.ContainsKey(id) ? lessonPrefabs[id] : null;
            var canvas = Canvas();
            var manager = SceneBuilder.Create("Fit16LessonsListSceneManager", canvas, typeof(Fit16LessonsListSceneManager), typeof(ScrollRect)).GetComponent<Fit16LessonsListSceneManager>();
            var cards = Add<RectTransform>("cards", manager.transform);
            manager.GetComponent<ScrollRect>().content = cards;
            for (int i = 1; i <= LessonCount; i++)
            {
                var card = SceneBuilder.Create("lesson" + i, cards, typeof(Fit16LessonPreviewCard), typeof(Button)).GetComponent<Fit16LessonPreviewCard>();
                card.lessonID = i;
                card.totalLessonPages = lessonPrefabs[i].transform.Find("pages").childCount;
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

        /// <summary>A lesson's pages: its introduction, the lesson's interactive page(s), each blocking the way on until
        /// done (lesson 2: a quiz and a drag-and-drop, 4: a sorting, 5: information to tap open, the others: a quiz),
        /// and its end; lesson 9 is the video lesson (the video played to its end shows the complete button).</summary>
        static GameObject LessonPrefab(int id)
        {
            var name = "Lesson" + id;
            var prefab = SceneBuilder.Prefab(name, typeof(ScrollRect), typeof(ScrollSnap), typeof(Fit16LessonController), typeof(CanvasGroup));
            var snap = prefab.GetComponent<ScrollSnap>();
            var pages = Add<RectTransform>("pages", prefab.transform);
            prefab.GetComponent<ScrollRect>().content = pages;
            var lesson = prefab.GetComponent<Fit16LessonController>();
            lesson.canvasGroup = prefab.GetComponent<CanvasGroup>();
            lesson.CongratsPage1 = SceneBuilder.Create("congrats", prefab.transform);
            Label(lesson.CongratsPage1.transform, "COMPLETED");
            Button<Button>("backToLessonsButton", lesson.CongratsPage1.transform, "lessons", lesson.OnBackToLessonsClicked);

            RectTransform Page()
            {
                return SceneBuilder.Create("page" + (pages.childCount + 1), pages, typeof(LessonCard)).GetComponent<RectTransform>();
            }
            void Next(RectTransform page) => NextButton(page, snap, pages.childCount);

            var intro = Page();
            Label(intro, name.ToUpper() + "_PREVIEW_TITLE");
            Label(intro, name.ToUpper() + "_PREVIEW_CONTENT");
            Next(intro);

            if (id == 9)
            {
                var videoPage = Page();
                var video = Add<Lesson9Controller>("video", videoPage);
                string stream(string lang) => "https://assets.example/video/lesson9_" + lang + "_540p.mp4";
                video.enVideoLink = stream("en"); video.tcVideoLink = stream("tc"); video.scVideoLink = stream("sc");
                Button<Button>("videoButton", video.transform, "playVideo", video.videoButtonOnClick);
                video.completeLessonButton = Button<Button>("completeButton", video.transform, "done", lesson.OnLessonCompleted);
                return prefab;
            }

            var quizPage = id == 4 ? SortingPage(Page()) : id == 5 ? InfoPage(Page()) : QuizPage(Page());
            Next(quizPage);
            if (id == 2) Next(DragPage(Page()));

            var end = Page();
            Button<Button>("completeButton", end, "done", lesson.OnLessonCompleted);
            return prefab;
        }

        static void NextButton(RectTransform page, ScrollSnap snap, int toPage) => Button<Button>("nextButton", page, "next", () => snap.ChangePage(toPage));

        static int PageNumber(RectTransform page) => page.GetSiblingIndex() + 1;

        /// <summary>A quiz of three answers, one right (CheckBoxHelper): a wrong answer shows the feedback and retry.</summary>
        static RectTransform QuizPage(RectTransform quizPage)
        {
            var quiz = Add<CheckBoxHelper>("quiz", quizPage);
            quiz.shouldBlock = true;
            quiz.currentPageNumber = PageNumber(quizPage);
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
            return quizPage;
        }

        /// <summary>Two pieces of information, each opened by its button (ShowInfoController): the way on opens once both were read.</summary>
        static RectTransform InfoPage(RectTransform page)
        {
            var info = Add<ShowInfoController>("info", page);
            info.shouldBlock = true;
            info.currentPageNumber = PageNumber(page);
            info.minClicksNeedB4Proceed = 2;
            info.defaultObjIndex = -1;
            var objects = new List<ShowInfoObject>();
            for (int i = 0; i < 2; i++)
            {
                InfoButton(page, info, i);
                var obj = Add<ShowInfoObject>("info" + (i + 1), info.transform);
                obj.animateObjs = new[] { Label(obj.transform, "LESSON_INFO" + (i + 1)).gameObject };
                objects.Add(obj);
            }
            info.allInfoObj = objects.ToArray();
            return page;
        }

        static void InfoButton(RectTransform page, ShowInfoController info, int index)
            => Button<Button>("infoButton" + (index + 1), page, "LESSON_INFO_BUTTON" + (index + 1), () => info.showInfoExclusive(index));

        /// <summary>Three drinks to put in order with up and down buttons (UserSortingHelper); each one placed shows its tick.</summary>
        static RectTransform SortingPage(RectTransform page)
        {
            Label(page, "LESSON_SORT_QUESTION");
            var sorting = SceneBuilder.Create("sorting", page, typeof(UserSortingHelper), typeof(CanvasGroup)).GetComponent<UserSortingHelper>();
            sorting.shouldBlock = true;
            sorting.currentPageNumber = PageNumber(page);
            sorting.canvasGroup = sorting.GetComponent<CanvasGroup>();
            var items = new List<UserSortingObject>();
            foreach (var (target, current) in new[] { (0, 1), (1, 2), (2, 0) })
            {
                var item = Add<UserSortingObject>("item" + (target + 1), sorting.transform);
                item.targetIndex = target;
                item.currentIndex = current;
                item.transform.localPosition = new Vector3(0, -100 * current, 0);
                Label(item.transform, "LESSON_SORT_ITEM" + (target + 1));
                SortingButtons(sorting, item);
                items.Add(item);
            }
            sorting.userSortingObjects = items.ToArray();
            sorting.allCorrectMessage = SceneBuilder.Create("allCorrect", sorting.transform);
            Label(sorting.allCorrectMessage.transform, "LESSON_SORT_DONE");
            return page;
        }

        static void SortingButtons(UserSortingHelper sorting, UserSortingObject item)
        {
            item.upButton = Button<Button>("upButton", item.transform, "LESSON_UP", () => sorting.moveUp(item)).gameObject;
            item.downButton = Button<Button>("downButton", item.transform, "LESSON_DOWN", () => sorting.moveDown(item)).gameObject;
        }

        /// <summary>Two foods to drag onto their groups (DragNDropHelper): one dropped on the wrong group springs back.</summary>
        static RectTransform DragPage(RectTransform page)
        {
            Label(page, "LESSON_DRAG_QUESTION");
            var helper = Add<DragNDropHelper>("dragNDrop", page);
            helper.shouldBlock = true;
            helper.currentPageNumber = PageNumber(page);
            var pools = new List<DroppableObject>();
            foreach (var (pool, x) in new[] { (l2DragNDropChoices.PoolA, 300f), (l2DragNDropChoices.PoolB, 600f) })
            {
                var drop = Add<DroppableObject>(pool == l2DragNDropChoices.PoolA ? "vegetables" : "protein", helper.transform);
                drop.transform.localPosition = new Vector3(x, 0, 0);
                drop.pool = pool;
                Label(drop.transform, pool == l2DragNDropChoices.PoolA ? "LESSON_DRAG_POOLA" : "LESSON_DRAG_POOLB");
                drop.XOverXCorrect = Add<Text>("placed", drop.transform);
                pools.Add(drop);
            }
            var foods = new List<DraggableObject>();
            foreach (var (key, pool) in new[] { ("LESSON_DRAG_ITEM1", l2DragNDropChoices.PoolA), ("LESSON_DRAG_ITEM2", l2DragNDropChoices.PoolB) })
            {
                var food = SceneBuilder.Create(key == "LESSON_DRAG_ITEM1" ? "broccoli" : "chicken", helper.transform, typeof(EventTrigger), typeof(DraggableObject)).GetComponent<DraggableObject>();
                food.correctAnswer = pool;
                Label(food.transform, key);
                var trigger = food.GetComponent<EventTrigger>();
                foreach (var (type, handler) in new (EventTriggerType, UnityAction<BaseEventData>)[] { (EventTriggerType.BeginDrag, food.OnBeginDrag), (EventTriggerType.Drag, food.OnDrag), (EventTriggerType.EndDrag, food.OnEndDrag) })
                {
                    var entry = new EventTrigger.Entry { eventID = type };
                    entry.callback.AddListener(handler);
                    trigger.triggers.Add(entry);
                }
                foods.Add(food);
            }
            helper.draggableObjects = foods.ToArray();
            helper.droppableObjects = pools.ToArray();
            return page;
        }
    }
}
