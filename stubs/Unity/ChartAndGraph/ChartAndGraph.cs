// Stand-in for Chart And Graph (namespace ChartAndGraph): the app imports the namespace and uses nothing in it.
namespace ChartAndGraph
{
    internal static class NamespaceMarker { }
}
