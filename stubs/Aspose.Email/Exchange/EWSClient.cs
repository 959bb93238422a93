// Stand-in for Aspose.Email's EWSClient / IEWSClient (Aspose.Email is paid and not served on NuGet, and no
// Exchange or Office 365 server can be reached here): an Exchange mailbox kept in a local folder.
// Each user's mailbox is a folder under the root named by the TALSATIX_EWS_ROOT environment variable
// (default ~/.talsatix-ews); its folders are directories and its messages .eml files.
// A folder's URI is "/" + its path below the user's folder ("/" is the root, "/Inbox" the inbox);
// a message's URI is its folder's URI + "/" + its file name. Passwords are not checked (there is no directory).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using MimeKit;

namespace Aspose.Email.Clients.Exchange.WebService
{
    public interface IEWSClient : IDisposable
    {
        bool UseSlashAsFolderSeparator { get; set; }
        ExchangeMailboxInfo GetMailboxInfo();
        ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress);
        bool FolderExists(string parentFolderUri, string folderName);
        bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo);
        ExchangeFolderInfo CreateFolder(string folderName);
        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);
        ExchangeFolderInfo GetFolderInfo(string folder);
        ExchangeFolderInfoCollection ListSubFolders(string folderUri);
        ExchangeMessageInfoCollection ListMessages(string folder);
        MailMessage FetchMessage(string messageUri);
        string AppendMessage(string folderUri, MailMessage message);
    }

    public static class EWSClient
    {
        public static IEWSClient GetEWSClient(string mailboxUri, ICredentials credentials)
        {
            // Only the URI's form is checked and no request is sent, whereas Aspose connects to
            // this endpoint.
            if (!Uri.TryCreate(mailboxUri, UriKind.Absolute, out Uri uri) || uri.Host.Length == 0)
                throw new ArgumentException("Invalid EWS URI: " + mailboxUri);
            string user;
            if (credentials is OAuthNetworkCredential oauth)
                user = TokenUser(oauth.AccessToken);
            else if (credentials is NetworkCredential nc && !string.IsNullOrEmpty(nc.UserName))
                user = nc.UserName;
            else
                throw new WebException("The request failed with HTTP status 401: Unauthorized.");
            return new LocalEwsClient(user);
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password)
        {
            return GetEWSClient(mailboxUri, new NetworkCredential(username, password));
        }

        public static IEWSClient GetEWSClient(string mailboxUri, string username, string password, string domain)
        {
            return GetEWSClient(mailboxUri, new NetworkCredential(username, password, domain));
        }

        // The mailbox owner: the "upn" claim of the access token (a JWT, as the sign-in stand-in makes them);
        // null when the token carries none (then GetMailboxInfo(address) names the mailbox).
        static string TokenUser(string token)
        {
            try
            {
                string p = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                p = p.PadRight(p.Length + (4 - p.Length % 4) % 4, '=');
                using (JsonDocument doc = JsonDocument.Parse(Convert.FromBase64String(p)))
                    return doc.RootElement.TryGetProperty("upn", out JsonElement upn) ? upn.GetString() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    internal class LocalEwsClient : IEWSClient
    {
        readonly string root = Environment.GetEnvironmentVariable("TALSATIX_EWS_ROOT")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".talsatix-ews");
        string user;

        internal LocalEwsClient(string user)
        {
            this.user = user;
        }

        public bool UseSlashAsFolderSeparator { get; set; }

        static string Norm(string uri) => "/" + (uri ?? "").Trim('/');
        static string Join(string uri, string name) => Norm(Norm(uri) + "/" + name);
        string Name(string folderName) => UseSlashAsFolderSeparator ? folderName : folderName.Replace('/', '_');

        string PathOf(string uri)
        {
            if (string.IsNullOrEmpty(user))
                throw new InvalidOperationException("No mailbox is open.");
            Directory.CreateDirectory(Path.Combine(root, user, "Inbox"));
            return Path.Combine(root, user) + Norm(uri);
        }

        string Dir(string uri)
        {
            string dir = PathOf(uri);
            if (!Directory.Exists(dir))
                throw new InvalidOperationException("The specified folder could not be found in the store: " + Norm(uri));
            return dir;
        }

        ExchangeFolderInfo Info(string uri)
        {
            uri = Norm(uri);
            return new ExchangeFolderInfo
            {
                Uri = uri,
                DisplayName = uri.Substring(uri.LastIndexOf('/') + 1),
                TotalCount = Directory.GetFiles(Dir(uri), "*.eml").Length
            };
        }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            PathOf("/");
            return new ExchangeMailboxInfo { RootUri = "/" };
        }

        public ExchangeMailboxInfo GetMailboxInfo(string mailboxAddress)
        {
            user = mailboxAddress;
            return GetMailboxInfo();
        }

        public bool FolderExists(string parentFolderUri, string folderName)
        {
            return Directory.Exists(PathOf(Join(parentFolderUri, Name(folderName))));
        }

        public bool FolderExists(string parentFolderUri, string folderName, out ExchangeFolderInfo folderInfo)
        {
            bool exists = FolderExists(parentFolderUri, folderName);
            folderInfo = exists ? Info(Join(parentFolderUri, Name(folderName))) : null;
            return exists;
        }

        public ExchangeFolderInfo CreateFolder(string folderName)
        {
            return CreateFolder("/", folderName);
        }

        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            if (!Directory.Exists(PathOf(parentFolderUri)))
                throw new InvalidOperationException("Create folder failed. Error code: ErrorFolderNotFound");
            string uri = Join(parentFolderUri, Name(folderName));
            Directory.CreateDirectory(PathOf(uri));
            return Info(uri);
        }

        public ExchangeFolderInfo GetFolderInfo(string folder)
        {
            return Info(folder);
        }

        public ExchangeFolderInfoCollection ListSubFolders(string folderUri)
        {
            ExchangeFolderInfoCollection list = new ExchangeFolderInfoCollection();
            foreach (string dir in Directory.GetDirectories(Dir(folderUri)).OrderBy(d => d, StringComparer.Ordinal))
                list.Add(Info(Join(folderUri, Path.GetFileName(dir))));
            return list;
        }

        public ExchangeMessageInfoCollection ListMessages(string folder)
        {
            ExchangeMessageInfoCollection list = new ExchangeMessageInfoCollection();
            foreach (string file in Directory.GetFiles(Dir(folder), "*.eml").OrderBy(f => f, StringComparer.Ordinal))
                list.Add(new ExchangeMessageInfo { UniqueUri = Join(folder, Path.GetFileName(file)) });
            return list;
        }

        public MailMessage FetchMessage(string messageUri)
        {
            string file = PathOf(messageUri);
            if (!File.Exists(file))
                throw new InvalidOperationException("The specified object was not found in the store: " + messageUri);
            return new MailMessage(MimeMessage.Load(file));
        }

        public string AppendMessage(string folderUri, MailMessage message)
        {
            string dir = Dir(folderUri);
            int n = Directory.GetFiles(dir, "*.eml").Length + 1;
            while (File.Exists(Path.Combine(dir, n.ToString("D6") + ".eml")))
                n++;
            string name = n.ToString("D6") + ".eml";
            using (FileStream fs = new FileStream(Path.Combine(dir, name), FileMode.CreateNew))
                message.Mime.WriteTo(fs);
            return Join(folderUri, name);
        }

        /// <summary>
        /// This is empty here, while disposing the Aspose client releases its connection to the
        /// server.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
