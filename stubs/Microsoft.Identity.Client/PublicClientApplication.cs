// Stand-in for Microsoft.Identity.Client (MSAL). The package is served on NuGet, but Microsoft's sign-in
// service cannot be reached here, so this plain stand-in of the members the app calls signs in at once and
// hands back an access token it computes itself: an unsigned JWT naming the client id, the scopes, the time
// and the account (the TALSATIX_MSAL_USER environment variable, else the local user name), which the
// Exchange stand-in (stubs/Aspose.Email/Exchange) reads the mailbox owner from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public enum AzureCloudInstance
    {
        AzurePublic
    }

    public interface IAccount
    {
        string Username { get; }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }

    public interface IPublicClientApplication
    {
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        Task<IEnumerable<IAccount>> GetAccountsAsync();
    }

    public class PublicClientApplicationBuilder
    {
        string clientId, tenant = "common";

        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder { clientId = clientId };
        }

        /// <summary>
        /// The redirect URI is ignored in this stub, unlike MSAL, which uses it to receive the
        /// result of the interactive sign-in.
        /// </summary>
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri)
        {
            return this;
        }

        /// <summary>
        /// Only the tenant is kept in this stub; the cloud instance and validateAuthority are
        /// ignored, while MSAL builds and checks the authority from them.
        /// </summary>
        public PublicClientApplicationBuilder WithAuthority(AzureCloudInstance azureCloudInstance, string tenant, bool validateAuthority = true)
        {
            this.tenant = tenant;
            return this;
        }

        public IPublicClientApplication Build()
        {
            return new LocalPublicClientApplication(clientId, tenant);
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        readonly Func<AuthenticationResult> run;

        internal AcquireTokenInteractiveParameterBuilder(Func<AuthenticationResult> run)
        {
            this.run = run;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.FromResult(run());
        }
    }

    public class AcquireTokenSilentParameterBuilder
    {
        readonly Func<AuthenticationResult> run;

        internal AcquireTokenSilentParameterBuilder(Func<AuthenticationResult> run)
        {
            this.run = run;
        }

        // The app always forces a refresh, and each call issues a new token: no token is kept for reuse.
        public AcquireTokenSilentParameterBuilder WithForceRefresh(bool forceRefresh)
        {
            return this;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.Run(run);
        }
    }

    internal class LocalAccount : IAccount
    {
        public string Username { get; set; }
    }

    internal class LocalPublicClientApplication : IPublicClientApplication
    {
        readonly string clientId, tenant;
        readonly List<IAccount> accounts = new List<IAccount>();

        internal LocalPublicClientApplication(string clientId, string tenant)
        {
            this.clientId = clientId;
            this.tenant = tenant;
        }

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(() =>
            {
                string user = Environment.GetEnvironmentVariable("TALSATIX_MSAL_USER") ?? Environment.UserName;
                IAccount account;
                lock (accounts)
                {
                    account = accounts.FirstOrDefault(a => a.Username == user);
                    if (account == null)
                        accounts.Add(account = new LocalAccount { Username = user });
                }
                return Issue(scopes, account);
            });
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account)
        {
            return new AcquireTokenSilentParameterBuilder(() =>
            {
                // This stub throws InvalidOperationException when the task runs, unlike MSAL,
                // which reports a missing account with MsalUiRequiredException.
                if (account == null || !accounts.Contains(account))
                    throw new InvalidOperationException("No account or login hint was passed to the AcquireTokenSilent call.");
                return Issue(scopes, account);
            });
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (accounts)
                return Task.FromResult<IEnumerable<IAccount>>(accounts.ToList());
        }

        AuthenticationResult Issue(IEnumerable<string> scopes, IAccount account)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            string header = B64(JsonSerializer.SerializeToUtf8Bytes(new { typ = "JWT", alg = "none" }));
            string payload = B64(JsonSerializer.SerializeToUtf8Bytes(new
            {
                aud = "https://outlook.office.com",
                appid = clientId,
                tid = tenant,
                scp = string.Join(" ", scopes),
                upn = account.Username,
                iat = now.ToUnixTimeSeconds(),
                exp = now.AddHours(1).ToUnixTimeSeconds(),
                uti = Guid.NewGuid().ToString("N")
            }));
            return new AuthenticationResult(header + "." + payload + ".");
        }

        static string B64(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
