/*
 * Builds a share image for a food log, a step count or an achievement and hands it to the native
 * share sheet. Each public entry shows a loading overlay, activates only the matching template,
 * arms a timeout that hides the overlay, and starts a coroutine that fills the template at the end
 * of the frame. SocialShare then waits another frame, copies shareTexture into a PNG and passes it
 * to NativePlugin. Its callback cancels the timeout and hides the overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TaldeDor;
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class SocialSharingController : Singleton<SocialSharingController>
{
    public GameObject foodLogShareImage;
    public GameObject stepsShareImage;
    public GameObject achievementShareImage;
    /// <summary>
    /// Overlay shown while an image is built and shared. It is hidden by the share callback or
    /// after noCallbackTimeout seconds, whichever comes first.
    /// </summary>
    public GameObject loadingCanvas;

    public FoodLogHistoryUIController foodLogHistoryController;

    /// <summary>
    /// Render target the templates draw into. Its pixels become the shared PNG.
    /// </summary>
    public RenderTexture shareTexture;

    [Space(10)]
    [Header("Steps objects")]
    public Text dateText;
    public ExerciseFood exerciseFood;
    public Text stepsCountText;


    [Space(10)]
    [Header("achievement objects")]
    public Text rankText;
    public Text pointsText;
    public RawImage profilePicRawImage;
    public Text name;

    /// <summary>
    /// Seconds to wait for the native callback before hiding the overlay.
    /// </summary>
    private float noCallbackTimeout = 5.0f;


    private void hideAll()
    {
        // Hiding every template first lets the entry methods show just the one being shared in the
        // rendered image.
        foodLogShareImage.SetActive(false);
        stepsShareImage.SetActive(false);
        achievementShareImage.SetActive(false);
    }

    private void Start()
    {
        loadingCanvas.SetActive(false);
    }

    public void SocialShareFoodLog(FoodLog foodLogToShare, Texture2D textureToShare)
    {
        loadingCanvas.SetActive(true);
        hideAll();
        foodLogShareImage.SetActive(true);
        // The timeout is scheduled by method name, so this string must match loadingPanelTimeout.
        Invoke("loadingPanelTimeout", noCallbackTimeout);
        StartCoroutine(BuildNShareFoodlogImage(foodLogToShare, textureToShare));
    }

    public void SocialShareSteps(ExerciseFood exerciseFoodToShare, string stepsCount)
    {
        loadingCanvas.SetActive(true);
        hideAll();
        stepsShareImage.SetActive(true);
        Invoke("loadingPanelTimeout", noCallbackTimeout);
        StartCoroutine(BuildNShareStepsImage(exerciseFoodToShare, stepsCount));
    }

    public void SocialShareAchievement(string rank, string points, Texture2D profilePic)
    {
        loadingCanvas.SetActive(true);
        hideAll();
        achievementShareImage.SetActive(true);
        Invoke("loadingPanelTimeout", noCallbackTimeout);
        StartCoroutine(BuildNShareAchievementImage(rank, points, profilePic));
    }

    private IEnumerator BuildNShareFoodlogImage(FoodLog foodLogToShare, Texture2D textureToShare)
    {
        yield return new WaitForEndOfFrame();
        // The history controller fills the food log template, then a second coroutine captures it.
        foodLogHistoryController.reloadFoodLogData(foodLogToShare, textureToShare);
        StartCoroutine(SocialShare());
    }

    private IEnumerator BuildNShareStepsImage(ExerciseFood exerciseFoodToShare, string stepsCount)
    {
        yield return new WaitForEndOfFrame();
        dateText.text = LocalizationManager.I.getVal("today") + ", " + DateTime.Today.ToString("d MMM yyyy", LocalizationManager.I.currentCulture);
        // Sprite and texts are copied into this controller's own ExerciseFood, so the source
        // object stays where it is.
        exerciseFood.img.sprite = exerciseFoodToShare.img.sprite;
        exerciseFood.unitCountText.text = exerciseFoodToShare.unitCountText.text;
        exerciseFood.kcalCountText.text = exerciseFoodToShare.kcalCountText.text;
        stepsCountText.text = stepsCount;
        StartCoroutine(SocialShare());
    }

    private IEnumerator BuildNShareAchievementImage(string rank, string points, Texture2D profilePic)
    {
        yield return new WaitForEndOfFrame();
        rankText.text = rank;
        pointsText.text = points;
        profilePicRawImage.texture = profilePic;
        name.text = User.I.firstname + " " + User.I.lastname;
        StartCoroutine(SocialShare());
    }

    private void loadingPanelTimeout()
    {
        loadingCanvas.SetActive(false);
        Debug.Log("loadingCanvas2 active: " + loadingCanvas.activeSelf);
        Debug.Log("SocialShareFoodLog loadingPanelTimeout");
    }

    private IEnumerator SocialShare()
    {
        // Waiting again lets the filled template render into shareTexture before it is read.
        yield return new WaitForEndOfFrame();
        Texture2D myTexture2D = new Texture2D(shareTexture.width, shareTexture.height);
        // ReadPixels reads from RenderTexture.active, so shareTexture is made active first. The
        // Texture2D matches its size so the whole image is copied.
        RenderTexture.active = shareTexture;
        myTexture2D.ReadPixels(new Rect(0, 0, shareTexture.width, shareTexture.height), 0, 0);
        myTexture2D.Apply();
        byte[] img2Post = myTexture2D.EncodeToPNG();
        // The callback runs on success and on error alike. CancelInvoke drops every pending
        // timeout, including those armed by earlier calls, before the overlay is hidden.
        NativePlugin.I.ShareImage2SocialMedia(img2Post, string.Empty, (msg, hasError) =>
        {
            CancelInvoke("loadingPanelTimeout");
            Debug.Log("FoodLogHistoryUIController shareButtonDidClicked, hasError: " + hasError + " msg: " + msg);
            loadingCanvas.SetActive(false);
            Debug.Log("loadingCanvas3 active: " + loadingCanvas.activeSelf);


        });
    }
}
