/*
 * Serializable data for the exercise list, edited in the inspector: groups with a title key, an
 * order and a color, each holding exercises with localization keys, three language stream links,
 * images and tag keys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

[Serializable]
public class ExerciseGroup
{
    public string key;
    public int orderIndex;
    public Color bgColor;
    public ExerciseDatum[] exerciseData;
}

[Serializable]
public class ExerciseDatum
{
    public string exerciseNameKey;
    /// <summary>
    /// One-based position within the group, used by the list panel's reorder command.
    /// </summary>
    public int orderIndex;
    public string difficultyLevelKey;
    public string descKey;
    public string enStreamLink;
    public string tcStreamLink;
    public string scStreamLink;
    public Sprite previewImageContent;
    public Sprite listPreviewImage;
    public string[] tagKeys;
}
