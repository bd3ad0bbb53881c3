/*
 * Shows a web image in a RawImage. load aborts any earlier request, downloads the URI with
 * BestHTTP and puts the texture, or errorPlaceHolder on failure, into the image. loadingUri holds
 * the one URI whose reply may still change the image, so replies for a superseded URI are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BestHTTP;
using AlreDex.Utils;


[RequireComponent(typeof(RawImage))]
public class ImageLoader : MonoBehaviour {

    public RawImage image;
    public string uriKey = string.Empty;

    public Texture2D loadingPlaceHolder;
    public Texture2D errorPlaceHolder;


    Uri loadingUri;
    private HTTPRequest request;
    void Start() {
        init();
        if (!string.IsNullOrEmpty(uriKey))
        {
            // An empty lookup result loads nothing.
            string uriString = Singleton<LocalizationManager>.I.getVal(uriKey);
            if (!string.IsNullOrEmpty(uriString))
            {
                load(new Uri(uriString));
            }
        }
    }

    void init() {
        if (image == null)
        {
            image = this.GetComponent<RawImage>();
            // The error placeholder is set only when the image is found here, not when it was
            // assigned in the inspector.
            image.texture = errorPlaceHolder;
        }
    }
    public void load(Uri uri, bool isDisableCache = true,System.Action<bool,Texture2D> callback = null) {
        init();
        // A repeat of the URI in flight is dropped with no callback. A reply clears loadingUri, so
        // the same URI can be loaded again later.
        if (uri == loadingUri)
        {
            return;
        }

        loadingUri = uri;

        if (this.request != null)
        {
            this.request.Abort();
        }

        Debug.Log("loading image: "+uri);

        this.request = new HTTPRequest(uri, HTTPManager.KeepAliveDefaultValue, isDisableCache, (request, response) =>
        {
            Debug.Log("download image done: "+ request.Uri);
            var success = false;
            if (request.Uri == loadingUri) {
                loadingUri = null;

                if (image != null)
                {
                    if (request.State == HTTPRequestStates.Finished && response.StatusCode == 200)
                    {
                        image.texture = response.DataAsTexture2D;
                        success = true;
                    }
                    else
                    {
                        Debug.Log("error while loading image: " + (response != null ? response.StatusCode + ", " + response.DataAsText : request.State.ToString()));
                        image.texture = errorPlaceHolder;
                    }
                }
            }
            if (callback != null) {
                // Superseded requests still call back, with false and null.
                callback(success,success?(Texture2D)image.texture:null);
            }
        });
        this.request.Send();
    }

    public void load(Texture2D texture) {
        init();
        image.texture = texture;
    }
}
