/*
 * Turns the account form on the first tab into connection settings and starts the login on a
 * background worker, and also holds helpers that the later tabs use for the folder tree and the
 * export table. Tab1LoginProc fills Tab1SourceEmail, Tab1SourcePass, Tab1SourceHost and
 * Tab1SourcePort, and NextButtonClick_Tab1_Thread reads them once RunWorkerAsync has started it.
 * For folder selection, the code walks the node tree: searchFolder and FindNode find a folder by
 * its full name, and GetSelectedItems fills the parallel lists inputListFin, inputListFinRoot and
 * TotEMailsPerFolderCountList in the same order. During export, notification handlers raise the
 * converted or failed count of the folder at iForIndex and queue UpdateExportStatus and
 * UpdateIntermediateProgressBar onto the main thread, which redraws the table and progress bar
 * from those shared fields. Most methods catch every exception and write it to the error log
 * instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Drawing;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Reads the login form into the Tab1Source fields and picks a host and port for the
        /// selected source. It then hands the connection attempt to a background worker, so this
        /// method returns before any connection is made.
        /// </summary>
        public void Tab1LoginProc()
        {
            // The email is trimmed first so that the '@' checks below see the text without leading
            // or trailing spaces.
            Tab1SourceEmail = Tab1Email.StringValue.Trim();
            // For one source the password field is not read, so Tab1SourcePass keeps whatever
            // value it already held from before.
            if (selectedSource != "Office365")
            {         
                Tab1SourcePass = Tab1Pass.StringValue.Trim();
            }
            // The case matching selectedSource sets Tab1SourceHost and Tab1SourcePort. There is no
            // default branch, so a source string that matches no case leaves both at their
            // previous values. Cases with a fixed server also complete a bare user name: when the
            // email has no '@', the suffix constant for that source is appended, and an address
            // that already has one is kept as typed.
            switch (selectedSource)
            {
                // Cases set host, port and suffix in different orders, but none of these steps
                // reads the others, so the order has no effect.
                case "1&1 Mail":
                    Tab1SourceHost = Constants.ONEAND1_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    // LastIndexOf returns -1 only when the text has no '@' at all. An empty email
                    // has none either, so it becomes just the suffix.
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ONEAND1_ID;
                    }
                    break;

                case "126":
                    Tab1SourceHost = Constants.ONE26_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ONE26_ID;
                    }
                    break;

                case "163":
                    Tab1SourceHost = Constants.ONE63_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ONE63_ID;
                    }
                    break;

                case "AIM":
                    Tab1SourceHost = Constants.AIM_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.AIM_ID;
                    }
                    break;

                // This case and a few others set only the host and port, so a bare user name is
                // passed on without a suffix.
                case "Amazon Workmail":
                    Tab1SourceHost = Constants.AMAZON_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "AOL":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.AOL_ID;
                    }
                    Tab1SourceHost = Constants.AOL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Arcor":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ARCOR_ID;
                    }
                    Tab1SourceHost = Constants.ARCOR_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Aruba":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ARUBA_ID;
                    }
                    Tab1SourceHost = Constants.ARUBA_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "AT&T":
                    Tab1SourceHost = Constants.ATNT_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ATNT_ID;
                    }
                    break;

                case "BOL":
                    Tab1SourceHost = Constants.BOL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.BOL_ID;
                    }
                    break;

                case "BT Mail (btinternet)":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.BTMAIL_ID;
                    }
                    Tab1SourceHost = Constants.BTMAIL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "BTOpenWorld Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.BTOPENWORLDMAIL_ID;
                    }
                    Tab1SourceHost = Constants.BTOPENWORLDMAIL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Centurylink":
                    Tab1SourceHost = Constants.CENTURY_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.CENTURY_ID;
                    }
                    break;

                case "Charter Mail":
                    Tab1SourceHost = Constants.CHARTER_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.CHARTER_ID;
                    }
                    break;

                case "Comcast":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.COMCAST_ID;
                    }
                    Tab1SourceHost = Constants.COMCAST_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Cox Mail":
                    Tab1SourceHost = Constants.COX_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.COX_ID;
                    }
                    break;

                case "EarthLink":
                    // This is the only case with its own port constant, and it does not complete
                    // the email.
                    Tab1SourcePort = Constants.IMAP_PORT_EARTHLINK;
                    Tab1SourceHost = Constants.EARTHLINK_HOST;
                    break;

                // These hosted sources have no fixed server, so the host is built from the domain
                // of the typed address.
                case "Axigen":
                case "BlueHost":
                case "DreamHost":
                case "Horde Webmail":
                case "HostGator":
                case "HostMonster":
                case "IceWarp Cloud":
                case "Network Solutions":
                case "Roundcube Webmail":

                case "SiteGround":
                case "SmarterMail":
                case "SquirrelMail Webmail":
                case "Zimbra Cloud":
                    Tab1SourcePort = Constants.IMAP_PORT;
                    int iAtIndex = Tab1SourceEmail.IndexOf('@');
                    string domain = "";
                    // The host is reset first, so an address without '@' ends with an empty host
                    // rather than a value left from an earlier login.
                    Tab1SourceHost = "";

                    if (iAtIndex != -1)
                    {
                        // Extract the part of the string after the '@' character
                        domain = Tab1SourceEmail.Substring(iAtIndex + 1);
                        // An address that ends in '@' gives an empty domain, so the host is just
                        // "mail.".
                        Tab1SourceHost = "mail." + domain;
                    }

                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "FastMail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.FASTMAIL_ID;
                    }
                    Tab1SourceHost = Constants.FASTMAIL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Fastweb Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.FAST_WEBNET_ID;
                    }
                    Tab1SourceHost = Constants.FAST_WEBNET_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "IBM Verse":
                    Tab1SourceHost = Constants.IBMV_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "iCloud":
                    Tab1SourceHost = Constants.ICLOUD_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ICLOUD_ID;
                    }
                    break;

                // Generic sources take the host and port straight from the Tab1Host and Tab1Port
                // fields, trimmed but otherwise unchecked.
                case "FTP Email Accounts":
                case "ISP (Internet Service Provider)":
                case "Webmail":
                case "IMAP Server":
                    Tab1SourceHost = Tab1Host.StringValue.Trim();
                    Tab1SourcePort = Tab1Port.StringValue.Trim();
                    break;

                // This case completes a bare user name, but the host and port still come from the
                // form.
                case "Proton Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.PROTON_ID;
                    }
                    Tab1SourceHost = Tab1Host.StringValue.Trim();
                    Tab1SourcePort = Tab1Port.StringValue.Trim();
                    break;

                case "Gmail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.GMAIL_ID;
                    }
                    Tab1SourceHost = Constants.GMAIL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "GMX":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.GMX_ID;
                    }
                    Tab1SourceHost = Constants.GMX_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "GoDaddy":
                    Tab1SourceHost = Constants.GODADDY_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                // Uses the same GMAIL_ID suffix and GMAIL_HOST server as another case in this
                // switch.
                case "G Suite":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.GMAIL_ID;
                    }
                    Tab1SourceHost = Constants.GMAIL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                // Has its own HOTMAIL_ID suffix but uses the same OUTLOOK_HOST server as the case
                // that appends OUTLOOK_ID.
                case "Hotmail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.HOTMAIL_ID;
                    }
                    Tab1SourceHost = Constants.OUTLOOK_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "KPN Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.KPN_ID;
                    }
                    Tab1SourceHost = Constants.KPN_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Libero Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.LIBERO_ID;
                    }
                    Tab1SourceHost = Constants.LIBERO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Lycos Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.LYCOS_ID;
                    }
                    Tab1SourceHost = Constants.LYCOS_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Mail.ru":
                    Tab1SourceHost = Constants.MAILRU_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.MAILRU_ID;
                    }
                    break;

                case "Mail2World":
                    Tab1SourceHost = Constants.MAIL2WORLD_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.MAIL2WORLD_ID;
                    }
                    break;

                case "MWEB Webmail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.MWEB_ID;
                    }
                    Tab1SourceHost = Constants.MWEB_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "NameCheap":
                    Tab1SourceHost = Constants.NAMECHEAP_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "NAVER":
                    Tab1SourceHost = Constants.NAVER_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.NAVER_ID;
                    }
                    break;

                case "O2PL.com":
                    Tab1SourceHost = Constants.O2PL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.O2PL_ID;
                    }
                    break;

                case "Outlook.com":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.OUTLOOK_ID;
                    }
                    Tab1SourceHost = Constants.OUTLOOK_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "QQ.com":
                    Tab1SourceHost = Constants.QQCOM_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.QQCOM_ID;
                    }
                    break;

                case "Rackspace":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.RACKSPACE_ID;
                    }
                    Tab1SourceHost = Constants.RACKSPACE_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Rediffmail":
                    Tab1SourceHost = Constants.REDIFF_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.REDIFF_ID;
                    }
                    break;

                case "Sapo":
                    Tab1SourceHost = Constants.SAPO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.SAPO_ID;
                    }
                    break;

                case "Shaw Mail":
                    Tab1SourceHost = Constants.SHAW_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.SHAW_ID;
                    }
                    break;

                case "Sky Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.SKY_ID;
                    }
                    Tab1SourceHost = Constants.SKY_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Stofa Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.STOFA_ID;
                    }
                    Tab1SourceHost = Constants.STOFA_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Swisscom Bluewin":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.SWISSCOM_ID;
                    }
                    Tab1SourceHost = Constants.SWISSCOM_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Talk21 Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.TALK21_ID;
                    }
                    Tab1SourceHost = Constants.TALK21_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Telenet":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.TELENET_ID;
                    }
                    Tab1SourceHost = Constants.TELENET_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Telstra Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.TELSTRA_ID;
                    }
                    Tab1SourceHost = Constants.TELSTRA_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Telus Mail":
                    Tab1SourceHost = Constants.TELUS_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.TELUS_ID;
                    }
                    break;

                case "Tiscali":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.TISCALI_ID;
                    }
                    Tab1SourceHost = Constants.TISCALI_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "T-Online Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.T_ONLINE_ID;
                    }
                    Tab1SourceHost = Constants.T_ONLINE_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Verizon Mail (AOL Users)":
                    Tab1SourceHost = Constants.VAOL_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.VAOL_ID;
                    }
                    break;

                case "Verizon Mail (Yahoo Users)":
                    Tab1SourceHost = Constants.VYAHOO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.VYAHOO_ID;
                    }
                    break;

                case "Videotron":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.VIDEOTRON_ID;
                    }
                    Tab1SourceHost = Constants.VIDEOTRON_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Virgin Media":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.VIRGIN_ID;
                    }
                    Tab1SourceHost = Constants.VIRGIN_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Wanadoo Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.WANADOO_ID;
                    }
                    Tab1SourceHost = Constants.WANADOO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Web.de":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.WEB_DE_ID;
                    }
                    Tab1SourceHost = Constants.WEB_DE_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "WindStream":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.WINDSTREAM_ID;
                    }
                    Tab1SourceHost = Constants.WINDSTREAM_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Yahoo Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.YAHOO_ID;
                    }
                    Tab1SourceHost = Constants.YAHOO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                // Shares YAHOO_ID and YAHOO_HOST with the case just before it.
                case "Yahoo Small Business Mail":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.YAHOO_ID;
                    }
                    Tab1SourceHost = Constants.YAHOO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Yandex":
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.YANDEX_ID;
                    }
                    Tab1SourceHost = Constants.YANDEX_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    break;

                case "Yeah":
                    Tab1SourceHost = Constants.YEAH_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.YEAH_ID;
                    }
                    break;

                case "Zoho Mail":
                    Tab1SourceHost = Constants.ZOHO_HOST;
                    Tab1SourcePort = Constants.IMAP_PORT;
                    if (Tab1SourceEmail.LastIndexOf("@") == -1)
                    {
                        Tab1SourceEmail = Tab1SourceEmail + Constants.ZOHO_ID;
                    }
                    break;
            }
            // The status controls are set and bTab1SourceConnected is cleared before the worker
            // starts, so a true value left from an earlier login is not seen while this attempt
            // runs.
            Tab1ProgressBar.StartAnimation(this);
            Tab1ConnectionStatusText.StringValue = "Connecting. Please wait...";
            bTab1SourceConnected = false;
            // BackgroundWorker runs its DoWork handler on a thread-pool thread. All the fields
            // above are written before RunWorkerAsync, so the worker reads the completed values.
            // The worker object is not kept, and no completion handler is attached here.
            BackgroundWorker coreWorker = new BackgroundWorker();
            coreWorker.DoWork += new DoWorkEventHandler(NextButtonClick_Tab1_Thread);
            coreWorker.RunWorkerAsync();
        }
		
        /// <summary>
        /// Splits a path under root into its components relative to root, using '/' as the
        /// separator.
        /// </summary>
        public string[] getSubDirInfo(string root, string file)
        {
            try
            {
                // Removes root plus the one separator after it. For example, root "/data/box" (9
                // characters) and file "/data/box/Inbox/a.eml" give "Inbox/a.eml", which splits
                // into "Inbox" and "a.eml". The prefix is cut by length only and is never compared
                // with root. If file is shorter than root.Length + 1, Remove throws and the catch
                // returns null.
                string strRelativePath = file.Remove(0, root.Length + 1);

                return strRelativePath.Split('/');
            }
            catch (Exception e)
            {
                // The full exception text, stack trace included, goes to the error log, tagged
                // with the method name.
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.getSubDirInfo func");
                // Any failure returns null rather than an empty array, so callers have to check
                // for null.
                return null;
            }
        }
        
        /// <summary>
        /// Runs when the folder scan has ended, whether it finished or was stopped, and puts the
        /// scan controls back into their idle state.
        /// </summary>
        public void Tab2UIStatusUpdatePostFolderScan()
        {
            try
            {
                // A Tab2StopFlag of 1 means the user stopped the scan; any other value is reported
                // as complete.
                if (Tab2StopFlag == 1)
                {
                    Tab2WaitMessage2.StringValue = "Folder analysis is aborted.";
                }
                else
                {
                    Tab2WaitMessage2.StringValue = "Folder analysis is complete.";
                }                

                // The cursor is stopped, the stop button is hidden and the start button is
                // enabled, so the backup can only begin once the scan is over.
                Tab2WaitCursor.StopAnimation(this);
                Tab2StopButton.Enabled = false;
                Tab2StopButton.Hidden = true;
                Tab2StartBackup.Enabled = true;
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.Tab2UIStatusUpdatePostOLMScan func");
            }
        }

        
        /// <summary>
        /// While the scan runs, shows the current iTotalMessages count in the Tab4 item counter.
        /// </summary>
        public void Tab2ScanInProgressStatusUpdate()
        {
            try
            {
                Tab4ItemCountStatusText.StringValue = iTotalMessages.ToString();
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }
        
        /// <summary>
        /// Empties the root's child list and then reloads, so the outline view redraws from the
        /// now-empty list.
        /// </summary>
        public void ClearTab2Tree()
        {
            nodeTree.NodeList.Clear();
            Tab2OutlineView.ReloadData();
        }
        
        /// <summary>
        /// Reloads the folder outline and expands exactly two levels: the root node and each of its
        /// direct children. Passing false to ExpandItem expands only that item, not the items under
        /// it.
        /// </summary>
        public void RefreshTab2()
        {
            try
            {
                Tab2OutlineView.ReloadData();
                Tab2OutlineView.ExpandItem(nodeTree, false);
                if (nodeTree.HasChildren)
                {
                    foreach (var leaf in nodeTree.NodeList)
                    {
                        Tab2OutlineView.ExpandItem(leaf, false);
                    }
                }
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.RefreshTab2 func");
            }
        }
        
        /// <summary>
        /// Recurses into the children of each node that has a parent. The root, whose Parent is
        /// null, is not descended into.
        /// </summary>
        public void ShowAllNodes(Node node)
        {
            try
            {
                if (node.HasChildren && node.Parent != null)
                {
                    foreach (var leaf in node.NodeList)
                    {
                        ShowAllNodes(leaf);
                    }
                }
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.ShowAllNodes func");
            }
        }
        
        /// <summary>
        /// Returns 1 and leaves node pointing at the folder whose FullName equals folder; otherwise
        /// returns 0. Because node is passed by ref, a miss overwrites the caller's reference with
        /// null, so a caller that still needs the starting node must keep a copy of it.
        /// </summary>
        public int FindNode(ref Node node, string folder)
        {
            try
            {
                // found starts at 0, which searchFolder needs so that its early return fires only
                // on a real match.
                int found = 0;
                node = searchFolder(node, folder, ref found);
                if (node == null)
                {
                    found = 0;
                }
                else
                {
                    found = 1;
                    return 1;
                }

                return 0;
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.FindNode func");
                return 0;
            }
        }
        
        /// <summary>
        /// Searches depth-first, checking each node before its children, and compares FullName with
        /// folder by exact string equality. When names repeat, the first match in that order wins.
        /// The shared found flag carries a hit back up the recursion: once a child sets it to 1,
        /// each level returns that child's result without checking the remaining siblings.
        /// </summary>
        public Node searchFolder(Node node, string folder, ref int found)
        {
            try
            {
                // A null node ends that branch; FindNode relies on this to report a miss.
                if (node == null)
                {
                    return null;
                }

                Node folderNode;

                if (node.FullName == folder)
                {
                    found = 1;
                    return node;
                }

                if (node.HasChildren)
                {
                    foreach (var leaf in node.NodeList)
                    {
                        folderNode = searchFolder(leaf, folder, ref found);
                        if (found == 1)
                        {
                            return folderNode;
                        }
                    }
                }

                // Reached when neither this node nor any node below it matched, so found is still
                // 0.
                return null;
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.searchFolder func");
                return null;
            }

        }
        
        /// <summary>
        /// Recursively collects the folders the user ticked. Each step appends to inputListFin,
        /// inputListFinRoot and TotEMailsPerFolderCountList together, so index i refers to the same
        /// folder in all three lists. This method only appends, so the lists must be cleared before
        /// a new collection.
        /// </summary>
        public void GetSelectedItems(Node node)
        {
            try
            {
                // The node named "Root" adds nothing itself. It falls through to the loop below,
                // so its children are still visited.
                if (node.Name == "Root")
                {
                    if (node.State == Constants.CHECKBOX_SELECTED && !node.HasChildren)
                    {
                    }
                }
                else if (node.HasChildren)
                {
                    // A folder with children is taken when it is fully or partly ticked, and its
                    // children are visited afterwards, so a parent is listed before its selected
                    // descendants.
                    if (node.State == Constants.CHECKBOX_SELECTED || node.State == Constants.CHECKBOX_MIXED)
                    {
                        // The node whose FullName equals the account email is skipped, so the
                        // account itself never becomes an export folder even when ticked.
                        if (node.FullName != Tab1SourceEmail)
                        {
                            inputListFin.Add(node.root);
                            inputListFinRoot.Add(node.root);
                            TotEMailsPerFolderCountList.Add(node.fileCount);
                        }
                    }
                }
                else        // leaf node
                {
                    // Leaves use the same test and then return, since they have no children to
                    // visit.
                    if (node.State == Constants.CHECKBOX_SELECTED || node.State == Constants.CHECKBOX_MIXED)
                    {
                        if (node.FullName != Tab1SourceEmail)
                        {
                            inputListFin.Add(node.root);
                            inputListFinRoot.Add(node.root);
                            TotEMailsPerFolderCountList.Add(node.fileCount);
                        }
                    }
                    return;
                }

                foreach (var leaf in node.NodeList)
                {
                    GetSelectedItems(leaf);
                }

            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in VC.GetSelectedItems func");
            }
        }
        
        /// <summary>
        /// Rebuilds the Tab4 export table from the parallel per-folder lists and refreshes the
        /// view. It works on AppKit controls, which is why the handlers below queue it with
        /// BeginInvokeOnMainThread.
        /// </summary>
        public void UpdateExportStatus()
        {
            try
            {
                // The table list is cleared and refilled on every call rather than updated in
                // place.
                Tab4DataSourceObj.Tab4TableList.Clear();

                // Before any folder has a converted count, only the first selected folder is
                // shown, with "0" converted and "0" failed. If inputListFin or one of the other
                // lists is empty, indexing at 0 throws and the catch logs it.
                if (ConvertedEMailsPerFolderCountList.Count == 0)
                {
                    Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(Tab1SourceEmail + "/" + inputListFin[0], TotEMailsPerFolderCountList[0].ToString(), "0", "0", ExportedStatusList[0]));
                }
                else
                {
                    // Shows rows for the first iFileCountForDisplay folders. A row is added only
                    // when all five lists reach index i, so a shorter list drops the row instead
                    // of throwing. For example, with iFileCountForDisplay 3 and two entries in
                    // ExportedStatusList, only rows 0 and 1 appear.
                    for (int i = 0; i < iFileCountForDisplay; i++)
                    {
                        if (inputListFin.Count >= (i + 1) && TotEMailsPerFolderCountList.Count >= (i + 1) && ConvertedEMailsPerFolderCountList.Count >= (i + 1) && FailedEMailsPerFolderCountList.Count >= (i + 1) && ExportedStatusList.Count >= (i + 1))
                        {
                            Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(Tab1SourceEmail + "/" + inputListFin[i], TotEMailsPerFolderCountList[i].ToString(), ConvertedEMailsPerFolderCountList[i].ToString(), FailedEMailsPerFolderCountList[i].ToString(), ExportedStatusList[i]));
                        }
                    }
                }

                // The data source and a new delegate are set on every refresh before ReloadData,
                // so the view always reads the rebuilt list.
                Tab4Table.DataSource = Tab4DataSourceObj;
                Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
                Tab4Table.ReloadData();
                // Scrolls to the last row shown so the newest entry stays in view.
                Tab4Table.ScrollRowToVisible(iFileCountForDisplay - 1);
                Tab4FileCount.DoubleValue = iCurMsgFilesCount;

            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UpdateExportStatus func");
            }
        }

        /// <summary>
        /// Copies the shared Progress value into the Tab4 progress bar.
        /// </summary>
        public void UpdateProgressBar()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = Progress;
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UpdateProgressBar func");
            }
        }
        /// <summary>
        /// Handles one converted message during export. The counters change on the thread that
        /// posts the notification, and the UI work is queued onto the main thread. The notification
        /// itself is not read; iForIndex picks the current folder.
        /// </summary>
        public void UpdateProgressBarFromThread1(NSNotification notification)
        {
            try
            {
                // iForIndex must be a valid index into the per-folder count lists. Otherwise the
                // exception is logged and this message shows no progress.
                ConvertedEMailsPerFolderCountList[iForIndex]++;
                iTotConvertedEmailsCount++;
                Constants.iTotCountG++;

                // UpdateExportStatus reads the lists when it runs on the main thread, not when it
                // is queued, so it may already include later increments.
                BeginInvokeOnMainThread(delegate
                {
                    UpdateExportStatus();
                });

                // The progress is the full share of every earlier folder plus the part of the
                // current folder done so far. With ProgressValue 20, iForIndex 1, 10 mails in the
                // folder and Constants.iFileIndexForProgress 4, the value is 1 × 20 + 4 × (20 /
                // 10) = 28.
                IntermediateProgress = (iForIndex * ProgressValue) + (Constants.iFileIndexForProgress * (ProgressValue / TotEMailsPerFolderCountList[iForIndex]));

                // UpdateIntermediateProgressBar reads the IntermediateProgress field when it runs,
                // so a later handler call may already have replaced the value.
                BeginInvokeOnMainThread(delegate
                {
                    UpdateIntermediateProgressBar();

                });

            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UPBFT1.01");
            }
        }
        /// <summary>
        /// Follows the same steps as UpdateProgressBarFromThread1, for converted messages announced
        /// by a different notification; only the log tag differs.
        /// </summary>
        public void UpdateProgressBarFromGDThread1(NSNotification notification)
        {
            try
            {
                ConvertedEMailsPerFolderCountList[iForIndex]++;
                iTotConvertedEmailsCount++;
                Constants.iTotCountG++;

                BeginInvokeOnMainThread(delegate
                {
                    UpdateExportStatus();
                });

                IntermediateProgress = (iForIndex * ProgressValue) + (Constants.iFileIndexForProgress * (ProgressValue / TotEMailsPerFolderCountList[iForIndex]));

                BeginInvokeOnMainThread(delegate
                {
                    UpdateIntermediateProgressBar();

                });

            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UPBFGDT.01");
            }
        }

        /// <summary>
        /// Counterpart for a failed message. It raises the folder's failed count and
        /// iTotFailedEmailsCount, leaves Constants.iTotCountG unchanged, and still moves the bar
        /// forward, so failed messages advance progress just as converted ones do.
        /// </summary>
        public void UpdateFailedProgressBarFromGDThread1(NSNotification notification)
        {
            try
            {
                FailedEMailsPerFolderCountList[iForIndex]++;
                iTotFailedEmailsCount++;

                BeginInvokeOnMainThread(delegate
                {
                    UpdateExportStatus();
                });

                // The position comes from Constants.iFileIndexForProgress, not from the failed
                // count, so it is computed exactly as for a converted message.
                IntermediateProgress = (iForIndex * ProgressValue) + (Constants.iFileIndexForProgress * (ProgressValue / TotEMailsPerFolderCountList[iForIndex]));

                BeginInvokeOnMainThread(delegate
                {
                    UpdateIntermediateProgressBar();
                });

            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UPBFGDT.01");
            }
        }
        /// <summary>
        /// Sets the bar from the shared Constants.dProgress rather than from this controller's
        /// Progress field.
        /// </summary>
        public void UpdateProgressBarFromThread2()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = Constants.dProgress;
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UPBFT2.01");
            }
        }
        
        /// <summary>
        /// The main-thread half of the per-message updates: shows the most recent
        /// IntermediateProgress computed by a handler.
        /// </summary>
        public void UpdateIntermediateProgressBar()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = IntermediateProgress;                
            }
            catch (Exception e)
            {
                string strException = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + strException + " in UpdateIntermediateProgressBar func");
            }
        }
        
        /// <summary>
        /// Shows strExpString in a critical alert, so that text must be set before this is called.
        /// RunModal blocks the calling thread until the user closes the alert.
        /// </summary>
        public void OnExceptionRaisedInThread()
        {
            NSAlert alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = strExpString,
            };

            alert.RunModal();
        }
    }
}
