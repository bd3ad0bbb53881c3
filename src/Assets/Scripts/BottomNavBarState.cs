// The tabs of the home screen's bottom navigation bar.
public enum BottomNavBarState
{
    Diary,
    Dna,
    HScore,
    Coach,
    SnapFoodLog
}
