// Stand-in for Dropbox.Api (Dropbox's .NET SDK, not served on NuGet): there is no Dropbox service here either,
// so this replacement keeps each account's uploads under a local folder: $TALSATIX_CLOUD_ROOT (default
// $HOME/TalsaTixCloud) /Dropbox/<account>/.
// The sign-in is a plain stand-in: there is no Dropbox page or browser, so GetAuthorizeUri approves at once and
// hands back the redirect address the page would send the browser to, with a freshly computed access token;
// the account folder is made then and an upload with a token no sign-in issued fails as the service would.
// Only the members DropBoxImpl calls.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    public enum OAuthResponseType { Token }

    public sealed class OAuth2Response
    {
        public string AccessToken { get; internal set; }
        public string State { get; internal set; }
    }

    public static class DropboxOAuth2Helper
    {
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, Uri redirectUri, string state)
        {
            string token = "sl." + DropboxClient.Hash(clientId + "|" + state + "|" + DateTime.UtcNow.Ticks + "|" + Guid.NewGuid());
            Directory.CreateDirectory(DropboxClient.AccountFolder(token));
            return new Uri(redirectUri.GetLeftPart(UriPartial.Path) + "#access_token=" + Uri.EscapeDataString(token)
                + "&token_type=bearer&state=" + Uri.EscapeDataString(state ?? ""));
        }

        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            string fragment = redirectedUri.Fragment.TrimStart('#');
            OAuth2Response response = new OAuth2Response();
            foreach (string pair in fragment.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string value = Uri.UnescapeDataString(pair.Substring(eq + 1));
                switch (pair.Substring(0, eq))
                {
                    case "access_token": response.AccessToken = value; break;
                    case "state": response.State = value; break;
                }
            }
            if (string.IsNullOrEmpty(response.AccessToken))
                throw new ArgumentException("The supplied uri doesn't contain an access token.", nameof(redirectedUri));
            return response;
        }
    }

    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
        {
            Files = new FilesUserRoutes(AccountFolder(oauth2AccessToken ?? ""));
        }

        public FilesUserRoutes Files { get; }

        public void Dispose() { }

        internal static string Hash(string text)
        {
            byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(digest).ToLowerInvariant();
        }

        // One folder per account: the account is known from the token the sign-in issued.
        internal static string AccountFolder(string token)
        {
            string root = Environment.GetEnvironmentVariable("TALSATIX_CLOUD_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "TalsaTixCloud");
            return Path.Combine(root, "Dropbox", "dbid-" + Hash(token).Substring(0, 16));
        }
    }
}

namespace Dropbox.Api.Files
{
    public class WriteMode
    {
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();
        }
    }

    public sealed class FileMetadata
    {
    }

    public sealed class FilesUserRoutes
    {
        private readonly string account;

        internal FilesUserRoutes(string accountFolder) { account = accountFolder; }

        // Dropbox makes the missing parent folders of an uploaded file itself.
        public async Task<FileMetadata> UploadAsync(string path, WriteMode mode, Stream body)
        {
            if (!Directory.Exists(account))
                throw new InvalidOperationException("invalid_access_token");
            if (string.IsNullOrEmpty(path) || !path.StartsWith("/") || path.EndsWith("/"))
                throw new ArgumentException("malformed_path: " + path, nameof(path));
            // The app always overwrites (WriteMode.Overwrite).
            string target = Path.Combine(account, path.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (FileStream fs = new FileStream(target, FileMode.Create, FileAccess.Write))
                await body.CopyToAsync(fs);
            return new FileMetadata();
        }
    }
}
