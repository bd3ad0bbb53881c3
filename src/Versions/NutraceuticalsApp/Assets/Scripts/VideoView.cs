/*
 * Plays a language-specific video link full screen in landscape and notifies the caller once the
 * app regains focus afterwards. playVideo stores the callback, allows only landscape autorotation,
 * picks the link and starts PlayBackRoutine. OnApplicationFocus later restores portrait rotation
 * and, when the triedPlayVideo flag is set, clears it and runs the callback. If no link is found,
 * the callback runs at once instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AlreDex.Utils;

namespace AlreDex.Unity
{
    public class VideoView : Singleton<VideoView>
    {
        private Action onVideoFinished;
        private bool triedPlayVideo;

        public void playVideo(Dictionary<AppLanguage, string> languageLinks, Action onVideoFinished = null, AppLanguage defaultLanguage = AppLanguage.English)
        {
            this.onVideoFinished = onVideoFinished;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;
            string streamLink = string.Empty;
            // Tries the current app language first, then defaultLanguage; e.g. with French current
            // and only English present, the English link plays, and if neither key exists
            // streamLink stays empty.
            if (!languageLinks.TryGetValue(Singleton<LocalizationManager>.I.currentLanguage, out streamLink))
            {
                languageLinks.TryGetValue(defaultLanguage, out streamLink);
            }
            if (!string.IsNullOrEmpty(streamLink))
            {
                // Set before playback so the next focus gain reports completion, since the routine
                // itself never calls the callback.
                triedPlayVideo = true;
                StartCoroutine(PlayBackRoutine(streamLink));
            }
            else
            {
                Debug.LogError("streamLink langauge not exist");
                InvokeOnVideoFinishedAction();
            }
        }

        private void InvokeOnVideoFinishedAction()
        {
            if (onVideoFinished != null)
            {
                onVideoFinished();
            }
        }

        private IEnumerator PlayBackRoutine(string videoPath)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Screen.orientation = ScreenOrientation.Portrait;
                Screen.autorotateToLandscapeRight = false;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToPortrait = true;
                Screen.autorotateToPortraitUpsideDown = true;
                Screen.orientation = ScreenOrientation.AutoRotation;
                if (triedPlayVideo)
                {
                    // Cleared before invoking so later focus changes do not fire the callback
                    // again for the same video.
                    triedPlayVideo = false;
                    InvokeOnVideoFinishedAction();
                }
            }
        }
    }
}
