using UnityEngine;

[System.Serializable]
public class SubmitLessonDataParam: BaseParam
{
    public int lessonId;
}
