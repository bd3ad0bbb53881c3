// Stored by name and sent to the server as "kg" / "lbs".
public enum WeightUnitType
{
    kg,
    lbs
}
