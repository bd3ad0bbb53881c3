/*
 * Keeps the signed-in user's profile and app preferences in Unity PlayerPrefs, so they survive
 * restarts, behind one lazily created shared instance reached through I. Most setters write one
 * key and call PlayerPrefs.Save at once. Getters read the key back and return a fixed fallback
 * when it is missing. Enum settings are stored as their names and matched back by string compare.
 * Goal data, extra data, the tracker lists and the Validic access token live only in memory.
 * Listeners subscribe to userProfileDidUpdated, which fires from the step tracker and weight unit
 * setters or from an explicit fireUserProfileDidUpdateEvent call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AlreDex;

/// <summary>
/// Kind of account; the userType field that holds it is plain memory and is not written to
/// PlayerPrefs.
/// </summary>
public enum UserType
{
    Normal,
    Test,
    Demo,
}

/// <summary>
/// Serializable so JsonUtility can write its public fields; ToString returns that JSON text.
/// </summary>
[Serializable]
public class UserExtraData
{
    public int motivation;
    public int healthCommitment;
    public string selectedCoach;
    public UserExtraData()
    {
    }
    public override string ToString()
    {
        return JsonUtility.ToJson(this);
    }
}


/// <summary>
/// Reach the shared object through I; the implicit public constructor still lets new User() make a
/// separate object, though its PlayerPrefs-backed properties read and write the same keys.
/// </summary>
public class User
{
    /// <summary>
    /// In-memory lists that start empty and are not persisted here.
    /// </summary>
    public List<DNASampleStatus> dnaSampleStatus = new List<DNASampleStatus>();
    public List<ValidicTracker> ValidicFitnessTrackers = new List<ValidicTracker>();

    public string profileImageUrl;
    private Action<string> userLoginFail;
    public string kitcode;
    public UserType userType;
    private UserGoalData _goalData;
    private UserExtraData _extraData;

    public event Action userProfileDidUpdated;

    /// <summary>
    /// Stored as the string "true" or "false"; a missing key or any other stored text reads as
    /// false.
    /// </summary>
    public bool isConnectedStepTracker
    {
        get
        {
            return PlayerPrefs.HasKey("isConnectedStepTracker") && PlayerPrefs.GetString("isConnectedStepTracker").Equals("true");
        }

        set
        {
            PlayerPrefs.SetString("isConnectedStepTracker", (value) ? "true" : "false");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Login state is derived entirely from the serviceAccount key, so setting serviceAccount to
    /// null is what makes this false.
    /// </summary>
    public bool isLogined
    {
        get { return serviceAccount != null; }
    }

    /// <summary>
    /// Stored as "yyyy-MM-dd" text; assigning null deletes the key without calling Save.
    /// </summary>
    public DateTime? birthday
    {
        set
        {
            if (value.HasValue)
            {
                PlayerPrefs.SetString("usersBirthday", value.Value.ToString("yyyy-MM-dd"));
                PlayerPrefs.Save();
            } else
            {
                PlayerPrefs.DeleteKey("usersBirthday");
            }
        }
        get
        {
            if (PlayerPrefs.HasKey("usersBirthday"))
            {
                // A stored "1990-04-05" splits into 1990, 4 and 5 and becomes that date; too few
                // parts, non-numbers or an impossible date throw, get logged, and fall through to
                // null.
                string[] values = PlayerPrefs.GetString("usersBirthday").Split('-');
                try
                {
                    return new DateTime(Int32.Parse(values[0]), Int32.Parse(values[1]), Int32.Parse(values[2]));
                } catch(Exception e)
                {
                    Debug.LogError("error: " + e.Message + ", " + e.StackTrace);
                }
            }

            return null;
        }
    }

    private static User _instance;
    public static User I
    {
        get {
            if(_instance == null)
            {
                _instance = new User();
            }
            return _instance;
        }
    }

    /// <summary>
    /// On the first read a new GUID is generated and saved, so every later read returns that same
    /// value until PlayerPrefs is cleared.
    /// </summary>
    public string uid
    {
        get
        {
            string key = "user_uid";
            if(PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetString(key);
            }
            else
            {
                string uid = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(key, uid);
                PlayerPrefs.Save();
                return uid;
            }
        }
    }
    /// <summary>
    /// The getter lowercases, so a stored "Alice" reads back as "alice"; null deletes the key.
    /// </summary>
    public string username
    {
        set
        {
            if (value == null)
            {
                PlayerPrefs.DeleteKey("username");
            }
            else
            {
                PlayerPrefs.SetString("username", value);
            }
            PlayerPrefs.Save();
        }
        get
        {
            if (PlayerPrefs.HasKey("username"))
            {
                return PlayerPrefs.GetString("username").ToLower();
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Joined with a space even when a part is empty, so with neither name set this is a single
    /// space.
    /// </summary>
    public string nickname
    {
        get { return firstname + " " + lastname; }
    }

    /// <summary>
    /// The presence of this key is what isLogined checks; null removes it.
    /// </summary>
    public string serviceAccount
    {
        set
        {
            if (value == null)
            {
                PlayerPrefs.DeleteKey("serviceAccount");
            }
            else
            {
                PlayerPrefs.SetString("serviceAccount", value);
            }
            PlayerPrefs.Save();
        }
        get
        {
            if (PlayerPrefs.HasKey("serviceAccount"))
            {
                return PlayerPrefs.GetString("serviceAccount");
            }
            return null;
        }
    }

    public string tokenId
    {
        set
        {
            PlayerPrefs.SetString("tokenId", value);
            PlayerPrefs.Save();
        }
        get
        {
            // Returns null rather than an empty string when the key has never been set.
            return PlayerPrefs.GetString("tokenId", null);
        }
    }

    /// <summary>
    /// Reads 0 when never set; the number carries no unit of its own.
    /// </summary>
    public float height
    {
        set
        {
            PlayerPrefs.SetFloat("user_registration_height", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetFloat("user_registration_height", 0);
        }
    }

    public float weight
    {
        set
        {
            PlayerPrefs.SetFloat("user_registration_weight", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetFloat("user_registration_weight", 0);
        }
    }

    public float waistCircumference
    {
        set
        {
            PlayerPrefs.SetFloat("user_waist", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetFloat("user_waist", 0);
        }
    }

    public string selectedCoach
    {
        set
        {
            PlayerPrefs.SetString("user_selectedCoach", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString("user_selectedCoach", string.Empty);
        }
    }

    public float exerciseLevel
    {
        set
        {
            PlayerPrefs.SetFloat("user_exerciseLevel", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetFloat("user_exerciseLevel", 0);
        }
    }
    /// <summary>
    /// -1 stands for "not set", the default read when the key is missing.
    /// </summary>
    public int ethnicity
    {
        set
        {
            PlayerPrefs.SetInt("user_ethnicity", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetInt("user_ethnicity", -1);
        }
    }

    public string lastname
    {
        set
        {
            PlayerPrefs.SetString("lastname", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString("lastname", string.Empty);
        }
    }

    public string firstname
    {
        set
        {
            PlayerPrefs.SetString("firstname", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString("firstname", string.Empty);
        }
    }

    public string email
    {
        set
        {
            PlayerPrefs.SetString("email", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString("email", string.Empty);
        }
    }

    public string phone
    {
        set
        {
            PlayerPrefs.SetString("user_phone", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString("user_phone", string.Empty);
        }
    }

    public string deviceToken
    {
        set
        {
            PlayerPrefs.SetString("deviceToken", value);
            PlayerPrefs.Save();
        }
        get
        {
            return PlayerPrefs.GetString("deviceToken", string.Empty);
        }
    }

    /// <summary>
    /// Stored as the enum name; a missing or unrecognised name reads as Male, so Male is also the
    /// default.
    /// </summary>
    public GenderType gender
    {
        set
        {
            PlayerPrefs.SetString("gender", value.ToString());
            PlayerPrefs.Save();
        }
        get
        {
            string value = PlayerPrefs.GetString("gender", null);
            if (value != null)
            {
                if (value.Equals(GenderType.Female.ToString()))
                {
                    return GenderType.Female;
                }
                if (value.Equals(GenderType.Male.ToString()))
                {
                    return GenderType.Male;
                }
            }
            return GenderType.Male;
        }
    }

    /// <summary>
    /// Returns -1 when no birthday is stored.
    /// </summary>
    public int age
    {
        get
        {
            DateTime? birthday = this.birthday;
            if (!birthday.HasValue)
            {
                return -1;
            }
            DateTime today = DateTime.Today;
            // Example: born in June of year Y, today is in March of year Y+24; the difference is
            // 24, today minus 24 years is March of Y, the birthday falls after that, so the result
            // is 23.
            var age = today.Year - birthday.Value.Year;
            if (birthday.Value > today.AddYears(-age))
            {
                age--;
            }

            return age;
        }
    }

    /// <summary>
    /// Memory only and null until assigned; isGainWeightGoal dereferences it.
    /// </summary>
    public UserGoalData goalData
    {
        set
        {
            _goalData = value;
        }
        get
        {
            return _goalData;
        }
    }

    /// <summary>
    /// Memory only and null until assigned.
    /// </summary>
    public UserExtraData extraData
    {
        set
        {
            _extraData = value;
        }
        get
        {
            return _extraData;
        }
    }


    public void fireUserProfileDidUpdateEvent()
    {
        // The null check avoids a NullReferenceException when nobody has subscribed.
        if (userProfileDidUpdated != null)
        {
            userProfileDidUpdated();
        }
    }

    /// <summary>
    /// A missing key reads true, so the popup shows until it is explicitly set false; stored as 1
    /// or 0.
    /// </summary>
    public bool shouldShowChatSuggestionPopup
    {
        get
        {
            return !PlayerPrefs.HasKey("shouldShowChatSuggestionPopup") || PlayerPrefs.GetInt("shouldShowChatSuggestionPopup") == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("shouldShowChatSuggestionPopup", value == true ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Same default-true rule as shouldShowChatSuggestionPopup.
    /// </summary>
    public bool shouldShowTutorPanel
    {
        get
        {
            return !PlayerPrefs.HasKey("shouldShowTutorPanel") || PlayerPrefs.GetInt("shouldShowTutorPanel") == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("shouldShowTutorPanel", value == true ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Default-true: users count as taking part until they opt out.
    /// </summary>
    public bool isParticipateLeaderboard
    {
        get
        {
            return !PlayerPrefs.HasKey("isParticipateLeaderboard") || PlayerPrefs.GetInt("isParticipateLeaderboard") == 1 ? true : false;
        }
        set
        {
            PlayerPrefs.SetInt("isParticipateLeaderboard", (value == true ? 1 : 0));
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A missing or unrecognised name reads as None. The setter saves and then raises
    /// userProfileDidUpdated.
    /// </summary>
    public StepTracker SelectedStepTracker
    {
        get
        {
            string value = PlayerPrefs.GetString("SelectedStepTracker", null);
            if (value != null)
            {
                if (value.Equals(StepTracker.DefaultHealth.ToString()))
                {
                    return StepTracker.DefaultHealth;
                }
                if (value.Equals(StepTracker.Validic.ToString()))
                {
                    return StepTracker.Validic;
                }
            }
            return StepTracker.None;
        }
        set
        {
            PlayerPrefs.SetString("SelectedStepTracker", value.ToString());
            PlayerPrefs.Save();

            fireUserProfileDidUpdateEvent();
        }
    }

    /// <summary>
    /// Held only in memory, unlike ValidicUserId, so it is null again after a restart.
    /// </summary>
    public string ValidicUserAccessToken = null;
    /// <summary>
    /// Returns null when the key is absent, which callers can tell apart from a stored empty
    /// string.
    /// </summary>
    public string ValidicUserId
    {
        set
        {
            PlayerPrefs.SetString("ValidicUserId", value);
            PlayerPrefs.Save();
        }
        get
        {
            if (!PlayerPrefs.HasKey("ValidicUserId")) return null;
            return PlayerPrefs.GetString("ValidicUserId", string.Empty);
        }
    }

    /// <summary>
    /// Stored as JSON of the tracker; a missing key or an empty string reads as null, and each read
    /// builds a new object.
    /// </summary>
    public ValidicTracker SelectedValidicStepTracker
    {
        get
        {
            if (PlayerPrefs.HasKey("SelectedValidicStepTracker"))
            {
                string trackerString = PlayerPrefs.GetString("SelectedValidicStepTracker", string.Empty);
                if (trackerString.Length == 0)
                    return null;

                return JsonUtility.FromJson<ValidicTracker>(trackerString);
            }
            return null;
        }
        set
        {
            // Null deletes the key without calling Save.
            if (value == null)
            {
                PlayerPrefs.DeleteKey("SelectedValidicStepTracker");
            } else
            {
                string trackerString = JsonUtility.ToJson(value);
                PlayerPrefs.SetString("SelectedValidicStepTracker", trackerString);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// A missing or unrecognised name reads as cm.
    /// </summary>
    public HeightUnitType SelectedHeightUnit
    {
        get
        {
            string value = PlayerPrefs.GetString("SelectedHeightUnit", null);
            if (value != null)
            {
                if (value.Equals(HeightUnitType.cm.ToString()))
                {
                    return HeightUnitType.cm;
                }
                if (value.Equals(HeightUnitType.inch.ToString()))
                {
                    return HeightUnitType.inch;
                }
            }
            return HeightUnitType.cm;
        }
        set
        {
            PlayerPrefs.SetString("SelectedHeightUnit", value.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A missing or unrecognised name reads as kg. The setter raises userProfileDidUpdated so views
    /// can redraw weights in the new unit.
    /// </summary>
    public WeightUnitType SelectedWeightUnit
    {
        get
        {
            string value = PlayerPrefs.GetString("SelectedWeightUnit", null);
            if (value != null)
            {
                if (value.Equals(WeightUnitType.lbs.ToString()))
                {
                    return WeightUnitType.lbs;
                }
                if (value.Equals(WeightUnitType.kg.ToString()))
                {
                    return WeightUnitType.kg;
                }
            }
            return WeightUnitType.kg;
        }
        set
        {
            PlayerPrefs.SetString("SelectedWeightUnit", value.ToString());
            PlayerPrefs.Save();
            fireUserProfileDidUpdateEvent();
        }
    }

    /// <summary>
    /// Reads the shared instance's goalData, not this object's, and throws if it is null. The goal
    /// weight and the current weight are each passed with their own unit to
    /// Helper.convertToSelectedWeightUnit. The result is true only when the converted goal is
    /// strictly greater, so equal weights give false.
    /// </summary>
    public bool isGainWeightGoal
    {
        get
        {
            float goalWeightWithSelectedWeightUnit = Helper.convertToSelectedWeightUnit(I.goalData.goalWeight, I.goalData.goalWeightUnit);
            float userWeightWithSelectedWeightUnit = Helper.convertToSelectedWeightUnit(I.goalData.weight, I.goalData.weightUnit);
            bool isGainWeight = goalWeightWithSelectedWeightUnit > userWeightWithSelectedWeightUnit;
            return isGainWeight;
        }
    }
}
