// A range of values, such as HealthManager.getSuggestedWeight's healthy weight range.
public struct RangeFloat
{
    public float start;
    public float end;
}
