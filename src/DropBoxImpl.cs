/*
 * Signs in to Dropbox and uploads the backup's saved files there. GetDropBoxAuth leaves a token,
 * or "none", in Constants.DAccessCode. StartDropBoxSaving opens a client with that token and sends
 * each file of Constants.lUploadFiles from Constants.iLastUpload on, to the cloud path that
 * GetCloudPath derives from Constants.PathForDropBox. After each file it posts a named
 * notification for success or for failure.
 */
using System;
using System.IO;
using Foundation;
using Dropbox.Api;
using Dropbox.Api.Files;

namespace MacMBoxExport
{
    public static class DropBoxImpl
    {
        private const string AppKey = "talsatixgmxbackup";
        private const string RedirectUri = "db-" + AppKey + "://2/token";

        public static void GetDropBoxAuth()
        {
            try
            {
                // A new random state of 32 hex digits ("N" format) is made on each call, so a
                // response carrying an older state is rejected.
                string state = Guid.NewGuid().ToString("N");
                Uri authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token, AppKey, new Uri(RedirectUri), state);
                OAuth2Response result = DropboxOAuth2Helper.ParseTokenFragment(authorizeUri);
                if (result.State != state)
                {
                    Constants.DAccessCode = "none";
                    return;
                }
                Constants.DAccessCode = result.AccessToken;
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + error + " in DBI.GDBA01");
                Constants.DAccessCode = "none";
            }
        }

        // The place of a saved file in the cloud: its path under the backup folder (Constants.PathForDropBox).
        public static string GetCloudPath(string strFile)
        {
            // Example: with PathForDropBox "/Users/a/Backup/", strRoot is "/Users/a/Backup", and
            // the file "/Users/a/Backup/Inbox/1.eml" gives "/Backup/Inbox/1.eml". A file outside
            // the root keeps only its name, so "/tmp/x.eml" gives "/Backup/x.eml".
            string strRoot = Constants.PathForDropBox.TrimEnd('/');
            int index = strFile.IndexOf(strRoot + "/");
            string strRel = (index != -1) ? strFile.Substring(index + strRoot.Length + 1) : Path.GetFileName(strFile);
            return "/" + Path.GetFileName(strRoot) + "/" + strRel;
        }

        // Uploads the files saved since the last upload (Constants.lUploadFiles from Constants.iLastUpload on).
        public static void StartDropBoxSaving()
        {
            try
            {
                using (DropboxClient dbx = new DropboxClient(Constants.DAccessCode))
                {
                    int iCount = Constants.lUploadFiles.Count;
                    for (int i = Constants.iLastUpload; i < iCount; i++)
                    {
                        string strFile = Constants.lUploadFiles[i];
                        try
                        {
                            using (FileStream stream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
                            {
                                // Result blocks until the upload ends. Overwrite replaces a file
                                // already at that cloud path, so sending a file again does not
                                // make a second copy.
                                FileMetadata updated = dbx.Files.UploadAsync(GetCloudPath(strFile), WriteMode.Overwrite.Instance, stream).Result;
                            }
                            NSNotificationCenter.DefaultCenter.PostNotificationName("UpdateProgressBarFromThread1", null);
                        }
                        catch (Exception ex)
                        {
                            string error = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + error + " in DBI.SDBS01 " + strFile);
                            NSNotificationCenter.DefaultCenter.PostNotificationName("UpdateFailedProgressBarFromGDThread1", null);
                        }
                    }
                    Constants.iLastUpload = iCount;
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + error + " in DBI.SDBS02");
            }
        }
    }
}
