// Stand-in for Aspose.Email's OAuthNetworkCredential (Aspose.Email is paid and not served on NuGet):
// carries the access token that the local Exchange stand-in (EWSClient.cs) reads the mailbox owner from.
namespace Aspose.Email.Clients
{
    public class OAuthNetworkCredential : System.Net.NetworkCredential
    {
        public OAuthNetworkCredential(string accessToken)
        {
            AccessToken = accessToken;
        }

        internal string AccessToken { get; }
    }
}
