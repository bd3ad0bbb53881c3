/*
 * Connects the app's health screens to a native scale plugin and to a server, and holds the health
 * calculations those screens use. The singleton is created on first access, lives across scene
 * loads, and relays the native plugin's scale events as C# events. Reading the scale and loading
 * data both report back through events, not return values. Each submit method routes through
 * SumbmitHealthData, which calls the caller's callback and then reloads the user's health data.
 * The rest are pure BMR, BMI, calorie and target calculations.
 */
using BestHTTP.Forms;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AlreDex;

public class HealthManager : MonoBehaviour {
    public enum HealthDataType {
        Steps,
        Weight,
        Foodlog
    }


    # region Instances
    private static HealthManager _instance;
    /// <summary>
    /// Builds the singleton lazily and subscribes to native events only when the instance is
    /// created. Event names are lower-cased before matching, so casing from the native side does
    /// not matter, and unmatched names are dropped.
    /// </summary>
    public static HealthManager I {
        get {
            if (_instance == null) {
                GameObject newSkytreeObject = new GameObject();
                // Keeps the manager and its event subscriptions alive when scenes change.
                DontDestroyOnLoad(newSkytreeObject);
                newSkytreeObject.name = "HealthManager";
                _instance = newSkytreeObject.AddComponent<HealthManager>();
                TaldeDor.NativePlugin.onEventFired += (eventName, param) => {
                    
                    if (eventName.ToLower ().Equals ("scaledidconnected")) {
                        if (_instance.scaleDidConnected != null)
                            _instance.scaleDidConnected ();
                    } else if (eventName.ToLower ().Equals ("startsearchingscale")) {
                        if (_instance.didStartSearchingScale != null)
                            _instance.didStartSearchingScale ();
                    } else if (eventName.ToLower ().Equals ("scalediddisconnected")) {
                        if (_instance.scaleDidDisconnected != null)
                            _instance.scaleDidDisconnected ();
                    } else if (eventName.ToLower ().Equals ("checkbluetoothstate")) {
                        if (_instance.checkBluetoothState != null)
                            _instance.checkBluetoothState ();
                    }
                };
            }
            return _instance;
        }
    }
    #endregion

    public event Action didStartSearchingScale;
    public event Action scaleDidConnected;
    public event Action scaleDidDisconnected;
    public event Action checkBluetoothState;

    /// <summary>
    /// The first argument is true when the native call reported an error or no weight field was
    /// found, so handlers should treat it as an error flag.
    /// </summary>
    public event Action<bool, string, float> WeightDidUpdated; // success, message, weight

    private UserHealthData _userHealthData;
    public UserHealthData userHealthData { get { return _userHealthData; } }

    public event Action<bool, string, UserHealthData> userHealthDataDidLoaded; // success, message
    
    /// <summary>
    /// Asks the native plugin for a scale reading and raises WeightDidUpdated from its callback;
    /// nothing is returned here.
    /// </summary>
    public void getWeightFromScale() {
        // get weight from native api
        
        TaldeDor.NativePlugin.I.getBleScaleWeight(
            (msg, hasError) => {
                Debug.Log("get Weight from scale callback: " + hasError + ", " + msg);                
                
                try {
                    if (!hasError) {
                        JSONObject obj = new JSONObject(msg);

                        // The weight arrives as a string and keeps "0" if the field is absent; a
                        // non-numeric value makes float.Parse throw, which the catch below reports
                        // with weight 0.
                        string weight = "0";
                        bool success = obj.GetField(ref weight, "weight");

                        if (WeightDidUpdated != null)
                            WeightDidUpdated(hasError || !success, msg, float.Parse(weight));
                    } else {
                        JSONObject obj = new JSONObject(msg);

                        string message = string.Empty;
                        // Error replies carry their text in "errMsg"; without it a fixed message
                        // is sent instead.
                        bool success = obj.GetField(ref message, "errMsg");

                        if (WeightDidUpdated != null)
                            WeightDidUpdated(true, (success) ? message : "Get Weight Error", 0f);
                    }
                    
                } catch (Exception e) {
                    Debug.LogError("error while getting result from scale: " + e.Message + ", " + e.StackTrace);
                    if (WeightDidUpdated != null)
                        WeightDidUpdated(true, e.Message, 0f);
                }
            }
        );
    }

