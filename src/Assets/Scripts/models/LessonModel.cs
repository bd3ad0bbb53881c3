/*
 * Data classes that JsonUtility fills from a lessons JSON string; completeDateTime converts
 * completeTime through Helper.UnixTimeStampToDateTime, or returns null when the lesson is not
 * completed.
 */
using System;
using AlreDex;
using UnityEngine;

[Serializable]
public class LessonsData {
	public int success;
	public LessonData[] lessons;
	public static LessonsData CreateFromJSON (string jsonString) {
		return JsonUtility.FromJson<LessonsData> (jsonString);
	}
}

[Serializable]
public class LessonData {
	public int user_id;
	public int lesson_id;
	public float unlock_date;
	public bool completed;
	public float completeTime;
	public float userStartTime;
	public DateTime? completeDateTime () {
		if (!completed) {
			return null;
		}

		var completeDate = Helper.UnixTimeStampToDateTime (completeTime);
		return completeDate;
	}
}
