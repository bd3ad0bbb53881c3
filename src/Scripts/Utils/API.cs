/*
 * HTTP client singleton over BestHTTP that builds GET, POST, PUT and DELETE requests, chooses the
 * base URL from an APIHost value and the build type, and reports results through an APICallback
 * taking a success flag and a message. Every request carries an APICallTag, and the shared
 * OnRequestFinished handler reads it to either invoke the callback or resend the same request
 * after a growing delay. URLs are logged without their query strings. When composing a request
 * throws, the builder logs it, calls the callback with false and the exception message, and
 * returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using BestHTTP.Authentication;
using BestHTTP.Extensions;
using BestHTTP.Forms;
using AlreDex;
using AlreDex.Utils;
using UnityEngine;
using Logger = AlreDex.Logger;

namespace AlreDex
{
    /// <summary>
    /// Per-request state stored in HTTPRequest.Tag; because retries resend the same request object,
    /// retryCount survives across attempts.
    /// </summary>
    class APICallTag
    {
        public APICallback callback;
        public Model.BaseParam param;
        public int retryCount;
    }

    public class API : Singleton<API>
    {
        /// <summary>
        /// The {version} placeholder is substituted by GetHost, e.g. "v1" gives ".../v1/".
        /// </summary>
        static string registerHost = "https://register.dnaservice.example/{version}/";
        static string alvedexHost = "https://svcapi.dnaservice.example/{version}/";

        /// <summary>
        /// This host has its version fixed in the path, so GetHost ignores the version argument for
        /// it.
        /// </summary>
        static string skytreeHost = "https://fitapp.dnaservice.example/index.php/api/v1.2/";

        static string validicAppHost = "https://app.validic.com/";

        static string validicApiHost = "https://api.validic.com/v1/";

        /// <summary>
        /// Used with APIHost.Empty, where the caller's url must already be a complete absolute URL.
        /// </summary>
        static string emptyHost = string.Empty;

        /// <summary>
        /// Test hosts are returned by GetHost in debug builds and in the editor.
        /// </summary>
        static string registerHostTest = "http://service.testing.dnaservice.example:8989/{version}/";
        static string alvedexHostTest = "http://service.testing.dnaservice.example:90/{version}/";


        static string skytreeHostTest = "http://service.testing.dnaservice.example:8991/index.php/api/v1.2/";

        // availiable in child class
        protected JSONObject customParamJson;

        /// <summary>
        /// Completion handler for every request built here. It sets isSuccess only for status 200
        /// or 201, puts the body or a localized connection-failure text into msg, and then either
        /// resends or invokes the callback with (isSuccess, msg).
        /// </summary>
        private void OnRequestFinished(HTTPRequest request, HTTPResponse response)
        {
            try
            {
                var isSuccess = false;
                string msg = null;

                APICallTag tag = request.Tag as APICallTag;

                switch (request.State)
                {
                    // The request finished without any problem.
                    case HTTPRequestStates.Finished:
                        Logger.Log(
                            request.MethodType
                            + " Request Done: "
                            + safeUrlForLog(request.Uri)
                            + ", with response: "
                            + response.DataAsText,
                            LogLevel.Debug
                        );


                        // Any other status, such as 404 or 500, still counts as Finished, so it is
                        // handled below as a failure with the body as the message.
                        if (response.StatusCode == 200

                            //for regist
                            || response.StatusCode == 201
                        )
                        {
                            Logger.Log(
                                "Request Finished Uri: "
                                + safeUrlForLog(request.Uri)
                                + ", response ("
                                + response.StatusCode
                                + "): "
                                + response.DataAsText,
                                LogLevel.Debug
                            );

                            isSuccess = true;
                            msg = response.DataAsText;
                        }
                        else
                        {
                            Logger.Log(
                                request.MethodType
                                + " Request Finished Uri: "
                                + safeUrlForLog(request.Uri)
                                + ", fail response ("
                                + response.StatusCode
                                + "): "
                                + response.DataAsText,
                                LogLevel.Error
                            );
                            // Setting retryCount to 5 makes the retry branch below skip straight
                            // to the callback, so HTTP error statuses are reported at once instead
                            // of being resent.
                            msg = response.DataAsText;

                            // wont success after 5 times, do not
                            // need retry anymore
                            tag.retryCount = 5;
                        }

                        break;

                    // The request finished with an unexpected error. No data, or only
                    // partial receive.
                    case HTTPRequestStates.Error:

                        // Both branches give the caller the same localized message; only the log
                        // text differs by whether an exception is present.
                        if (request.Exception != null)
                        {
                            Logger.Log(
                                request.MethodType
                                + " Request Finished Uri: "
                                + safeUrlForLog(request.Uri)
                                + " with status: HTTPRequestStates.Error: "
                                + request.Exception.Message,
                                LogLevel.Error
                            );
                            msg = LocalizationManager.I.getVal(
                                "connectToServerFail"
                            );
                        }
                        else
                        {
                            msg = LocalizationManager.I.getVal(
                                "connectToServerFail"
                            );
                            Logger.Log(
                                request.MethodType
                                + "Request Finished Uri: "
                                + safeUrlForLog(request.Uri)
                                + " with status: HTTPRequestStates.Error"
                                + " Unknown error",
                                LogLevel.Error
                            );
                        }

                        break;

                    // The request aborted, initiated by the user.
                    case HTTPRequestStates.Aborted:
                        Logger.Log(
                            request.MethodType
                            + " Request Finished Uri: "
                            + safeUrlForLog(request.Uri)
                            + " with status: HTTPRequestStates.Aborted",
                            LogLevel.Error
                        );
                        msg = LocalizationManager.I.getVal(
                            "connectToServerFail"
                        );
                        break;

                    // Connecting to the server is timed out.
                    case HTTPRequestStates.ConnectionTimedOut:
                        Logger.Log(
                            request.MethodType
                            + " Request Finished Uri: "
                            + safeUrlForLog(request.Uri)
                            + " with status: HTTPRequestStates.ConnectionTimedOut",
                            LogLevel.Error
                        );
                        msg = LocalizationManager.I.getVal(
                            "connectToServerFail"
                        );
                        break;

                    // The request didn't finished in the given time.
                    case HTTPRequestStates.TimedOut:
                        Logger.Log(
                            request.MethodType
                            + " Request Finished Uri: "
                            + safeUrlForLog(request.Uri)
                            + " with status: HTTPRequestStates.TimedOut",
                            LogLevel.Error
                        );
                        Logger.Log("Processing the request Timed Out!", LogLevel.Error);

                        msg = LocalizationManager.I.getVal(
                            "connectToServerFail"
                        );
                        break;

                    // For any other state msg stays null, so a callback that is eventually made
                    // receives (false, null).
                    default:
                        Logger.Log(
                            request.MethodType
                            + " Request Finished Uri: "
                            + safeUrlForLog(request.Uri)
                            + " with status: "
                            + request.State,
                            LogLevel.Error
                        );
                        break;
                }

                // Without a tag there is no callback to call, so the result is only logged.
                if (tag != null)
                {
                    // first just retry
                    if (!isSuccess)
                    {
                        // Worked trace: the first failure raises retryCount from 0 to 1 and
                        // resends after 5 s, then 10, 15, 20 and 25 s; the sixth failure finds
                        // retryCount at 5 and calls back. That is six attempts and 75 s of waiting
                        // in total.
                        if (tag.retryCount < 5)
                        {
                            tag.retryCount++;
                            Debug.Log("error while calling api " + safeUrlForLog(request.Uri) + ": " + msg + ". retry count: " + tag.retryCount);
                            // Resends the same HTTPRequest, so its URL, fields, headers and tag
                            // are kept.
                            StartCoroutine(retrySendReqest(request, tag.retryCount * 5));
                        }
                        else
                        {
                            if (tag.callback != null)
                            {
                                tag.callback(isSuccess, msg);
                            }
                        }
                    }
                    else
                    {
                        if (tag.callback != null)
                        {
                            tag.callback(isSuccess, msg);
                        }
                    }
                }
                else
                {
                    Logger.Log(
                       "tag is null when calling api: " + safeUrlForLog(request.Uri),
                       LogLevel.Debug
                   );
                }
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ": " + safeUrlForLog(request.Uri) + ", " + e.StackTrace,
                        LogLevel.Error
                );
            }
        }

        /// <summary>
        /// Drops everything from the first '?', so uid and tokenId query values stay out of logs;
        /// for example "x/list?uid=1&amp;tokenId=t" logs as "x/list", and null logs as empty.
        /// </summary>
        private static string safeUrlForLog(object url)
        {
            var text = url == null ? string.Empty : url.ToString();
            var queryIndex = text.IndexOf('?');
            return queryIndex < 0 ? text : text.Substring(0, queryIndex);
        }

        /// <summary>
        /// Waits the given number of seconds before resending, so other work keeps running during
        /// the delay.
        /// </summary>
        private IEnumerator retrySendReqest(HTTPRequest request, float delay)
        {
            yield return new WaitForSeconds(delay);
            request.Send();
        }

        /// <summary>
        /// GET builder that appends the user's identity, and the product code when a configuration
        /// exists, to the query. For example "list" becomes
        /// "list?serviceAccount=..&amp;uid=..&amp;tokenId=..&amp;product=..", and "list?a=1"
        /// continues with '&amp;'.
        /// </summary>
        public HTTPRequest getRequest(APICallback callback, string url, string apiVersion, APIHost host, Credentials credentials = null)
        {
            try
            {
                // A url that already has a query gets '&' so the identity parameters join the
                // existing query.
                if (!url.Contains("?"))
                {
                    url += "?";
                }
                else
                {
                    url += "&";
                }
                url += "serviceAccount=" + User.I.serviceAccount;
                url += "&uid=" + User.I.uid;
                url += "&tokenId="
                    + User.I.tokenId;

                if (SystemConfigManager.I.currentConfiguration != null)
                {
                    url += "&product=" +
                        SystemConfigManager.I.currentConfiguration.productCode;
                }

                Logger.Log(
                    "HTTP GET Request: " + safeUrlForLog(url),
                    LogLevel.Debug
                );

                // The full address is the host base plus url, so url must be relative to that base
                // unless the host is Empty.
                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, apiVersion) +
                        url
                    ),
                    HTTPMethods.Get,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                var tag = new APICallTag();
                tag.callback = callback;
                request.Tag = tag;
                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                // The callback runs synchronously here, before null is returned, so callers may
                // see the failure before the call returns.
                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Shortcut that fixes the API version to "v1".
        /// </summary>
        public HTTPRequest getRequest(APICallback callback, string url, APIHost host, Credentials credentials = null)
        {
            return this.getRequest(
                callback,
                url,
                "v1",
                host,
                credentials
            );
        }

        /// <summary>
        /// Shortcut for the dictionary POST that fixes the version to "v1".
        /// </summary>
        public HTTPRequest postRequest(
            APICallback callback,
            string url,
            Dictionary<string, System.Object> param,
            APIHost host,
            Credentials credentials = null)
        {
            return this.postRequest(
                callback,
                url,
                "v1",
                param,
                host,
                credentials
            );
        }

        /// <summary>
        /// POST whose form fields come from the dictionary, each value converted with ToString.
        /// Unlike getRequest, no identity values are added automatically.
        /// </summary>
        public HTTPRequest postRequest(
            APICallback callback,
            string url,
            string version,
            Dictionary<string, System.Object> param,
            APIHost host,
            Credentials credentials = null)
        {
            try
            {
                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, version) +
                        url
                    ),
                    HTTPMethods.Post,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                var tag = new APICallTag();
                tag.callback = callback;
                request.Tag = tag;

                // A null dictionary or a null value throws here, after the request was created but
                // before Send, so it reaches the catch and the callback gets false.
                foreach (var k in param.Keys)
                {
                    request.AddField(k, param[k].ToString());
                }
                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// GET against the "v1" base with no identity parameters added; unlike getRequest it
        /// returns nothing, so callers cannot keep the request.
        /// </summary>
        public void getRequestValidic(APICallback callback, string url, 
            APIHost host, 
          
            Credentials credentials = null)
        {
            try
            {
                Logger.Log(
                    "HTTP GET Request: " + safeUrlForLog(url),
                    LogLevel.Debug
                );

                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Get,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                var tag = new APICallTag();
                tag.callback = callback;
                request.Tag = tag;
                request.Send();
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }
            }
        }

        /// <summary>
        /// Dictionary POST that also adds optional headers, always against the "v1" base.
        /// </summary>
        public HTTPRequest postRequest(APICallback callback, string url,
                                       Dictionary<string, System.Object> param, APIHost host,
                                       Credentials credentials = null, Dictionary<string, string> headers = null)
        {
            try
            {
                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Post,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                var tag = new APICallTag();
                tag.callback = callback;
                request.Tag = tag;
                foreach (var k in param.Keys)
                {
                    request.AddField(k, param[k].ToString());
                }

                // Headers are added after the form fields and before Send; a null headers map is
                // skipped.
                if (headers != null)
                {
                    foreach (var k in headers.Keys)
                    {
                        request.AddHeader(k, headers[k].ToString());
                    }
                }

                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// POST whose body is the string encoded as UTF-8 bytes instead of form fields; any content
        /// type must come from headers.
        /// </summary>
        public HTTPRequest postRequestRawData(
            APICallback callback,
            string url,
            APIHost host,
            string rawDataString,
            Dictionary<string, string> headers = null,
            Credentials credentials = null
        )
        {
            try
            {
                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Post,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                var tag = new APICallTag();
                tag.callback = callback;
                request.Tag = tag;

                request.RawData = new System.Text.UTF8Encoding().GetBytes(rawDataString);

                if (headers != null)
                {
                    foreach (var k in headers.Keys)
                    {
                        request.AddHeader(k, headers[k].ToString());
                    }
                }

                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// POST that turns a BaseParam into form fields: JsonUtility serializes the object, and
        /// each top-level JSON key becomes a field. The tag keeps the param next to the callback,
        /// and the form encoding comes from usage, URL-encoded by default.
        /// </summary>
        public HTTPRequest postRequest(APICallback callback, string url,
                                       Model.BaseParam param, APIHost host,
                                       Credentials credentials = null,
                                       HTTPFormUsage usage = HTTPFormUsage.UrlEncoded)
        {
            try
            {
                // Because serialization includes the inherited fields, every field set carries
                // productCode, serviceAccount, uid and tokenId as they were when the param was
                // constructed.
                var json = new JSONObject(JsonUtility.ToJson(param));

                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Post,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                request.FormUsage = usage;

                var tag = new APICallTag();
                tag.callback = callback;
                tag.param = param;
                request.Tag = tag;

                foreach (var k in json.keys)
                {
                    var val = json[k].ToString();


                    // JSON strings come back quoted, so a productCode of abc serialized as "abc"
                    // is sent as abc, while numbers such as 42 have no quotes and pass unchanged.
                    if (val.StartsWith("\""))
                    {
                        val = val.Substring(1);
                    }
                    if (val.EndsWith("\""))
                    {
                        val = val.Substring(0, val.Length - 1);
                    }
                    // Turns escaped quotes inside the value back into plain quotes, e.g. a\"b
                    // becomes a"b.
                    val = val.Replace("\\\"", "\"");

                    request.AddField(k, val);
                }
                if (param.binaryData != null)
                {
                    // The binary part's field name is the param's tokenId, and its file name is
                    // "file".
                    request.AddBinaryData(param.tokenId, param.binaryData, "file");

                }
                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// PUT with the same JSON-to-field conversion as the BaseParam POST, but the form encoding
        /// is always URL-encoded.
        /// </summary>
        public HTTPRequest putRequest(APICallback callback, string url,
                                      Model.BaseParam param, APIHost host,
                                      Credentials credentials = null)
        {
            try
            {
                var json = new JSONObject(JsonUtility.ToJson(param));

                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Put,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                request.FormUsage = HTTPFormUsage.UrlEncoded;

                var tag = new APICallTag();
                tag.callback = callback;
                tag.param = param;

                foreach (var k in json.keys)
                {
                    var val = json[k].ToString();
                    if (val.StartsWith("\""))
                    {
                        val = val.Substring(1);
                    }
                    if (val.EndsWith("\""))
                    {
                        val = val.Substring(0, val.Length - 1);
                    }
                    val = val.Replace("\\\"", "\"");

                    request.AddField(k, val);
                }
                if (param.binaryData != null)
                {
                    request.AddBinaryData(param.tokenId, param.binaryData, "file");
                }

                // The tag is attached here, after the fields; that works because OnRequestFinished
                // reads it only after Send.
                request.Tag = tag;



                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// PUT whose body is the UTF-8 bytes of the string, with optional headers, against the "v1"
        /// base.
        /// </summary>
        public HTTPRequest putRequestRawData(
            APICallback callback,
            string url,
            APIHost host,
            string rawDataString,
            Dictionary<string, string> headers = null,
            Credentials credentials = null
        )
        {
            try
            {
                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Put,
                    OnRequestFinished
                );
                request.Credentials = credentials;
                var tag = new APICallTag();
                tag.callback = callback;
                request.Tag = tag;

                request.RawData = new System.Text.UTF8Encoding().GetBytes(rawDataString);

                if (headers != null)
                {
                    foreach (var k in headers.Keys)
                    {
                        request.AddHeader(k, headers[k].ToString());
                    }
                }

                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// DELETE that sends a BaseParam's fields the same way as the POST and PUT builders, with
        /// the tag keeping the param and callback.
        /// </summary>
        public HTTPRequest deleteRequest(APICallback callback, string url,
                                         Model.BaseParam param, APIHost host,
                                         Credentials credentials = null)
        {
            try
            {
                Logger.Log("start delete Request: " + url, LogLevel.Debug);

                var json = new JSONObject(JsonUtility.ToJson(param));

                HTTPRequest request = new HTTPRequest(
                    new Uri(
                        this.GetHost(host, "v1") +
                        url
                    ),
                    HTTPMethods.Delete,
                    OnRequestFinished
                );
                request.Credentials = credentials;

                var tag = new APICallTag();
                tag.callback = callback;
                tag.param = param;
                request.Tag = tag;

                foreach (var k in json.keys)
                {
                    var val = json[k].ToString();
                    if (val.StartsWith("\""))
                    {
                        val = val.Substring(1);
                    }
                    if (val.EndsWith("\""))
                    {
                        val = val.Substring(0, val.Length - 1);
                    }

                    // Unlike the POST and PUT builders, escaped quotes inside values are left as
                    // they are.
                    request.AddField(k, val);
                }
                if (param.binaryData != null)
                {
                    request.AddBinaryData(param.tokenId, param.binaryData, "file");
                }
                request.Send();

                return request;
            }
            catch (System.Exception e)
            {
                Logger.Log(
                    e.Message + ", " + e.StackTrace,
                        LogLevel.Error
                );

                if (callback != null)
                {
                    callback(false, e.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the base URL for a host. Debug builds and the editor use the test hosts for
        /// Register, Alvedex and Skytree, and every other host resolves the same in both builds.
        /// Renvivel and Skytree share one base.
        /// </summary>
        string GetHost(APIHost host, string version = "v1")
        {
            if (Debug.isDebugBuild
                || Application.isEditor)
            {
                switch (host)
                {
                    case APIHost.Register:
                        return registerHostTest.Replace("{version}", version.ToString());
                    case APIHost.Alvedex:
                        return alvedexHostTest.Replace("{version}", version.ToString());
                    case APIHost.Renvivel:
                    case APIHost.Skytree:
                        return skytreeHostTest;
                    // Read from the current configuration on every call, so a configuration must
                    // be loaded before CheckFront requests are built.
                    case APIHost.CheckFront:
                        return SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.apiEndpoint;
                    case APIHost.ValidicApp:
                        return validicAppHost;
                    case APIHost.ValidicApi:
                        return validicApiHost;
                    case APIHost.Empty:
                        return emptyHost;
                    // An unknown host gives "host undefined", which makes the Uri constructor in
                    // each builder throw, so the caller's callback receives false with the
                    // exception message.
                    default:
                        return "host undefined";
                }
            }
            else
            {
                switch (host)
                {
                    case APIHost.Register:
                        return registerHost.Replace("{version}", version.ToString());
                    case APIHost.Alvedex:
                        return alvedexHost.Replace("{version}", version.ToString());
                    case APIHost.Renvivel:
                    case APIHost.Skytree:
                        return skytreeHost;
                    case APIHost.CheckFront:
                        return SystemConfigManager.I.currentConfiguration.thirdPartyConfig.checkFront.apiEndpoint;
                    case APIHost.ValidicApp:
                        return validicAppHost;
                    case APIHost.ValidicApi:
                        return validicApiHost;
                    case APIHost.Empty:
                        return emptyHost;
                    default:
                        return "host undefined";
                }
            }
        }
    }
}
