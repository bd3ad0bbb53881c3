// Indexes of the home panel's function buttons (HomePanelController.didSelectFuncButton).
public static class DietTypeHomeMainPageType
{
    public const int Food = 1;
    public const int Step = 2;
    public const int Weight = 3;
}
