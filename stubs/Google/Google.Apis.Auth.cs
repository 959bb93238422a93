// Stand-in for Google.Apis.Auth (Google's sign-in for installed apps) and Google.Apis.Util.Store.FileDataStore:
// Google's sign-in service can't be reached here, so the sign-in is a plain stand-in: AuthorizeAsync uses the
// token the data store holds for the user, else it authorizes at once (no browser) with a freshly computed
// token, makes that account's folder of the Drive stand-in (see Google.Apis.Drive.v3.cs) and stores the token
// in the data store as the real sign-in does (file "Google.Apis.Auth.OAuth2.Responses.TokenResponse-<user>").
// Only the members GoogleDriveAPIV3 calls.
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
        internal UserCredential(string userId, TokenResponse token)
        {
            UserId = userId;
            Token = token;
        }

        internal string UserId { get; }
        internal TokenResponse Token { get; }

        // One Drive folder per account: the account is known from the refresh token its sign-in issued.
        internal string AccountFolder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("TALSATIX_CLOUD_ROOT");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "TalsaTixCloud");
                byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(Token.RefreshToken ?? ""));
                return Path.Combine(root, "GoogleDrive", Convert.ToHexString(digest).Substring(0, 16).ToLowerInvariant());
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
                DateTime issued = DateTime.UtcNow;
                token = new TokenResponse
                {
                    AccessToken = "ya29." + Hash("access|" + seed),
                    TokenType = "Bearer",
                    ExpiresInSeconds = 3599,
                    RefreshToken = "1//" + Hash("refresh|" + seed),
                    Scope = string.Join(" ", scopes),
                    Issued = issued.ToLocalTime(),
                    IssuedUtc = issued
                };
                Directory.CreateDirectory(new UserCredential(user, token).AccountFolder);
                if (dataStore != null)
                    await dataStore.StoreAsync(user, token);
            }
            return new UserCredential(user, token);
        }

        private static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}

namespace Google.Apis.Auth.OAuth2.Responses
{
    public class TokenResponse
    {
        [JsonPropertyName("access_token")] public string AccessToken { get; set; }
        [JsonPropertyName("token_type")] public string TokenType { get; set; }
        [JsonPropertyName("expires_in")] public long? ExpiresInSeconds { get; set; }
        [JsonPropertyName("refresh_token")] public string RefreshToken { get; set; }
        [JsonPropertyName("scope")] public string Scope { get; set; }
        public DateTime Issued { get; set; }
        public DateTime IssuedUtc { get; set; }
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
