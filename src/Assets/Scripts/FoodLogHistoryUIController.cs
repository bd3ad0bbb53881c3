/*
 * Binds one food log to a list item, showing its title, comment count, date, calories, star
 * rating, picture and a red unread marker. reloadFoodLogData fills the view. It runs from Start
 * with a log already set through the foodLog property, or can be called directly with a new log
 * and an optional picture. The buttons delete the log after a confirmation dialog, open the detail
 * scene for it and mark it read, or share it with the loaded picture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TaldeDor;

public class FoodLogHistoryUIController : MonoBehaviour
{
    public Text title;
    public ImageLoader imageLoader;

    FoodLog log;
    public Transform starContainers;
    public Text caloriesText;
    public Text commentCntText;
    public Text timeLabel;

    public GameObject redDot;

    /// <summary>
    /// Set only when the picture is downloaded by URL or assigned through the Texture property;
    /// sharing uses it, so it stays null until then.
    /// </summary>
    Texture2D texture;

    public FoodLog foodLog
    {
        get
        {
            return log;
        }
        set
        {
            log = value;
        }
    }

    public Texture2D Texture {
        get {
            return texture;
        }
        set {
            texture = value;
        }
    }
    // Use this for initialization
    void Start()
    {
        reloadFoodLogData();
    }

    /// <summary>
    /// Passing a log replaces the stored one; passing none redraws the stored log, and with no log
    /// at all nothing happens.
    /// </summary>
    public void reloadFoodLogData(FoodLog theFoodlog = null, Texture2D image = null)
    {
        if(theFoodlog != null) {
            log = theFoodlog;
        }
        if(log == null) return;

        Debug.Log("foodlog title: " + log.title +
            ", red dot hasUpdated: " + log.hasUpdated +
            " has closed: " + log.isClosed);
        if(redDot != null) {
            // The red dot marks a closed log with an update the user hasn't opened yet.
            redDot.SetActive(log.hasUpdated && log.isClosed);
        } else {
            Debug.Log("foodlog red dot is null");
        }

        title.text = log.title;
        if(commentCntText != null) {
            commentCntText.text = log.comments.Count.ToString();
        }
        if (GetComponent<CustomButton>() != null)
        {
            GetComponent<CustomButton>().touchScale = 1f;
        }
        if(timeLabel != null) {
            timeLabel.text = log.createDate.ToString("dddd, dd MMM yyyy",LocalizationManager.I.currentCulture);
        }
        // Without a given image, the picture is fetched from the log's URL and kept in texture
        // only on success; a given image is displayed but not stored in texture.
        if (image == null)
        {
            imageLoader.load(log.pictureUrl, true, (bool success, Texture2D responseTexture) => {
                if (success)
                {
                    texture = responseTexture;
                }
            });
        }
        else
        {
            imageLoader.load(image);
        }
        
        caloriesText.text = log.calories + " " + LocalizationManager.I.getVal("kcal");

        if (log.rate > 0)
        {
            starContainers.gameObject.SetActive(true);
            Image[] imgs = starContainers.GetComponentsInChildren<Image>();
            for (var i = 0; i < imgs.Length; i++)
            {
                // Colors the first rate stars and leaves the rest white, e.g. a rate of 3 with
                // five star images colors three.
                imgs[i].color = i < log.rate ? new Color(254f / 255, 209f / 255, 89f / 255, 1f) : Color.white;
            }
        }
        else
        {
            starContainers.gameObject.SetActive(false);
        }
    }

    public void deleteButtonDidPressed()
    {
        Debug.Log("delete button did pressed (food log id): " + log.foodLogId);

        try
        {
            NativePlugin.I.showAlertDialog("", LocalizationManager.I.getVal("areYouSureDeleteFoodLog"), LocalizationManager.I.getVal("cancel"), LocalizationManager.I.getVal("confirm"), (string buttonPressed, bool isError) =>
            {
                Debug.Log("deleteButtonDidPressed result: " + buttonPressed);
                // The dialog reports the label of the pressed button, so confirmation is detected
                // by comparing it with the localized confirm text.
                if (LocalizationManager.I.getVal("confirm").Equals(buttonPressed))
                {
                    FoodLogManager.I.deleteFoodLog(foodLog.foodLogId, (bool success, string errMsg) =>
                    {
                        if (success)
                        {
                            // The log is dropped from the local cache only after the server
                            // deletes it; on failure errMsg is used as a localization key for the
                            // alert.
                            FoodLogManager.I.removeFoodLogFromCache(foodLog, true);
                        }
                        else
                        {
                            NativePlugin.I.showAlertDialog("", LocalizationManager.I.getVal(errMsg), null, LocalizationManager.I.getVal("confirm"), null);
                        }
                    });
                }
            });
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message + "," + ex.StackTrace);
        }
    }

    /// <summary>
    /// The red dot is hidden at once, while hasUpdated is cleared only after the server accepts the
    /// read mark. The log is passed to the detail scene through a static field before that scene is
    /// loaded additively on top of the current one.
    /// </summary>
    public void didClickForDetails()
    {
        if (redDot != null)
        {
            redDot.SetActive(false);
        }
        if (log.hasUpdated && log.isClosed)
        {
            Debug.LogError("log.foodLogId: " + log.foodLogId);
            FoodLogManager.I.setFoodLogRead(log.foodLogId, (bool success, string response) => 
            {
                if (success)
                {
                    log.hasUpdated = false;
                }
                AlreDex.Logger.Log("setFoodLogRead success: " + success + " response: " + response, AlreDex.LogLevel.Info);
            });
        }

        
        FoodDetailSceneManager.showingFoodLog = foodLog;

        SceneManager.LoadSceneAsync("FoodDetailScene", LoadSceneMode.Additive);
    }

    public void OnShareButtonClicked() {
        SocialSharingController.I.SocialShareFoodLog(log, texture);
    }
}
