// Stand-in for BestHTTP's BestHTTP.Authentication Credentials and AuthenticationTypes.
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        /// <summary>HTTP Basic: the user and password go with the request at once.</summary>
        Basic,
    }

    public sealed class Credentials
    {
        internal readonly AuthenticationTypes type;
        internal readonly string userName;
        internal readonly string password;

        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.type = type;
            this.userName = userName;
            this.password = password;
        }
    }
}
