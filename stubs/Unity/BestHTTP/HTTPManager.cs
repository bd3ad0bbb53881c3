// Stand-in for BestHTTP's HTTPManager: the plug-in's global set-up and defaults.
namespace BestHTTP
{
    public static class HTTPManager
    {
        /// <summary>Whether new requests keep their connection open; a request made with false asks the server to close it.</summary>
        public static bool KeepAliveDefaultValue { get; set; } = true;

        /// <summary>Prepares the plug-in; the transport here is ready on first use, so there is nothing more to do.</summary>
        public static void Setup() => Extensions.HttpGate.Prepare();
    }
}