    /// <summary>
    /// Fetches the user's health data and reports the outcome only through userHealthDataDidLoaded,
    /// which gets false with the reason on request failure or on any parsing exception.
    /// </summary>
    public void GetUserHealthData() {
        Debug.Log("Sam: getting healthData");
        AlreDex.Utils.Singleton<API>.I.getRequest((success, msg) => {
            if (success) {
                try {
                    // JsonUtility fills the typed fields; the history arrays are filled afterwards
                    // from a JSONObject because each history entry is an object keyed by its own
                    // timestamp.
                    _userHealthData = JsonUtility.FromJson<UserHealthData>(msg);
                    // A zero weightToday counts as no reading today, so the stored user weight is
                    // left unchanged.
                    if (_userHealthData.weightToday != 0.0f) { 
                        User.I.weight = _userHealthData.weightToday;
                    }

                    JSONObject jsonData = new JSONObject(msg);
                    JSONObject arrayData = jsonData.GetField("historyData");
                    if (arrayData.HasField("Weight")){
                        List<JSONObject> weightArray = arrayData.GetField("Weight").list;
                        _userHealthData.weightHistoryDates = new float[weightArray.Count];
                        _userHealthData.weightHistoryValues = new float[weightArray.Count];
                        
                        for (int i=0; i<weightArray.Count; i++)
                        {
                            // Each entry has one key, the timestamp, so an entry like {"<t>":
                            // 72.5} gives date float(t) and value 72.5, read back with that same
                            // key.
                            string timestamp = weightArray[i].keys[0];
                            _userHealthData.weightHistoryDates[i] = float.Parse(timestamp);
                            _userHealthData.weightHistoryValues[i] = float.Parse(
                                                        weightArray[i].GetField(timestamp).ToString());
                        }
                    }

                    if (arrayData.HasField("HealthScore"))
                    {
                        List<JSONObject> scoreArray = arrayData.GetField("HealthScore").list;
                        _userHealthData.healthScoreHistoryDates = new float[scoreArray.Count];
                        _userHealthData.healthScoreHistoryValues = new int[scoreArray.Count];
                        
                        for (int i=0; i<scoreArray.Count; i++)
                        {
                            string timestamp = scoreArray[i].keys[0];
                            _userHealthData.healthScoreHistoryDates[i] = float.Parse(timestamp);
                            _userHealthData.healthScoreHistoryValues[i] = int.Parse(
                                                        scoreArray[i].GetField(timestamp).ToString());
                        }
                    }

                    if (arrayData.HasField("Steps"))
                    {
                        List<JSONObject> stepsArray = arrayData.GetField("Steps").list;
                        _userHealthData.stepHistoryDates = new float[stepsArray.Count];
                        _userHealthData.stepHistorValues = new int[stepsArray.Count];
                        
                        for (int i=0; i<stepsArray.Count; i++)
                        {
                            string timestamp = stepsArray[i].keys[0];
                            _userHealthData.stepHistoryDates[i] = float.Parse(timestamp);
                            _userHealthData.stepHistorValues[i] = int.Parse(
                                                        stepsArray[i].GetField(timestamp).ToString());
                        }
                    }

                    // Calories consumed today come from the local PlayerPrefs total, not from the
                    // server reply, and default to 0.
                    _userHealthData.caloriesConsumedToday = 
                                    PlayerPrefs.GetInt("temploggedTotalCalories", 0);

                    JSONObject userData = jsonData.GetField("UserData");
                    if (userData.HasField("participate_in_leader_board"))
                    {
                        long participateInLeaderboard = userData["participate_in_leader_board"].i;
                        // Only a value of exactly 1 counts as taking part in the leaderboard.
                        User.I.isParticipateLeaderboard = (participateInLeaderboard == 1);
                    }

                    // Listeners get the data before it is saved, so a listener that throws skips
                    // the save and also triggers the failure event below.
                    if (userHealthDataDidLoaded != null) {
                        userHealthDataDidLoaded(true, "json loaded", _userHealthData);
                    }

                    AlreDex.Utils.Singleton<SavesController>.I.SaveUserHealthData(_userHealthData);    
                } catch (Exception e) {
                    // _userHealthData keeps whatever was assigned before the exception, so it can
                    // be partly filled even though listeners get null.
                    if (userHealthDataDidLoaded != null)
                        userHealthDataDidLoaded(false, "Json parsing error: " + e.Message, null);
                }
            }
            else {
                if (userHealthDataDidLoaded != null)
                    userHealthDataDidLoaded(false, msg, null);
            }
        }, string.Format("userHealthData?serviceAccount={0}&uid={1}&tokenId={2}&productCode={3}", 
            User.I.serviceAccount, User.I.uid, User.I.tokenId, 
                AlreDex.Utils.Singleton<SystemConfigManager>.I.currentConfiguration.productCode), APIHost.Skytree);
    }

