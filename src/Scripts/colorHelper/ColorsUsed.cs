// The app's palette, turned into colors by Colors.getColor.
public enum ColorsUsed
{
    hScore,
    hScoreUnfilled,
    food,
    exercise,
    weight,
    learn,
    disabledGray,
    grayText,
    white,
    vLightGrey
}
