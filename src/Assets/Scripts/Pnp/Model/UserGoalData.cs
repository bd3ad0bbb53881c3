/*
 * Holds a user's body measurements and goals, and converts them to and from UserProfileGoalParam.
 * getUserGoalDataJsonString fills a param from the fields and serializes it with JsonUtility.
 * convertToUserGoalData maps a param back and turns unit strings into enums. The goalSteps and
 * goalWeight setters ignore values of zero or below, and goalWeight reads as the current weight
 * until a positive goal is set.
 */
using UnityEngine;

public class UserGoalData
{
    public int age;
    public float height;
    public GenderType gender;
    public HeightUnitType heightUnit;
    public float weight;
    public WeightUnitType weightUnit;
    private float _goalWeight = 0f;
    public WeightUnitType goalWeightUnit;
    public float goalWeightPerWeek;
    public int goalCaloriesPerDay;
    private int _goalSteps = 7000;
    public int goalHealthPoints;
    public int reachWeek = 16;
    public bool isLoseWeight = true;

    public int goalSteps
    {
        get { return _goalSteps; }
        // Zero or negative values are dropped, so goalSteps keeps its prior value, which is 7000
        // by default.
        set { if (value > 0) _goalSteps = value; }
    }

    public float goalWeight
    {
        // A goal still at 0 falls back to the current weight, so weight 80 with no goal set reads
        // as goalWeight 80.
        get { return _goalWeight != 0f ? _goalWeight : weight; }
        set { if (value > 0) _goalWeight = value; }
    }

    public WeightUnitType goalWeightPerWeekUnit
    {
        get
        {
            // The weekly rate has no unit of its own and always reports the goal weight unit.
            return goalWeightUnit;
        }
    }

    public string getUserGoalDataJsonString()
    {
        UserProfileGoalParam param = new UserProfileGoalParam();
        {
            param.age = age;
            // Every gender other than Male is written as "f".
            param.gender = gender == GenderType.Male ? "m" : "f";
            param.height = height;
            param.weight = weight;
            param.goalSteps = goalSteps;
            param.reachWeek = reachWeek;
            param.goalWeight = goalWeight;

            param.heightUnit = heightUnit.ToString(); // "cm" or "inch"
            param.weightUnit = weightUnit.ToString();  // "kg" or "lbs"
            // startWeight and weight are both taken from the same current weight.
            param.startWeight = weight;

            param.goalWeightUnit = goalWeightUnit.ToString();
            param.reachGoalWeight = goalWeightPerWeek;

            param.goalIsLoseWeight = isLoseWeight;
            param.reachGoalCalories = goalCaloriesPerDay;

            param.reachGoalWeightUnit = goalWeightPerWeekUnit.ToString();
            param.goalHealthPoints = goalHealthPoints;
        }

        return JsonUtility.ToJson(param);
    }

    public static UserGoalData convertToUserGoalData(UserProfileGoalParam param)
    {
        UserGoalData data = new UserGoalData();

        data.age = param.age;
        data.height = param.height;
        // Only a value starting with lowercase "m" gives Male, so "M" or any other string gives
        // Female.
        data.gender = param.gender.StartsWith("m") ? GenderType.Male : GenderType.Female;
        data.weight = param.weight;
        // These go through the property setters, so a zero param value leaves goalSteps at 7000
        // and goalWeight falling back to weight.
        data.goalSteps = param.goalSteps;
        data.reachWeek = param.reachWeek;
        data.goalWeight = param.goalWeight;
        data.goalHealthPoints = param.goalHealthPoints;

        // Unit strings are compared against enum names, and any unmatched string, including an
        // empty one, falls back to cm here and to kg below.
        if (param.heightUnit == HeightUnitType.inch.ToString())
        {
            data.heightUnit = HeightUnitType.inch;
        } else
        {
            data.heightUnit = HeightUnitType.cm;
        }

        if (param.weightUnit == WeightUnitType.lbs.ToString())
        {
            data.weightUnit = WeightUnitType.lbs;
        } else
        {
            data.weightUnit = WeightUnitType.kg;
        }

        if (param.goalWeightUnit == WeightUnitType.lbs.ToString())
        {
            data.goalWeightUnit = WeightUnitType.lbs;
        } else
        {
            data.goalWeightUnit = WeightUnitType.kg;
        }
        data.goalWeightPerWeek = param.reachGoalWeight;

        data.isLoseWeight = param.goalIsLoseWeight;
        data.goalCaloriesPerDay = param.reachGoalCalories;

        return data;
    }
}
