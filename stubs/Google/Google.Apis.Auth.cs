// Stand-in for Google.Apis.Auth (Google's sign-in for installed apps) and Google.Apis.Util.Store.FileDataStore:
// the package is served on NuGet, but Google's sign-in service can't be reached here, so the sign-in is a plain
// stand-in: AuthorizeAsync uses the token the data store holds for the user, else it authorizes at once (no
// browser) with a freshly computed token, makes that account's folder of the Drive stand-in (see
// Google.Apis.Drive.v3.cs) and stores the token in the data store as the real sign-in does (file
// "Google.Apis.Auth.OAuth2.Responses.TokenResponse-<user>"). Only the members GoogleDriveAPIV3 calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;

namespace Google.Apis.Auth.OAuth2
{
    public sealed class ClientSecrets
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class UserCredential
    {
        internal UserCredential(TokenResponse token)
        {
            Token = token;
        }

        internal TokenResponse Token { get; }

        // One Drive folder per account: the account is known from the refresh token its sign-in issued.
        internal string AccountFolder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("TALSATIX_CLOUD_ROOT");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "TalsaTixCloud");
                return Path.Combine(root, "GoogleDrive", GoogleWebAuthorizationBroker.Hash(Token.RefreshToken ?? "").Substring(0, 16));
            }
        }
    }

    public static class GoogleWebAuthorizationBroker
    {
        public static async Task<UserCredential> AuthorizeAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes, string user, CancellationToken taskCancellationToken, FileDataStore dataStore = null)
        {
            TokenResponse token = dataStore == null ? null : await dataStore.GetAsync<TokenResponse>(user);
            if (token == null || string.IsNullOrEmpty(token.RefreshToken))
            {
                taskCancellationToken.ThrowIfCancellationRequested();
                string seed = clientSecrets.ClientId + "|" + user + "|" + DateTime.UtcNow.Ticks + "|" + Guid.NewGuid();
                token = new TokenResponse { RefreshToken = "1//" + Hash("refresh|" + seed) };
                Directory.CreateDirectory(new UserCredential(token).AccountFolder);
                if (dataStore != null)
                    await dataStore.StoreAsync(user, token);
            }
            return new UserCredential(token);
        }

        internal static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}

namespace Google.Apis.Auth.OAuth2.Responses
{
    public class TokenResponse
    {
        // What the account is known by (see UserCredential.AccountFolder).
        [JsonPropertyName("refresh_token")] public string RefreshToken { get; set; }
    }
}

namespace Google.Apis.Util.Store
{
    public class FileDataStore
    {
        private readonly string folderPath;

        public FileDataStore(string folder, bool fullPath = false)
        {
            folderPath = fullPath ? folder : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder);
            Directory.CreateDirectory(folderPath);
        }

        internal Task StoreAsync<T>(string key, T value)
        {
            File.WriteAllText(Path.Combine(folderPath, typeof(T).FullName + "-" + key), JsonSerializer.Serialize(value));
            return Task.CompletedTask;
        }

        internal Task<T> GetAsync<T>(string key)
        {
            string file = Path.Combine(folderPath, typeof(T).FullName + "-" + key);
            return Task.FromResult(File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : default(T));
        }
    }
}
