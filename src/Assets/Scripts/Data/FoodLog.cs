/*
 * Plain data holder for one food log entry: id, title, dates, picture link, calories and rating.
 * Calories and rating each have a has-flag for when no value is present. It also carries lists of
 * display tags and user comments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using AlreDex;
using AlreDex.Utils;

public class FoodLog
{
    public string displayDate;
    public string title;
    public int foodLogId;
    public DateTime createDate;
    public Uri pictureUrl;
    public int calories;
    public bool hasCalories;
    public float rate;
    public bool hasRating;
    public string rater;
    public bool hasUpdated;
    public bool isClosed;
    /// <summary>
    /// Both lists start empty, so callers can add items without a null check.
    /// </summary>
    public List<Tag> tags = new List<Tag>();
    public List<Comment> comments = new List<Comment>();

    /// <summary>
    /// Only the id, title and both dates are included, for logging.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[FoodLog] id: {0}, title: {1}, createDate: {2}, displayDate: {3}", foodLogId, title, createDate, displayDate);
    }

    public class Comment
    {
        public string nickname;
        public Uri profileImageUrl;
        public string serviceAccount;
        public string comment;
    }

    public class Tag
    {
        public string id;
        public string textKey;
        public string backgroundColorInHex;
        public string textColorInHex;
    }
}
