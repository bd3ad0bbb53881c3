/*
 * Sends a fixed JSON push request as an HTTP POST from the editor context menu and reports the
 * outcome through a callback. postRequestRawData builds the request, stores the caller's callback
 * in an APICallTag on the request's Tag, encodes the body as UTF-8 and sends it. OnRequestFinished
 * later turns the request state and status code into a success flag and a message and passes both
 * to that callback. Start calls HTTPManager.Setup when the component starts.
 */
using UnityEngine;
using AlreDex;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.Authentication;
using System;
using System.Text;
using AlreDex.Utils;
using Logger = AlreDex.Logger;

public class SendPushNotificationInUnityEditor : Singleton<SendPushNotificationInUnityEditor>
{

    /// <summary>
    /// Request body used by the context-menu action: a JSON object with a tokens array, a data
    /// section (title, message) and a notification section (body, badge, sound).
    /// </summary>
    private string sampleRequest = "{\"tokens\": [\"DEVICE_TOKEN\"],\n    \"data\": {\n     \"title\": \"Health app pro\"\n ,  \"message\": \"Hello World!!!!\"\n    },\n    \"notification\": {\n        \"body\": \"Hello Worldasdfasdf \\u270c\",\n        \"badge\": 30,\n        \"sound\": \"ping.aiff\"\n    }\n}";

    [ContextMenu("sendPushNotification")]
    public void sendPushNotification()
    {
        SendPushNotificationInUnityEditor.I.postRequestRawData(
            (success, response) =>
            {
                Debug.Log("postRequestRawData success: " + success + " response: " + response);
            }, this.sampleRequest);
    }

    void Start()
    {
        // Setup and configure the plugin here. In the current case we don't have any custom config
        BestHTTP.HTTPManager.Setup();
    }

    /// <summary>
    /// GetLeftPart(UriPartial.Path) keeps scheme, host and path and drops the query, so a URI
    /// ending in /push?k=v is logged as ending in /push; a null Uri gives an empty string.
    /// </summary>
    private static string uriForLog(HTTPRequest request)
    {
        return request.Uri == null ? string.Empty : request.Uri.GetLeftPart(UriPartial.Path);
    }

    /// <summary>
    /// Completion handler given to each HTTPRequest built in postRequestRawData; it runs once the
    /// request reaches a final state.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        try
        {
            // Starts false, so every state except Finished with status 200 or 201 reports failure.
            bool success = false;
            string msg = null;
            switch (request.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    Logger.Log(request.MethodType + " Request Done: " + uriForLog(request) + ", with response: " + response.DataAsText, LogLevel.Debug);
                    // Any other status, such as 400, still passes the response text on as msg, but
                    // with success false.
                    if (response.StatusCode == 200 || response.StatusCode == 201)
                    {
                        Logger.Log("Request Finished Uri: " + uriForLog(request) + ", response (" + response.StatusCode + "): " + response.DataAsText, LogLevel.Debug);
                        success = true;
                        msg = response.DataAsText;
                    }
                    else
                    {
                        Logger.Log(request.MethodType + " Request Finished Uri: " + uriForLog(request) + ", fail response (" + response.StatusCode + "): " + response.DataAsText, LogLevel.Error);
                        msg = response.DataAsText;
                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    if (request.Exception != null)
                    {
                        msg = request.Exception.Message;
                        Logger.Log(request.MethodType + " Request Finished Uri: " + uriForLog(request) + " with status: HTTPRequestStates.Error: " + msg, LogLevel.Error);
                    }
                    else
                    {
                        msg = "Unknown error: HTTPRequestStates.Error";
                        Logger.Log(request.MethodType + "Request Finished Uri: " + uriForLog(request) + " with status: HTTPRequestStates.Error Unknown error", LogLevel.Error);
                    }
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    Logger.Log(request.MethodType + " Request Finished Uri: " + uriForLog(request) + " with status: HTTPRequestStates.Aborted", LogLevel.Error);
                    msg = "Request Aborted";
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    Logger.Log(request.MethodType + " Request Finished Uri: " + uriForLog(request) + " with status: HTTPRequestStates.ConnectionTimedOut", LogLevel.Error);
                    msg = "HTTPRequestStates.ConnectionTimedOut";
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    Logger.Log(request.MethodType + " Request Finished Uri: " + uriForLog(request) + " with status: HTTPRequestStates.TimedOut", LogLevel.Error);
                    Logger.Log("Processing the request Timed Out!", LogLevel.Error);
                    msg = "TimedOut";
                    break;
                // For an unlisted state msg stays null, so the callback receives (false, null).
                default:
                    Logger.Log(request.MethodType + " Request Finished Uri: " + uriForLog(request) + " with status: " + request.State, LogLevel.Error);
                    break;
            }

            // The as-cast gives null for any Tag that is not an APICallTag; then no callback runs
            // and only a debug line is written.
            APICallTag tag = request.Tag as APICallTag;
            if (tag != null)
            {
                if (tag.callback != null)
                {
                    tag.callback.Invoke(success, msg);
                }
            }
            else
            {
                Logger.Log("tag is null when calling api: " + uriForLog(request), LogLevel.Debug);
            }
        }
        catch (Exception e)
        {
            // An exception here, including one thrown by the callback, is logged and not rethrown;
            // if it happens before the callback runs, the caller never gets a result.
            Logger.Log("tag is null when calling api: " + uriForLog(request), LogLevel.Error);
        }
    }

    /// <summary>
    /// Returns the sent request, whose result arrives later through OnRequestFinished, or null if
    /// building or sending throws; in that case the callback runs at once with false and the
    /// exception message.
    /// </summary>
    public HTTPRequest postRequestRawData(APICallback callback, string rawDataString, Dictionary<string, string> headers = null, Credentials credentials = null)
    {
        try
        {
            HTTPRequest request = new HTTPRequest(new Uri("https://api.pushy.me/push?api_key=YOUR_PUSHY_API_KEY"), HTTPMethods.Post, OnRequestFinished);

            // Credentials may be null, which is the default.
            request.Credentials = credentials;
            request.AddHeader("Content-type", "application/json");
            APICallTag tag = new APICallTag();
            tag.callback = callback;
            // The tag is attached before Send so that OnRequestFinished can find the callback.
            request.Tag = tag;

            // A null rawDataString makes GetBytes throw, which lands in the catch below and
            // reports failure.
            request.RawData = new UTF8Encoding().GetBytes(rawDataString);
            if (headers != null)
            {
                foreach (string key in headers.Keys)
                {
                    // Extra headers are added after Content-type, one AddHeader call per key.
                    request.AddHeader(key, headers[key].ToString());
                }
            }
            request.Send();
            return request;
        }
        catch (Exception e)
        {
            Logger.Log(e.Message + ", " + e.StackTrace, LogLevel.Error);
            if (callback != null)
            {
                callback.Invoke(false, e.Message);
            }
            return null;
        }
    }
}
