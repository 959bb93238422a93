/*
 * Drives the export window's popups and sidebar. It keeps the day lists of the E and S date popups
 * in step with the chosen month and leap year, and moves between the source, start and filter
 * tabs. It also shows only the controls that fit the chosen export destination and fills help text
 * for a mail source. Each handler reads the current popup selections and writes visibility,
 * titles, enabled state and a few shared fields (strDestFilePathTab3, selectedSource) that other
 * parts of the partial class use. No handler returns a value. Most failures are caught per step,
 * so one bad step does not stop the others.
 */
using System;
using AppKit;
using Foundation;
using System.Net.Mail;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.IO.Compression;
using MimeKit;
using MailKit;
using MailKit.Search;
using MailKit.Net.Imap;
using MailKit.Net;
using MailKit.Net.Pop3;
using MailBee.ImapMail;
using System.Net.Mime;
using System.Runtime.InteropServices.ComTypes;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Reshapes the EDate day list when EMonth changes. February is trimmed to 28 or 29 entries
		/// depending on EYear, and any other month gets 29, 30 and 31 added back. Each add or
		/// remove has its own empty catch, so a failed step is silently skipped and the steps after
		/// it still run.
		/// </summary>
		[Action ("EMonthClick:")]
		private void EMonthClick (Foundation.NSObject sender) {
			if (EMonth.SelectedItem.Title == "Feb")
			{
				int iYear = Int32.Parse (EYear.SelectedItem.Title);
				// Gregorian leap-year test. For example, 2024 passes (divisible by 4, not by 100),
				// 1900 fails (divisible by 100 but not by 400), and 2000 passes (divisible by
				// 400).
				if ((iYear % 4 == 0 && iYear % 100 != 0) || iYear % 400 == 0)
				{
					// Moves the selection to index 28, the 29th item, before 30 and 31 are
					// removed, so the selection is not left on an item that is about to disappear.
					if (Int32.Parse(EDate.SelectedItem.Title) > 29)
					EDate.SelectItem (28);
					try {
						EDate.RemoveItem ("30");
						} 
					catch {
					}
					try {
						EDate.RemoveItem ("31");}
					catch {
					}
				}
				else
				{
					// Non-leap February: a selected day past 28 is moved to index 27, the 28th
					// item, before 29, 30 and 31 are removed.
					if (Int32.Parse(EDate.SelectedItem.Title) > 28)
						EDate.SelectItem (27);
					try {
						EDate.RemoveItem ("29");}
					catch {
					}
					try {
						EDate.RemoveItem ("30");}
					catch {
					}
					try {
						EDate.RemoveItem ("31");}
					catch {
					}
				}
			}
			else
			{
				// Saves the selected position first, because re-adding titles can reorder the
				// popup. In AppKit, adding a title that already exists removes the old item and
				// appends a new one at the end.
				var iSelectedDateIndex = EDate.IndexOfSelectedItem;
				try {
					EDate.AddItem ("29");}
				catch {
				}
				try {
					EDate.AddItem ("30");}
				catch {
				}
				try {
					EDate.AddItem ("31");}
				catch {
				}
				// Restores the saved position. For example, if index 14 was selected, index 14 is
				// selected again after 29, 30 and 31 have been appended.
				EDate.SelectItem (iSelectedDateIndex);
			}
		}

		/// <summary>
		/// Same month and day reshaping as EMonthClick, run when EYear changes, because February's
		/// length depends on the year. Unlike EMonthClick, every caught failure is logged with its
		/// own code, EC01 to EC13, so a log line points to the exact step that failed.
		/// </summary>
		[Action ("EYearClick:")]
		private void EYearClick (Foundation.NSObject sender) {
			try {
				int iYear = Int32.Parse (EYear.SelectedItem.Title);
				if ((iYear % 4 == 0 && iYear % 100 != 0) || (iYear % 400 == 0))
				{
					if (EMonth.SelectedItem.Title == "Feb") {
						// In a leap-year February a day past 29 is moved to index 28. Otherwise 29
						// is appended in case an earlier non-leap year had removed it.
						if (Int32.Parse(EDate.SelectedItem.Title) > 29) {
							try {
								EDate.SelectItem(28);
								} 
							catch(Exception ex) {
								var msg = String.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + msg + " in EC01");
							}
						}
						else {
							try {
								EDate.AddItem ("29");
								} 
							catch(Exception ex) {
								var msg= String.Format("{0} exception caught", ex);
								Log.WriteErrorLog(" " + msg + " in EC02");
							}
						}
						try {
							EDate.RemoveItem ("30");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC03");
						}
						try {
							EDate.RemoveItem ("31");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC04");
						}
					}
					else {
						// Leap year with a month other than February: 30 and 31 are re-added
						// around a saved selection index, as in EMonthClick.
						var iSelectedDateIndex = EDate.IndexOfSelectedItem;
						try {
							EDate.AddItem ("30");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC05");
						}
						try {
							EDate.AddItem ("31");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC06");
						}
						EDate.SelectItem(iSelectedDateIndex);
					}
				}
				else
				{

					// Non-leap year: February loses 29, 30 and 31 after the selection is clamped
					// to index 27. Other months get all three back.
					if (EMonth.SelectedItem.Title == "Feb")
					{
						if (Int32.Parse(EDate.SelectedItem.Title) > 28)
						{
							EDate.SelectItem (27);
						}
						try {
							EDate.RemoveItem ("29");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC07");
						}
						try {
							EDate.RemoveItem ("30");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC08");
						}
						try {
							EDate.RemoveItem ("31");}
						catch(Exception ex) {
							var msg= String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC09");
						}
					}
					else {
						var iSelectedDateIndex = EDate.IndexOfSelectedItem;
						try {
							EDate.AddItem ("29");}
						catch(Exception ex) {
							var msg = String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC10");
						}
						try {
							EDate.AddItem ("30");}
						catch(Exception ex) {
							var msg = String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC11");
						}
						try {
							EDate.AddItem ("31");}
						catch (Exception ex) {
							var msg = String.Format("{0} exception caught", ex);
							Log.WriteErrorLog(" " + msg + " in EC12");
						}
						EDate.SelectItem (iSelectedDateIndex);
					}
				}

				DateTime.IsLeapYear(iYear);
			}
			catch(Exception ex) {
				var msg = String.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + msg + " in EC13");
			}
		}

		/// <summary>
		/// Marks the filter button as current by removing its border and painting its cell, while
		/// the other three sidebar buttons keep their borders. It then shows Tab1LeftPane and
		/// selects TabView item 2. The sibling handlers use item 0 for the source tab and item 1
		/// for the start tab, so these indexes must match the tab order in the view.
		/// </summary>
		[Action ("FilterOptionsClick:")]
		private void FilterOptionsClick (Foundation.NSObject sender) {
			SelectEmailBkSource.Bordered = true;
			StartEmailBk.Bordered = true;
			FilterOptions.Bordered = false;
			EmailBkReports.Bordered = true;
			FilterOptions.Cell.BackgroundColor = NSColor.FromCalibratedRgb (5, 122, 236);

			Tab2LeftPane.Hidden = true;
			Tab1LeftPane.Hidden = false;
			var filterTabItem = TabView.Item (2);
			TabView.Select (filterTabItem);
		}


		/// <summary>
		/// Rebuilds the destination panel whenever the export type popup changes. Every control is
		/// first set to the default layout for file output: Tab2Box2 and the destination path
		/// shown; IMAP, account, auth and mailbox controls hidden; Tab2DefaultFolder disabled. The
		/// branch for the selected title then reveals only what it needs. Because the reset always
		/// runs first, a branch only has to list its differences from the default layout.
		/// </summary>
		[Action ("PopupExportTypeClick:")]
		private void PopupExportTypeClick (Foundation.NSObject sender) {
			try {
				Tab2Box2.Hidden = false;
				Tab2Combo2.Hidden = false;
				Tab2Combo2Label.Hidden = false;
				Tab2Box3.Hidden = true;
				Tab2Box3EmailText.Hidden = true;
				Tab2Box3PassText.Hidden = true;
				Tab2Box3PassEdit.Hidden = true;
				Tab2Box3EmailEdit.Hidden = true;
				Tab2Box3HostText.Hidden = true;
				Tab2Box3HostEdit.Hidden = true;
				Tab2Box3PortText.Hidden = true;
				Tab2Box3PortEdit.Hidden = true;
				Tab2Box3HostHelp.Hidden = true;
				Tab2Box1DestPathText.Hidden = false;
				Tab2Box1DestPathEdit.Hidden = false;
				Tab2Box1DestPathHelp.Hidden = false;
				Tab2Box1DestPathBrowseBT.Hidden = false;

				DestPopupAuth.Hidden = true;
				AuthCombo.Hidden = true;
				AuthHelp.Hidden = true;
				AuthText.Hidden = true;
				AuthReset.Hidden = true;

				Tab2DefaultFolder.Enabled = false;

				Tab2AdminRadio.Hidden = true;
				Tab2AMailBox.Hidden = true;
				Tab2PMailBox.Hidden = true;
				//box4
				Tab2Box4.Hidden = true;
				Tab2Box4EmailText.Hidden = true;
				Tab2Box4EmailEdit.Hidden = true;
				Tab2Box4PassText.Hidden = true;
				Tab2Box4PassEdit.Hidden = true;
				Tab2Box4ServerText.Hidden = true;
				Tab2Box4ServerEdit.Hidden = true;
				Tab2Box4AdminCheck.Hidden = true;

				Tab2Box4ACheck.Hidden = true;
				Tab2Box4PCheck.Hidden = true;

				// File-style outputs hide Tab2Box2 but keep the local destination path controls
				// from the reset.
				if (Tab2Combo.SelectedItem.Title == "PST" || Tab2Combo.SelectedItem.Title == "OLM") {
					Tab2Box2.Hidden = true;
				}
				else if (Tab2Combo.SelectedItem.Title == "CSV" || Tab2Combo.SelectedItem.Title == "MBOX") {
					Tab2Box2.Hidden = true;
				}
				else if (Tab2Combo.SelectedItem.Title == "Thunderbird") {
					Tab2Box2.Hidden = true;
				}
				else
				if (Tab2Combo.SelectedItem.Title == "IMAP") {
					Tab2Box2.Hidden = true;
					Tab2Combo2.Hidden = true;
					Tab2Combo2Label.Hidden = true;
					Tab2Box3.Hidden = false;
					Tab2Box3EmailText.Hidden = false;
					Tab2Box3PassText.Hidden = false;
					Tab2Box3PassEdit.Hidden = false;
					Tab2Box3EmailEdit.Hidden = false;
					Tab2Box3HostText.Hidden = false;
					Tab2Box3HostEdit.Hidden = false;
					Tab2Box3PortText.Hidden = false;
					Tab2Box3PortEdit.Hidden = false;
					Tab2Box3HostHelp.Hidden = false;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathHelp.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					DestPopupAuth.Hidden = true;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					Tab2Box3EmailText.StringValue = "Email";
					Tab2DefaultFolder.Enabled = true;
				}
				else
				if (Tab2Combo.SelectedItem.Title == "Gmail" || Tab2Combo.SelectedItem.Title == "G Suite" ||
					Tab2Combo.SelectedItem.Title == "Yahoo" || Tab2Combo.SelectedItem.Title == "Rediffmail" ||
					Tab2Combo.SelectedItem.Title == "Outlook" || Tab2Combo.SelectedItem.Title == "Hotmail"
				)
				{
					Tab2Box2.Hidden = true;
					Tab2Combo2.Hidden = true;
					Tab2Combo2Label.Hidden = true;
					Tab2Box3.Hidden = false;
					Tab2Box3EmailText.Hidden = false;
					Tab2Box3PassText.Hidden = false;
					Tab2Box3EmailText.StringValue = Tab2Combo.SelectedItem.Title + " Email";
					Tab2Box3PassEdit.Hidden = false;
					Tab2Box3EmailEdit.Hidden = false;
					Tab2Box3HostText.Hidden = true;
					Tab2Box3HostEdit.Hidden = true;
					Tab2Box3PortText.Hidden = true;
					Tab2Box3PortEdit.Hidden = true;
					Tab2Box3HostHelp.Hidden = true;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathHelp.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					DestPopupAuth.Hidden = true;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					Tab2DefaultFolder.Enabled = true;
				}
				else
				if (Tab2Combo.SelectedItem.Title == "Office365" || Tab2Combo.SelectedItem.Title == "Exchange Server")
				{
					Tab2Box2.Hidden = true;
					Tab2Combo2.Hidden = true;
					Tab2Combo2Label.Hidden = true;
					Tab2Box3.Hidden = true;
					Tab2Box3EmailText.Hidden = true;
					Tab2Box3PassText.Hidden = true;
					Tab2Box3EmailText.StringValue = Tab2Combo.SelectedItem.Title + " Email";
					Tab2Box3PassEdit.Hidden = true;
					Tab2Box3EmailEdit.Hidden = true;
					Tab2Box3HostText.Hidden = true;
					Tab2Box3HostEdit.Hidden = true;
					Tab2Box3PortText.Hidden = true;
					Tab2Box3PortEdit.Hidden = true;
					Tab2Box3HostHelp.Hidden = true;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathHelp.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					DestPopupAuth.Hidden = true;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					Tab2AMailBox.Hidden = true;
					Tab2PMailBox.Hidden = true;
					if (Tab2Box4ACheck.State == NSCellStateValue.Off) {
						Tab2DefaultFolder.Enabled = true;
					}
					else {
						Tab2DefaultFolder.Enabled = false;
					}
					Tab2Box4.Hidden = false;
					Tab2Box4EmailText.Hidden = false;
					Tab2Box4EmailEdit.Hidden = false;

					if (Tab2Combo.SelectedItem.Title == "Exchange Server")
					{
						Tab2Box4PassText.Hidden = false;
						Tab2Box4PassEdit.Hidden = false;
						Tab2Box4ServerText.Hidden = false;
						Tab2Box4ServerEdit.Hidden = false;
						Tab2Box4EmailText.StringValue = "Domain/ User Name";
					}
					if (Tab2Combo.SelectedItem.Title == "Office365") {
						Tab2Box4EmailText.StringValue = "Office365 Email";
					}
					Tab2Box4ACheck.Hidden = false;
					Tab2Box4PCheck.Hidden = false;
				}
					else 
				if (Tab2Combo.SelectedItem.Title == "Dropbox") {
					DestPopupAuth.Hidden = false;
					if (bDropBoxAuth == true) {
						DestPopupAuth.Enabled = false;
					}
					else {
						DestPopupAuth.Enabled = true;
					}
					Tab2Box2.Hidden = true;
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathHelp.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					DestPopupAuth.Title = "Authorize Dropbox";
				}
				else
				if (Tab2Combo.SelectedItem.Title == "GoogleDrive") {
					Tab2Box2.Hidden = true;
					DestPopupAuth.Hidden = false;
					if (bGoogleDriveAuth == true) {
						DestPopupAuth.Enabled = false;
					}
					else {
						DestPopupAuth.Enabled = true;
					}
					Tab2Box1DestPathText.Hidden = true;
					Tab2Box1DestPathEdit.Hidden = true;
					Tab2Box1DestPathHelp.Hidden = true;
					Tab2Box1DestPathBrowseBT.Hidden = true;
					DestPopupAuth.Title = "Authorize GoogleDrive";
					AuthCombo.Hidden = false;
					AuthHelp.Hidden = false;
					AuthText.Hidden = false;
					AuthReset.Hidden = false;
				} else {
					Tab2Box2.Hidden = false;
				}

				// The destination path is set after the layout branches. Thunderbird asks
				// FindThunderbirdPath and treats the exact string "Not Found" as failure; every
				// other type resets the path to the Desktop.
				if (Tab2Combo.SelectedItem.Title == "Thunderbird") {
					try {
						string strThunderbirdPath = FindThunderbirdPath ();
						if (strThunderbirdPath != "Not Found") {
							strDestFilePathTab3 = strThunderbirdPath;
							DestPathField.StringValue = strThunderbirdPath;
							Tab2Box1DestPathHelp.Hidden = true;
						}
						else { 
							// No Thunderbird location was found, so the path field is cleared and
							// a blocking warning explains where to look. strDestFilePathTab3 is
							// left as it was.
							DestPathField.StringValue = "";
							Tab2Box1DestPathHelp.Hidden = false;
							var alert1 = new NSAlert () {
								AlertStyle = NSAlertStyle.Warning,
								Icon = NSImage.ImageNamed (NSImageName.Caution),
								MessageText = Constants.TAB3_TB_HELP_TEXT
							};
							alert1.RunModal ();
						}
					} catch (Exception ex) {
						var msg= String.Format("{0} exception caught", ex);
						Log.WriteErrorLog (" " + msg + " in VC.FindFileInInputList func");
						strDestFilePathTab3 = (Environment.GetFolderPath (Environment.SpecialFolder.Desktop));
						DestPathField.StringValue = strDestFilePathTab3;
					}
				}
				else {
					// Runs for every type other than Thunderbird, including those whose path
					// controls are hidden, so a path chosen earlier is replaced with the Desktop
					// each time the type changes.
					Tab2Box1DestPathHelp.Hidden = true;
					strDestFilePathTab3 = (Environment.GetFolderPath (Environment.SpecialFolder.Desktop));
					DestPathField.StringValue = strDestFilePathTab3;
				}
			} catch (Exception ex) {
				var msg= String.Format("{0} exception caught", ex);
				Log.WriteErrorLog (" " + msg + " in PopupExportTypeClick func");
			}
		}



		/// <summary>
		/// Makes the source button current, shows Tab2LeftPane in place of Tab1LeftPane, and
		/// selects TabView item 0.
		/// </summary>
		[Action ("SelectEmailBackUpClick:")]
		private void SelectEmailBackUpClick (Foundation.NSObject sender) {
			SelectEmailBkSource.Bordered = false;
			StartEmailBk.Bordered = true;
			FilterOptions.Bordered = true;
			EmailBkReports.Bordered = true;
			SelectEmailBkSource.Cell.BackgroundColor = NSColor.FromCalibratedRgb (5, 122, 236);

			Tab2LeftPane.Hidden = false;
			Tab1LeftPane.Hidden = true;
			var sourceTabItem = TabView.Item (0);
			TabView.Select (sourceTabItem);
		}
			

		/// <summary>
		/// Same February trimming and day restoring as EMonthClick, applied to the SMonth, SYear
		/// and SDate popups. It also uses silent catches around each add and remove.
		/// </summary>
		[Action ("SMonthClick:")]
		private void SMonthClick (Foundation.NSObject sender) {
			if (SMonth.SelectedItem.Title == "Feb")
			{
				int iYear = Int32.Parse (SYear.SelectedItem.Title);
				if ((iYear % 4 == 0 && iYear % 100 != 0) || iYear % 400 == 0)
				{
					if (Int32.Parse(SDate.SelectedItem.Title) > 29)
						SDate.SelectItem (28);
					try {
						SDate.RemoveItem ("30");
					} catch {
					}
					try {
						SDate.RemoveItem ("31");
					} catch {
					}
				}
				else
				{
					if (Int32.Parse(SDate.SelectedItem.Title) > 28)
						SDate.SelectItem (27);
					try {
						SDate.RemoveItem ("29");
					} catch {
					}
					try {
						SDate.RemoveItem ("30");
					} catch {
					}
					try {
						SDate.RemoveItem ("31");
					} catch {
					}
				}
			}
			else
			{
				var iSelectedDateIndex = SDate.IndexOfSelectedItem;
				try {
					SDate.AddItem ("29");
				} catch {
				}
				try {
					SDate.AddItem ("30");
				} catch {
				}
				try {
					SDate.AddItem ("31");
				} catch {
				}
				SDate.SelectItem (iSelectedDateIndex);
			}
		}

		/// <summary>
		/// Sets help texts, host fields and password visibility for a mail source. Before the
		/// switch, the password help is cleared and the password fields are shown, so every case
		/// starts from the same state and only sources that need a password note set one.
		/// </summary>
		[Action ("SourceListViewClick:")]
		private void SourceListViewClick (Foundation.NSObject sender) {
			try {
				// selectedSource is assigned here, just before the switch, so the switch below
				// takes the "GMX" group.
				selectedSource = "GMX";
				Tab1Box1PassHelp.Title = "";
				Tab1Box1PassHelp.SizeToFit ();
				Tab1Pass.Hidden = false;
				Tab1PassText.Hidden = false;

				switch (selectedSource) {
				case "1&1 Mail":
				case "126":
				case "163":
				case "AIM":
				case "Amazon Workmail":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					break;
				case "AOL":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "You need to create third party app password to backup AOL emails" + " ]";
					Tab1Help1.SizeToFit ();
					Tab1Box1PassHelp.Title = "[ " + "Your regular email a/c password will not work. Please create third party app password and use the same" + "]";
					Tab1Box1PassHelp.SizeToFit ();
					break;
				case "Arcor":
				case "Aruba":
				case "AT&T":
				case "Axigen":
				case "BlueHost":
				case "BOL":
				case "BT Mail (btinternet)":
				case "BTOpenWorld Mail":
				case "DreamHost":
				case "Centurylink":
				case "Charter Mail":
				case "Comcast":
				case "Cox Mail":
				case "EarthLink":
				case "FastMail":
				case "Fastweb Mail":
				case "IBM Verse":
				case "IceWarp Cloud":
				case "iCloud":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					break;
				case "FTP Email Accounts":
				case "ISP (Internet Service Provider)":
				case "Webmail":
				case "IMAP Server":
					UnHideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					Tab1Host.StringValue = "";
					// Servers without a known host get an empty host field and the port from
					// Constants.IMAP_PORT, ready for the user to fill in.
					Tab1Port.StringValue = Constants.IMAP_PORT;
					break;
				case "Proton Mail":
					// Proton Mail fills in its own host and port constants and, unlike most cases,
					// leaves the host box visible.
					Tab1Host.StringValue = Constants.PROTON_HOST;
					Tab1Port.StringValue = Constants.IMAP_PORT_PROTON;
					Tab1Help1.Title = "[ " + "You need to create third party app password to backup Proton emails" + " ]";
					Tab1Help1.SizeToFit ();
					Tab1Box1PassHelp.Title = "[ " + "Your regular email account pass will not work. Please create third party app pass and use the same" + " ]";
					Tab1Box1PassHelp.SizeToFit ();
					UnHideHostBox ();
					break;
				case "Gmail":
				case "G Suite":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "You need to create third party app password to backup Gmail emails" + " ]";
					Tab1Help1.SizeToFit ();
					Tab1Box1PassHelp.Title = "[ " + "Your regular email account pass will not work. Please create third party app pass and use the same" + " ]";
					Tab1Box1PassHelp.SizeToFit ();
					break;
				case "GMX":
				case "GoDaddy":
				case "Horde Webmail":
				case "HostGator":
				case "HostMonster":
				case "Hotmail":
				case "KPN Mail":
				case "Libero Mail":
				case "Lycos Mail":
				case "Mail.ru":
				case "Mail2World":
				case "MWEB Webmail":
				case "NameCheap":
				case "NAVER":
				case "Network Solutions":
				case "O2PL.com":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					break;
				case "Office 365":
					// Office 365 is the only case that hides the password field and its label.
					Tab1Pass.Hidden = true;
					Tab1PassText.Hidden = true;
					HideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					break;
				case "Outlook.com":
				case "QQ.com":
				case "Rackspace":
				case "Rediffmail":
				case "Roundcube Webmail":
				case "Sapo":
				case "Shaw Mail":
				case "Sky Mail":
				case "SiteGround":
				case "SmarterMail":
				case "SquirrelMail Webmail":
				case "Stofa Mail":
				case "Swisscom Bluewin":
				case "Talk21 Mail":
				case "Telenet":
				case "Telstra Mail":
				case "Telus Mail":
				case "Tiscali":
				case "T-Online Mail":
				case "Verizon Mail (AOL Users)":
				case "Verizon Mail (Yahoo Users)":
				case "Videotron":
				case "Virgin Media":
				case "Wanadoo Mail":
				case "Web.de":
				case "Windstream":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					break;
				case "Yahoo Mail":
				case "Yahoo Small Business Mail":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "You need to create third party app password to backup Yahoo emails" + " ]";
					Tab1Help1.SizeToFit ();
					Tab1Box1PassHelp.Title = "[ " + "Your regular email account pass will not work. Please create third party app pass and use the same" + " ]";
					Tab1Box1PassHelp.SizeToFit ();
					break;
				case "Yandex":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "You need to create third party app password to backup Yandex emails" + " ]";
					Tab1Help1.SizeToFit ();
					Tab1Box1PassHelp.Title = "[ " + "Your regular email account pass will not work. Please create third party app pass and use the same" + " ]";
					Tab1Box1PassHelp.SizeToFit ();
					break;
				case "Yeah":
				case "Zimbra Cloud":
				case "Zoho Mail":
					HideHostBox ();
					Tab1Help1.Title = "[ " + "Visit settings and troubleshooting tutorial" + " ]";
					Tab1Help1.SizeToFit ();
					break;

				default:
					break;
				}

				// Runs after the switch so it colors whatever titles the chosen case set. Each
				// help title is rebuilt as an attributed string with a blue foreground over its
				// whole length. For an empty password help title the range has length 0, so
				// nothing is colored.
				var attributedStringColor = NSColor.Blue;
				var passHelpTitle = new NSMutableAttributedString (Tab1Box1PassHelp.Cell.Title);
				var passHelpRange = new NSRange (0, Tab1Box1PassHelp.Cell.Title.Length);
				passHelpTitle.AddAttribute (NSStringAttributeKey.ForegroundColor, attributedStringColor, passHelpRange);
				Tab1Box1PassHelp.Cell.AttributedTitle = passHelpTitle;
				var helpTitle = new NSMutableAttributedString (Tab1Help1.Cell.Title);
				var helpRange = new NSRange (0, Tab1Help1.Cell.Title.Length);
				helpTitle.AddAttribute (NSStringAttributeKey.ForegroundColor, attributedStringColor, helpRange);
				Tab1Help1.Cell.AttributedTitle = helpTitle;
			} catch (Exception ex) {
				var msg= String.Format("{0} exception caught", ex);
				Log.WriteErrorLog (" " + msg + " in VC.SLVC01");
			}
		}

		/// <summary>
		/// Makes the start button current, shows Tab1LeftPane, and selects TabView item 1.
		/// </summary>
		[Action ("StartEmailBackupClick:")]
		private void StartEmailBackupClick (Foundation.NSObject sender) {
			SelectEmailBkSource.Bordered = true;
			StartEmailBk.Bordered = false;
			FilterOptions.Bordered = true;
			EmailBkReports.Bordered = true;
			StartEmailBk.Cell.BackgroundColor = NSColor.FromCalibratedRgb (5, 122, 236);

			Tab2LeftPane.Hidden = true;
			Tab1LeftPane.Hidden = false;
			var startTabItem = TabView.Item (1);
			TabView.Select (startTabItem);
		}

	}
}
