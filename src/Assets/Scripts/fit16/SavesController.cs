using System;
using AlreDex;
using AlreDex.Utils;
using BestHTTP.Forms;
using UnityEngine;

/// <summary>
/// Keeps the user's lessons: the lesson data loaded from the server (unlock, start and
/// completion times) and the page each lesson was left at (kept in PlayerPrefs).
/// </summary>
public class SavesController : Singleton<SavesController>
{
	// PlayerPrefs key of the page a lesson was left at, followed by the lesson id
	private const string lessonProgressKey = "lessonProgress";

	public event Action onLessonLoaded;

	public LessonsData lessonsData { get; private set; }

	public bool lessonAvailable { get; private set; }

	public int totalLessonCount {
		get {
			return lessonsData != null ? lessonsData.lessons.Length : 0;
		}
	}

	public void GetUserLessonData () {
		Singleton<API>.I.getRequest ((success, response) => {
			if (success) {
				try {
					var data = LessonsData.CreateFromJSON (response);
					lessonAvailable = data.lessons.Length > 0;
					lessonsData = data;
				} catch (Exception e) {
					AlreDex.Logger.Log (e);
				}
			} else {
				AlreDex.Logger.Log ("GetUserLessonData failed: " + response, LogLevel.Error);
			}

			if (onLessonLoaded != null) {
				onLessonLoaded ();
			}
		}, "userLessonData", APIHost.Renvivel);
	}

	public void SaveLessonCompleted (int lessonId, APICallback callback) {
		var param = new SubmitLessonDataParam ();
		param.lessonId = lessonId;
		Singleton<API>.I.postRequest ((success, response) => {
			if (success) {
				var lesson = findLesson (lessonId);
				if (lesson != null) {
					lesson.completed = true;
					lesson.completeTime = (float) (DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
				}
			}
			if (callback != null) {
				callback (success, response);
			}
		}, "userCompleteLesson", param, APIHost.Renvivel, null, HTTPFormUsage.UrlEncoded);
	}

	public void SaveLessonProgress (int lessonId, int page) {
		PlayerPrefs.SetInt (lessonProgressKey + lessonId, page);
		PlayerPrefs.Save ();
	}

	public int LoadLessonProgress (int lessonId) {
		return PlayerPrefs.GetInt (lessonProgressKey + lessonId, 1);
	}

	public bool LoadLessonCompleted (int lessonId) {
		var lesson = findLesson (lessonId);
		return lesson != null && lesson.completed;
	}

	public DateTime LoadLessonUnlockTime (int lessonId) {
		var lesson = findLesson (lessonId);
		if (lesson == null) {
			return DateTime.MaxValue;
		}
		return Helper.UnixTimeStampToDateTime (lesson.unlock_date).ToLocalTime ();
	}

	public DateTime LoadLessonStartTime (int lessonId) {
		var lesson = findLesson (lessonId);
		if (lesson == null) {
			return DateTime.MinValue;
		}
		return Helper.UnixTimeStampToDateTime (lesson.userStartTime).ToLocalTime ();
	}

	public int LessonCompletedCount () {
		int count = 0;
		if (lessonsData != null) {
			foreach (var lesson in lessonsData.lessons) {
				if (lesson.completed) {
					count++;
				}
			}
		}
		return count;
	}

	// The lesson progress that comes with the user's health data (the page of lesson i + 1 at index i)
	// moves a lesson's saved page forward, never back
	public void SaveUserHealthData (UserHealthData userHealthData) {
		if (userHealthData.lessonProgress != null) {
			for (int i = 0; i < userHealthData.lessonProgress.Length; i++) {
				if (userHealthData.lessonProgress [i] > LoadLessonProgress (i + 1)) {
					SaveLessonProgress (i + 1, userHealthData.lessonProgress [i]);
				}
			}
		}
	}

	private LessonData findLesson (int lessonId) {
		if (lessonsData != null) {
			foreach (var lesson in lessonsData.lessons) {
				if (lesson.lesson_id == lessonId) {
					return lesson;
				}
			}
		}
		return null;
	}
}
