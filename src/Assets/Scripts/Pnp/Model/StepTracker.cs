// Stored by name in PlayerPrefs "SelectedStepTracker" (User.SelectedStepTracker).
public enum StepTracker
{
    None,
    DefaultHealth,
    Validic
}