    public void SubmitSteps (JSONObject stepsRecord, APICallback callback) {
        SumbmitHealthData(stepsRecord, 0.0f, true, HealthDataType.Steps, callback);
    }

    public void SubmitWeight (float weight, APICallback callback) { 
        SumbmitHealthData(null, weight, true, HealthDataType.Weight, callback);
    }

    /// <summary>
    /// Same as the two-argument overload, which passes true for getScore.
    /// </summary>
    public void SubmitWeight (float weight, bool getScore, APICallback callback) { 
        SumbmitHealthData(null, weight, getScore, HealthDataType.Weight, callback);
    }

    // add food log to the current julie score
    public void SubmitFoodLogSkytree (APICallback callback) {
        // A food log is sent as the value 1.0 with score updating on.
        SumbmitHealthData(null, 1.0f, true, HealthDataType.Foodlog, callback);
    }

    /// <summary>
    /// Sends one health record and, once the server answers, runs the caller's callback first and
    /// then reloads health data whether the submit succeeded or failed.
    /// </summary>
    public void SumbmitHealthData (JSONObject histData, float data, bool updateScore,  
                                        HealthDataType hdt, APICallback callback) {
        APICallback CallbackToUse = (success, msg) => {
            if (callback != null)
                callback(success, msg);

            GetUserHealthData();
        };

        SubmitHealthDataParam param = new SubmitHealthDataParam();
        // Records without history are sent with an empty string rather than null.
        param.histData = string.Empty;
        if (histData != null) {
            param.histData =  histData.ToString();
        }
        param.data = data;
        param.updateScore = updateScore;
        // The type goes out as the enum name, such as "Steps", "Weight" or "Foodlog".
        param.type = hdt.ToString();

        AlreDex.Utils.Singleton<API>.I.postRequest(CallbackToUse, "submitHealthData", param, APIHost.Skytree);
    }

    // calculate target calories that user should take on daily basis
    public float getTargetCalories(WeightStatusType type, float weight, float targetWeight, float heightInM, int age, int exerciseLevel, GenderType gender) {
        float bmr = getBMR(weight, heightInM, age, gender);
        float activityFactor = 0;
        switch (exerciseLevel) {
            case 2 :
                activityFactor = 1.375f;
                break;
            case 3 :
                activityFactor = 1.55f;
                break;
            case 4 :
                activityFactor = 1.725f;
                break;
            case 5 :
                activityFactor = 1.9f;
                break;
            // Levels 1, 0, negatives and anything above 5 all use the lowest factor.
            default :
                activityFactor = 1.2f;
                break;
        }
        Debug.Log("weight: " + weight + " targetWeight: " + targetWeight + " heightInM: " + heightInM.ToString("F3") + " age: " + age + " exerciseLevel: " + exerciseLevel + " gender: " + gender);
        Debug.Log("bmr: " + bmr + ", exerciseLevel: " + exerciseLevel + ", activity factor: " + activityFactor);

        float maintainCalories = 0f;

        if (targetWeight > weight) {
            maintainCalories = (bmr * activityFactor) + 250f;
        } else if (targetWeight < weight) {
            maintainCalories = (bmr * activityFactor) - 500f;
        } else {
            maintainCalories = (bmr * activityFactor);
        }

        return Mathf.Max(minCalories, maintainCalories);
    }

    /// <summary>
    /// Floor for the daily calorie target returned by getTargetCalories.
    /// </summary>
    const float minCalories = 1200;
    const float targetWeightReduceRate = 0.93f;
    /// <summary>
    /// Healthy and None keep the current weight; every other status aims 7% lower, so 90 kg gives
    /// 83.7 kg.
    /// </summary>
    public float getTargetWeight (WeightStatusType type, float currentWeight){
        if (type == WeightStatusType.Healthy || type == WeightStatusType.None)
             return currentWeight;
        return currentWeight * targetWeightReduceRate;
    }

