using System;
using AppKit;
using Foundation;
using System.IO;
using System.Collections.Generic;
using iText.IO.Font;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout;
using iText.Layout.Element;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        #region Public method

        public void EnableAuthButton()
        {
            DestPopupAuth.Enabled = true;
            AuthCombo.Enabled = true;
        }

        public void SetFocusOnStartButton()
        {
            if (Tab2StartBackup.Enabled) {
				Tab2StartBackup.BecomeFirstResponder();
			} 

        }


		#endregion


        partial void AuthComboClick(NSObject sender)
        {
           
        }

        partial void AuthHelpClick(NSObject sender)
        {
            
            NSAlert alert = new NSAlert();
			alert.AlertStyle = NSAlertStyle.Informational;
			alert.InformativeText = Constants.TAB2_AUTH_HELP_TEXT;
			alert.MessageText = "Help";
			alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
			nint button = alert.RunModal ();

        }

        partial void AuthResetClick(NSObject sender)
        {
            
            DestPopupAuth.Enabled = true;
            AuthCombo.Enabled = true;
        }

        partial void BrowseButtonClick(NSObject sender)
        {
			try
			{

				var dlg = NSOpenPanel.OpenPanel;
				dlg.CanChooseFiles = false;
				dlg.AllowsMultipleSelection = false;
				dlg.CanChooseDirectories = true;

				var result = dlg.RunModal();

				if (result == 1)
				{
					string urlpath = dlg.Url.Path;
					DestPathField.StringValue = urlpath;
                    strDestFilePathTab3 = urlpath;
				}

			}
			catch (Exception ex)
			{
				string error = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + error + " in BrowseButtonClick func");
				NSAlert alert = new NSAlert();
				alert.AlertStyle = NSAlertStyle.Warning;
				alert.MessageText = "Error003: Error occured during destination folder selection. " + error + " Desktop has been set as a destination folder.";
				alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
				nint button = alert.RunModal();
				DestPathField.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                strDestFilePathTab3 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			}

		}

        partial void DestPopupAuthClick(NSObject sender)
        {
            if (Tab2Combo.SelectedItem.Title == "Dropbox")
            {

                DropBoxImpl.GetDropBoxAuth();
                if (Constants.DAccessCode != "none")
                {
                    bDropBoxAuth = true;
                    SaveDropboxToken();
                    DestPopupAuth.Enabled = false;
                }

            }
            else if (Tab2Combo.SelectedItem.Title == "GoogleDrive")
            {
                try
                {

                    bool bProfileExist = false;
                    string profileAdded = "";
                    bool bProfileAdded = false;
                    if (AuthCombo.Count > 0)
                    {
                        if ((AuthCombo.StringValue != null) && (AuthCombo.StringValue.Length > 0))
                        {
                            profileAdded = AuthCombo.StringValue;
                            for (int iItem = 0; iItem < AuthCombo.Count; iItem++)
                            {
                                try
                                {
                                    string strItem = AuthCombo.GetItemObject(iItem).ToString();
                                    if (strItem == AuthCombo.StringValue)
                                    {
                                        bProfileExist = true;
                                        break;
                                    }
                                }
                                catch (Exception x)
                                {
                                    string error = string.Format("{0} exception caught", x);
                                    Log.WriteErrorLog(" " + error + " in VC.DPAC01");
                                }
                            }

                        }
                        else
                        {
                            if (AuthCombo.SelectedIndex == -1)
                            {
                                NSAlert alert = new NSAlert();
                                alert.AlertStyle = NSAlertStyle.Warning;
                                alert.InformativeText = "Please select a google drive profile email id from list or enter google drive profile email id.";
                                alert.MessageText = "Select profile";
                                alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                                nint button = alert.RunModal();
                                try
                                {
                                    AuthCombo.SelectItem(0);
                                }
                                catch (Exception x)
                                {
                                    string error = string.Format("{0} exception caught", x);
                                    Log.WriteErrorLog(" " + error + " in VC.DPAC03");
                                }
                                return;
                            }
                            profileAdded = AuthCombo.GetItemObject(AuthCombo.SelectedIndex).ToString();
                        }
                    }
                    else
                    {
                        profileAdded = AuthCombo.StringValue;
                        if (profileAdded.Length <= 0)
                        {
                            NSAlert alert = new NSAlert();
                            alert.AlertStyle = NSAlertStyle.Warning;
                            alert.InformativeText = "Please enter google drive profile email id.";
                            alert.MessageText = "Enter profile";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            nint button = alert.RunModal();
                            AuthCombo.PlaceholderString = "Enter google drive profile email id";
                            return;
                        }
                        else
                        {
                            bProfileAdded = true;
                        }

                    }
                    string strUserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    string credPath = strUserProfilePath + "/" + Constants.PRODUCTNAMEDIR + "/" + Constants.TokFile;
                    if (System.IO.Directory.Exists(credPath))
                    {
                        IEnumerable<string> tokenFiles = System.IO.Directory.EnumerateFiles(credPath, "*.*", SearchOption.TopDirectoryOnly);
                        if (bProfileExist)
                        {
                            foreach (string strFullName in tokenFiles)
                            {
                                try
                                {
                                    string strTokenFileName = new FileInfo(strFullName).Name;
                                    int index = strTokenFileName.IndexOf("___");
                                    if (index != -1)
                                    {
                                        string strNamePart = strTokenFileName.Substring(0, index);
                                        if (strNamePart == profileAdded)
                                        {
                                            strNamePart = strTokenFileName.Remove(0, index + 3);
                                            System.IO.File.Move(strFullName, credPath + "/" + strNamePart);
                                            Constants.strSelectedGDProfile = profileAdded;
                                            break;
                                        }
                                    }
                                }
                                catch (Exception x)
                                {
                                    string error = string.Format("{0} exception caught", x);
                                    Log.WriteErrorLog(" " + error + " in VC.DPAC04");
                                }
                            }
                        }
                    }

                    BeginInvokeOnMainThread(delegate {
                        DisableAuthButton();
                    });
                    try
                    {
                        if (GoogleDriveAPIV3.GetAuth())
                        {
                            bGoogleDriveAuth = true;
                            DestPopupAuth.Enabled = false;
                            if (bProfileAdded)
                            {

                                NSString prof = new NSString(profileAdded);
                                AuthCombo.Add(prof);
                                AuthCombo.StringValue = "";

                            }
                            else if (!bProfileExist)
                            {
                                try
                                {
                                    NSString prof = new NSString(profileAdded);
                                    AuthCombo.Add(prof);
                                    AuthCombo.StringValue = "";
                                }
                                catch (Exception x)
                                {
                                    string error = string.Format("{0} exception caught", x);
                                    Log.WriteErrorLog(" " + error + " in VC.DPAC02");
                                }
                            }
                            IEnumerable<string> tokenFiles = System.IO.Directory.EnumerateFiles(credPath, "*.*", SearchOption.TopDirectoryOnly);
                            foreach (string strFullName in tokenFiles)
                            {
                                if (strFullName.IndexOf("___") == -1)
                                {
                                    FileInfo fi = new FileInfo(strFullName);
                                    string renamePath = credPath + "/" + profileAdded + "___" + fi.Name;
                                    System.IO.File.Move(strFullName, renamePath);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            NSAlert alert = new NSAlert();
                            alert.AlertStyle = NSAlertStyle.Warning;
                            alert.InformativeText = "Your GoogleDrive Authorization failed. Please retry.";
                            alert.MessageText = "Failed";
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            nint button = alert.RunModal();
                            BeginInvokeOnMainThread(delegate {
                                EnableAuthButton();
                            });

                        }
                    }
                    catch (Exception x)
                    {
                        string error = string.Format("{0} exception caught", x);
                        Log.WriteErrorLog(" " + error + " in VC.DPAC05");
                        BeginInvokeOnMainThread(delegate {
                            EnableAuthButton();
                        });

                    }

                }
                catch (Exception x)
                {
                    string error = string.Format("{0} exception caught", x);
                    Log.WriteErrorLog(" " + error + " in VC.DPAC06");
                }
            }
            BringWindowFront();

        }

        protected void WaterMarkPdf(string strFile)
        {
            
			string tmpFName = strFile.Remove(strFile.Length-4);
			tmpFName += "1.pdf";
			iText.Kernel.Pdf.PdfDocument dc = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfReader(strFile), new iText.Kernel.Pdf.PdfWriter(tmpFName));
			PdfCanvas canvas = new iText.Kernel.Pdf.Canvas.PdfCanvas(dc.GetFirstPage().NewContentStreamBefore(), new PdfResources(), dc);
			PdfFont font = iText.Kernel.Font.PdfFontFactory.CreateFont(iText.IO.Font.FontProgramFactory.CreateFont(iText.IO.Font.Constants.StandardFonts.HELVETICA));
			int numberOfPages = dc.GetNumberOfPages();
			for (int i = 1; i <= numberOfPages; i++)
			{
				PdfCanvas canvas1 = new PdfCanvas(dc.GetPage(i));
				canvas1.SetFillColor(iText.Kernel.Colors.ColorConstants.RED);
				Paragraph hh1 = new Paragraph("www.talsatix.com").SetFont(font).SetFontSize(30);
				canvas1.SaveState();
				PdfExtGState gs1 = new PdfExtGState();
				gs1.SetFillOpacity(0.5f);
				canvas1.SetExtGState(gs1);
				Canvas canvas2 = new iText.Layout.Canvas(canvas1, dc, dc.GetDefaultPageSize());
				canvas2.ShowTextAligned(hh1, 297, 450, 1, iText.Layout.Properties.TextAlignment.CENTER, iText.Layout.Properties.VerticalAlignment.TOP, 0);
				canvas1.RestoreState();
			}


			dc.Close();
			System.IO.File.Delete(strFile);
			System.IO.File.Move(tmpFName, strFile);
			System.IO.File.Delete(tmpFName);

        }

        partial void EmailBackupReportsClick(NSObject sender)
        {
            SelectEmailBkSource.Bordered = true;
            StartEmailBk.Bordered = true;
            FilterOptions.Bordered = true;
            EmailBkReports.Bordered = false;
            EmailBkReports.Cell.BackgroundColor = NSColor.FromCalibratedRgb(5, 122, 236);
            Tab2LeftPane.Hidden = true;
            Tab1LeftPane.Hidden = false;
            var tab4 = TabView.Item(3);
            TabView.Select(tab4);
        }

        [Outlet]
        NSButton ActLic { get; set; }

        [Outlet]
        NSComboBox AuthCombo { get; set; }

        [Outlet]
        NSButton AuthHelp { get; set; }

        [Outlet]
        NSButton AuthReset { get; set; }

        [Outlet]
        NSTextField AuthText { get; set; }

        [Outlet]
        NSButton BackButton { get; set; }

        [Outlet]
        NSButton CheckPST1 { get; set; }

        [Outlet]
        NSButton CheckPst2 { get; set; }

        [Outlet]
        NSPopUpButton CheckPST3 { get; set; }

        [Outlet]
        NSComboBox ComboExportType { get; set; }

        [Outlet]
        NSComboBox ComboNameCon { get; set; }

        [Outlet]
        NSTextField DestPathField { get; set; }

        [Outlet]
        NSPopUpButton DestPopup { get; set; }

        [Outlet]
        NSButton DestPopupAuth { get; set; }

        [Outlet]
        NSTextField DestPopupText { get; set; }

        [Outlet]
        NSPopUpButton EDate { get; set; }

        [Outlet]
        NSTextField EDLabel { get; set; }

        [Outlet]
        NSButton EmailBkReports { get; set; }

        [Outlet]
        NSPopUpButton EMonth { get; set; }

        [Outlet]
        NSPopUpButton EYear { get; set; }

        [Outlet]
        NSButton FilterOptions { get; set; }

        [Outlet]
        NSProgressIndicator FirstProgressBar { get; set; }

        [Outlet]
        NSButton NextButton { get; set; }

        [Outlet]
        NSPopUpButtonCell PopupCellExportType { get; set; }

        [Outlet]
        NSPopUpButton PopupExportType { get; set; }

        [Outlet]
        NSPopUpButton PopupNameCon { get; set; }

        [Outlet]
        NSTextField ProdNameLabelText1 { get; set; }

        [Outlet]
        NSTextField ProdNameLabelText2 { get; set; }

        [Outlet]
        NSPopUpButton SDate { get; set; }

        [Outlet]
        NSTextField SDLabel { get; set; }

        [Outlet]
        NSButton SelectEmailBkSource { get; set; }

        [Outlet]
        NSPopUpButton SMonth { get; set; }

        [Outlet]
        SourceListView SourceList { get; set; }

        [Outlet]
        NSButton StartEmailBk { get; set; }

        [Outlet]
        NSButton StopButton { get; set; }

        [Outlet]
        NSPopUpButton SYear { get; set; }

        [Outlet]
        NSTabViewItem Tab1 { get; set; }

        [Outlet]
        NSButton Tab1AddFiles { get; set; }

        [Outlet]
        NSButton Tab1AddFolder { get; set; }

        [Outlet]
        NSBox Tab1Box1 { get; set; }

        [Outlet]
        NSButton Tab1Box1PassHelp { get; set; }

        [Outlet]
        NSTextField Tab1Box2HostText { get; set; }

        [Outlet]
        NSTextField Tab1Box2PortText { get; set; }

        [Outlet]
        NSProgressIndicator Tab1BusyCursor { get; set; }

        [Outlet]
        NSTextField Tab1ConnectionStatusText { get; set; }

        [Outlet]
        NSTextField Tab1Email { get; set; }

        [Outlet]
        NSTextField Tab1EmailText { get; set; }

        [Outlet]
        NSButton Tab1Help1 { get; set; }

        [Outlet]
        NSTextField Tab1Host { get; set; }

        [Outlet]
        NSBox Tab1HostBox { get; set; }

        [Outlet]
        NSButton Tab1HostHelp { get; set; }

        [Outlet]
        NSScrollView Tab1LeftPane { get; set; }

        [Outlet]
        NSButton Tab1LoginButton { get; set; }

        [Outlet]
        NSTextField Tab1Pass { get; set; }

        [Outlet]
        NSTextField Tab1PassText { get; set; }

        [Outlet]
        NSTextField Tab1Port { get; set; }

        [Outlet]
        NSProgressIndicator Tab1ProgressBar { get; set; }

        [Outlet]
        NSButton Tab1Remove { get; set; }

        [Outlet]
        NSButton Tab1RemoveAll { get; set; }

        [Outlet]
        NSButton Tab1ResetButton { get; set; }

        [Outlet]
        NSView Tab1RightPAne { get; set; }

        [Outlet]
        NSSplitView Tab1SplitView { get; set; }

        [Outlet]
        NSTableView Tab1Table { get; set; }

        [Outlet]
        NSTableColumn Tab1TableColumn1 { get; set; }

        [Outlet]
        NSTabViewItem Tab2 { get; set; }

        [Outlet]
        NSButton Tab2AdminRadio { get; set; }

        [Outlet]
        NSButton Tab2AMailBox { get; set; }

        [Outlet]
        NSButton Tab2Box1DestPathBrowseBT { get; set; }

        [Outlet]
        NSTextField Tab2Box1DestPathEdit { get; set; }

        [Outlet]
        NSButton Tab2Box1DestPathHelp { get; set; }

        [Outlet]
        NSTextField Tab2Box1DestPathText { get; set; }

        [Outlet]
        NSBox Tab2Box2 { get; set; }

        [Outlet]
        NSBox Tab2Box3 { get; set; }

        [Outlet]
        NSTextField Tab2Box3EmailEdit { get; set; }

        [Outlet]
        NSTextField Tab2Box3EmailText { get; set; }

        [Outlet]
        NSTextField Tab2Box3HostEdit { get; set; }

        [Outlet]
        NSButton Tab2Box3HostHelp { get; set; }

        [Outlet]
        NSTextField Tab2Box3HostText { get; set; }

        [Outlet]
        NSSecureTextField Tab2Box3PassEdit { get; set; }

        [Outlet]
        NSTextField Tab2Box3PassText { get; set; }

        [Outlet]
        NSTextField Tab2Box3PortEdit { get; set; }

        [Outlet]
        NSTextField Tab2Box3PortText { get; set; }

        [Outlet]
        NSTextField Tab2Box3Server { get; set; }

        [Outlet]
        NSBox Tab2Box4 { get; set; }

        [Outlet]
        NSButton Tab2Box4ACheck { get; set; }

        [Outlet]
        NSButton Tab2Box4AdminCheck { get; set; }

        [Outlet]
        NSTextField Tab2Box4EmailEdit { get; set; }

        [Outlet]
        NSTextField Tab2Box4EmailText { get; set; }

        [Outlet]
        NSSecureTextField Tab2Box4PassEdit { get; set; }

        [Outlet]
        NSTextField Tab2Box4PassText { get; set; }

        [Outlet]
        NSButton Tab2Box4PCheck { get; set; }

        [Outlet]
        NSTextField Tab2Box4ServerEdit { get; set; }

        [Outlet]
        NSTextField Tab2Box4ServerText { get; set; }

        [Outlet]
        NSPopUpButton Tab2Combo { get; set; }

        [Outlet]
        NSPopUpButton Tab2Combo2 { get; set; }

        [Outlet]
        NSBox Tab2Combo2Label { get; set; }

        [Outlet]
        NSButton Tab2DefaultFolder { get; set; }

        [Outlet]
        NSScrollView Tab2LeftPane { get; set; }

        [Outlet]
        NSOutlineView Tab2OutlineView { get; set; }

        [Outlet]
        NSButton Tab2PMailBox { get; set; }

        [Outlet]
        NSSplitView Tab2SplitView { get; set; }

        [Outlet]
        NSButton Tab2StartBackup { get; set; }

        [Outlet]
        NSButton Tab2StopButton { get; set; }

        [Outlet]
        NSOutlineView Tab2Table { get; set; }

        [Outlet]
        NSTableColumn Tab2TableColumn1 { get; set; }

        [Outlet]
        NSProgressIndicator Tab2WaitCursor { get; set; }

        [Outlet]
        NSTextField Tab2WaitMessage { get; set; }

        [Outlet]
        NSTextField Tab2WaitMessage2 { get; set; }

        [Outlet]
        NSTabViewItem Tab3 { get; set; }

        [Outlet]
        NSBox Tab3Box1 { get; set; }

        [Outlet]
        NSBox Tab3Box2 { get; set; }

        [Outlet]
        NSButton Tab3Box2DestBrowseButton { get; set; }

        [Outlet]
        NSTextField Tab3Box2DestEdit { get; set; }

        [Outlet]
        NSTextField Tab3Box2DestText { get; set; }

        [Outlet]
        NSButton Tab3Box2THelp { get; set; }

        [Outlet]
        NSBox Tab3Box3 { get; set; }

        [Outlet]
        NSPopUpButton Tab3Box3C2 { get; set; }

        [Outlet]
        NSTextField Tab3Box3Text { get; set; }

        [Outlet]
        NSBox Tab3Box4 { get; set; }

        [Outlet]
        NSTextField Tab3Box4EditEmail { get; set; }

        [Outlet]
        NSTextField Tab3Box4EditHost { get; set; }

        [Outlet]
        NSSecureTextField Tab3Box4EditPassword { get; set; }

        [Outlet]
        NSTextField Tab3Box4EditPort { get; set; }

        [Outlet]
        NSTextField Tab3Box4TeaxPass { get; set; }

        [Outlet]
        NSTextField Tab3Box4Text { get; set; }

        [Outlet]
        NSTextField Tab3Box4TextEmail { get; set; }

        [Outlet]
        NSTextField Tab3Box4TextHost { get; set; }

        [Outlet]
        NSTextField Tab3Box4TextPort { get; set; }

        [Outlet]
        NSButton Tab3Check1 { get; set; }

        [Outlet]
        NSDatePicker Tab3Check1Date1 { get; set; }

        [Outlet]
        NSDatePicker Tab3Check1Date2 { get; set; }

        [Outlet]
        NSButton Tab3Check1DateRangeCheck { get; set; }

        [Outlet]
        NSButton Tab3Check1FromCheck { get; set; }

        [Outlet]
        NSTextField Tab3Check1FromText { get; set; }

        [Outlet]
        NSButton Tab3Check1SubCheck { get; set; }

        [Outlet]
        NSTextField Tab3Check1SubText { get; set; }

        [Outlet]
        NSButton Tab3Check1ToCheck { get; set; }

        [Outlet]
        NSTextField Tab3Check1ToText { get; set; }

        [Outlet]
        NSButton Tab3Check2 { get; set; }

        [Outlet]
        NSButton Tab3Check21 { get; set; }

        [Outlet]
        NSButton Tab3Check22 { get; set; }

        [Outlet]
        NSButton Tab3SingleVCF { get; set; }

        [Outlet]
        NSTabViewItem Tab4 { get; set; }

        [Outlet]
        NSTextField Tab4FileCount { get; set; }

        [Outlet]
        NSTextField Tab4FileCountStatusText { get; set; }

        [Outlet]
        NSTextField Tab4FolderCountStatusText { get; set; }

        [Outlet]
        NSTextField Tab4ItemCountStatusText { get; set; }

        [Outlet]
        NSProgressIndicator Tab4ProgressBar { get; set; }

        [Outlet]
        NSTextField Tab4StatusText { get; set; }

        [Outlet]
        NSTextField Tab4StatusText2 { get; set; }

        [Outlet]
        NSTextField Tab4StatusText3 { get; set; }

        [Outlet]
        NSTableView Tab4Table { get; set; }

        [Outlet]
        NSTableColumn Tab4TableColumn1 { get; set; }

        [Outlet]
        NSTableColumn Tab4TableColumn2 { get; set; }

        [Outlet]
        NSTableColumn Tab4TableColumn3 { get; set; }

        [Outlet]
        NSTableColumn Tab4TableColumn4 { get; set; }

        [Outlet]
        NSObject TabNew { get; set; }

        [Outlet]
        NSTabView TabObj { get; set; }

        [Outlet]
        NSTabView TabView { get; set; }

        [Action("AuthComboClick:")]
        partial void AuthComboClick(NSObject sender);

        [Action("AuthHelpClick:")]
        partial void AuthHelpClick(NSObject sender);

        [Action("AuthResetClick:")]
        partial void AuthResetClick(NSObject sender);

        [Action("BrowseButtonClick:")]
        partial void BrowseButtonClick(NSObject sender);

        [Action("DestPopupAuthClick:")]
        partial void DestPopupAuthClick(NSObject sender);

        [Action("EmailBackupReportsClick:")]
        partial void EmailBackupReportsClick(NSObject sender);
    }
}
