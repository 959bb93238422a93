/*
 * Connects the export tool to the user's source mailbox and moves the window from the login tab to
 * the folder tab. The Tab1 fields (host, port, address, password) and selectedSource decide the
 * route: IMAP sources try up to three hosts in turn, and Exchange Web Services sources try a list
 * of endpoints. Login runs on a BackgroundWorker thread, and every UI change is queued to the main
 * thread. Login methods return 0 on success and 1 on failure. Shared flags such as
 * bTab1SourceConnected, sourceLoginFlag, iLibFlag and iAsyncThreadRet carry the outcome to the
 * rest of the controller.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using AppKit;
using Foundation;


using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Words;

using Microsoft.Identity.Client;
using System.Linq;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Builds an ImapClient into the caller's reference from the Tab1 fields and returns 0 on
        /// success or 1 on failure. For a known provider group it tries the entered host first,
        /// then up to two fallback hosts, and gives up only when the third attempt throws. On final
        /// failure it logs the error, queues one alert on the main thread and returns 1.
        /// sourceLoginFlag is set only when control reaches the end without returning 1.
        /// </summary>
        public int Tab1NextThread_Login(ref ImapClient imapClientObj)
        {

            try
            {
                // int.Parse throws on an empty or non-numeric port. That exception skips every
                // branch and lands in the outer catch, which picks the alert from the exception
                // text.
                int iPort = int.Parse(Tab1SourcePort);

                if (selectedSource == "Amazon Workmail")
                {
                    try
                    {
                        // The first attempt always uses the host the user typed, so a correct
                        // custom host is never overridden by the fallbacks.
                        imapClientObj = new ImapClient(Tab1SourceHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                        // The timeout is in milliseconds, so 10000 means each operation may wait
                        // up to 10 seconds before failing.
                        imapClientObj.Timeout = 10000;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L01001");
                        try
                        {
                            // First fallback: the half-built client is disposed and rebuilt
                            // against a fixed regional host with the same port and credentials.
                            imapClientObj.Dispose();
                            imapClientObj = new ImapClient("imap.mail.us-west-2.awsapps.com", iPort, Tab1SourceEmail, Tab1SourcePass);
                            imapClientObj.Timeout = 10000;
                        }
                        catch (Exception ex1)
                        {
                            string strEvent1 = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + strEvent1 + " in VC.T1NT_L01002");
                            try
                            {
                                // Second and last fallback for this provider. If it throws too,
                                // the catch below ends the method with 1.
                                imapClientObj.Dispose();
                                imapClientObj = new ImapClient("imap.mail.us-west-1.awsapps.com", iPort, Tab1SourceEmail, Tab1SourcePass);
                                imapClientObj.Timeout = 10000;
                            }
                            catch (Exception ex2)
                            {
                                string strEvent2 = String.Format("{0} exception caught", ex2);
                                Log.WriteErrorLog(" " + strEvent2 + " in VC.T1NT_L01003");
                                imapClientObj.Dispose();

                                // Only the third attempt's exception text picks the alert; the
                                // first two failures are only logged. The text is matched
                                // case-insensitively by substring. Credential messages lead to the
                                // login alert, a timeout leads to the timeout alert, and anything
                                // else leads to the generic login error.
                                if (strEvent2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPTimeOutAlert();
                                    });
                                }
                                else
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginError();
                                    });
                                }

                                // Returning here leaves sourceLoginFlag unchanged, and IMAPLogin
                                // passes the 1 on as a failed login.
                                return 1;
                            }
                        }
                    }
                }
                else if (selectedSource == "GoDaddy")
                {
                    // Same three-attempt pattern as the branch above, with this provider's own two
                    // regional fallback hosts.
                    try
                    {
                        imapClientObj = new ImapClient(Tab1SourceHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                        imapClientObj.Timeout = 10000;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L01004");
                        try
                        {
                            imapClientObj.Dispose();
                            imapClientObj = new ImapClient("imap.europe.secureserver.net", iPort, Tab1SourceEmail, Tab1SourcePass);
                            imapClientObj.Timeout = 10000;
                        }
                        catch (Exception ex1)
                        {
                            string strEvent1 = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + strEvent1 + " in VC.T1NT_L01005");
                            try
                            {
                                imapClientObj.Dispose();
                                imapClientObj = new ImapClient("imap.asia.secureserver.net", iPort, Tab1SourceEmail, Tab1SourcePass);
                                imapClientObj.Timeout = 10000;
                            }
                            catch (Exception ex2)
                            {
                                string strEvent2 = String.Format("{0} exception caught", ex2);
                                Log.WriteErrorLog(" " + strEvent2 + " in VC.T1NT_L01006");
                                imapClientObj.Dispose();

                                if (strEvent2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPTimeOutAlert();
                                    });
                                }
                                else
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginError();
                                    });
                                }

                                return 1;
                            }
                        }
                    }
                }
                else if (selectedSource == "Horde Webmail")
                {
                    // This provider gets 15-second timeouts, and its fallback hosts are derived
                    // from user input instead of being fixed strings.
                    try
                    {
                        imapClientObj = new ImapClient(Tab1SourceHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                        imapClientObj.Timeout = 15000;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L01007");
                        try
                        {
                            imapClientObj.Dispose();
                            string strHost = Tab1SourceHost;
                            // Strips a leading "mail." prefix. For example, "mail.example.com"
                            // becomes "example.com", while "imap.example.com" is left as it is, so
                            // this retry then repeats the first host.
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            imapClientObj = new ImapClient(strHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                            imapClientObj.Timeout = 15000;
                        }
                        catch (Exception ex1)
                        {
                            string strEvent1 = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + strEvent1 + " in VC.T1NT_L01008");
                            try
                            {
                                imapClientObj.Dispose();
                                string strHost = Tab1SourceHost;
                                int iAtIndex = Tab1SourceEmail.IndexOf("@");
                                if (iAtIndex != -1)
                                {
                                    strHost = Tab1SourceEmail.Substring(iAtIndex + 1);
                                }
                                imapClientObj = new ImapClient(strHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                                imapClientObj.Timeout = 15000;
                            }
                            catch (Exception ex2)
                            {
                                string strEvent2 = String.Format("{0} exception caught", ex2);
                                Log.WriteErrorLog(" " + strEvent2 + " in VC.T1NT_L01009");
                                imapClientObj.Dispose();

                                if (strEvent2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPTimeOutAlert();
                                    });
                                }
                                else
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginError();
                                    });
                                }

                                return 1;
                            }
                        }
                    }
                }
                else if (selectedSource == "IBM Verse")
                {
                    // Same three-attempt pattern with this provider's two fixed regional fallback
                    // hosts and 10-second timeouts.
                    try
                    {
                        imapClientObj = new ImapClient(Tab1SourceHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                        imapClientObj.Timeout = 10000;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L010010");
                        try
                        {
                            imapClientObj.Dispose();
                            imapClientObj = new ImapClient("imap.notes.ap.collabserv.com", iPort, Tab1SourceEmail, Tab1SourcePass);
                            imapClientObj.Timeout = 10000;
                        }
                        catch (Exception ex1)
                        {
                            string strEvent1 = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + strEvent1 + " in VC.T1NT_L010011");
                            try
                            {
                                imapClientObj.Dispose();
                                imapClientObj = new ImapClient("imap.notes.ce.collabserv.com", iPort, Tab1SourceEmail, Tab1SourcePass);
                                imapClientObj.Timeout = 10000;
                            }
                            catch (Exception ex2)
                            {
                                string strEvent2 = String.Format("{0} exception caught", ex2);
                                Log.WriteErrorLog(" " + strEvent2 + " in VC.T1NT_L010012");
                                imapClientObj.Dispose();

                                if (strEvent2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPTimeOutAlert();
                                    });
                                }
                                else
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginError();
                                    });
                                }

                                return 1;
                            }
                        }
                    }
                }
                else if (selectedSource == "EarthLink" || selectedSource == "BlueHost" || selectedSource == "HostGator" ||
                    selectedSource == "HostMonster" || selectedSource == "DreamHost" || selectedSource == "SiteGround" ||
                    selectedSource == "IceWarp Cloud" || selectedSource == "Roundcube Webmail" || selectedSource == "SquirrelMail Webmail" ||
                    selectedSource == "Zimbra Cloud" || selectedSource == "Axigen" || selectedSource == "SmarterMail" ||
                    selectedSource == "Network Solutions")
                {
                    // This shared group of providers uses the same derived fallbacks as the branch
                    // above: the entered host, then the host without "mail.", then the address's
                    // domain, each with a 15-second timeout.
                    try
                    {
                        imapClientObj = new ImapClient(Tab1SourceHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                        imapClientObj.Timeout = 15000;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L010013");
                        try
                        {
                            imapClientObj.Dispose();
                            string strHost = Tab1SourceHost;
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            imapClientObj = new ImapClient(strHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                            imapClientObj.Timeout = 15000;
                        }
                        catch (Exception ex1)
                        {
                            string strEvent1 = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + strEvent1 + " in VC.T1NT_L010014");
                            try
                            {
                                imapClientObj.Dispose();
                                string strHost = Tab1SourceHost;
                                int iAtIndex = Tab1SourceEmail.IndexOf("@");
                                if (iAtIndex != -1)
                                {
                                    strHost = Tab1SourceEmail.Substring(iAtIndex + 1);
                                }
                                imapClientObj = new ImapClient(strHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                                imapClientObj.Timeout = 15000;
                            }
                            catch (Exception ex2)
                            {
                                string strEvent2 = String.Format("{0} exception caught", ex2);
                                Log.WriteErrorLog(" " + strEvent2 + " in VC.T1NT_L010015");
                                imapClientObj.Dispose();

                                if (strEvent2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (strEvent2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPTimeOutAlert();
                                    });
                                }
                                else
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginError();
                                    });
                                }

                                return 1;
                            }
                        }
                    }
                }
                else
                {
                    // Any source not listed above gets a single attempt with no fallback hosts.
                    try
                    {
                        imapClientObj = new ImapClient(Tab1SourceHost, iPort, Tab1SourceEmail, Tab1SourcePass);
                        // Here the security mode is left to the library's Auto setting, and no
                        // Timeout is set, so the client keeps its default.
                        imapClientObj.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L01");
                        // Same text-based choice as the provider branches, except that an
                        // unmatched error shows IMAPAlert instead of IMAPLoginError.
                        if (strEvent.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                IMAPLoginAlert();
                            });
                        }
                        else if (strEvent.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                IMAPLoginAlert();
                            });
                        }
                        else if (strEvent.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                IMAPTimeOutAlert();
                            });
                        }
                        else
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                IMAPAlert();
                            });
                        }

                        return 1;
                    }
                    string accessToken = imapClientObj.AccessToken;

                    try
                    {
                        // Reading CurrentConnection inside its own try lets a failure at this
                        // point be caught. Such a failure is logged and returns 1 without queuing
                        // any alert.
                        var currentConnection = imapClientObj.CurrentConnection;
                    }
                    catch (Exception ex)
                    {
                        string strEvent = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L01001");
                        return 1;
                    }


                    // A null client also counts as a failed login and is only logged.
                    if (imapClientObj == null)
                    {
                        Log.WriteErrorLog("imapclient is null in VC.T1NT_L02");
                        return 1;
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches errors not handled inside a branch, such as a bad port, and queues one
                // alert chosen by the same text matching.
                string strEvent = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEvent + " in VC.T1NT_L03");
                if (strEvent.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        IMAPLoginAlert();
                    });
                }
                else if (strEvent.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        IMAPLoginAlert();
                    });
                }
                else if (strEvent.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        IMAPTimeOutAlert();
                    });
                }
                else
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        IMAPAlert();
                    });
                }

                return 1;
            }

            // Reached only when no path above returned 1.
            sourceLoginFlag = true;

            return 0;
        }

        /// <summary>
        /// Called through BeginInvokeOnMainThread from the worker thread, because the indicator is
        /// a UI control.
        /// </summary>
        public void StopTab1ProgressBar()
        {
            Tab1ProgressBar.StopAnimation(this);
        }

        /// <summary>
        /// Shown after IMAPLogin returns 1.
        /// </summary>
        public void ChangeTab1StatusTextFailure()
        {
            Tab1ConnectionStatusText.StringValue = "Unable to connect.";
        }

        public void ChangeTab1StatusTextSuccess()
        {
            Tab1ConnectionStatusText.StringValue = "Connected";
        }

        /// <summary>
        /// Prepares the second tab for the folder scan: it shows the tree status area, starts the
        /// wait cursor and disables the backup button. It sets the wait message, clears the
        /// secondary message and enables Stop so the scan can be cancelled, then switches tabs.
        /// </summary>
        public void ChangeTab1ToTab2Status()
        {
            UnHideTab2TreeStatusUI();
            Tab2WaitCursor.Hidden = false;
            Tab2WaitCursor.StartAnimation(this);
            Tab2StartBackup.Enabled = false;

            Tab2WaitMessage2.StringValue = "Analysing folders. Please wait...";

            Tab2WaitMessage.StringValue = "";
            Tab2StopButton.Enabled = true;

            // Item index 1 is the second tab of TabView.
            var VCTabItem = TabView.Item(1);
            TabView.Select(VCTabItem);
        }

        /// <summary>
        /// Switches the side panes and the shown tab after a fresh login. Being queued after
        /// ChangeTab1ToTab2Status, it runs second on the main thread.
        /// </summary>
        public void CallTab2()
        {
            Tab2LeftPane.Hidden = true;
            Tab1LeftPane.Hidden = false;
            UnHideTab2TreeStatusUI();

            // Invokes the backup-start handler with this controller as the sender as part of
            // moving to the second tab.
            StartEmailBackupClick(this);

            var VCTabItem = TabView.Item(1);
            TabView.Select(VCTabItem);
        }

        /// <summary>
        /// Used when a source is already connected. It shows the second tab with the wait cursor
        /// stopped, Stop disabled and the tree status area hidden, without logging in or scanning
        /// again.
        /// </summary>
        public void CallTab2WithoutLogin()
        {
            Tab2LeftPane.Hidden = true;
            Tab1LeftPane.Hidden = false;

            Tab2WaitCursor.Hidden = false;
            Tab2WaitCursor.StopAnimation(this);
            Tab2StopButton.Enabled = false;

            HideTab2TreeStatusUI();

            var VCTabItem = TabView.Item(1);
            TabView.Select(VCTabItem);
        }

        /// <summary>
        /// Logs in through Exchange Web Services and sets ClientSource and mailboxInfoSource. It
        /// returns 0 on success and 1 on failure. Every exit sets iAsyncThreadRet to 1, which is
        /// the signal IMAPLogin's wait loop polls for.
        /// </summary>
        public async Task<int> Tab1EWS_Login()
        {
            try
            {
                // Any protocol setting other than SystemDefault is replaced with TLS 1.2 for the
                // whole process, because ServicePointManager is a global setting.
                if (System.Net.ServicePointManager.SecurityProtocol != SecurityProtocolType.SystemDefault)
                {
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                }

                // Hosted sources use the fixed endpoint list below. "Exchange Server" is handled
                // separately with a server name the user supplies.
                if (selectedSource == "Office 365" || selectedSource == "Outlook.com" || selectedSource == "Hotmail")
                {
                    System.Net.NetworkCredential networkCredential = null;

                    if (selectedSource == "Office 365")
                    {
                        // Builds an MSAL public client for the common tenant in the public cloud,
                        // used only for the Office 365 sign-in.
                        var publicClientApp = PublicClientApplicationBuilder.Create("YOUR_APPLICATION_ID")
                    .WithRedirectUri("https://localhost:80")
                    .WithAuthority(AzureCloudInstance.AzurePublic, "common", true)
                    .Build();

                        var scopes = new[] { "https://outlook.office.com/EWS.AccessAsUser.All" };

                        // Opens the interactive sign-in and waits for it. Cancelling or a failed
                        // sign-in throws into the outer catch, which returns 1.
                        var authResult = await publicClientApp.AcquireTokenInteractive(scopes).ExecuteAsync();

                        string token = authResult.AccessToken;

                        // The OAuth credential and the MSAL client are kept in shared fields, so
                        // they outlive this call.
                        credentialsSource = new Aspose.Email.Clients.OAuthNetworkCredential(token);
                        publicClientAppBkpSource = publicClientApp;
                    }
                    else
                    {
                        // The other hosted sources authenticate with the entered address and
                        // password and an empty domain.
                        networkCredential = new NetworkCredential(Tab1SourceEmail, Tab1SourcePass, "");
                    }

                    // Endpoints are tried in list order, so the first one listed is preferred
                    // whenever it accepts the client.
                    List<string> lstEWSUrls = new List<string>();
                    lstEWSUrls.Add("https://outlook.office365.com/EWS/Exchange.asmx");
                    lstEWSUrls.Add("https://outlook.office.de/EWS/Exchange.asmx");
                    lstEWSUrls.Add("https://partner.outlook.cn/EWS/Exchange.asmx");
                    lstEWSUrls.Add("https://outlook-dod.office365.us/EWS/Exchange.asmx");
                    lstEWSUrls.Add("https://outlook.office365.us/EWS/Exchange.asmx");
                    lstEWSUrls.Add("https://webmail.apps.mil/EWS/Exchange.asmx");

                    // The loop stops at the first endpoint where GetEWSClient does not throw. Each
                    // failure is logged and the next endpoint is tried.
                    for (int i = 0; i < lstEWSUrls.Count; i++)
                    {
                        try
                        {
                            if (selectedSource == "Office 365")
                            {
                                ClientSource = EWSClient.GetEWSClient(lstEWSUrls[i], credentialsSource);
                            }
                            else
                            {
                                ClientSource = EWSClient.GetEWSClient(lstEWSUrls[i], networkCredential);
                            }

                            // Records which endpoint worked, for later use elsewhere in the
                            // controller.
                            strOffice365URINameSource = lstEWSUrls[i];

                            break;
                        }
                        catch (Exception ex2)
                        {
                            string strEvent2 = String.Format("{0} exception caught", ex2);
                            Log.WriteErrorLog(" " + strEvent2 + " in VC.T1EWSL01");
                        }
                    }

                    // Folder paths from this client are written with "/" as the separator.
                    ClientSource.UseSlashAsFolderSeparator = true;
                    // Mailbox information is fetched for the entered address. A failure here is
                    // caught by the outer catch and returns 1.
                    mailboxInfoSource = ClientSource.GetMailboxInfo(Tab1SourceEmail);
                    if (ClientSource == null)
                    {
                        iAsyncThreadRet = 1;
                        return 1;
                    }
                }


                if (selectedSource == "Exchange Server")
                {
                    string strEwsServerUrl = "https://" + EWSServer + "/ews/exchange.asmx";
                    int iBackslashIndex = Tab1SourceEmail.IndexOf("\\");

                    string strUsername = string.Empty;
                    string strDomain = string.Empty;
                    if (iBackslashIndex != -1)
                    {
                        strDomain = Tab1SourceEmail.Substring(0, iBackslashIndex);
                        strUsername = Tab1SourceEmail.Substring(iBackslashIndex + 1);
                    }
                    else
                    {
                        strUsername = Tab1SourceEmail;
                    }

                    ClientSource = EWSClient.GetEWSClient(strEwsServerUrl, strUsername, Tab1SourcePass, strDomain);

                    // Unlike the hosted path, this call passes no address, so the mailbox comes
                    // from the logged-in account.
                    mailboxInfoSource = ClientSource.GetMailboxInfo();
                    if (ClientSource == null)
                    {
                        iAsyncThreadRet = 1;
                        return 1;
                    }
                }
            }
            catch (Exception ex5)
            {
                // Any failure in sign-in, endpoint selection or mailbox lookup ends here. The flag
                // is still set so the waiting thread can continue.
                string strEvent5 = String.Format("{0} exception caught", ex5);
                Log.WriteErrorLog(" " + strEvent5 + " in VC.T1EWSL02");
                iAsyncThreadRet = 1;
                return 1;
            }

            // The flag is set to 1 on success as well. It only marks completion, and the real
            // outcome is the returned 0 or 1.
            iAsyncThreadRet = 1;
            return 0;
        }

        /// <summary>
        /// Picks the login route from selectedSource and returns 0 on success or 1 on failure. For
        /// IMAP-style sources it records in iLibFlag which of the two IMAP login methods succeeded.
        /// </summary>
        public int IMAPLogin()
        {
            if (selectedSource == "Office 365" || selectedSource == "Outlook.com" || selectedSource == "Exchange Server" || selectedSource == "Hotmail")
            {
                iAsyncThreadRet = 0;
                // The async EWS login runs on the thread pool. This method stays synchronous
                // because it is called from a BackgroundWorker.
                Task<int> task = Task.Run(() => Tab1EWS_Login());

                // Polls every 100 ms until Tab1EWS_Login sets iAsyncThreadRet, which it does on
                // every exit path.
                while (iAsyncThreadRet == 0)
                {
                    System.Threading.Thread.Sleep(100);
                }

                // Because the loop waited for completion, reading Result here does not block for
                // long.
                if (task.Result == 1)
                {
                    return 1;
                }
            }
            else
            {
                // Tries Tab1NextThread_LoginForMailBee first and falls back to
                // Tab1NextThread_Login only when that returns 1. The method fails only if both
                // fail.
                if (Tab1NextThread_LoginForMailBee() == 1)
                {
                    if (Tab1NextThread_Login() == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        // 2 marks that the fallback IMAP login succeeded.
                        iLibFlag = 2;
                    }
                }
                else
                {
                    // 1 marks that the first login method succeeded.
                    iLibFlag = 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// DoWork handler for the Next action, so it runs off the main thread. UI work is queued
        /// with BeginInvokeOnMainThread, and queued blocks run in the order they were queued.
        /// </summary>
        private void NextButtonClick_Tab1_Thread(object sender, DoWorkEventArgs e)
        {
            // When a source is already connected, the login and folder scan are skipped and the
            // else branch only switches tabs.
            if (bTab1SourceConnected == false)
            {
                int iRet = IMAPLogin();
                if (iRet == 1)
                {
                    // On failure the status text, progress bar and login buttons are reset, and
                    // the connected flag stays false so the next click tries again.
                    BeginInvokeOnMainThread(() =>
                    {
                        ChangeTab1StatusTextFailure();
                    });
                    BeginInvokeOnMainThread(() =>
                    {
                        StopTab1ProgressBar();
                    });
                    bTab1SourceConnected = false;
                    BeginInvokeOnMainThread(() =>
                    {
                        EnableTab1LoginButton();
                    });
                    return;
                }

                // Clears the stop flags left by any earlier run before the new folder scan starts.
                StopFlag = false;
                Tab2StopFlag = 0;
                // The tree's root node takes the mailbox address as its name, full name and root.
                nodeTree.Name = Tab1SourceEmail;
                nodeTree.FullName = Tab1SourceEmail;
                nodeTree.root = Tab1SourceEmail;

                BeginInvokeOnMainThread(() =>
                {
                    ChangeTab1StatusTextSuccess();
                });

                BeginInvokeOnMainThread(() =>
                {
                    StopTab1ProgressBar();
                });
                // The flag is set on the worker thread before the queued tab switch and scan
                // start, so a later click takes the already-connected branch.
                bTab1SourceConnected = true;

                BeginInvokeOnMainThread(() =>
                {
                    ChangeTab1ToTab2Status();
                });

                BeginInvokeOnMainThread(() =>
                {
                    CallTab2();
                });

                // The folder tree is filled on its own BackgroundWorker, so this handler can
                // return while the scan runs.
                BackgroundWorker bkThreadTab1Next = new BackgroundWorker();
                bkThreadTab1Next.DoWork += new DoWorkEventHandler(Tab1NextThread_FillTreeData);
                bkThreadTab1Next.RunWorkerAsync();

                // The login buttons are re-enabled without waiting for the tree scan to finish.
                BeginInvokeOnMainThread(() =>
                {
                    EnableTab1LoginButton();
                });
            }
            else
            {
                BeginInvokeOnMainThread(() =>
                {
                    CallTab2WithoutLogin();
                });

                BeginInvokeOnMainThread(() =>
                {
                    EnableTab1LoginButton();
                });
            }
        }

        /// <summary>
        /// DoWork handler that fills the folder tree. Whether it succeeds or fails, it queues
        /// Tab2UIStatusUpdatePostFolderScan so the second tab leaves its busy state.
        /// </summary>
        private void Tab1NextThread_FillTreeData(object sender, DoWorkEventArgs e)
        {
            try
            {
                // InvokeOnMainThread waits until the tree is cleared, so new nodes are never added
                // to an old tree.
                InvokeOnMainThread(() =>
                {
                    ClearTab2Tree();
                });

                // These three sources use the EWS tree filler. Every other source, including
                // "Exchange Server", goes to FillDataForTab2Tree.
                if (selectedSource == "Office 365" || selectedSource == "Outlook.com" || selectedSource == "Hotmail")
                {
                    FillDataForTab2TreeEWS();
                }
                else
                {
                    FillDataForTab2Tree();
                }

                BeginInvokeOnMainThread(() =>
                {
                    Tab2UIStatusUpdatePostFolderScan();
                });
            }
            catch (Exception ex)
            {
                // On a scan error, the busy cursor is stopped before the status update, and the
                // exception is logged.
                BeginInvokeOnMainThread(() =>
                {
                    Tab2StopBusyCursor();
                });
                BeginInvokeOnMainThread(() =>
                {
                    Tab2UIStatusUpdatePostFolderScan();
                });
                string strEvent = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEvent + " in VC.bkThreadTab1Next_DoWork func");
            }
        }

        /// <summary>
        /// Re-enables Login and Reset. Any exception while doing so is logged instead of being
        /// thrown back to the queued caller.
        /// </summary>
        public void EnableTab1LoginButton()
        {
            try
            {
                Tab1LoginButton.Enabled = true;
                Tab1ResetButton.Enabled = true;
            }
            catch (Exception ex)
            {
                string strEvent = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEvent + " in VC.ENB01");
            }
        }

        /// <summary>
        /// Counterpart of EnableTab1LoginButton with the same logging of exceptions.
        /// </summary>
        public void DisableTab1LoginButton()
        {
            try
            {
                Tab1LoginButton.Enabled = false;
                Tab1ResetButton.Enabled = false;
            }
            catch (Exception ex)
            {
                string strEvent = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEvent + " in VC.EBB01");
            }
        }

        /// <summary>
        /// Checks for a connection by opening a stream to a fixed public web address. On success it
        /// queues Tab1LoginProc on the main thread and returns true. On failure it stops the
        /// progress bar, shows a no-internet message, queues re-enabling the buttons and returns
        /// false.
        /// </summary>
        public bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    // Opening the stream is enough for the check. The response is disposed without
                    // being read.
                    using (client.OpenRead("http://www.google.com"))
                    {
                        BeginInvokeOnMainThread(() =>
                        {
                            Tab1LoginProc();
                        });
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // These two UI updates run on the calling thread, while re-enabling the buttons is
                // queued to the main thread.
                Tab1ProgressBar.StopAnimation(this);
                Tab1ConnectionStatusText.StringValue = "Connection failed. No internet.";
                BeginInvokeOnMainThread(() =>
                {
                    EnableTab1LoginButton();
                });
                string strEvent = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEvent + " in VC.CFIC01");
                return false;
            }
        }


        /// <summary>
        /// Same connection probe as CheckForInternetConnection, but with no UI side effects. It
        /// only logs a failure and returns the result.
        /// </summary>
        public bool IsInternetConnected()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    using (client.OpenRead("http://www.google.com"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                string strEvent = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEvent + " in VC.CFIC1.01");
                return false;
            }
        }
    }
}
