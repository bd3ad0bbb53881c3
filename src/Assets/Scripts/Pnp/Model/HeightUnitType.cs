// Stored by name and sent to the server as "cm" / "inch".
public enum HeightUnitType
{
    cm,
    inch
}
