// Stand-in for BestHTTP's HTTPRequestStates enum: where a request is in its life.
namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        /// <summary>Made, not sent yet.</summary>
        Initial,
        /// <summary>Sent and waiting for its answer.</summary>
        Processing,
        /// <summary>An answer came (any status code); the response is set.</summary>
        Finished,
        /// <summary>Failed without an answer; Exception tells why, the response is null.</summary>
        Error,
        /// <summary>Stopped by Abort().</summary>
        Aborted,
        /// <summary>The connection could not be made in time.</summary>
        ConnectionTimedOut,
        /// <summary>No full answer within the request's time limit.</summary>
        TimedOut,
    }
}
