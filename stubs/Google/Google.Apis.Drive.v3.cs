// Stand-in for Google.Apis.Drive.v3 (Google Drive's .NET client, not served on NuGet) with the Google.Apis.Services
// and Google.Apis.Upload members it brings: there is no Drive service here either, so this replacement keeps each signed-in
// account's Drive under a local folder: $TALSATIX_CLOUD_ROOT (default $HOME/TalsaTixCloud) /GoogleDrive/<account>/
// (the account folder is made by the sign-in stand-in, Google.Apis.Auth.cs). A Drive folder is a local folder and
// an uploaded file a local file; an item's id is its path in the account ("root" the top). Drive allows two items
// of one name in a folder, a local folder doesn't: the second gets " (n)" added. Only the members GoogleDriveAPIV3 calls.
using System;
using System.Collections.Generic;
using System.IO;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Upload;

namespace Google.Apis.Services
{
    public abstract class BaseClientService
    {
        public class Initializer
        {
            public UserCredential HttpClientInitializer { get; set; }
            public string ApplicationName { get; set; }
        }
    }
}

namespace Google.Apis.Upload
{
    public enum UploadStatus { Completed, Failed }

    public interface IUploadProgress
    {
        UploadStatus Status { get; }
        Exception Exception { get; }
    }
}

namespace Google.Apis.Drive.v3.Data
{
    public class File
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string MimeType { get; set; }
        public IList<string> Parents { get; set; }
    }
}

namespace Google.Apis.Drive.v3
{
    public class DriveService : BaseClientService
    {
        public static class Scope
        {
            public const string Drive = "https://www.googleapis.com/auth/drive";
        }

        public DriveService(Initializer initializer)
        {
            Files = new FilesResource(initializer.HttpClientInitializer.AccountFolder);
        }

        public virtual FilesResource Files { get; }
    }

    public class FilesResource
    {
        private const string FolderMimeType = "application/vnd.google-apps.folder";
        private readonly string account;

        internal FilesResource(string accountFolder) { account = accountFolder; }

        public virtual CreateRequest Create(Data.File body) { return new CreateRequest(this, body); }

        public virtual CreateMediaUpload Create(Data.File body, Stream stream, string contentType) { return new CreateMediaUpload(this, body, stream); }

        // Where a new item named in body goes: its parent (the first of Parents, else the top) must exist.
        private string NewItemPath(Data.File body)
        {
            if (!Directory.Exists(account))
                throw new UnauthorizedAccessException("401 Unauthorized: invalid credentials");
            string parentId = (body.Parents != null && body.Parents.Count > 0) ? body.Parents[0] : "root";
            string parent = parentId == "root" ? account : Path.Combine(account, parentId);
            if (!Directory.Exists(parent))
                throw new FileNotFoundException("404 File not found: " + parentId);
            string path = Path.Combine(parent, body.Name);
            string stem = Path.Combine(parent, Path.GetFileNameWithoutExtension(body.Name));
            for (int n = 1; Directory.Exists(path) || System.IO.File.Exists(path); n++)
                path = stem + " (" + n + ")" + Path.GetExtension(body.Name);
            return path;
        }

        private Data.File Item(string path, string mimeType)
        {
            return new Data.File { Id = Path.GetRelativePath(account, path), Name = Path.GetFileName(path), MimeType = mimeType };
        }

        public class CreateRequest
        {
            private readonly FilesResource files;
            private readonly Data.File body;

            internal CreateRequest(FilesResource files, Data.File body) { this.files = files; this.body = body; }

            public Data.File Execute()
            {
                string path = files.NewItemPath(body);
                if (body.MimeType == FolderMimeType)
                    Directory.CreateDirectory(path);
                else
                    System.IO.File.WriteAllBytes(path, new byte[0]);
                return files.Item(path, body.MimeType);
            }
        }

        public class CreateMediaUpload
        {
            private readonly FilesResource files;
            private readonly Data.File body;
            private readonly Stream stream;

            internal CreateMediaUpload(FilesResource files, Data.File body, Stream stream) { this.files = files; this.body = body; this.stream = stream; }

            public IUploadProgress Upload()
            {
                try
                {
                    string path = files.NewItemPath(body);
                    using (FileStream fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                        stream.CopyTo(fs);
                    return new Progress(UploadStatus.Completed, null);
                }
                catch (Exception ex)
                {
                    return new Progress(UploadStatus.Failed, ex);
                }
            }
        }

        private sealed class Progress : IUploadProgress
        {
            internal Progress(UploadStatus status, Exception exception) { Status = status; Exception = exception; }
            public UploadStatus Status { get; }
            public Exception Exception { get; }
        }
    }
}
