// The back-end services that API.GetHost turns into a base URL.
public enum APIHost
{
    Register,
    Alvedex,
    Skytree,
    CheckFront,
    ValidicApp,
    ValidicApi,
    Empty,
    Renvivel
}
