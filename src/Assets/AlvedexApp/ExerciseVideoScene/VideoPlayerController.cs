/*
 * Streams one remote video into the attached VideoPlayer and shows its state in a Text label.
 * Start sets up the source, hooks the player events and begins preparing. When preparation
 * completes, the loading animation is hidden and playback starts. A dropped frame pauses playback
 * through the buffer coroutine, and Update writes the playback time to the label each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPlayerController : MonoBehaviour
{
	public Text text;
	public LoadingAnimation loadingAnimation;

	private VideoPlayer videoPlayer;

    // Use this for initialization
    void Start ()
    {
	    text.text = "Preparing";
		videoPlayer = GetComponent<VideoPlayer>();
	    videoPlayer.source = VideoSource.Url;
	    videoPlayer.url =
		    "http://videos.example/videotest/0426_push_up_male_480p.mp4";
	    // With skipping off, the player does not skip frames to keep up; frame drops are handled
	    // by the frameDropped handler below.
	    videoPlayer.skipOnDrop = false;
	    
	    loadingAnimation.gameObject.SetActive(true);
	    
	    videoPlayer.errorReceived += delegate(VideoPlayer source, string message)
	    {
		    text.text = "error received: " + message;
		    Debug.Log(text.text);
	    };
	    
	    videoPlayer.prepareCompleted += delegate(VideoPlayer source)
	    {
		    text.text = "vpc: Prepare completed. total frame: " + videoPlayer.frameCount;
		    Debug.Log(text.text);
		    
		    loadingAnimation.gameObject.SetActive(false);
		    source.Play();
	    };
	    
	    videoPlayer.frameDropped += delegate(VideoPlayer source)
	    {
		    Debug.Log("vpc: framedropped, pause 3s and replay");
		    StartCoroutine(buffer());
	    };

	    videoPlayer.frameReady += delegate(VideoPlayer source, long frameIdx)
	    {
		    Debug.Log("vpc: frame ready: " + frameIdx);
	    };
	    
	    // Prepare runs asynchronously; playback starts only in the prepareCompleted handler.
	    videoPlayer.Prepare();
    }

    IEnumerator buffer()
    {
	    videoPlayer.Pause();
	    // Each dropped frame starts its own coroutine, so several drops close together give
	    // several pause-and-resume cycles.
	    yield return new WaitForSeconds(3f);
	    videoPlayer.Play();
    }
    
    // Update is called once per frame
    void Update ()
    {
	    if (videoPlayer.isPlaying)
	    {
		    // The time is cut to whole seconds, so 12.7 shows as "12 s"; before preparation
		    // finishes, the label keeps the text set by the events.
		    text.text = ((int)videoPlayer.time) + " s";
	    }
	    else if (videoPlayer.isPrepared)
	    {
		    text.text = "paused (" + ((int)videoPlayer.time) + " s)";
	    }
    }
}
