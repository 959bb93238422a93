/*
 * Handles the step after the destination login for the export, and keeps service tokens. Each
 * login handler runs on a BackgroundWorker thread and posts every UI change back to the main
 * thread. On success it starts a second BackgroundWorker, whose handler is chosen by export type
 * and source. Dropbox and Google Drive tokens are saved to and loaded from a folder under the
 * user's home directory. Office 365 EWS clients are rebuilt after a forced silent token refresh.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;

using AppKit;
using Foundation;
using CoreGraphics;
using System.Linq;

using Dropbox.Api;
using Google.Apis.Drive.v3;
using Google.Apis.Upload;
using File = System.IO.File;

using MailBee.ImapMail;

using Microsoft.Identity.Client;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;

using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Exchange;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        #region AsyncMethodsThread
        /// <summary>
        /// DoWork handler that runs Tab2EWS_Login on the thread pool, then polls iAsyncThreadRet
        /// every 100 ms. The loop ends only once that field becomes nonzero, and this method never
        /// sets it itself. It is reset to 0 first so a value left from an earlier run cannot end
        /// the wait early.
        /// </summary>
        private void Tab2_EWSLoginThread(Object sender, DoWorkEventArgs e)
        {
            this.iAsyncThreadRet = 0;

            var task = Task.Run(Tab2EWS_Login);
            while (this.iAsyncThreadRet == 0)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Reading task.Result blocks until the login task finishes. A result of 1 is the only
            // failure case; any other value takes the success path.
            if (task.Result == 1)
            {
                // Failed
                this.BeginInvokeOnMainThread(delegate
                {
                    this.ChangeTab2StatusTextFailure();
                });

                this.BeginInvokeOnMainThread(delegate
                {
                    this.StopTab2ProgressBar();
                });

                this.BeginInvokeOnMainThread(delegate
                {
                    this.ShowXButton();
                });
                return;
            }
            this.BeginInvokeOnMainThread(delegate
            {
                this.ChangeTab2StatusTextSuccess();
            });
            this.BeginInvokeOnMainThread(delegate
            {
                this.StopTab2ProgressBar();
            });
            this.BeginInvokeOnMainThread(delegate
            {
                this.ShowStopButton();
            });
            this.BeginInvokeOnMainThread(delegate
            {
                this.CallTab4();
            });

            // The next worker depends on the export type. For 16, 17 or 22, a source of "Office
            // 365", "Outlook.com" or "Hotmail" gets the source-Office365 handler and any other
            // source gets the Office365 handler. All other types get the generic handler.
            BackgroundWorker bkThreadTab4Next = new BackgroundWorker();
            if ((this.iExportType == 16)
                || (this.iExportType == 17)
                || (this.iExportType == 22))
            {
                if (this.selectedSource == "Office 365"
                    || this.selectedSource == "Outlook.com"
                    || this.selectedSource == "Hotmail")
                {
                    bkThreadTab4Next.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWorkSourceOffice365);
                }
                else
                {
                    bkThreadTab4Next.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWorkOffice365);
                }
            }
            else
            {
                bkThreadTab4Next.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWork);
            }
            // The worker starts without being awaited, so this handler returns while the export
            // carries on in the background.
            bkThreadTab4Next.RunWorkerAsync();
            return;
        }

        /// <summary>
        /// Same flow as the EWS handler, but Tab2IMAP_Login is called directly on this worker
        /// thread, and a return value of 1 again means failure.
        /// </summary>
        private void Tab2_IMAPLoginThread(Object sender, DoWorkEventArgs e)
        { 
            if(this.Tab2IMAP_Login() == 1)
            {
                // Failed
                this.BeginInvokeOnMainThread(delegate
                {
                    this.ChangeTab2StatusTextFailure();
                });

                this.BeginInvokeOnMainThread(delegate
                {
                    this.StopTab2ProgressBar();
                });

                this.BeginInvokeOnMainThread(delegate
                {
                    this.ShowXButton();
                });
                return;
            }
            this.BeginInvokeOnMainThread(delegate
            {
                this.ChangeTab2StatusTextSuccess();
            });
            this.BeginInvokeOnMainThread(delegate
            {
                this.StopTab2ProgressBar();
            });
            this.BeginInvokeOnMainThread(delegate
            {
                this.ShowStopButton();
            });
            this.BeginInvokeOnMainThread(delegate
            {
                this.CallTab4();
            });

            BackgroundWorker bkThreadTab4Next = new BackgroundWorker();
            // Unlike the EWS path, only types 16 and 17 select the Office365 handler. Type 22 and
            // the source name play no part here.
            if((this.iExportType == 16) || (this.iExportType == 17))
            {
                bkThreadTab4Next.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWorkOffice365);
            }
            else
            {
                bkThreadTab4Next.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWork);
            }
            bkThreadTab4Next.RunWorkerAsync();
            return;
        }
        #endregion

        /// <summary>
        /// Only the title changes to "Stop"; the button's action is whatever is already bound to
        /// it.
        /// </summary>
        public void ShowStopButton()
        {
            this.StopButton.Title = "Stop";
        }

        public void EnableStartBackupButton()
        {
            this.Tab2StartBackup.Enabled = true;
        }
        public void DisableStartBackupButton()
        {
            this.Tab2StartBackup.Enabled = false;
        }

        /// <summary>
        /// Shaped like a DoWork handler. eArgs.Argument must be a ThreadParam, otherwise the cast
        /// throws. Its index picks the matching entry from the folder list and the three per-folder
        /// count lists, so each list needs more than index entries.
        /// </summary>
        public void UpdateLog(object data, DoWorkEventArgs eArgs)
        {
            int i = ((ThreadParam)eArgs.Argument).index;
            Log.WriteLog("Folder: " + inputListFin[i]);
            Log.WriteLog("Converted Messages Count: " + ConvertedEMailsPerFolderCountList[i].ToString());
            Log.WriteLog("Failed Messages Count: " + FailedEMailsPerFolderCountList[i].ToString());
            Log.WriteLog("Total Messages: " + TotEMailsPerFolderCountList[i].ToString());
            Log.WriteLog("\n");
        }

        /// <summary>
        /// Writes Constants.DAccessCode as plain text to the token file. CreateDirectory does
        /// nothing if the folder already exists. Any exception is logged and not rethrown, so
        /// callers cannot tell whether the save worked.
        /// </summary>
        public void SaveDropboxToken()
        {
            try
            {
                string FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string TokenFile = FolderPath + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.DTokFile;
                Directory.CreateDirectory(FolderPath + "/" + Constants.PRODUCTNAMEDIR);
                File.WriteAllText(TokenFile, Constants.DAccessCode);
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.SDBT01");
            }
        }

        /// <summary>
        /// If the token file exists, its text becomes Constants.DAccessCode and bDropBoxAuth is set
        /// to true. A missing file leaves both unchanged. An exception logs the error and sets the
        /// code to "none".
        /// </summary>
        public void LoadDropboxToken()
        {
            try
            {
                string FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string TokenFile = FolderPath + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.DTokFile;
                if (File.Exists(TokenFile))
                {
                    Constants.DAccessCode = File.ReadAllText(TokenFile);
                    bDropBoxAuth = true;
                }
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.LDBT01");
                Constants.DAccessCode = "none";
            }
        }

        /// <summary>
        /// Here the token path is treated as a directory. Authorization is tried only if that
        /// directory holds at least one file whose name does not contain "___".
        /// </summary>
        public void LoadGDToken()
        {
            try
            {
                string FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string TokenFile = FolderPath + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.TokFile;
                if (Directory.Exists(TokenFile) && Directory.EnumerateFiles(TokenFile).Any(f => Path.GetFileName(f).IndexOf("___") == -1))
                {
                    // When GetAuth returns false, a blocking warning alert asks the user to retry.
                    // Exceptions, including any from the alert, are only logged.
                    if (GoogleDriveAPIV3.GetAuth() == false)
                    {
                        NSAlert objAlert = new NSAlert
                        {
                            AlertStyle = NSAlertStyle.Warning,
                            InformativeText = "Your GoogleDrive Authorization failed. Please retry.",
                            MessageText = "Failed",
                            Icon = NSImage.ImageNamed(NSImageName.Caution)
                        };
                        objAlert.RunModal();
                    }
                }
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.LDBT01");
            }

        }


        /// <summary>
        /// Rebuilds the source EWS client through the ref parameter. A failure while disposing the
        /// old client is logged and does not stop the rebuild.
        /// </summary>
        private void RefreshOffice365SourceToken(ref IEWSClient objEWSClient, String strUserEmailAdd)
        {
            try
            {
                objEWSClient.Dispose();
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.ROST01");
            }

            try
            {
                // Only the "Office 365" source gets a forced token refresh, done for the first
                // cached account of the source app. For other sources, credentialsSource keeps
                // whatever value it already had.
                if (this.selectedSource == "Office 365")
                {
                    string[] scopes = { "https://outlook.office.com/EWS.AccessAsUser.All" };
                    // Calling .Result blocks this thread until the token calls complete. Any
                    // exception jumps to the catch below before objEWSClient is reassigned, so the
                    // caller keeps the client disposed above.
                    var accounts = publicClientAppBkpSource.GetAccountsAsync().Result;
                    string strToken = publicClientAppBkpSource.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result.AccessToken;
                    this.credentialsSource = new Aspose.Email.Clients.OAuthNetworkCredential(strToken);
                }

                // Non-null OAuth credentials are used when present. Otherwise the client is built
                // from the source email and password.
                if (credentialsSource != null)
                {
                    objEWSClient = EWSClient.GetEWSClient(this.strOffice365URINameSource, this.credentialsSource);
                }
                else
                {
                    objEWSClient = EWSClient.GetEWSClient(this.strOffice365URINameSource, this.Tab1SourceEmail, this.Tab1SourcePass);
                }
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.ROST01");
            }

            return;
        }

        /// <summary>
        /// Replaces this.Client with a client using a freshly forced target token. It then looks up
        /// the folder named newDefName again so the caller's exchangeFolderInfo refers to the new
        /// client.
        /// </summary>
        private void RefreshOfficeToken(int iSavingType, string strExchangeUserName, ref ExchangeFolderInfo exchangeFolderInfo, string newDefName, string strFolderOffice365, string strPathFwSlash, bool blCalendarEntry, bool blContactEntry)
        {
            try
            {
                this.Client.Dispose();
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.ROT01");
            }
            try
            {
                // The token comes from the target app's first cached account.
                // WithForceRefresh(true) gets a new token rather than a cached one.
                string[] scopes = { "https://outlook.office.com/EWS.AccessAsUser.All" };
                var accounts = this.publicClientAppBkpTarget.GetAccountsAsync().Result;
                string strToken = this.publicClientAppBkpTarget.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).WithForceRefresh(true).ExecuteAsync().Result.AccessToken;
                this.credentialsTarget = new Aspose.Email.Clients.OAuthNetworkCredential(strToken);

                if (credentialsTarget != null)
                {
                    this.Client = EWSClient.GetEWSClient(this.strOffice365URINameTarget, this.credentialsTarget);
                }
                else
                {
                    this.Client = EWSClient.GetEWSClient(this.strOffice365URINameTarget, this.EWSEmail, this.EWSPass);
                }
                // Specify separator to create a folder with subfolder(s) tree.
                Client.UseSlashAsFolderSeparator = true;
                // Mailbox info is read for EWSEmail. A primary mailbox searches under its RootUri;
                // otherwise the archive root name is used.
                mailboxInfo = Client.GetMailboxInfo(this.EWSEmail);
                string strUriKind = string.Empty;
                if (this.bPMailBox)
                {
                    strUriKind = this.mailboxInfo.RootUri;
                }
                else
                {
                    strUriKind = "archivemsgfolderroot";
                }
                // The lookup writes its result into the ref exchangeFolderInfo. If any earlier
                // step throws, that argument is left unchanged and the error is logged under
                // VC.ROT05.
                this.Client.FolderExists(strUriKind, newDefName, out exchangeFolderInfo);
            }
            catch (Exception ex)
            {
                string localexMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + localexMessage + " in VC.ROT05");
            }
            return;
        }

        /// <summary>
        /// Shows a critical alert for a failed folder creation. RunModal blocks until the user
        /// dismisses it, so, like all AppKit UI, it has to be called on the main thread.
        /// </summary>
        public void CreateFolderFailedAlert()
        {
            NSAlert objAlert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                InformativeText = "Create folder failed. Error code: ErrorFolderNotFound",
                MessageText = "Failed",
                Icon = NSImage.ImageNamed(NSImageName.Caution)
            };
            objAlert.RunModal();
        }
    }
}
