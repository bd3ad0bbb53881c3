/*
 * Wraps the Validic organization REST calls the app uses to link this device to a Validic user,
 * list fitness trackers and read daily step counts. Each public method builds a URL from the
 * configured organization id and token and sends it through Singleton<API>. It then parses the
 * JSON reply into User.I state and reports (success, message) through the callback. The calls
 * depend on each other through that shared state: getValidicUserId or createUser set
 * User.I.ValidicUserId, getValidicAccessToken needs that id to fill User.I.ValidicUserAccessToken,
 * and getTrackerList needs the token to fill User.I.ValidicFitnessTrackers, whose unsync URLs can
 * feed disconnectTracker. Error replies hand the server's error text to the callback when it can
 * be extracted, otherwise null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;


/// <summary>
/// Holds no state besides the singleton instance; every result is written to User.I or returned
/// through the callback.
/// </summary>
public class ValidicManager : MonoBehaviour
{
	//This code below ensures there will always be this object when we need it. It's a singleton!
	private static ValidicManager _instance;
	/// <summary>
	/// Lazily creates the single instance on first access by adding the component to a new
	/// GameObject marked DontDestroyOnLoad, so the manager and its pending callbacks survive scene
	/// changes.
	/// </summary>
	public static ValidicManager I
	{
		get
		{
			if(_instance == null)
			{
				var go = new GameObject();
				DontDestroyOnLoad(go);
				go.name = "ValidicManager";
				_instance = go.AddComponent<ValidicManager>();
			}
			return _instance;
		}
	}

    /// <summary>
    /// Registers this device with Validic, using SystemInfo.deviceUniqueIdentifier as the uid, and
    /// on success stores the returned user id and access token in User.I. The callback gets (true,
    /// null) once an id is known, (false, error text) when an errors field can be read, and (false,
    /// null) otherwise.
    /// </summary>
    public void createUser(Action<bool, string> callback)
    {
        try
        {
            // The body is built by concatenation and comes out as {"user":{"uid":"<device id>"},
            // "access_token":"<org token>"}.
            string rawDataString =
            "{" +
            "\"user\":{\"uid\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}, " +
            "\"access_token\":\"" + Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationAccessToken + "\"" +
            "}";

            Debug.Log("createUser uid: " + SystemInfo.deviceUniqueIdentifier);

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            // Posts the raw body to the organization's users.json on the Validic host with a JSON
            // content type; the lambda runs when the API reports back.
            Singleton<API>.I.postRequestRawData(new APICallback((success, response) =>
            {
                Debug.Log("validic create user success: " + success);
                if (success)
                {
                    JSONObject  jsonObj = new JSONObject(response);
                    JSONObject resultJSON = jsonObj["user"];
                    // Only a reply whose user field is an object updates User.I; any other reply
                    // leaves the stored id as it was before the call.
                    if (resultJSON != null && resultJSON.keys != null)
                    {

                        // The same local is reused, first for _id and then for access_token.
                        string uId = string.Empty;
                        resultJSON.GetField(ref uId, "_id");
                        User.I.ValidicUserId = uId;
                        resultJSON.GetField(ref uId, "access_token");
                        User.I.ValidicUserAccessToken = uId;
                    }
                    // Success is judged by whether User.I.ValidicUserId is set after parsing, not
                    // by the request result alone.
                    if (User.I.ValidicUserId == null)
                    {
                        AlreDex.Logger.Log("createUser, " + response);
                        if (callback != null) callback(false, null);
                    }
                    else
                    {
                        if (callback != null) callback(true, null);
                    }
                }
                else
                {
                    // The failure body is parsed for an errors field; message stays equal to the
                    // raw response when that field is absent, and that equality tells the two
                    // cases apart below.
                    JSONObject jsonObj = new JSONObject(response);

                    string message = response;
                    if (jsonObj.HasField("errors"))
                    {
                        jsonObj.GetField(ref message, "errors");
                    }

                    AlreDex.Logger.Log("createUser, " + response);

                    if (callback != null)
                    {
                        // A message that differs from the raw response means errors text was
                        // extracted, so it goes to the caller; otherwise the caller gets null and
                        // only the log keeps the response.
                        if (!message.Equals(response))
                        {
                            callback(false, message);
                        }
                        else
                        {
                            AlreDex.Logger.Log("createUser, " + response);
                            callback(false, null);
                        }
                    }
                }
            }), "organizations/" + Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationId + "/users.json", APIHost.ValidicApi, rawDataString, headers);
        }
        catch (System.Exception ex)
        {
            // Exceptions thrown while reading configuration or issuing the request are logged and
            // reported as (false, exception message).
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            if (callback != null) callback(false, ex.Message);
        }
    }


    /// <summary>
    /// Looks up the Validic user already registered for this device by querying the organization's
    /// users with the device uid, and stores the first match's _id in User.I.ValidicUserId.
    /// </summary>
    public void getValidicUserId(Action<bool, string> callback)
    {
        try
        {
            var organizationAccessToken = Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationAccessToken;
            var deviceUID = SystemInfo.deviceUniqueIdentifier;
            // For example, the query becomes ?access_token=<org token>&uid=<device id>, appended
            // to users.json.
            var urlParam = "?access_token=" + organizationAccessToken + "&uid=" + deviceUID;

            Singleton<API>.I.getRequestValidic(new APICallback((success, response) =>
            {
                Debug.Log("getValidicUserId success: " + success + " response: " + response);
                if (success)
                {
                    JSONObject jsonObj = new JSONObject(response);

                    // If users is missing or not an array, User.I.ValidicUserId is left untouched,
                    // yet the call still reports success.
                    if(jsonObj.HasField("users") && jsonObj["users"].IsArray)
                    {
                        JSONObject users = jsonObj["users"];

                        if (users.list.Count > 0)
                        {
                            string uId = string.Empty;
                            users[0].GetField(ref uId, "_id");
                            // A null uId after the lookup aborts with (false, null) and leaves the
                            // stored id unchanged.
                            if (uId == null)
                            {
                                AlreDex.Logger.Log("getValidicUserId, " + response);
                                if (callback != null) callback(false, null);
                                return;
                            }
                            else
                            {
                                User.I.ValidicUserId = uId;
                            }    
                        }
                        else
                        {
                            // An empty users array clears the stored id but still reports success,
                            // so success with a null ValidicUserId means no user exists for this
                            // device yet.
                            User.I.ValidicUserId = null;
                        }
                    }
                    if (callback != null)  callback(true, null);
                }
                else
                {
                    JSONObject jsonObj = new JSONObject(response);

                    // Unlike the other calls, this error path reads a message field rather than
                    // errors.
                    string message = response;
                    if (jsonObj.HasField("message"))
                    {
                        jsonObj.GetField(ref message, "message");
                    }

                    AlreDex.Logger.Log("getValidicUserId, " + response);

                    if (callback != null)
                    {
                        if (!message.Equals(response))
                        {
                            callback(false, message);
                        }
                        else
                        {
                            AlreDex.Logger.Log("getValidicUserId, " + response);
                            callback(false, null);
                        }
                    }
                }
            }), "organizations/" + Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationId + "/users.json" + urlParam, APIHost.ValidicApi, null);
        }
        catch (System.Exception ex)
        {
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            if (callback != null) callback(false, ex.Message);
        }
    }

    /// <summary>
    /// Fetches a fresh user authentication token from the user's refresh_token endpoint. The URL
    /// embeds User.I.ValidicUserId, so getValidicUserId or createUser has to have set it first.
    /// </summary>
    public void getValidicAccessToken(Action<bool, string> callback)
    {
        try
        {
            var organizationAccessToken = Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationAccessToken;
            var urlParam = "?access_token=" + organizationAccessToken;

            Singleton<API>.I.getRequestValidic(new APICallback((success, response) =>
            {
                // The stored token is cleared before the reply is inspected, so every outcome
                // except a found authentication_token leaves User.I.ValidicUserAccessToken null.
                User.I.ValidicUserAccessToken = null;
                Debug.Log("getValidicAccessToken success: " + success);
                if (success)
                {
                    JSONObject jsonObj = new JSONObject(response);

                    if (jsonObj.HasField("user"))
                    {
                        JSONObject user = jsonObj["user"];
                        string uAccessToken = string.Empty;
                        // The token is read from user.authentication_token, and only a null value
                        // there is treated as failure.
                        user.GetField(ref uAccessToken, "authentication_token");
                        if (uAccessToken == null)
                        {
                            AlreDex.Logger.Log("getValidicAccessToken, " + response);
                            if (callback != null) callback(false, null);
                        }
                        else
                        {

                            User.I.ValidicUserAccessToken = uAccessToken;
                            if (callback != null) callback(true, null);
                        }
                    }
                    else
                    {
                        // A successful reply with no user object is reported as (false, null), and
                        // the token stays cleared.
                        AlreDex.Logger.Log("getValidicAccessToken, " + response);
                        if (callback != null) callback(false, null);
                    }


                }
                else
                {
                    JSONObject jsonObj = new JSONObject(response);

                    string message = response;
                    if (jsonObj.HasField("errors"))
                    {
                        jsonObj.GetField(ref message, "errors");
                    }

                    AlreDex.Logger.Log("getValidicAccessToken, " + response);

                    if (callback != null)
                    {
                        if (!message.Equals(response))
                        {
                            callback(false, message);
                        }
                        else
                        {
                            AlreDex.Logger.Log("getValidicAccessToken, " + response);
                            callback(false, null);
                        }
                    }
                }
            }), "organizations/" + Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationId + "/users/" + User.I.ValidicUserId + "/refresh_token.json" + urlParam, APIHost.ValidicApi, null);
        }
        catch (System.Exception ex)
        {
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            if (callback != null) callback(false, ex.Message);
        }
    }


    /// <summary>
    /// Fetches the organization's app list with both the organization token and this user's
    /// authentication token, then rebuilds User.I.ValidicFitnessTrackers from the apps array.
    /// User.I.ValidicUserAccessToken has to be filled first, by createUser or
    /// getValidicAccessToken.
    /// </summary>
    public void getTrackerList(Action<bool, string> callback)
    {
        try
        {
            string organizationAccessToken = Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationAccessToken;
            string userAccessToken = User.I.ValidicUserAccessToken;

            // The query becomes ?access_token=<org token>&authentication_token=<user token>; a
            // null user token concatenates as empty text.
            string urlParam = "?access_token=" + organizationAccessToken + "&authentication_token=" + userAccessToken;

            Singleton<API>.I.getRequestValidic(new APICallback((success, response) =>
            {
                Debug.Log("getTrackerList: " + success + " response: " + response);
                if (success)
                {

                        JSONObject jsonObj = new JSONObject(response);

                        if (jsonObj.HasField("apps") && jsonObj["apps"].IsArray)
                        {
                        // The list is cleared as soon as an apps array is seen, so it mirrors only
                        // this reply; an empty array leaves it empty and reports (false, null).
                        User.I.ValidicFitnessTrackers.Clear();

                        if (jsonObj["apps"].list.Count > 0)
                        {
                            foreach (JSONObject app in jsonObj["apps"].list)
                            {
                                ValidicTracker validicTracker = new ValidicTracker();

                                // convertValue is reset to null before each field, so a missing
                                // field yields null rather than the previous field's value.
                                string convertValue = null;
                                if (app.HasField("download_link"))
                                {
                                    app.GetField(ref convertValue, "download_link");
                                }
                                validicTracker.download_link = convertValue;

                                convertValue = null;
                                if (app.HasField("excerpt"))
                                {
                                    app.GetField(ref convertValue, "excerpt");
                                }
                                validicTracker.excerpt = convertValue;

                                convertValue = null;
                                if (app.HasField("extra_excerpt"))
                                {
                                    app.GetField(ref convertValue, "extra_excerpt");
                                }
                                validicTracker.extra_excerpt = convertValue;

                                convertValue = null;
                                if (app.HasField("first_sync"))
                                {
                                    app.GetField(ref convertValue, "first_sync");
                                }
                                // Dates are parsed only when present and not the literal text
                                // null; otherwise first_sync keeps the ValidicTracker default.
                                if (convertValue != null && !convertValue.Equals("null"))
                                {
                                    validicTracker.first_sync = System.Convert.ToDateTime(convertValue);
                                }

                                // Only string entries of kind are mapped, and strings that
                                // getTrackerKindFromString turns into ValidicTrackerKind.NULL are
                                // dropped, so unknown kinds never reach the list.
                                JSONObject kindJson = app.GetField("kind");
                                if (kindJson != null && kindJson.IsArray)
                                {
                                    foreach (JSONObject kind in kindJson.list)
                                    {
                                        if (kind.IsString)
                                        {
                                            ValidicTrackerKind validickind = validicTracker.getTrackerKindFromString(kind.str);
                                            if (!validickind.Equals(ValidicTrackerKind.NULL))
                                            {
                                                validicTracker.kind.Add(validicTracker.getTrackerKindFromString(kind.str));
                                            }
                                        }
                                    }
                                }

                                convertValue = null;
                                if (app.HasField("last_sync"))
                                {
                                    app.GetField(ref convertValue, "last_sync");
                                }
                                // last_sync follows the same rule as first_sync.
                                if (convertValue != null && !convertValue.Equals("null"))
                                {
                                    validicTracker.last_sync = System.Convert.ToDateTime(convertValue);
                                }

                                convertValue = null;
                                if (app.HasField("logo_url"))
                                {
                                    app.GetField(ref convertValue, "logo_url");
                                }
                                validicTracker.logo_url = convertValue;

                                convertValue = null;
                                if (app.HasField("name"))
                                {
                                    app.GetField(ref convertValue, "name");
                                }
                                validicTracker.name = convertValue;


                                // Platform types are converted from each entry's ToString() text
                                // and filtered the same way, dropping anything mapped to NULL.
                                JSONObject platformTypeJson = app["platform_types"];
                                if (platformTypeJson.IsArray)
                                {
                                    foreach (JSONObject platformType in platformTypeJson.list)
                                    {
                                        ValidicPlatformType platType = validicTracker.getPlatformTypeFromString(platformType.ToString());
                                        if (!platType.Equals(ValidicPlatformType.NULL))
                                        {
                                            validicTracker.platform_types.Add(validicTracker.getPlatformTypeFromString(platformType.ToString()));
                                        }
                                    }
                                }

                                convertValue = null;
                                if (app.HasField("refresh_url"))
                                {
                                    app.GetField(ref convertValue, "refresh_url");
                                }
                                validicTracker.refresh_url = convertValue;

                                convertValue = null;
                                if (app.HasField("subname"))
                                {
                                    app.GetField(ref convertValue, "subname");
                                }
                                validicTracker.subname = convertValue;

                                convertValue = null;
                                if (app.HasField("sync_url"))
                                {
                                    app.GetField(ref convertValue, "sync_url");
                                }
                                validicTracker.sync_url = convertValue;

                                // synced is read as a boolean, with false as the default when the
                                // field is absent.
                                bool convertSynced = false;

                                // Fitbit entries are logged in full, matched case-insensitively on
                                // name.
                                if (validicTracker.name.ToLower().Equals("fitbit"))
                                {
                                    Debug.Log("fitbit response: " + app);
                                }

                                if (app.HasField("synced"))
                                {
                                    app.GetField(ref convertSynced, "synced");
                                }
                                validicTracker.is_synced = convertSynced;

                                convertValue = null;
                                if (app.HasField("unsync_url"))
                                {
                                    app.GetField(ref convertValue, "unsync_url");
                                }
                                validicTracker.unsync_url = convertValue;

                                convertValue = null;
                                if (app.HasField("validated_data_available"))
                                {
                                    app.GetField(ref convertValue, "validated_data_available");
                                }
                                // validated_data_available counts as true only when read as a
                                // string equal to true, ignoring case; anything else, including an
                                // absent field, gives false.
                                if (convertValue != null && convertValue.ToLower().Equals("true"))
                                {
                                    validicTracker.is_validated_data_available = true;
                                }
                                else
                                {
                                    validicTracker.is_validated_data_available = false;
                                }

                                // Validated object types reuse the tracker-kind mapping, dropping
                                // entries that map to NULL.
                                JSONObject validatedObjTypeJson = app["validated_object_types"];
                                if (validatedObjTypeJson.IsArray)
                                {
                                    foreach (JSONObject validated in validatedObjTypeJson.list)
                                    {
                                        if (!validicTracker.getTrackerKindFromString(validated.ToString()).Equals(ValidicTrackerKind.NULL))
                                        {
                                            validicTracker.validated_object_types.Add(validicTracker.getTrackerKindFromString(validated.ToString()));
                                        }
                                    }
                                }
                                // Each parsed app is appended in reply order.
                                User.I.ValidicFitnessTrackers.Add(validicTracker);


                            }
                            // Success is reported once, after every app has been added.
                            if (callback != null) callback(true, null);
                        }
                        else
                        {
                            AlreDex.Logger.Log("getTrackerList, " + response);
                            if (callback != null) callback(false, null);
                        }
                        }
                        else
                        {
                            // A successful reply without an apps array is treated as an error, and
                            // extracted errors text, if any, goes to the caller.
                            string message = response;
                            if (jsonObj.HasField("errors"))
                            {
                                jsonObj.GetField(ref message, "errors");
                            }

                            AlreDex.Logger.Log("getTrackerList, " + response);

                            if (callback != null)
                            {
                                if (!message.Equals(response))
                                {
                                    callback(false, message);
                                }
                                else
                                {
                                    AlreDex.Logger.Log("getTrackerList, " + response);
                                    callback(false, null);
                                }
                            }
                        }

               
                }
                else
                {
                    // When the request itself fails, the response is logged and (false, null) is
                    // reported without parsing.
                    AlreDex.Logger.Log("getTrackerList, " + response);
                    if (callback != null) callback(false, null);
                }
            }), "organizations/" + Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationId + "/apps.json" + urlParam, APIHost.ValidicApi, null);
        }
        catch (System.Exception ex)
        {
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            if (callback != null) callback(false, ex.Message);
        }
    }

    /// <summary>
    /// Sends a request to the given unsync URL, such as ValidicTracker.unsync_url from
    /// getTrackerList, passing APIHost.Empty unlike the other calls. The reply body is only logged,
    /// and the callback gets true or false with no message.
    /// </summary>
    public void disconnectTracker(Action<bool, string> callback, string unsyncURL)
    {
        try
        {
            Singleton<API>.I.getRequestValidic(new APICallback((success, response) =>
            {
                Debug.Log("disconnectTracker: " + success + " response: " + response);
                if (success)
                {
                    if (callback != null) callback(true, null);
                }
                else
                {
                    AlreDex.Logger.Log("disconnectTracker, " + response);
                    if (callback != null) callback(false, null);
                }
            }), unsyncURL, APIHost.Empty, null);
        }
        catch (System.Exception ex)
        {
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            if (callback != null) callback(false, ex.Message);
        }
    }

    /// <summary>
    /// Reads the user's routine records from the selected source between startDate and endDate. It
    /// returns them to the callback as serialized JSON mapping yyyy-MM-dd dates to step counts.
    /// </summary>
    public void getValidicStepsBySelectedSource(string trackerSubname, string startDate, string endDate, Action<bool, string> callback)
    {
        try
        {
            var organizationAccessToken = Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationAccessToken;
            var source = trackerSubname;
            // The strings are appended unchanged, e.g. ?access_token=<org
            // token>&start_date=<startDate>&end_date=<endDate>&source=<trackerSubname>.
            var urlParam = "?access_token=" + organizationAccessToken + "&start_date=" + startDate + "&end_date=" + endDate + "&source=" + source;

            Debug.Log("startDate: " + startDate);
            Debug.Log("endDate: " + endDate);

            Singleton<API>.I.getRequestValidic(new APICallback((success, response) =>
            {
                Debug.Log("validic create user success: " + success + " response: " + response);
                if (success)
                {
                    JSONObject jsonObj = new JSONObject(response);

                    if (jsonObj.HasField("routine") && jsonObj["routine"].IsArray)
                    {
                        JSONObject json = jsonObj["routine"];
                        Debug.Log("routine: " + json);

                        // timestampDate outlives the loop so the empty-result case below still has
                        // a date.
                        int stepsCnt = 0;
                        string timestamp = string.Empty;
                        var timestampDate = DateTime.Today;
                        var stepsResultJson = new JSONObject();
                        foreach (JSONObject step in json)
                        {
                            // A record without steps counts as 0, and one without a parseable
                            // timestamp is filed under today; e.g. {"steps":1200} with no
                            // timestamp becomes today's date mapped to 1200.
                            step.GetField(out stepsCnt, "steps", 0);
                            step.GetField(out timestamp, "timestamp", DateTime.Today.ToString("O"));
                            if (!DateTime.TryParse(timestamp, out timestampDate))
                            {
                                timestampDate = DateTime.Today;
                            }

                            Debug.Log("validic date: " + timestampDate + " stepsCnt: " + stepsCnt);
                            // Keys are formatted as yyyy-MM-dd, dropping the time of day.
                            stepsResultJson.SetField(timestampDate.ToString("yyyy-MM-dd"), stepsCnt);
                        }

                        Debug.Log("stepsResultJson: " + stepsResultJson);
                        if (callback != null)
                        {
                            // An empty routine array still yields one entry, today's date with 0
                            // steps, because timestampDate keeps its initial DateTime.Today value.
                            if(json.Count == 0 || stepsResultJson == null || stepsResultJson.keys.Count == 0)
                            {
                                stepsResultJson.SetField(timestampDate.ToString("yyyy-MM-dd"), 0);
                            }

                            // The result is passed as JSON text in the callback's message slot,
                            // not as an error.
                            callback(true, stepsResultJson.ToString());
                        }
                    }
                    else
                    {
                        // A successful reply without a routine array is handled like an error
                        // reply, passing extracted errors text or null.
                        string message = response;
                        if (jsonObj.HasField("errors"))
                        {
                            jsonObj.GetField(ref message, "errors");
                        }

                        if (callback != null)
                        {
                            if (!message.Equals(response))
                            {
                                callback(false, message);
                            }
                            else
                            {
                                AlreDex.Logger.Log("getValidicStepsBySelectedSource, " + response, AlreDex.LogLevel.Error);
                                callback(false, null);
                            }
                        }
                    }


                }
                else
                {
                    // Failed requests are logged at error level and reported as (false, null).
                    AlreDex.Logger.Log("getValidicStepsBySelectedSource, " + response, AlreDex.LogLevel.Error);
                    if (callback != null) callback(false, null);
                }
            }), "organizations/" + Singleton<SystemConfigManager>.I.currentConfiguration.thirdPartyConfig.validic.organizationId + "/users/" + User.I.ValidicUserId + "/routine" + urlParam, APIHost.ValidicApi, null);
        }
        catch (System.Exception ex)
        {
            AlreDex.Logger.Log(ex.Message + ", " + ex.StackTrace, AlreDex.LogLevel.Error);
            if (callback != null) callback(false, ex.Message);
        }
    }

}
