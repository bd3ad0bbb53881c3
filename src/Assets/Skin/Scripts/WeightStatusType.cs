// Result of HealthManager.getWeightStatus.
public enum WeightStatusType
{
    None,
    Underweight,
    Healthy,
    Overweight,
    Obese
}
