// Stand-in for BestHTTP's HTTPResponse: the status and body of an answered request.
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        readonly byte[] data;
        readonly string reason;
        string text;
        Texture2D texture;

        internal HTTPResponse(int statusCode, string reason, byte[] data)
        {
            StatusCode = statusCode;
            this.reason = reason;
            this.data = data ?? new byte[0];
        }

        public int StatusCode { get; }

        /// <summary>The body as it came.</summary>
        public byte[] Data => data;

        /// <summary>The body read as UTF-8 text.</summary>
        public string DataAsText => text ??= Encoding.UTF8.GetString(data);

        /// <summary>The body loaded as a PNG or JPEG picture.</summary>
        public Texture2D DataAsTexture2D
        {
            get
            {
                if (texture == null)
                {
                    texture = new Texture2D(0, 0);
                    texture.LoadImage(data);
                }
                return texture;
            }
        }
    }
}
