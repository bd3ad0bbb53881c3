// Scene names, used through nameof.
public enum ScreenName
{
    StepsTrackerScene
}
