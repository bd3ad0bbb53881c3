using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TaldeDor;

/// <summary>
/// The first panel of a camera scene: once the native side grants the camera permission it
/// shows the camera's picture; the user takes a photo (takePhoto) or picks one from the photo
/// album (pickPhotoFromAlbum), and the panel's action is done with that photo.
/// </summary>
public class CameraPreviewPanelController : BasePanelController
{
    public RawImage previewImage;

    private WebCamTexture webCamTexture;
    private Texture2D _photo;

    public Texture2D photo
    {
        get
        {
            return _photo;
        }
    }

    public override Sequence showPanel(BasePanelController fromPanel)
    {
        // The camera starts only from this callback and only without an error. On denial the
        // preview stays empty, and takePhoto returns with no photo because webCamTexture stays
        // null.
        NativePlugin.I.checkCameraPermission((content, hasError) =>
        {
            Debug.Log("camera permission: " + content);
            if (!hasError)
            {
                startCamera();
            }
        });

        Sequence seq = DOTween.Sequence();
        seq.Insert(0, GetComponent<RectTransform>().DOLocalMoveX(0, 0.5f));
        return seq;
    }

    public override Sequence leavePanel(BasePanelController toPanel, bool isForward)
    {
        stopCamera();

        Sequence seq = DOTween.Sequence();
        RectTransform panelRect = transform.parent.GetComponent<RectTransform>();
        // A forward move slides the panel left by the parent's width; a backward move slides it
        // right.
        seq.Insert(0, GetComponent<RectTransform>().DOLocalMoveX(isForward ? -panelRect.rect.width : panelRect.rect.width, 0.5f));
        return seq;
    }

    public void takePhoto()
    {
        if (webCamTexture == null)
        {
            return;
        }

        // The current frame is copied into a texture this panel owns, so the photo does not depend
        // on the camera texture that stopCamera drops.
        Texture2D snapshot = new Texture2D(webCamTexture.width, webCamTexture.height);
        snapshot.SetPixels32(webCamTexture.GetPixels32());
        snapshot.Apply();
        didGetPhoto(snapshot);
    }

    public void pickPhotoFromAlbum()
    {
        NativePlugin.I.showAlbumPicker((path, hasError) =>
        {
            if (hasError)
            {
                Debug.Log("album picker: " + path);
                return;
            }

            // LoadImage resizes the texture to the image file, so the 2x2 size does not last.
            Texture2D picked = new Texture2D(2, 2);
            picked.LoadImage(File.ReadAllBytes(path));
            didGetPhoto(picked);
        });
    }

    private void didGetPhoto(Texture2D picture)
    {
        // The panel owns the photo. The previous one is destroyed here and in OnDestroy, and any
        // RawImage that was given it then points at a destroyed texture.
        if (_photo != null) Destroy(_photo);
        _photo = picture;
        fireOnActionDoneEvent();
    }

    private void startCamera()
    {
        // Repeated showPanel calls reuse the running camera instead of opening another one.
        if (webCamTexture == null)
        {
            webCamTexture = new WebCamTexture();
            previewImage.texture = webCamTexture;
            webCamTexture.Play();
        }
    }

    private void stopCamera()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
            // Clearing the field makes takePhoto do nothing until the next showPanel starts a new
            // camera.
            webCamTexture = null;
        }
    }

    public override void OnDestroy()
    {
        stopCamera();
        if (_photo != null) Destroy(_photo);
    }
}
