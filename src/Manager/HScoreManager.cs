/*
 * Fetches a user's health-score history from a remote endpoint, parses the JSON reply into
 * HScoreHistory entries sorted by time, and passes them to listeners. getHScoreHistory sends the
 * request with the product code and token in the query string. Its callback first copies any
 * "metadata" block into the User singleton through updateMetaData. It then builds and sorts the
 * history list, records the current score, stores the list and raises HScoreHistoryDidLoaded. A
 * failed request raises HScoreHistoryLoadFail instead, and an exception while parsing is only
 * logged.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using AlreDex;
using AlreDex;
using AlreDex.Model;
using AlreDex.Utils;
using UnityEngine;
using Logger = AlreDex.Logger;

/// <summary>
/// One score sample; comparing by datetime lets List.Sort order samples from oldest to newest.
/// </summary>
public class HScoreHistory : BaseParam, IComparable<HScoreHistory>
{
    public DateTime datetime;
    public float hScore;
    public HScoreHistory()
    {
    }

    /// <summary>
    /// A null argument counts as smaller, so non-null entries sort after it; equal timestamps
    /// return 0, and List.Sort is not stable, so their relative order may change.
    /// </summary>
    public int CompareTo(HScoreHistory his)
    {
        if (his == null) return 1;
        return this.datetime.CompareTo(his.datetime);
    }
}

public class HScoreManager : Singleton<HScoreManager>
{
    public event Action<List<HScoreHistory>> HScoreHistoryDidLoaded;
    public event Action HScoreHistoryLoadFail;

    /// <summary>
    /// Stays null until a response with a "history" field parses without an exception; a later
    /// response without history keeps the previous list.
    /// </summary>
    public List<HScoreHistory> lastLoadedHScoreHistory = null;
    /// <summary>
    /// Its datetime is the local parse time in UTC, not a server time, and it is replaced only when
    /// the response has both "history" and a top-level mydnaplus.health.
    /// </summary>
    public HScoreHistory currentHScore = null;

    /// <summary>
    /// Results arrive only through the two events and the public fields, so callers should
    /// subscribe before calling.
    /// </summary>
    public void getHScoreHistory(string jwt)
    {
        API.I.getRequest(
            (bool success, string response) =>
            {
                Debug.Log("get hScore response: " + response);
                if (success)
                {
                    try
                    {
                        var jsonObj = new JSONObject(response);
                        var hScoreHistoryList = new List<HScoreHistory>();
                        // Metadata is applied before history is read, so User fields can change
                        // even if history is missing or parsing throws later.
                        if (jsonObj.HasField("metadata"))
                        {
                            this.updateMetaData(jsonObj["metadata"]);
                        }
                        if (jsonObj.HasField("history"))
                        {
                            // Each key is parsed as a long Unix timestamp and converted with
                            // Helper.UnixTimeStampToDateTime; an entry with a non-numeric key is
                            // logged and skipped.
                            var dtArray = jsonObj["history"].keys;
                            foreach (var dtStr in dtArray)
                            {
                                var container = jsonObj["history"][dtStr];
                                if (container.HasField("mydnaplus") && container["mydnaplus"].HasField("health"))

                                {
                                    float hScore = container["mydnaplus"]["health"]["score"].f;
                                    long dt;
                                    if (long.TryParse(dtStr, out dt))
                                    {
                                        HScoreHistory history = new HScoreHistory();
                                        history.datetime = Helper.UnixTimeStampToDateTime(dt);
                                        history.hScore = hScore;
                                        Debug.Log("history " + history.datetime + ", hscore: " + history.hScore);
                                        hScoreHistoryList.Add(history);
                                    }
                                    else
                                    {
                                        Debug.Log("cannot parse "
                                        + dtStr + " or "
                                        + container["mydnaplus"]["health"]["score"]);
                                    }
                                }
                                else
                                {
                                    Debug.Log("dont have mydnaplus field");
                                }
                            }
                            // Sorting uses CompareTo, so the list ends up oldest first whatever
                            // order the keys had in the JSON object.
                            hScoreHistoryList.Sort();
                            if (jsonObj.HasField("mydnaplus") && jsonObj["mydnaplus"].HasField("health"))
                            {
                                float hScore = jsonObj["mydnaplus"]["health"]["score"].f;
                                this.currentHScore = new HScoreHistory();
                                this.currentHScore.hScore = hScore;
                                this.currentHScore.datetime = DateTime.UtcNow;
                            }

                            // Assigned before the event fires so handlers can also read the field.
                            lastLoadedHScoreHistory = hScoreHistoryList;

                            if (this.HScoreHistoryDidLoaded != null)
                            {
                                this.HScoreHistoryDidLoaded(hScoreHistoryList);
                            }

                        }
                        else
                        {
                            // No event fires on this path, so listeners get neither success nor
                            // failure.
                            Debug.Log("Dont have history fields");
                        }


                    }
                    catch (Exception e)
                    {
                        // No failure event is raised here, so listeners waiting on either event
                        // receive nothing.
                        Logger.Log(e.Message + ", stacktrace: " + e.StackTrace, LogLevel.Error);

                    }

                }
                else if (this.HScoreHistoryLoadFail != null)
                {
                    // Raised only when the request itself reports failure, not for bad JSON.
                    this.HScoreHistoryLoadFail();
                }
            },
            string.Format("HScore?product={0}&jwt={1}",
                SystemConfigManager.I.currentConfiguration.productCode,
                jwt
            ),
            APIHost.Register);
    }

    /// <summary>
    /// Every field is optional and handled on its own, and an absent field keeps the user's earlier
    /// value. Weight, height and waist accept a number or a numeric string; float.Parse throws on a
    /// bad string, and that exception reaches the callback's catch and stops the history from
    /// loading.
    /// </summary>
    void updateMetaData(JSONObject metaData)
    {
        if (metaData.HasField("weight"))
        {
            if (metaData["weight"].IsNumber)
            {
                User.I.weight = metaData["weight"].f;
            }
            else
            {
                User.I.weight = float.Parse(metaData["weight"].str);
            }
        }

        if (metaData.HasField("height"))
        {
            if (metaData["height"].IsNumber)
            {
                
                User.I.height = metaData["height"].f;
            }
            else
            {
                User.I.height = float.Parse(metaData["height"].str);
            }
        }

        if (metaData.HasField("waistCircumference"))
        {
            if (metaData["waistCircumference"].IsNumber)
            {
                User.I.waistCircumference = metaData["waistCircumference"].f;
            }
            else
            {
                User.I.waistCircumference = float.Parse(metaData["waistCircumference"].str);
            }
        }

        if (metaData.HasField("birthday"))
        {
            var bStr = metaData["birthday"].str;
            // Expects year-month-day, so "1990-04-07" splits into 1990, 4 and 7; too few tokens or
            // an invalid date throws, is logged, and leaves birthday unchanged.
            var tokens = bStr.Split('-');
            try
            {
                User.I.birthday = new DateTime(
                    int.Parse(tokens[0]),
                    int.Parse(tokens[1]),
                    int.Parse(tokens[2])
                );
            }
            catch (System.Exception e)
            {
                Debug.LogError("error: " + e.Message + ", " + e.StackTrace);
            }
        }

        if (metaData.HasField("gender"))
        {
            var gStr = metaData["gender"].str;
            // Matches any case, so "Male" and "female" both work; any other value leaves gender
            // unchanged.
            if (gStr.ToLower().StartsWith("m"))
            {
                User.I.gender = GenderType.Male;
            }
            else if (gStr.ToLower().StartsWith("f"))
            {
                User.I.gender = GenderType.Female;
            }
        }

        if (metaData.HasField("exercise"))
        {
            var exercise = metaData["exercise"];
            if (exercise.IsNumber)
            {
                User.I.exerciseLevel = exercise.f;
            }
            else
            {
                // Unlike weight and height, a non-numeric string gives -1 instead of throwing.
                float f = -1;
                if (!float.TryParse(exercise.str, out f)) f = -1;
                User.I.exerciseLevel = f;
            }
        }

        if (metaData.HasField("ethnicity"))
        {
            var ethnicity = metaData["ethnicity"];
            if (ethnicity.IsNumber)
            {
                // The number is read through i and cast to int.
                User.I.ethnicity = (int)ethnicity.i;
            }
            else
            {
                int i = -1;
                if (!int.TryParse(ethnicity.str, out i)) i = -1;
                User.I.ethnicity = i;
            }
        }
    }
}
