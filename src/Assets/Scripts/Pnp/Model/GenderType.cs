// Stored by name in PlayerPrefs "gender" (User.gender); Male is the default.
public enum GenderType
{
    Male,
    Female
}
