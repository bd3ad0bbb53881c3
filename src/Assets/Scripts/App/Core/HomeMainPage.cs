// The pages of the home screen, in the order of the home panel's lists
// (HomePanelController indexes themeColor and chartPanelControllers with it).
public enum HomeMainPage
{
    Diary,
    Food,
    Exercise,
    Weight
}
