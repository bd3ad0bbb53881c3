/*
 * Keeps an in-memory list of food log entries loaded from the Alvedex host and notifies listeners
 * through FoodLogDidLoaded whenever that list is loaded or an entry is removed from it. Init first
 * reads tag definitions from a resource text file, so that GetFoodLog can map each entry's tag ids
 * onto them; an id missing from those definitions is skipped with a warning. Submitting an entry
 * with a JPEG image, commenting, marking read and deleting each pass the caller's callback
 * straight to API.I.
 */
using System;
using System.Collections.Generic;
using BestHTTP.Forms;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;
using UnityEngine;
using BestHTTP.Authentication;

public class FoodLogManager : Singleton<FoodLogManager>
{
    /// <summary>
    /// Arguments are success, error message and the current list; on failure the list is null.
    /// </summary>
    public event Action<bool, string, System.Collections.Generic.List<FoodLog>> FoodLogDidLoaded;
    /// <summary>
    /// Null until the first successful load; each load replaces the whole list.
    /// </summary>
    private List<FoodLog> _foodLogs;

    /// <summary>
    /// Filled once by loadTag from the resource file; Add throws for a key already present, which
    /// loadTag's catch turns into a logged error.
    /// </summary>
    public Dictionary<string, FoodLog.Tag> tagsDefinition = new Dictionary<string, FoodLog.Tag>();

    public List<FoodLog> lastLoadedFoodlog
    {
        get { return _foodLogs; }
    }

    /// <summary>
    /// Counts entries that are both updated and closed; returns 0 and logs when nothing has been
    /// loaded yet.
    /// </summary>
    public int getUpdatedFoodlogCount()
    {
        int count = 0;
        if (lastLoadedFoodlog != null)
        {
            foreach (var foodlog in Singleton<FoodLogManager>.I.lastLoadedFoodlog)
            {
                if (foodlog.hasUpdated && foodlog.isClosed)
                    count++;
            }
        }
        else
        {
            AlreDex.Logger.Log("getUpdatedFoodlogCount fail, lastLoadedFoodlog is null", AlreDex.LogLevel.Debug);
        }
        return count;
    }

    /// <summary>
    /// Removes the entry using the list's own equality and, when fireOnLoadEvent is true and
    /// listeners exist, re-raises FoodLogDidLoaded with the shortened list.
    /// </summary>
    public bool removeFoodLogFromCache(FoodLog foodlog, bool fireOnLoadEvent = true)
    {
        if (_foodLogs != null && _foodLogs.Contains(foodlog))
        {
            _foodLogs.Remove(foodlog);
            if (FoodLogDidLoaded != null)
            {
                if (fireOnLoadEvent)
                    FoodLogDidLoaded(true, null, lastLoadedFoodlog);
            }
        }
        return false;
    }

