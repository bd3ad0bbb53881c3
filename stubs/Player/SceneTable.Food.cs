// The player's scene table, food logging: FoodLogCameraScene, FoodDetailScene, FoodHistoryScene, ViewInsightsScene.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>A food-log card (FoodLogHistoryUIController): title, photo, kcal, five stars, comment count, red dot.</summary>
        static FoodLogHistoryUIController FoodLogCard(GameObject card)
        {
            // Builds the food-logging scenes and their card and day-title prefabs in code, where
            // the Unity player would load saved scene and prefab assets; the history list and the
            // insights detail panel both take their cards from one builder.
            var ui = card.GetComponent<FoodLogHistoryUIController>();
            ui.imageLoader = Add<ImageLoader>("photo", card.transform);
            ui.starContainers = SceneBuilder.Create("stars", card.transform).transform;
            for (int i = 1; i <= 5; i++) SceneBuilder.Create("star" + i, ui.starContainers, typeof(Image));
            return ui;
        }

        /// <summary>A card of a list: tapping it opens the meal's detail; its delete button asks to delete the meal.</summary>
        static GameObject FoodLogCardPrefab()
        {
            var card = FoodLogCard(SceneBuilder.Prefab("FoodLogCard", typeof(FoodLogHistoryUIController), typeof(CustomButton)));
            card.GetComponent<CustomButton>().onClick.AddListener(card.didClickForDetails);
            Button<Button>("deleteButton", card.transform, "delete", card.deleteButtonDidPressed);
            return card.gameObject;
        }

        /// <summary>A day header of a food-log list: its Text is set by the code.</summary>
        static GameObject FoodLogDayTitlePrefab()
        {
            var title = SceneBuilder.Prefab("FoodLogDayTitle");
            SceneBuilder.Create("Text", title.transform, typeof(Text));
            return title;
        }

        [Scene]
        void FoodLogCameraScene()
        {
            var canvas = Canvas();
            var manager = Add<CameraSceneManager>("FoodLogCameraSceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);

            var preview = Add<CameraPreviewPanelController>("CameraPreviewPanel", manager.transform);
            Button<CustomButton>("takePhotoButton", preview.transform, "takePhoto", preview.takePhoto);
            Button<CustomButton>("albumButton", preview.transform, "chooseFromAlbum", preview.pickPhotoFromAlbum);

            var submit = Add<SubmitFoodLogPanelController>("SubmitFoodLogPanel", manager.transform);
            submit.submitButton = Button<CustomButton>("submitButton", submit.transform, "submit", submit.submit);
            submit.errorMsg = Label(submit.transform, "cannotBeEmpty");
            submit.errorMsg.name = "errorMsg";

            manager.panelControllers = new System.Collections.Generic.List<BasePanelController> { preview, submit };
        }

        [Scene]
        void FoodDetailScene()
        {
            var canvas = Canvas();
            var manager = Add<FoodDetailSceneManager>("FoodDetailSceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.controller = FoodLogCard(SceneBuilder.Create("FoodLog", manager.transform, typeof(FoodLogHistoryUIController)));

            var delete = Button<CustomButton>("deleteButton", manager.transform, "delete", manager.deleteFoodLogButtonClicked);
            SceneBuilder.Create("Image", delete.transform, typeof(Image));
            manager.deleteLoadingAnimation = Add<LoadingAnimation>("deleteLoadingAnimation", delete.transform);

            var tags = Add<FoodDetailTagsPanelController>("TagsPanel", manager.transform);
            tags.tagPrefab = SceneBuilder.Prefab("FoodLogTag", typeof(Image));
            SceneBuilder.Create("Text", tags.tagPrefab.transform, typeof(Text));
            manager.tagsPanelController = tags;

            var chat = Add<FoodDetailChatPanelController>("ChatPanel", manager.transform);
            var comments = Add<FoodDetailCommentController>("Comments", chat.transform);
            comments.myCommentPrefab = SceneBuilder.Prefab("MyComment", typeof(CommentBox));
            comments.coachCommentPrefab = SceneBuilder.Prefab("CoachComment", typeof(CoachCommentBox), typeof(RawImage));
            comments.coachCommentPrefab.GetComponent<CoachCommentBox>().profileImageLoader = Add<ImageLoader>("profileImage", comments.coachCommentPrefab.transform);
            manager.commentController = comments;
            manager.commentInputField = Add<InputField>("commentInput", chat.transform);
            manager.sendButton = Button<CustomButton>("sendButton", chat.transform, "send", manager.sendButtonDidClick);

            manager.panelControllers = new System.Collections.Generic.List<BasePanelController> { chat };
        }

        [Scene]
        void FoodHistoryScene()
        {
            var canvas = Canvas();
            var manager = Add<FoodHistorySceneManager>("FoodHistorySceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.titleBarPrefab = FoodLogDayTitlePrefab();
            manager.foodLogPrefab = FoodLogCardPrefab();
        }

        [Scene]
        void ViewInsightsScene()
        {
            var canvas = Canvas();
            var manager = Add<ViewInsightsSceneManager>("ViewInsightsSceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.closeButton = Button<CustomButton>("closeButton", manager.transform, "close", manager.backClicked);

            var list = Add<ViewInsightsListPanelController>("ViewInsightsListPanel", manager.transform);
            list.content = Add<CanvasGroup>("content", list.transform);
            string[] labels = { "oneStar", "twoStars", "threeStars", "fourStars", "fiveStars" };
            for (int i = 1; i <= 5; i++)
            {
                int star = i;
                Button<CustomButton>("star" + i + "Button", list.content.transform, labels[i - 1], () => list.didClickStarButton(star));
            }

            var detail = Add<ViewInsightsDetailPanelController>("ViewInsightsDetailPanel", manager.transform);
            detail.titleBarPrefab = FoodLogDayTitlePrefab();
            detail.foodLogPrefab = FoodLogCardPrefab();
            detail.emptyContentText = Label(detail.transform, "noMealsWithThisRating");
            detail.emptyContentText.name = "emptyContentText";

            manager.panelControllers = new System.Collections.Generic.List<BasePanelController> { list, detail };
        }
    }
}
