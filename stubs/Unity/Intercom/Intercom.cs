// Stand-in for the Intercom Unity SDK (namespace Intercom): the app imports the namespace and uses nothing in it
// (it reaches Intercom through its own native plug-in).
namespace Intercom
{
    internal static class NamespaceMarker { }
}