    /// <summary>
    /// Height is converted to centimetres. Example at 60 kg, 1.65 m, age 30: 600 + 1031.25 − 150 =
    /// 1481.25, then −161 gives 1320.25 for female or +5 gives 1486.25 otherwise.
    /// </summary>
    public float getBMR(float weight, float heightInM, int age, GenderType gender) {
        if (gender == GenderType.Female) {
            // female
            return 10*weight + 6.25f*(heightInM * 100f) - 5*age - 161;
        } else {
            // male + not select
            return 10*weight + 6.25f*(heightInM * 100f) - 5*age + 5;
        }
    }

    public float getBMI(float weight, float heightInM) {
        // A zero height returns 0 instead of dividing by zero, which then classifies as
        // Underweight.
        if (heightInM == 0) {
            return 0;
        }
        return weight/(heightInM*heightInM);
    }

    /// <summary>
    /// Maps BMI to a status with lower cut-offs for ethnicity 1. Each bound is exclusive at the
    /// top, so BMI 24 is Overweight for ethnicity 1 and Healthy otherwise, and exactly 23 is
    /// already Overweight for ethnicity 1.
    /// </summary>
    public WeightStatusType getWeightStatus(float weight, float heightInM, int ethnicity) {
        float bmi = getBMI(weight, heightInM);

        WeightStatusType returnType = WeightStatusType.Healthy;
        if (ethnicity == 1)
        {
            // asians
            if (bmi < 18.5) { 
                returnType = WeightStatusType.Underweight;
            } else if (bmi < 23) {
                returnType = WeightStatusType.Healthy;
            } else if (bmi < 27) {
                returnType = WeightStatusType.Overweight;
            } else {
                returnType = WeightStatusType.Obese;
            }
        } 
        else 
        {
            if (bmi < 18.5) { 
                returnType = WeightStatusType.Underweight;
            } else if (bmi < 25) {
                returnType = WeightStatusType.Healthy;
            } else if (bmi < 30) {
                returnType = WeightStatusType.Overweight;
            } else {
                returnType = WeightStatusType.Obese;
            }
        }
        return returnType;
    }

    /// <summary>
    /// Converts the healthy BMI band into kilograms for the given height, rounding the lower bound
    /// up and the upper bound down to one decimal so both stay inside the band. At 1.70 m: 18.5 ×
    /// 2.89 = 53.465 gives 53.5, and 24.9 × 2.89 = 71.961 gives 71.9, or 66.4 for ethnicity 1.
    /// </summary>
    public RangeFloat getSuggestedWeight(float heightInM, int ethnicity) {
        RangeFloat range;
        if (ethnicity == 1)
        {
            // asians
            range.start = (Mathf.Ceil((18.5f*heightInM*heightInM)*10))/10; //18.5 or a bit higher
            range.end = (Mathf.Floor((23f*heightInM*heightInM)*10))/10;
        } 
        else // not asians
        {
            range.start = (Mathf.Ceil((18.5f*heightInM*heightInM)*10))/10; //18.5 or a bit higher
            range.end = (Mathf.Floor((24.9f*heightInM*heightInM)*10))/10;
        }
        return range;
    }

    /// <summary>
    /// Divides the kilograms to lose by a weekly rate, 0.68 for Obese and 0.45 otherwise, and
    /// rounds up to whole weeks. Example: 80 to 74 kg not obese gives 6 / 0.45 = 13.33, returned as
    /// 14.
    /// </summary>
    public int getTimeToTarget (WeightStatusType type, float currentWeight, float targetWeightInKg){
        float weekToLose = 4f;
        if (type == WeightStatusType.Obese)
        {
            weekToLose = (currentWeight-targetWeightInKg)/ 0.68f;
        }
        else 
        {
            weekToLose = (currentWeight-targetWeightInKg)/ 0.45f;
        }

        Debug.Log("getTimeToTarget: " + weekToLose + ", currentWeight: " + currentWeight + ", targetWeightInKg: " + targetWeightInKg +  ", WeightStatusType: " + type + " ethnicity: " + User.I.ethnicity);

        // A target above the current weight gives a negative count, which is clamped so the result
        // is 0 weeks.
        if (weekToLose < 0) {
            weekToLose = 0f;
        }

        return Mathf.CeilToInt(weekToLose);
    }
}
