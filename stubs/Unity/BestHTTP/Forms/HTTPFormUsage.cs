// Stand-in for BestHTTP's BestHTTP.Forms.HTTPFormUsage: how a request's fields are sent.
namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        /// <summary>URL-encoded, unless there is binary data or a long value (then multipart), as BestHTTP picks.</summary>
        Automatic,
        /// <summary>application/x-www-form-urlencoded.</summary>
        UrlEncoded,
        /// <summary>multipart/form-data.</summary>
        Multipart,
    }
}
