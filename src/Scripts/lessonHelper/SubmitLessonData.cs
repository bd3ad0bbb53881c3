/*
 * Serializable request parameter that adds a lesson id to BaseParam.
 */
using UnityEngine;
using AlreDex.Model;

[System.Serializable]
public class SubmitLessonDataParam: BaseParam
{
    public int lessonId;
}
