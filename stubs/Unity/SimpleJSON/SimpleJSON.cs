// Stand-in for SimpleJSON (namespace SimpleJSON): the app imports the namespace and uses nothing in it.
namespace SimpleJSON
{
    internal static class NamespaceMarker { }
}
