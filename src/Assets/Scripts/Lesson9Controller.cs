/*
 * Plays a lesson video chosen by app language and reveals the complete-lesson button, hidden at
 * Start, only once the player calls onVideoCompleted.
 */
using System.Collections.Generic;
using AlreDex;
using AlreDex.Unity;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class Lesson9Controller : MonoBehaviour {
    public string enVideoLink, tcVideoLink, scVideoLink;
    public Button completeLessonButton;

	void Start () {
        completeLessonButton.gameObject.SetActive(false);
    }
	
	public void videoButtonOnClick()
    {
        // Maps each language to its own link, and passes English as the third argument.
        var dict = new Dictionary<AppLanguage, string> ();
        dict.Add (AppLanguage.English, enVideoLink);
        dict.Add (AppLanguage.TraditionalChinese, tcVideoLink);
        dict.Add (AppLanguage.SimplifiedChinese, scVideoLink);

        Singleton<VideoView>.I.playVideo (dict, onVideoCompleted, AppLanguage.English);
    }

    void onVideoCompleted()
    {
        completeLessonButton.gameObject.SetActive(true);
    }
}
