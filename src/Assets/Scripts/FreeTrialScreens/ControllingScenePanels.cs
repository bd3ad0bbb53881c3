// Panel indexes of the Login scene (activate, login, forgot password, email sent).
public enum ControllingScenePanels
{
    LoginPanel = 1
}
