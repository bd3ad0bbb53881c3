// Stand-in for BestHTTP's HTTPMethods enum (the request methods the app sends).
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete,
    }
}