    /// <summary>
    /// Tags are loaded during initialization so they exist before any GetFoodLog reply is parsed.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        loadTag();
    }

    /// <summary>
    /// Expects {"tags": {id: {text, backgroundColor, textColor}}}; missing fields become empty
    /// strings, and a missing file or bad JSON leaves the definitions empty with an error logged.
    /// </summary>
    void loadTag()
    {
        TextAsset file = Resources.Load("FoodLogTags", typeof(TextAsset)) as TextAsset;
        if (file == null)
        {
            Debug.LogError("FoodLogTags.txt  not found in resources folder");
            return;
        }
        try
        {
            JSONObject data = new JSONObject(file.text);
            if (data.GetField("tags") != null)
            {
                var keys = data.GetField("tags").keys;
                foreach (var key in keys)
                {
                    var tagObject = data.GetField("tags").GetField(key);
                    FoodLog.Tag tag = new FoodLog.Tag();
                    tag.id = key;
                    tagObject.GetField(out tag.textKey, "text", string.Empty);
                    tagObject.GetField(out tag.backgroundColorInHex, "backgroundColor", string.Empty);
                    tagObject.GetField(out tag.textColorInHex, "textColor", string.Empty);
                    tagsDefinition.Add(key, tag);
                }
            }
        }
        catch (Exception exp)
        {
            Debug.LogError("error while reading foodlogtags.txt: " + exp.Message + " : " + exp.StackTrace);
        }
    }

    /// <summary>
    /// Fetches up to 10000 history entries grouped by day: each group has a date and a data list of
    /// entries, and every entry is turned into a FoodLog carrying that group's date.
    /// </summary>
    public void GetFoodLog()
    {
        Debug.Log("get Food log");
        API.I.getRequest(new APICallback((bool success, string msg) =>
        {
            if (success)
            {
                try
                {
                    JSONObject result = new JSONObject(msg);
                    // The list is replaced before parsing, so an exception part-way leaves a
                    // partial list in the cache while listeners receive failure and null.
                    _foodLogs = new List<FoodLog>();
                    if (result.GetField("data") != null)
                    {
                        var list = result.GetField("data").list;
                        foreach (var item in list)
                        {
                            string date = null;
                            item.GetField(ref date, "date");


                            var foodslogs = item.GetField("data").list;
                            foreach (var food in foodslogs)
                            {
                                FoodLog foodLog = new FoodLog();
                                foodLog.displayDate = date;

                                string createDate = null;
                                // createDate is Unix seconds sent as a string; a non-numeric value
                                // makes long.Parse throw and fails the whole load.
                                food.GetField(out createDate, "createDate", null);
                                if (createDate != null)
                                {
                                    DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                                    foodLog.createDate = dateTime.AddSeconds(long.Parse(createDate)).ToLocalTime();
                                }

                                food.GetField(ref foodLog.foodLogId, "foodLogId");

                                // Calories are marked as present for every entry, whether or not
                                // the field exists.
                                foodLog.hasCalories = true;
                                food.GetField(ref foodLog.calories, "calories");

                                foodLog.hasUpdated = false;
                                food.GetField(ref foodLog.hasUpdated, "hasUpdated");
                                foodLog.isClosed = false;
                                food.GetField(ref foodLog.isClosed, "isClosed");
                                string rateStr = null;
                                food.GetField(ref rateStr, "rate", null);
                                // A rate field marks the entry as rated; without it hasRating
                                // stays false.
                                if (rateStr != null)
                                {
                                    foodLog.rate = float.Parse(rateStr);
                                    foodLog.hasRating = true;
                                }
                                else
                                {
                                    foodLog.hasRating = false;
                                }
                                // parse image
                                string imageUrl = null;
                                food.GetField(ref imageUrl, "pictureUrl", null);
                                if (imageUrl != null)
                                    foodLog.pictureUrl = new System.Uri(imageUrl.Replace("\\/", "/") + string.Format("?serviceAccount={0}&uid={1}&tokenId={2}", User.I.serviceAccount, User.I.uid, User.I.tokenId));

                                // parse title
                                food.GetField(ref foodLog.title, "bld");
                                // The title comes from the bld field and is passed through
                                // UnicodeToString.
                                foodLog.title = AlreDex.Helper.UnicodeToString(foodLog.title);


                                // parse comment from coach
                                try
                                {
                                    if (food.GetField("comments") != null)
                                    {
                                        List<JSONObject> comments = food.GetField("comments").list;
                                        if (comments != null)
                                        {
                                            foreach (var comment in comments)
                                            {
                                                // Each comment object wraps its data under a single
                                                // key, so the value of its first key is read.
                                                if (comment.keys != null && comment.keys.Count >= 1)
                                                {
                                                    var commentData = comment.GetField(comment.keys[0]);
                                                    FoodLog.Comment customerCmt = new FoodLog.Comment();
                                                    commentData.GetField(ref customerCmt.comment, "comment");
                                                    // Turns the two characters backslash and n into a
                                                    // real line break before Unicode conversion.
                                                    customerCmt.comment = customerCmt.comment.Replace("\\n", "\n");
                                                    customerCmt.comment = AlreDex.Helper.UnicodeToString(customerCmt.comment);

                                                    commentData.GetField(ref customerCmt.nickname, "nickname");
                                                    imageUrl = null;
                                                    commentData.GetField(ref imageUrl, "profileImage");
                                                    if (imageUrl != null)
                                                        customerCmt.profileImageUrl = new System.Uri(imageUrl.Replace("\\/", "/") + string.Format("?serviceAccount={0}&uid={1}&tokenId={2}", User.I.serviceAccount, User.I.uid, User.I.tokenId));
                                                    commentData.GetField(ref customerCmt.serviceAccount, "serviceAccount");
                                                    foodLog.comments.Add(customerCmt);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception exp)
                                {
                                    Debug.LogError(exp.Message + ", " + exp.StackTrace);
                                }

                                // parse tag 
                                if (food.HasField("tags"))
                                {
                                    List<JSONObject> tags = food.GetField("tags").list;
                                    foreach (var tag in tags)
                                    {
                                        // ToString yields the quoted JSON text, e.g. "veg" with
                                        // quotes, so the quotes are stripped before the definition
                                        // lookup.
                                        string tagStr = tag.ToString().Replace("\"", string.Empty);
                                        if (!string.IsNullOrEmpty(tagStr))
                                        {
                                            if (tagsDefinition.ContainsKey(tagStr))
                                            {
                                                foodLog.tags.Add(tagsDefinition[tagStr]);
                                            }
                                            else
                                            {
                                                Debug.LogWarning("tag " + tagStr + " not found in the tag definition file");
                                            }
                                        }
                                    }
                                }

                                _foodLogs.Add(foodLog);
                            }

                        }
                    }
                    else
                    {
                        // A reply without data is treated as an empty history, not an error.
                        _foodLogs = new List<FoodLog>();
                    }
                    if (FoodLogDidLoaded != null)
                        FoodLogDidLoaded(true, null, lastLoadedFoodlog);
                }
                catch (Exception exp)
                {
                    Debug.Log("error: " + exp.StackTrace);
                    if (FoodLogDidLoaded != null)
                        FoodLogDidLoaded(false, exp.Message, null);
                }
            }
            else
            {
                if (FoodLogDidLoaded != null)
                    FoodLogDidLoaded(false, msg, null);
            }
        }), "FoodLog?action=history&limit=10000", APIHost.Alvedex);
    }
    /// <summary>
    /// Encodes the texture as JPEG and posts it with the title as a multipart form; a null image is
    /// only logged and the callback is never called.
    /// </summary>
    public void SubmitFoodLog(string foodTitle, Texture2D image, APICallback callback)
    {
        if (image == null)
        {
            Debug.LogError("cannot upload null image");
            return;
        }
        byte[] imageData = image.EncodeToJPG();
        SubmitFoodLogParam param = new SubmitFoodLogParam();
        param.binaryData = imageData;
        param.foodTitle = foodTitle;
        API.I.postRequest(callback, "FoodLog", param, APIHost.Alvedex, null, HTTPFormUsage.Multipart);
    }

    /// <summary>
    /// A null entry is reported to the callback as failure without any request.
    /// </summary>
    public void submitFoodLogComment(FoodLog foodlog, string comment, APICallback callback)
    {
        if (foodlog == null)
        {
            if (callback != null)
                callback(false, "parameter is empty");
            return;
        }
        SubmitFoodlogCommentParam param = new SubmitFoodlogCommentParam();
        param.comment = comment;
        param.foodLogId = foodlog.foodLogId;
        API.I.postRequest(callback, "FoodLogComment", param, APIHost.Alvedex, null, HTTPFormUsage.UrlEncoded);
    }
    /// <summary>
    /// Marks an entry read with a PUT carrying its id; the result goes to the caller's callback.
    /// </summary>
    public void setFoodLogRead(int foodlogId, APICallback callback)
    {
        SetFoodlogReadParam param = new SetFoodlogReadParam();
        param.id = foodlogId;
        API.I.putRequest(callback, "FoodLog", param, APIHost.Alvedex);
    }

    /// <summary>
    /// Deletes by id on the server only; the cached list is left unchanged, so
    /// removeFoodLogFromCache has to be called separately.
    /// </summary>
    public void deleteFoodLog(int foodlogId, APICallback callback)
    {
        FoodLogParam param = new FoodLogParam();
        param.foodLogId = foodlogId;
        API.I.deleteRequest(callback, "FoodLog", param, APIHost.Alvedex);
    }
    void saveFoodLogHistroy()
    {
    }
}
