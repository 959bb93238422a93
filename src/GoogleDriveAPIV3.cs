/*
 * Signs in to Google Drive and uploads the backup's saved files into a folder tree that matches
 * the Dropbox paths. GetAuth must succeed first, because it builds the shared DriveService that
 * GetFolderId and upload call. upload takes the files of Constants.lUploadFiles from
 * Constants.iLastUpload on and turns each local path into a cloud path with
 * DropBoxImpl.GetCloudPath. GetFolderId then finds or creates the Drive folders of that path's
 * directory part, and the file is sent into the innermost one. A notification is posted for each
 * file's success or failure.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Foundation;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util.Store;

namespace MacMBoxExport
{
    public static class GoogleDriveAPIV3
    {
        private const string ClientId = "talsatix-gmx-backup";
        private const string ClientSecret = "talsatix-gmx-backup-secret";
        private static readonly string[] Scopes = { DriveService.Scope.Drive };
        private static DriveService service;
        private static Dictionary<string, string> folderIds = new Dictionary<string, string>();

        // Signs in with the token kept in the credPath folder (Constants.TokFile), else asks the user and keeps it there.
        public static bool GetAuth()
        {
            try
            {
                // Because the token store is built with fullPath true, it uses this absolute
                // folder as given instead of a folder under the application data folder. A token
                // stored by an earlier run is found there, so the browser step is skipped.
                string credPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.TokFile;
                ClientSecrets secrets = new ClientSecrets { ClientId = ClientId, ClientSecret = ClientSecret };
                // Result blocks until the sign-in completes. The key "user" names the stored token
                // inside that folder.
                UserCredential credential = GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, Scopes, "user", CancellationToken.None, new FileDataStore(credPath, true)).Result;
                service = new DriveService(new BaseClientService.Initializer
                {
                    HttpClientInitializer = credential,
                    ApplicationName = Constants.PRODUCTNAMEDIR
                });
                // Folder ids cached under an earlier sign-in could belong to another account, so
                // the cache is emptied whenever a new service is built.
                folderIds.Clear();
                return true;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + error + " in GDA.GA01");
                return false;
            }
        }

        // The id of a Drive folder ("/a/b"), made with its parents when this run has not made it yet.
        private static string GetFolderId(string strPath)
        {
            // Recursion builds a path's missing parents from the top down. For "/Backup/Inbox",
            // index is 7 and the parent is "/Backup"; that gives index 0 and the parent "", which
            // maps to "root". So "Backup" is created in root, then "Inbox" inside it, and both ids
            // are cached. Folders are looked up only in this cache, not searched on Drive.
            if (strPath.Length == 0)
                return "root";
            string strId;
            if (folderIds.TryGetValue(strPath, out strId))
                return strId;
            int index = strPath.LastIndexOf('/');
            Google.Apis.Drive.v3.Data.File folder = new Google.Apis.Drive.v3.Data.File
            {
                Name = strPath.Substring(index + 1),
                MimeType = "application/vnd.google-apps.folder",
                Parents = new List<string> { GetFolderId(strPath.Substring(0, index)) }
            };
            strId = service.Files.Create(folder).Execute().Id;
            folderIds[strPath] = strId;
            return strId;
        }

        // Uploads the files saved since the last upload (Constants.lUploadFiles from Constants.iLastUpload on).
        public static void upload()
        {
            try
            {
                // A batch that starts from the beginning of the list gets freshly created folders,
                // while later calls in the same batch reuse the cached ids.
                if (Constants.iLastUpload == 0)
                    folderIds.Clear();
                int iCount = Constants.lUploadFiles.Count;
                for (int i = Constants.iLastUpload; i < iCount; i++)
                {
                    string strFile = Constants.lUploadFiles[i];
                    try
                    {
                        string strPath = DropBoxImpl.GetCloudPath(strFile);
                        Google.Apis.Drive.v3.Data.File fileMetadata = new Google.Apis.Drive.v3.Data.File
                        {
                            Name = Path.GetFileName(strFile),
                            Parents = new List<string> { GetFolderId(strPath.Substring(0, strPath.LastIndexOf('/'))) }
                        };
                        IUploadProgress progress;
                        using (FileStream stream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
                        {
                            FilesResource.CreateMediaUpload request = service.Files.Create(fileMetadata, stream, "application/octet-stream");
                            // Upload reports a failure through the returned progress instead of
                            // throwing, which is why its Status is checked below as well as the
                            // catch.
                            progress = request.Upload();
                        }
                        if (progress.Status == UploadStatus.Completed)
                        {
                            NSNotificationCenter.DefaultCenter.PostNotificationName("UpdateProgressBarFromGDThread1", null);
                        }
                        else
                        {
                            Log.WriteErrorLog(" " + progress.Exception + " in GDA.UP01 " + strFile);
                            NSNotificationCenter.DefaultCenter.PostNotificationName("UpdateFailedProgressBarFromGDThread1", null);
                        }
                    }
                    catch (Exception ex)
                    {
                        string error = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + error + " in GDA.UP02 " + strFile);
                        NSNotificationCenter.DefaultCenter.PostNotificationName("UpdateFailedProgressBarFromGDThread1", null);
                    }
                }
                Constants.iLastUpload = iCount;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + error + " in GDA.UP03");
            }
        }
    }
}
