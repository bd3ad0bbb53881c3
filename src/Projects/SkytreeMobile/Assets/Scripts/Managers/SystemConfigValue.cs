// The configured limits that SystemConfigManager.getValue returns.
public enum SystemConfigValue
{
    NONE,
    MinWeight,
    MaxWeight,
    MinHeight,
    MaxHeight,
    MinWaistCircumference,
    MaxWaistCircumference
}
