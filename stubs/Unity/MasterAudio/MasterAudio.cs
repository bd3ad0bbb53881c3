// Stand-in for MasterAudio (namespace DarkTonic.MasterAudio): the app imports the namespace and uses nothing in it.
namespace DarkTonic.MasterAudio
{
    internal static class NamespaceMarker { }
}
