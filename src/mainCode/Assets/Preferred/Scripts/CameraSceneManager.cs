using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Scene manager of a camera scene (FoodLogCameraScene, SelfieScene). Its first panel, a
/// CameraPreviewPanelController, takes a photo with the camera or picks one from the album;
/// the next panel shows that photo to submit it. When the last panel is done, or back is
/// pressed on the first one, the scene is unloaded.
/// </summary>
public class CameraSceneManager : BaseSceneManager
{
    protected override void onPanelWillChange(int fromIndex, int toIndex, Sequence seq)
    {
        base.onPanelWillChange(fromIndex, toIndex, seq);

        // A negative fromIndex has no panel to read, so it is skipped.
        if (fromIndex >= 0 && panelControllers[fromIndex] is CameraPreviewPanelController)
        {
            // The submit panel gets the same texture, not a copy. The preview panel still destroys
            // it on the next photo or in OnDestroy.
            Texture2D photo = ((CameraPreviewPanelController)panelControllers[fromIndex]).photo;
            BasePanelController toPanel = panelControllers[toIndex];
            if (toPanel is SubmitFoodLogPanelController)
            {
                ((SubmitFoodLogPanelController)toPanel).rawImage.texture = photo;
            }
            else if (toPanel is SubmitProfilePicPanelController)
            {
                ((SubmitProfilePicPanelController)toPanel).rawImage.texture = photo;
            }
        }
    }

    protected override void onPanelActionDone()
    {
        // Only the last panel's action unloads the scene; earlier panels advance as the base class
        // does.
        if (activePanelIndex < panelControllers.Count - 1)
        {
            base.onPanelActionDone();
        }
        else
        {
            SceneManager.UnloadSceneAsync(gameObject.scene.name);
        }
    }

    public override void backClicked()
    {
        // The manager passes its own scene's name, so one class serves every camera scene.
        backClicked(gameObject.scene.name);
    }
}
