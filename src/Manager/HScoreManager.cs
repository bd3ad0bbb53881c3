using System;
using System.Collections.Generic;
using BestHTTP;
using AlreDex;
using AlreDex;
using AlreDex.Model;
using AlreDex.Utils;
using UnityEngine;
using Logger = AlreDex.Logger;

public class HScoreHistory : BaseParam, IComparable<HScoreHistory>
{
    public DateTime datetime;
    public float hScore;
    public HScoreHistory()
    {
    }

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

    public List<HScoreHistory> lastLoadedHScoreHistory = null;
    public HScoreHistory currentHScore = null;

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
                        if (jsonObj.HasField("metadata"))
                        {
                            this.updateMetaData(jsonObj["metadata"]);
                        }
                        if (jsonObj.HasField("history"))
                        {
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
                            hScoreHistoryList.Sort();
                            if (jsonObj.HasField("mydnaplus") && jsonObj["mydnaplus"].HasField("health"))
                            {
                                float hScore = jsonObj["mydnaplus"]["health"]["score"].f;
                                this.currentHScore = new HScoreHistory();
                                this.currentHScore.hScore = hScore;
                                this.currentHScore.datetime = DateTime.UtcNow;
                            }

                            lastLoadedHScoreHistory = hScoreHistoryList;

                            if (this.HScoreHistoryDidLoaded != null)
                            {
                                this.HScoreHistoryDidLoaded(hScoreHistoryList);
                            }

                        }
                        else
                        {
                            Debug.Log("Dont have history fields");
                        }


                    }
                    catch (Exception e)
                    {
                        Logger.Log(e.Message + ", stacktrace: " + e.StackTrace, LogLevel.Error);

                    }

                }
                else if (this.HScoreHistoryLoadFail != null)
                {
                    this.HScoreHistoryLoadFail();
                }
            },
            string.Format("HScore?product={0}&jwt={1}",
                SystemConfigManager.I.currentConfiguration.productCode,
                jwt
            ),
            APIHost.Register);
    }

    void updateMetaData(JSONObject metaData)
    {
        var m = metaData;
        if (m.HasField("weight"))
        {
            if (m["weight"].IsNumber)
            {
                User.I.weight = m["weight"].f;
            }
            else
            {
                User.I.weight = float.Parse(m["weight"].str);
            }
        }

        if (m.HasField("height"))
        {
            if (m["height"].IsNumber)
            {
                
                User.I.height = m["height"].f;
            }
            else
            {
                User.I.height = float.Parse(m["height"].str);
            }
        }

        if (m.HasField("waistCircumference"))
        {
            if (m["waistCircumference"].IsNumber)
            {
                User.I.waistCircumference = m["waistCircumference"].f;
            }
            else
            {
                User.I.waistCircumference = float.Parse(m["waistCircumference"].str);
            }
        }

        if (m.HasField("birthday"))
        {
            var bStr = m["birthday"].str;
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

        if (m.HasField("gender"))
        {
            var gStr = m["gender"].str;
            if (gStr.ToLower().StartsWith("m"))
            {
                User.I.gender = GenderType.Male;
            }
            else if (gStr.ToLower().StartsWith("f"))
            {
                User.I.gender = GenderType.Female;
            }
        }

        if (m.HasField("exercise"))
        {
            var exercise = m["exercise"];
            if (exercise.IsNumber)
            {
                User.I.exerciseLevel = exercise.f;
            }
            else
            {
                float f = -1;
                if (!float.TryParse(exercise.str, out f)) f = -1;
                User.I.exerciseLevel = f;
            }
        }

        if (m.HasField("ethnicity"))
        {
            var ethnicity = m["ethnicity"];
            if (ethnicity.IsNumber)
            {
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
