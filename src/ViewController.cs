/*
 * Holds the state of a four-step macOS mailbox backup window in fields: the source mailbox, the
 * folder tree, the destination and filters, and the backup run. On load it sets shared Constants
 * values, builds the config file path under the user's home folder, and wires the tab 2 outline
 * view and the tab 4 table to their data sources and delegates. It then subscribes to three
 * notifications by name and calls the log, token-loading and activation steps in that order. Most
 * helpers show or hide groups of controls and log any exception with a short tag instead of
 * throwing it. getSubDirInfoTree splits a folder path below a root into parts on MailBeeDelimiter,
 * and FindNodeTree walks a Node tree along those parts.
 */
using Foundation;
using AppKit;
using System.Collections.Generic;
using Aspose.Email;
using Aspose.Words;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Identity.Client;
using System.Runtime.CompilerServices;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Dropbox.Api.Files;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        // Product / config file
        string strProductType = "";
        /// <summary>
        /// Both paths stay empty until ViewDidLoad fills them, so code that runs before load sees
        /// empty strings.
        /// </summary>
        string CONFIGFILEPATH = "";
        string CONFIGFILENAMEWITHPATH = "";

        // Source mailbox (tab 1)
        string selectedSource;
        string Tab1SourceEmail = "";
        string Tab1SourcePass = "";
        string Tab1SourceHost = "";
        string Tab1SourcePort = "";
        bool bTab1SourceConnected = false;
        bool sourceLoginFlag = false;
        int iLibFlag = 0;
        MailBee.ImapMail.Imap objMailBee;
        Aspose.Email.Clients.Imap.ImapClient imapClient;
        /// <summary>
        /// getSubDirInfoTree uses this both to strip the root prefix and to split the rest of the
        /// path, so changing it changes how folder names map onto tree levels.
        /// </summary>
        string MailBeeDelimiter = "/";
        /// <summary>
        /// Declared volatile, so a read on one thread sees the latest value written by another
        /// thread rather than a cached one; the same holds for ConnectionAlertResponse and
        /// IMAPAppendAlertReturnFlag below.
        /// </summary>
        volatile int iAsyncThreadRet = 0;
        Aspose.Email.Clients.Exchange.WebService.IEWSClient ClientSource;
        Aspose.Email.Clients.Exchange.ExchangeMailboxInfo mailboxInfoSource;
        System.Net.NetworkCredential credentialsSource;
        IPublicClientApplication publicClientAppBkpSource;
        string strOffice365URINameSource = "";

        // Folder tree (tab 2)
        Node nodeTree;
        string Tab2StatusText = "";
        int Tab2StopFlag = 0;
        int iTotMsgFilesCount = 0;

        // Destination (tab 2 / tab 3)
        int iExportType = 0;
        string strDestFilePath = "";
        string strDestFilePathTab3 = "";
        bool bDefaultFolder = false;
        bool bPMailBox = false;
        bool bDropBoxAuth = false;
        bool bGoogleDriveAuth = false;
        string IMAPHostDest = "";
        string IMAPPortDest = "";
        string IMAPEmailDest = "";
        string IMAPPassDest = "";
        string IMAPDestPath = "";
        Aspose.Email.Clients.Imap.ImapClient imapClientDest;
        string EWSServer = "";
        string EWSEmail = "";
        string EWSPass = "";
        Aspose.Email.Clients.Exchange.WebService.IEWSClient Client;
        Aspose.Email.Clients.Exchange.ExchangeMailboxInfo mailboxInfo;
        Aspose.Email.Clients.Exchange.ExchangeFolderInfo RootFolder;
        System.Net.NetworkCredential credentialsTarget;
        IPublicClientApplication publicClientAppBkpTarget;
        string strOffice365URINameTarget = "";

        // Filters and naming (tab 3)
        bool bApplyFilters = false;
        bool bDateRangeFilter = false;
        bool bFromFilter = false;
        bool bToFilter = false;
        bool bSubjectFilter = false;
        bool bAdvancedOptions = false;
        bool bHeadersOnly = false;
        System.DateTime dtStartDate;
        System.DateTime dtEndDate;
        string strFromFilter = "";
        string strToFilter = "";
        string strSubjectFilter = "";
        int SelectedNamingCon = 0;

        // Backup run (tab 4)
        bool StopFlag = false;
        bool SkipFile = false;
        bool bResume = false;
        bool bIsThreadRunning = false;
        bool bMainThreadComplete = false;
        int MainThreadCompleteFlag = 0;
        volatile int ConnectionAlertResponse = 0;
        bool ConnectionAlertFlag = true;
        volatile int IMAPAppendAlertReturnFlag = 0;
        string strExpString = "";
        string curFolder = "";
        string strCsvFileName = "";
        int iForIndex = 0;
        int iPageListStatus = 0;
        int num = 0;
        int iTotalMessages = 0;
        int iCurMsgFilesCount = 0;
        int iCurThreadCount = 0;
        int iCurConvertedEMailsPerFolder = 0;
        int iFileCountForDisplay = 0;
        int iUploadCount = 0;
        int iTotConvertedEmailsCount = 0;
        int iTotFailedEmailsCount = 0;
        int iTotFoldersSkippedCount = 0;
        double Progress = 0;
        double ProgressValue = 0;
        double IntermediateProgress = 0;
        Tab4TableDataSource Tab4DataSourceObj;
        List<string> inputListFin = new List<string>();
        List<string> inputListFinRoot = new List<string>();
        List<string> curFolderList = new List<string>();
        List<string> ExportedStatusList = new List<string>();
        List<int> TotEMailsPerFolderCountList = new List<int>();
        List<int> ConvertedEMailsPerFolderCountList = new List<int>();
        List<int> FailedEMailsPerFolderCountList = new List<int>();
        List<int> TotOtherCountList = new List<int>();
        List<int> FailedList = new List<int>();
        List<int> NewFailedList = new List<int>();
        List<Aspose.Email.Storage.Pst.FolderInfo> inputListFinPSTFolderInfo = new List<Aspose.Email.Storage.Pst.FolderInfo>();
        List<Aspose.Email.Storage.Mbox.MboxrdStorageWriter> inputListFinMBOXFileInfo = new List<Aspose.Email.Storage.Mbox.MboxrdStorageWriter>();
        List<Aspose.Email.Storage.Mbox.MboxrdStorageWriter> inputListFinTBFileInfo = new List<Aspose.Email.Storage.Mbox.MboxrdStorageWriter>();
        List<string> inputListFinOLMFolderInfo = new List<string>();
        List<string> inputListFinCSVFolderInfo = new List<string>();
        List<string> inputListFinCSVAttFolderInfo = new List<string>();
        List<List<Aspose.Email.Clients.Imap.ImapPageInfo>> pagesListArr = new List<List<Aspose.Email.Clients.Imap.ImapPageInfo>>();

        public override void ViewDidLoad()
        {
            // The base call runs first, so the outlets used below are set before they are touched.
            base.ViewDidLoad();

            try
            {
                // These shared static values are set to their starting values each time this view
                // loads.
                Constants.DAccessCode = "none";
                Constants.strSelectedGDProfile = "";
                Constants.iTotCountG = 0;

                // For example, with a home folder of /Users/me the directory is /Users/me/
                // followed by Constants.PRODUCTNAMEDIR, and the file name is appended after one
                // more slash.
                CONFIGFILEPATH = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/" + Constants.PRODUCTNAMEDIR;
                CONFIGFILENAMEWITHPATH = CONFIGFILEPATH + "/" + Constants.CONFIGFILE;

                nodeTree = new Node();
                Tab2TableDataSource tab2DataSource = new Tab2TableDataSource(nodeTree);
                Tab2OutlineView.DataSource = tab2DataSource;
                // The delegate is built on the same data source object that the outline view
                // reads, so both work on one set of nodes.
                Tab2OutlineView.Delegate = new Tab2TableDelegate(tab2DataSource);

                // The data source is kept in a field so later code can reach the tab 4 rows
                // directly.
                Tab4DataSourceObj = new Tab4TableDataSource();
                Tab4Table.DataSource = Tab4DataSourceObj;
                Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
            }
            catch (System.Exception ex)
            {
                // Each handler logs the full exception text with a tag such as VC.VDL01, which
                // marks the place that failed.
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.VDL01");
            }

            // This is a separate try block, so a failure while wiring the tables does not stop the
            // observers from being registered.
            try
            {
                // Each observer is keyed only by name, so any post of that name, from any object,
                // invokes the matching handler.
                NSNotificationCenter.DefaultCenter.AddObserver(new NSString("UpdateProgressBarFromThread1"), UpdateProgressBarFromThread1);
                NSNotificationCenter.DefaultCenter.AddObserver(new NSString("UpdateProgressBarFromGDThread1"), UpdateProgressBarFromGDThread1);
                NSNotificationCenter.DefaultCenter.AddObserver(new NSString("UpdateFailedProgressBarFromGDThread1"), UpdateFailedProgressBarFromGDThread1);
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.VDL02");
            }

            // These calls are outside any try block, so an exception from one of them skips the
            // calls after it and leaves ViewDidLoad.
            Log.CreateInfoFile();
            LoadDropboxToken();
            LoadGDToken();
            PostActivation();
        }

        public void BringWindowFront()
        {
            // Brings the application to the front even while another application is active.
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
        }

        public void SetWindowTitle(string strTitle)
        {
            try
            {
                // If the view is not yet in a window, View.Window is null; the resulting exception
                // is logged, and the title is left unchanged.
                View.Window.Title = strTitle;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.SWT01");
            }
        }

        public void HideHostBox()
        {
            try
            {
                // Hides the host and port fields, their labels and the help control as one group;
                // UnHideHostBox shows the same six controls, so the two lists must be kept in
                // step.
                Tab1HostBox.Hidden = true;
                Tab1Host.Hidden = true;
                Tab1Port.Hidden = true;
                Tab1Box2HostText.Hidden = true;
                Tab1Box2PortText.Hidden = true;
                Tab1HostHelp.Hidden = true;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.HHB01");
            }
        }

        public void UnHideHostBox()
        {
            try
            {
                Tab1HostBox.Hidden = false;
                Tab1Host.Hidden = false;
                Tab1Port.Hidden = false;
                Tab1Box2HostText.Hidden = false;
                Tab1Box2PortText.Hidden = false;
                Tab1HostHelp.Hidden = false;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.UHHB01");
            }
        }

        public void HideTab2TreeStatusUI()
        {
            try
            {
                // This set of three controls matches UnHideTab2TreeStatusUI exactly.
                Tab2WaitMessage.Hidden = true;
                Tab2WaitMessage2.Hidden = true;
                Tab2StopButton.Hidden = true;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.HT2TSUI01");
            }
        }

        public void UnHideTab2TreeStatusUI()
        {
            try
            {
                Tab2WaitMessage.Hidden = false;
                Tab2WaitMessage2.Hidden = false;
                Tab2StopButton.Hidden = false;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.UHT2TSUI01");
            }
        }

        public void UpdateTab2Status()
        {
            try
            {
                // Shows whatever is in Tab2StatusText at the time of the call, so the caller must
                // set that field first.
                Tab2WaitMessage.StringValue = Tab2StatusText;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.UT2S01");
            }
        }

        // Finds the deepest node of the tree on the path of strFolder; iNextDir gets the count of path parts found.
        public int FindNodeTree(ref Node node, string strRoot, string strFolder, ref int iNextDir)
        {
            try
            {
                // The parts are relative to strRoot. The result is null only when splitting threw,
                // for example when strFolder is null.
                string[] strSubStr = getSubDirInfoTree(strRoot, strFolder);
                if (strSubStr == null)
                {
                    return 0;
                }

                // At each level the children are scanned in order for an exact, case-sensitive
                // match of the path part, and the first match wins if two children share a name.
                Node curNode = node;
                int iFound = 0;
                foreach (string strSub in strSubStr)
                {
                    Node childNode = null;
                    foreach (Node child in curNode.NodeList)
                    {
                        if (child.FullName == strSub)
                        {
                            childNode = child;
                            break;
                        }
                    }
                    if (childNode == null)
                    {
                        // The walk stops at the first part with no matching child, and later parts
                        // are not searched. For example, with the parts Work and Old and a tree
                        // holding only Work, iFound ends at 1 and node becomes Work.
                        break;
                    }
                    curNode = childNode;
                    iFound++;
                }

                // When even the first part has no match, both node and iNextDir keep the values
                // the caller passed in.
                if (iFound == 0)
                {
                    return 0;
                }

                // The ref arguments are written only on success, so the caller's starting node is
                // left untouched on every 0 return.
                node = curNode;
                iNextDir = iFound;
                return 1;
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.FNT01");
                return 0;
            }
        }

        public string[] getSubDirInfoTree(string strRoot, string strFolder)
        {
            try
            {
                string strPath = strFolder;
                // Only a prefix of the root followed by the delimiter is removed. For example,
                // root INBOX and folder INBOX/Work/Old give Work/Old, while a folder equal to
                // INBOX itself is kept whole and becomes the single part INBOX.
                if (!string.IsNullOrEmpty(strRoot) && strPath.StartsWith(strRoot + MailBeeDelimiter))
                {
                    strPath = strPath.Remove(0, strRoot.Length + MailBeeDelimiter.Length);
                }

                // With an empty delimiter the path cannot be split, so it is returned as one part;
                // in that case the prefix check above compares against the bare root name.
                if (string.IsNullOrEmpty(MailBeeDelimiter))
                {
                    return new string[] { strPath };
                }
                // StringSplitOptions.None keeps empty parts. For example, Work//Old yields Work,
                // an empty string and Old, and FindNodeTree compares the empty part like any other
                // name.
                return strPath.Split(new string[] { MailBeeDelimiter }, System.StringSplitOptions.None);
            }
            catch (System.Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.GSDIT01");
                // A null return tells FindNodeTree that no parts were produced, and it then
                // returns 0.
                return null;
            }
        }
    }
}
