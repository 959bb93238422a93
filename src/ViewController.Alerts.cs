/*
 * Drives the user-facing side of a mail export run: modal alerts for connection and login
 * failures, progress and close-button toggles, the end-of-run report dialogs, and login to a
 * destination IMAP or Exchange Web Services account. The methods share controller state.
 * iExportType is set by GetSelectedExportType from the combo box title, and it chooses both the
 * login branch and whether the destination folder is opened when the run ends.
 * ConnectionAlertResponse latches the connection alerts. ThreadInitialization resets the counters
 * and lists before a run. The login methods can run off the main thread, so they queue their
 * alerts with BeginInvokeOnMainThread and report 0 for success and 1 for failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Mapi;
using Aspose.Words;
using Dropbox.Api;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using iText.Kernel.Pdf;
using iText.Layout;
using MailBee;
using Microsoft.Identity.Client;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		#region Event Handlers
		/// <summary>
		/// Has the DoWork signature, so it runs on a worker thread; it must not touch AppKit views
		/// there and instead queues the real work onto the main thread.
		/// </summary>
		private void ShowTab1ProgressBar(object sender, DoWorkEventArgs e)
		{
			BeginInvokeOnMainThread(() => ShowTab1ProgressBarOnMainThread());			 
		}

		/// <summary>
		/// Touches views directly, so it must be called on the main thread: it unhides the bar,
		/// starts its animation and sets the status text.
		/// </summary>
		public void ShowTab1ProgressBarOnMainThread()
		{
			Tab1ProgressBar.Hidden = false;
			Tab1ProgressBar.StartAnimation (this);
			Tab1ConnectionStatusText.StringValue = "Connecting0. Please wait...";
		}

		/// <summary>
		/// Also touches views directly with no marshalling, so callers must already be on the main
		/// thread.
		/// </summary>
		public void HideTab1ProgressBar()
		{
			Tab1ProgressBar.StopAnimation(this);
			Tab1ProgressBar.Hidden = true;
		}
        #endregion

        #region Custom Methods


        /// <summary>
        /// Hides the window's close button while a run is in progress; View.Window must be
        /// non-null, which means the view must be attached to a window. Both completion handlers
        /// call ShowXButton to restore it.
        /// </summary>
        public void HideXButton()
        {
            NSButton xButton = View.Window.StandardWindowButton(NSWindowButton.CloseButton);
            xButton.Hidden = true;
        }
        
        public void ShowXButton()
        {
            NSButton xButton = View.Window.StandardWindowButton(NSWindowButton.CloseButton);
            xButton.Hidden = false;
        }

        /// <summary>
        /// Resets per-run counters, completion markers and input lists so a new run does not add to
        /// the totals of the previous one. Everything sits in one try block, so an exception at one
        /// step logs and leaves every later field in this list unreset.
        /// </summary>
        public void ThreadInitialization()
		{
			try
			{
				iFileCountForDisplay = 0;
				MainThreadCompleteFlag = 0;


				TotOtherCountList.Clear();
				ExportedStatusList.Clear();
				ConvertedEMailsPerFolderCountList.Clear();
				FailedEMailsPerFolderCountList.Clear();

				inputListFinPSTFolderInfo.Clear();
				inputListFinOLMFolderInfo.Clear();
				inputListFinMBOXFileInfo.Clear();
				inputListFinCSVFolderInfo.Clear();
				inputListFinCSVAttFolderInfo.Clear();
				inputListFinTBFileInfo.Clear();

				iCurConvertedEMailsPerFolder = 0;
				bMainThreadComplete = false;

				iTotConvertedEmailsCount = 0;
				iTotFailedEmailsCount = 0;
				iTotFoldersSkippedCount = 0;

				curFolderList.Clear ();
			}catch (Exception exc) {
				string err = string.Format ("{0} exception caught", exc);
				Log.WriteErrorLog (" "+err+" in VC.TI01");
			}
		}

		/// <summary>
		/// Shows only while ConnectionAlertResponse is not 1, and sets it to 1 after the dialog
		/// closes. Repeated calls are therefore silent until that field is set back.
		/// ConnectionAlertFlag records the choice: true means try again.
		/// </summary>
		public void ConnectionLostAlert()
		{
			try {
				if (ConnectionAlertResponse == 1) {
					return;
				}
				NSAlert OverwriteAlert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					InformativeText = "Connection lost. Please make sure your system is connected to internet. Try Again?",
					MessageText = "Connection lost"
				};

				OverwriteAlert.AddButton ("Ok");
				OverwriteAlert.AddButton ("Cancel");

				// RunModal returns 1000 for the first added button (Ok) and 1001 for the second
				// (Cancel). No other value changes ConnectionAlertFlag.
				nint nResponse = OverwriteAlert.RunModal();

				ConnectionAlertResponse = 1;
				if(nResponse == 1000)
				{
					ConnectionAlertFlag = true;
				}

				if(nResponse == 1001)
				{
					ConnectionAlertFlag = false;
				}
			}
			catch(Exception exc)
			{	string err = string.Format("{0} exception caught", exc);
				Log.WriteErrorLog (" "+err+" in VC.C1A01");
				// If the alert itself throws, the flag is set as if the user had pressed Ok.
				ConnectionAlertFlag = true;
			}
		}
		/// <summary>
		/// Shares the ConnectionAlertResponse latch with ConnectionLostAlert, so whichever of the
		/// two shows first suppresses the other. With no AddButton call the alert has a single
		/// default button, and its response is ignored.
		/// </summary>
		public void ServerConnectionFailureAlert()
		{
			try {
				if (ConnectionAlertResponse == 1) {
					return;
				}
				NSAlert OverwriteAlert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					InformativeText = "Server connection failure. Couldn't not connect to server.",
					MessageText = "Connection lost"
				};

				OverwriteAlert.RunModal ();

				ConnectionAlertResponse = 1;
			}
			catch(Exception exc)
			{	string err = string.Format("{0} exception caught", exc);
				Log.WriteErrorLog (" "+err+" in VC.C1A01");
			}
		}

		/// <summary>
		/// Shows the authentication alert, then opens a help page for some selectedSource values;
		/// any other source gets only the alert. The two separate try blocks mean a failure to show
		/// the alert still lets the help page open.
		/// </summary>
		public void IMAPLoginAlert()
		{
			try {
				NSAlert OverwriteAlert = new NSAlert ()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					InformativeText = "Email or password is wrong. Please enter valid Email Address or Password.",
					MessageText = "Authentication failed"
				};

				OverwriteAlert.RunModal ();
			} catch (Exception e1) {
				string err = string.Format ("{0} exception caught", e1);
				Log.WriteErrorLog (" " + err + " in VC.ILA01");
			}
			try {
				// "G Suite" falls through to the same case as the next label, so both open the
				// same help constant.
				switch (selectedSource) {
				case "G Suite":
				case "Gmail":
					System.Diagnostics.Process.Start (Constants.GMAIL_HELP_LINK);
					break;
				case "Yahoo Mail":
					System.Diagnostics.Process.Start (Constants.YAHOO_HELP_LINK);
					break;
				case "Yahoo Small Business Mail":
					System.Diagnostics.Process.Start (Constants.YAHOO_HELP_LINK);
					break;
				}			
			} catch (Exception e12) {
				string err = string.Format ("{0} exception caught", e12);
				Log.WriteErrorLog (" " + err + " in VC.ITOA02");
			}
		}

		/// <summary>
		/// Follows the same alert-then-help pattern as IMAPLoginAlert. Its help-page failure logs
		/// the same tag as IMAPLoginAlert's, so those log lines do not tell the two apart.
		/// </summary>
		public void IMAPTimeOutAlert()
		{
			try {
				NSAlert OverwriteAlert = new NSAlert ()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					InformativeText = "Please enter valid host address.",
					MessageText = "Authentication failed"
				};

				OverwriteAlert.RunModal ();
			} catch (Exception e1) {
				string err = string.Format ("{0} exception caught", e1);
				Log.WriteErrorLog (" " + err + " in VC.ITOA01");
			}
			try {
				switch (selectedSource) {
				case "G Suite":
				case "Gmail":
					System.Diagnostics.Process.Start (Constants.GMAIL_HELP_LINK);
					break;
				case "Yahoo Mail":
					System.Diagnostics.Process.Start (Constants.YAHOO_HELP_LINK);
					break;
				case "Yahoo Small Business Mail":
					System.Diagnostics.Process.Start (Constants.YAHOO_HELP_LINK);
					break;
				}			
			} catch (Exception e12) {
				string err = string.Format ("{0} exception caught", e12);
				Log.WriteErrorLog (" " + err + " in VC.ITOA02");
			}
		}
		/// <summary>
		/// A single-button warning with no help page, used for failures that match neither the
		/// credential pattern nor the timeout pattern.
		/// </summary>
		public void IMAPAlert()
		{
			try {
				NSAlert OverwriteAlert = new NSAlert ()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					InformativeText = "Please check your internet connection or host address.",
					MessageText = "Authentication failed"
				};

				OverwriteAlert.RunModal ();
			} catch (Exception e1) {
				string err = string.Format ("{0} exception caught", e1);
				Log.WriteErrorLog (" " + err + " in VC.IA01");
			}
		}

		/// <summary>
		/// Another single-button authentication warning that asks for the full address and IMAP
		/// access.
		/// </summary>
		public void IMAPLoginError()
		{
			try {
				NSAlert OverwriteAlert = new NSAlert ()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					InformativeText = "Error in authenticating. Please enter full email address along with domain name (@yourdomain.com) and its password. Make sure its IMAP setting should be turn on.",
					MessageText = "Authentication failed"
				};

				OverwriteAlert.RunModal ();
			} catch (Exception e) {
				string err = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + err + " in VC.ILE01");
			}
		}
		#endregion


		/// <summary>
		/// Touches views, so it must run on the main thread. It restores the close button, clears
		/// sourceLoginFlag, relabels the stop button, fills the progress bar and picks the result
		/// alert by StopFlag. It then shows a trial notice when strProductType is "1", opens the
		/// saving log if Ok was pressed, and opens the destination for file formats.
		/// </summary>
		public void OnExportComplete()
		{
			try {
				ShowXButton ();
				NSAlert OverwriteAlert;

				try
				{
					sourceLoginFlag = false;
				}
				catch (Exception e)
				{
					string err = string.Format("{0} exception caught", e);
					Log.WriteErrorLog(" " + err + " in OEC0101");
				}
				StopButton.Title = "Show Report";
				Tab4ProgressBar.DoubleValue = 100;
				if (StopFlag)
				{
					OverwriteAlert = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Informational,
						Icon = NSImage.ImageNamed(NSImageName.Caution),
						InformativeText = "GMX backup conversion aborted. Please check destination folder " + strDestFilePath,
						MessageText = "Conversion Aborted"
					};
				}
				else
				{
					OverwriteAlert = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Informational,
						Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
						InformativeText = "GMX backup is completed successfully. Please check destination folder " + strDestFilePath,
						MessageText = "Conversion Complete"
					};
				}
				OverwriteAlert.AddButton("Ok");
				OverwriteAlert.AddButton("Cancel");
				// The response is captured before the trial notice is shown, so only the button
				// pressed on the result alert decides whether the log opens.
				nint nResponse = OverwriteAlert.RunModal();
				if (strProductType == "1")
				{
					NSAlert OverwriteAlert1 = new NSAlert()
					{
						AlertStyle = NSAlertStyle.Informational,
						Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
						InformativeText = "This will convert first 25 items in trial edition. Purchase licensed edition for converting all data.",
						MessageText = "Trial version"
					};
					OverwriteAlert1.RunModal();
				}

				if (nResponse == 1000)
				{
					string fileMigrationLog = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
					// The log path is the user's Desktop, a fixed folder, Constants.PRODUCTNAMEDIR
					// and SavingLog.txt. If starting it fails, the failure is logged with its own
					// tag and does not stop the folder opening below.
					fileMigrationLog += "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR + "/" + "SavingLog.txt";
					try
					{
						System.Diagnostics.Process.Start(fileMigrationLog);
					}
					catch (Exception exc)
					{
						string err = string.Format("{0} exception caught", exc);
						Log.WriteErrorLog(" " + err + " in OEC01");
					}
				}
				// Codes 0 to 12 are the local file formats in GetSelectedExportType, so only those
				// runs open strDestFilePath. IMAP and the cloud or server targets (13 to 23) skip
				// it.
				if (iExportType < 13)
				{
					System.Diagnostics.Process.Start(strDestFilePath);
				}
			}catch (Exception exc) {

				string err = string.Format ("{0} exception caught", exc);
				Log.WriteErrorLog (" " + err + " in OEC02");


			}
		}

		/// <summary>
		/// This is the error counterpart of OnExportComplete. Each IMAP client is disposed in its
		/// own try, so an exception from one (for example a null field) neither skips the other nor
		/// stops the alert.
		/// </summary>
		public void OnExportCompleteInCaseOfError()
		{
			try {
				ShowXButton ();

				try
				{
					imapClient.Dispose();
				}
				catch(Exception e)
				{
					string err = string.Format("{0} exception caught", e);
					Log.WriteErrorLog(" " + err + " in OECICOE0101");
				}
				try
				{
					imapClientDest.Dispose();
				}
				catch (Exception e)
				{
					string err = string.Format("{0} exception caught", e);
					Log.WriteErrorLog(" " + err + " in OECICOE0102");
				}

				StopButton.Title = "Show Report";
				Tab4ProgressBar.DoubleValue = 100;

				NSAlert OverwriteAlert = new NSAlert ()
				{
					AlertStyle = NSAlertStyle.Informational,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					InformativeText = "GMX backup is not complete due to some error. Please check destination folder "+strDestFilePath,
					MessageText = "Aborted"
				};
				OverwriteAlert.AddButton ("Ok");
				OverwriteAlert.AddButton ("Cancel");

				// As in OnExportComplete, the response comes from the abort alert, not from the
				// trial notice shown after it.
				nint nResponse = OverwriteAlert.RunModal ();
				if (strProductType == "1") {
					NSAlert OverwriteAlert1 = new NSAlert () {
						AlertStyle = NSAlertStyle.Informational,
						Icon = NSImage.ImageNamed (NSImageName.StatusAvailable),
						InformativeText = "This will convert first 25 items in trial edition. Purchase licensed edition for converting all data.",
						MessageText = "Trial version"
					};
					OverwriteAlert1.RunModal ();
				}

				if (nResponse == 1000)
				{
					string fileMigrationLog = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
					fileMigrationLog += "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR + "/" + "SavingLog.txt";
					try
					{
						System.Diagnostics.Process.Start(fileMigrationLog);
					}
					catch (Exception exc)
					{
						string err = string.Format("{0} exception caught", exc);
						Log.WriteErrorLog(" " + err + " in OECICOE01");
					}
				}
				// For file formats this opens two locations: strDestFilePath through
				// Process.Start, and strDestFilePathTab3 through the "open" command.
				if (iExportType < 13) {
					System.Diagnostics.Process.Start (strDestFilePath);
					System.Diagnostics.Process.Start ("open", strDestFilePathTab3);
				}
			}catch (Exception exc) {

				string err = string.Format ("{0} exception caught", exc);
				Log.WriteErrorLog (" " + err + " in OECICOE02");


			}
		}

		#region Adding missing methods


		/// <summary>
		/// Maps the combo box title to a code from 0 to 23. A title that is not listed leaves
		/// iExportType unchanged. There is no try block, so a null SelectedItem throws to the
		/// caller.
		/// </summary>
		public void GetSelectedExportType()
		{
			string strExportType = Tab2Combo.SelectedItem.Title;
			switch (strExportType) {
			case "PST":
				iExportType = 0;
				break;
			case "EML":
				iExportType = 1;
				break;
			case "EMLX":
				iExportType = 2;
				break;
			case "MSG":
				iExportType = 3;
				break;
			case "MBOX":
				iExportType = 4;
				break;
			case "HTML":
				iExportType = 5;
				break;
			case "MHT":
				iExportType = 6;
				break;
			case "CSV":
				iExportType = 7;
				break;
			case "Thunderbird":
				iExportType = 8;
				break;
			case "OLM":
				iExportType = 9;
				break;			
			case "DOC":
				iExportType = 10;
				break;
			case "TXT":
				iExportType = 11;
				break;
			case "PDF":
				iExportType = 12;
				break;
			case "IMAP":
				iExportType = 13;
				break;
			case "Gmail":
				iExportType = 14;
				break;
			case "G Suite":
				iExportType = 15;
				break;
			case "Office365":
				iExportType = 16;
				break;
			case "Outlook":
				iExportType = 17;
				break;
			case "Rediffmail":
				iExportType = 18;
				break;
			case "Yahoo":
				iExportType = 19;
				break;
			case "Dropbox":
				iExportType = 20;
				break;
			case "GoogleDrive":
				iExportType = 21;
				break;
			case "Exchange Server":
				iExportType = 22;
				break;
			case "Hotmail":
				iExportType = 23;
				break;
			}
				
		}

		/// <summary>
		/// This is the inverse of GetSelectedExportType: 7 gives "CSV", and selecting "CSV" sets 7.
		/// Any code outside 0 to 23 returns a single space. When a format is added, both tables
		/// must be changed together.
		/// </summary>
		public string GetExportTypeString(int ExportType)
		{
			string strMigTypeName = " ";

			if (ExportType == 0)
			{
				strMigTypeName = "PST";
			}
			else if (ExportType == 1)
			{
				strMigTypeName = "EML";
			}
			else if (ExportType == 2)
			{
				strMigTypeName = "EMLX";
			}
			else if (ExportType == 3)
			{
				strMigTypeName = "MSG";
			}
			else if (ExportType == 4)
			{
				strMigTypeName = "MBOX";
			}
			else if (ExportType == 5)
			{
				strMigTypeName = "HTML";
			}
			else if (ExportType == 6)
			{
				strMigTypeName = "MHT";
			}
			else if (ExportType == 7)
			{
				strMigTypeName = "CSV";
			}
			else if (ExportType == 8)
			{
				strMigTypeName = "Thunderbird";
			}
			else if (ExportType == 9)
			{
				strMigTypeName = "OLM";
			}
			else if (ExportType == 10)
			{
				strMigTypeName = "DOC";
			}
			else if (ExportType == 11)
			{
				strMigTypeName = "TXT";
			}
			else if (ExportType == 12)
			{
				strMigTypeName = "PDF";
			}
			else if (ExportType == 13)
			{
				strMigTypeName = "IMAP";
			}
			else if (ExportType == 14)
			{
				strMigTypeName = "Gmail";
			}
			else if (ExportType == 15)
			{
				strMigTypeName = "G Suite";
			}
			else if (ExportType == 16)
			{
				strMigTypeName = "Office365";
			}
			else if (ExportType == 17)
			{
				strMigTypeName = "Outlook";
			}
			else if (ExportType == 18)
			{
				strMigTypeName = "Rediffmail";
			}
			else if (ExportType == 19)
			{
				strMigTypeName = "Yahoo";
			}
			else if (ExportType == 20)
			{
				strMigTypeName = "Dropbox";
			}
			else if (ExportType == 21)
			{
				strMigTypeName = "GoogleDrive";
			}
			else if (ExportType == 22)
			{
				strMigTypeName = "Exchange Server";
			}
			else if (ExportType == 23)
			{
				strMigTypeName = "Hotmail";
			}
			return strMigTypeName;
		}
		#endregion

		#region Functional Methods

		public void Tab2ShowBusyCursor()
		{
			Tab2WaitCursor.Hidden = false;
			Tab2WaitCursor.StartAnimation (this);
		}

		/// <summary>
		/// Only stops the animation; the indicator's Hidden state is left as it was.
		/// </summary>
		public void Tab2StopBusyCursor()
		{
			Tab2WaitCursor.StopAnimation (this);
		}


		public void ShowFirstProgressBar()
		{
			FirstProgressBar.Hidden = false;
			FirstProgressBar.StartAnimation(this);
		}

		public void HideFirstProgressBar()
		{
			FirstProgressBar.StopAnimation(this);
			FirstProgressBar.Hidden = true;
		}

		public void EnableTab4BackButton()
		{
		}
        #endregion

    
        #region IMAP migration methods

    

        /// <summary>
        /// Turns a slash-separated path into server folders one level at a time, joining the levels
        /// with the server's Delimiter and creating each one that is missing. For example,
        /// "Inbox/Work/Old" with delimiter "." checks or creates "Inbox", "Inbox.Work" and
        /// "Inbox.Work.Old". It returns 0 and writes the server path back into dir, or returns 1
        /// and leaves dir unchanged.
        /// </summary>
        public int CreateIMAPFolder(ref string dir, ImapClient imapClientTarget)
		{
			int iSlashIndex = 0;
			string dirString = dir;
			string destFolder = "";
			try
			{
				// The last segment has no slash left, so iSlashIndex is -1 on that pass; the loop
				// ends there by break or by this condition.
				while (iSlashIndex != -1)
				{
					iSlashIndex = dirString.IndexOf('/');
					if (iSlashIndex != -1)
					{
						string strSubFolder = dirString.Substring(0,iSlashIndex);
						if(destFolder.Length > 0) {
							destFolder = destFolder + imapClientTarget.Delimiter + strSubFolder;
						}else {
							destFolder = strSubFolder;
						}

						var currentFolder = imapClientTarget.CurrentFolder;
						if(!imapClientTarget.ExistFolder(destFolder)) {
							try {
								imapClientTarget.CreateFolder(destFolder);
							}catch (Exception e) {
								string err = string.Format ("{0} exception caught", e);
								Log.WriteErrorLog (" " + err + " in VC.CIF01");
								// If the server rejects the name with "NAME NOT ALLOWED", "1" is
								// appended and the create is tried once more. The suffixed name
								// then becomes the parent for the deeper levels, and any other
								// error aborts with 1.
								if(err.ToUpper().Contains("NAME NOT ALLOWED")) {
									try {
										destFolder += "1";
										imapClientTarget.CreateFolder(destFolder);
									} catch (Exception e1) {
										string err1 = string.Format ("{0} exception caught", e1);
										Log.WriteErrorLog (" " + err1 + " in VC.CIF0101");
										return 1;
									}
								}else {
									return 1;
								}
							}
						}
						// Drops the segment just handled together with its slash, so the next
						// IndexOf finds the following level.
						dirString = dirString.Remove(0,iSlashIndex+1);
					}else
					{
						if(destFolder.Length > 0) {
							destFolder = destFolder + imapClientTarget.Delimiter + dirString;
						}else {
							destFolder = dirString;
						}
						// An existing final folder counts as success, which makes repeated runs
						// over the same path harmless.
						if (imapClientTarget.ExistFolder (destFolder))
						{
							break;
						}
						try
						{
							imapClientTarget.CreateFolder (destFolder);
							break;
						}
						catch(Exception e)
						{
							string err = string.Format ("{0} exception caught", e);
							Log.WriteErrorLog (" " + err + " in VC.CIF02");
							if(err.ToUpper().Contains("NAME NOT ALLOWED")) {
								try {
									destFolder +="1";
									imapClientTarget.CreateFolder(destFolder);
								} catch (Exception e1) {
									string err1 = string.Format ("{0} exception caught", e1);
									Log.WriteErrorLog (" " + err1 + " in VC.CIF0101");
									return 1;
								}
							}else {
								return 1;
							}
						}
					}
				}
			}
			catch (Exception exc) {

				string err = string.Format ("{0} exception caught", exc);
				Log.WriteErrorLog (" " + err + " in VC.CIF03");
				return 1;
			}
			// dir is written only on this success path; every failure returns earlier.
			dir = destFolder;
			return 0;
		}

		public void MboxErrorAlert()
		{
			try {
				NSAlert OverwriteAlert = new NSAlert ()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					MessageText = "Error in creating mbox file."
				};

				OverwriteAlert.RunModal ();
			} catch (Exception e) {

				string err = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + err + " in VC.MEA01");
			}
		}

		/// <summary>
		/// Splits on '/' only. A null dir throws inside the try, so the method logs and returns
		/// null instead of an array.
		/// </summary>
		public string[] getSubDirInfo(string dir)
		{
			try {
				return dir.Split ('/');
			} catch (Exception e) {
				string err = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + err + " in VC.GSDI01");
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Locates the mail client's local folders directory under the user's Library. It returns
		/// the literal "Not Found" when no profile is found or when anything throws, so callers
		/// must compare against that string rather than check for null or empty.
		/// </summary>
		public string FindThunderbirdPath()
		{
			string strfolderpath = "Not Found";
			try {
				string thunderbirdProfilesPath = "";

				string profileName = String.Empty;

				string myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

				thunderbirdProfilesPath = myDocPath + "/Library/Thunderbird/Profiles";


				try {
					myDocPath += "/Library/Thunderbird/profiles.ini";
					// Expects the second line of profiles.ini to read "Default=Profiles/<name>"
					// and strips the prefix. Any read error is swallowed, leaving profileName
					// empty so the directory scan below is used.
					using (StreamReader sr2 = new StreamReader(myDocPath)) {
						sr2.ReadLine();
						// If the file has only one line, ReadLine returns null and Replace throws
						// inside the swallowed catch. profileName stays null, and the Length check
						// below then throws, so the outer catch returns "Not Found".
						profileName = sr2.ReadLine();
						profileName = profileName.Replace("Default=Profiles/", "");
					}
				} catch {
				}

				// If the Profiles directory is missing, EnumerateDirectories throws and the outer
				// catch returns "Not Found".
				DirectoryInfo dirInfo = new DirectoryInfo(thunderbirdProfilesPath);
				string path = string.Empty;
				if (Directory.Exists(thunderbirdProfilesPath+"/" + profileName) && profileName.Length > 0) {
					path = thunderbirdProfilesPath + "/" + profileName;
				}else {
					// The fallback takes the first enumerated directory whose name ends in
					// ".default"; when several match, which one is found first depends on
					// enumeration order.
					foreach (var dirN in dirInfo.EnumerateDirectories()) {
						if(dirN.Name.EndsWith(".default")) {
							path = dirN.FullName;
							break;
						}
					}
				}

				if (path.Length > 0) {
					path += "/Mail/Local Folders";
					strfolderpath = path;
				}
				return strfolderpath;
			} catch (Exception exc) {

				string err = string.Format ("{0} exception caught", exc);
				Log.WriteErrorLog (" " + err + " in VC.FTBP01");
				return strfolderpath;
			}
		}

		/// <summary>
		/// Switches the left panes, refreshes the reports view through EmailBackupReportsClick, and
		/// then selects tab index 3, the fourth tab.
		/// </summary>
		public void CallTab4()
		{
			Tab2LeftPane.Hidden = true;
			Tab1LeftPane.Hidden = false;
			EmailBackupReportsClick(this);
			NSTabViewItem tab4Item = TabView.Item(3);
			TabView.Select(tab4Item);
		}


		#region tab2login
		public void StopTab2ProgressBar()
		{
			Tab2WaitCursor.StopAnimation(this);
		}
		public void ChangeTab2StatusTextFailure()
		{
			Tab2WaitMessage2.StringValue = "Unable to connect.";
		}
		public void ChangeTab2StatusTextSuccess()
		{
			Tab2WaitMessage2.StringValue = "Connected";
		}

		/// <summary>
		/// Logs in to the destination IMAP server and stores the client in imapClientDest. It
		/// returns 0 or 1, and on failure it queues an alert on the main thread, so it can run on a
		/// worker thread.
		/// </summary>
		public int Tab2IMAP_Login()
		{
			try
			{
				// A non-numeric port throws here and lands in the outer catch. Its message matches
				// none of the patterns there, so the generic IMAPAlert is shown.
				int port = Int32.Parse (IMAPPortDest);
					try
					{
					imapClientDest = new ImapClient (IMAPHostDest, port, IMAPEmailDest, IMAPPassDest);
					imapClientDest.SecurityOptions = SecurityOptions.SSLImplicit;
					}
				catch(Exception exc) {
						string err1 = string.Format("{0} exception caught", exc);
						Log.WriteErrorLog(" " + err1 + " in VC.T1NT_L01");
					// Failures are sorted by case-insensitive substrings of the exception text.
					// Credential and login-failed texts show IMAPLoginAlert, "TimeoutException"
					// shows IMAPTimeOutAlert, and anything else shows IMAPAlert.
					if (err1.IndexOf ("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1) {
						BeginInvokeOnMainThread (() => IMAPLoginAlert ());
					}
					else if(err1.IndexOf ("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1){
						BeginInvokeOnMainThread (() => IMAPLoginAlert ());
					}
					else if(err1.IndexOf ("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1){
						BeginInvokeOnMainThread (() => IMAPTimeOutAlert ());
					}else {
						BeginInvokeOnMainThread (() => IMAPAlert ());
					}
					return 1;
				}

					string strAccessToken = imapClientDest.AccessToken;
					try
					{
						// Reading CurrentConnection serves as the connection check. If it throws,
						// the login fails with a logged tag but no alert.
						var currentConnection = imapClientDest.CurrentConnection;
					}catch (Exception exc)
					{
					string err1 = string.Format("{0} exception caught", exc);
					Log.WriteErrorLog(" " + err1 + " in VC.T1NT_L01002");
					return 1;
					}
				if (imapClientDest == null)
				{
					Log.WriteErrorLog("imapclient is null in VC.T1NT_L02");
					return 1;
				}
				return 0;
            }
			catch(Exception exc)
			{
				string err = string.Format("{0} exception caught", exc);
				Log.WriteErrorLog(" " + err + " in VC.T1NT_L03");
				if (err.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
				{
					BeginInvokeOnMainThread(() => IMAPLoginAlert());
				}
				else if(err.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1){
					BeginInvokeOnMainThread (() => IMAPLoginAlert ());
				}
				else if(err.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1){
					BeginInvokeOnMainThread (() => IMAPTimeOutAlert ());
				}else{
					BeginInvokeOnMainThread (() => IMAPAlert ());
				}
				return 1;
            }
		}
		#endregion

		/// <summary>
		/// Builds the Exchange Web Services client for the destination and stores it in Client and
		/// mailboxInfo. Codes 16, 17 and 23 use hosted endpoints, and code 22 uses a named server;
		/// any other code creates no client and returns 0. The return value carries the result,
		/// because iAsyncThreadRet is set to 1 on every exit, success included.
		/// </summary>
		public async Task<int> Tab2EWS_Login()
		{
			try {
				// If the process-wide protocol setting is not SystemDefault, it is forced to TLS
				// 1.2 before any connection is made.
				if (ServicePointManager.SecurityProtocol != SecurityProtocolType.SystemDefault)
				{
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
				}
				if (iExportType == 16 || iExportType == 17 || iExportType == 23) {
					NetworkCredential credentials = null;
					if (iExportType == 16) {
						var clientApp = PublicClientApplicationBuilder
						.Create ("YOUR_CLIENT_ID")
						.WithRedirectUri ("https://localhost:80")
						.WithAuthority (AzureCloudInstance.AzurePublic, "common", true)
						.Build ();
						string[] scopes = { "https://outlook.office.com/EWS.AccessAsUser.All" };

						// Code 16 signs in interactively through the identity client. The token is
						// wrapped as an OAuthNetworkCredential in credentialsTarget, and the
						// client app is kept in publicClientAppBkpTarget; the other codes use
						// EWSEmail and EWSPass.
						string strAccessToken = (await clientApp.AcquireTokenInteractive (scopes).ExecuteAsync ()).AccessToken;
						credentialsTarget = new OAuthNetworkCredential (strAccessToken);
						publicClientAppBkpTarget = clientApp;
					} else {
						credentials = new NetworkCredential (EWSEmail, EWSPass ,"");
					}
					List<String> Office365URIArray = new List<String> ();
					Office365URIArray.Add ("https://outlook.office365.com/EWS/Exchange.asmx");
					Office365URIArray.Add ("https://outlook.office.de/EWS/Exchange.asmx");
					Office365URIArray.Add ("https://partner.outlook.cn/EWS/Exchange.asmx");
					Office365URIArray.Add ("https://outlook-dod.office365.us/EWS/Exchange.asmx");
					Office365URIArray.Add ("https://outlook.office365.us/EWS/Exchange.asmx");
					Office365URIArray.Add ("https://webmail.apps.mil/EWS/Exchange.asmx");

					// Tries the endpoints in list order and keeps the first for which GetEWSClient
					// does not throw, recording it in strOffice365URINameTarget. If all of them
					// throw, Client keeps whatever it held before.
					for (int j = 0; j < Office365URIArray.Count; j++) {
						try {
							if (iExportType == 16) {
								Client = EWSClient.GetEWSClient (Office365URIArray [j], credentialsTarget);
							} else {
								Client = EWSClient.GetEWSClient (Office365URIArray [j], credentials);
							}
							strOffice365URINameTarget = Office365URIArray [j];
							break;
						} catch {

						}
					}
					Client.UseSlashAsFolderSeparator = true;
					// The mailbox is looked up by EWSEmail even for code 16, where sign-in used a
					// token rather than that address.
					this.mailboxInfo = Client.GetMailboxInfo (EWSEmail);

					if (Client == null) {
						iAsyncThreadRet = 1;
						return 1;
					}
				}

				if (iExportType == 22) {
					// EWSServer is used as a host name inside an https URL with the standard EWS
					// path.
					string strServerName = "https://" + EWSServer + "/ews/exchange.asmx";
					int iBackslashIndex = EWSEmail.IndexOf ("\\");
					string strUsername = string.Empty;
					string strDomain = string.Empty;
					if (iBackslashIndex != -1) {
						strDomain = EWSEmail.Substring (0, iBackslashIndex);
						strUsername = EWSEmail.Substring (iBackslashIndex + 1);
					} else {
						strUsername = EWSEmail;
					}
					Client = EWSClient.GetEWSClient (strServerName, strUsername, EWSPass, strDomain);
					Client.UseSlashAsFolderSeparator = true;
					this.mailboxInfo = Client.GetMailboxInfo ();
					if (Client == null) {
						iAsyncThreadRet = 1;
						return 1;
					}
				}
			} catch (Exception e) {
				string err = string.Format ("{0} exception caught", e);
				Log.WriteErrorLog (" " + err + " in VC.T1NT_L03");
				iAsyncThreadRet = 1;
				return 1;
			}
			iAsyncThreadRet = 1;
			return 0;
		}


	}
}
