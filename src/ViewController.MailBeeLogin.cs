/*
 * Signs in to the source IMAP mailbox described by the Tab1Source host, port, email and password
 * fields, in two parallel ways: with a MailBee Imap object handed back through a ref parameter, or
 * with the shared Aspose imapClient field. Both methods branch on the selectedSource label and,
 * for several named providers, retry with fallback hosts when the typed host fails: fixed regional
 * hosts, the typed host with a leading "mail." removed, or the domain part of the email address.
 * Each method returns 0 on success and 1 on failure, and sets the shared sourceLoginFlag to true
 * when it succeeds. The MailBee path only logs failures, while the Aspose path also classifies the
 * final error text and queues an alert on the main thread. Neither method reads or changes the
 * other's client object.
 */
using System;
using Foundation;
using AppKit;
using MailBee.ImapMail;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients;
namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        #region [MailBee. Login]
        /// <summary>
        /// Tries each candidate host for the selected source in turn with a MailBee Imap and stops
        /// at the first one where both Connect and Login return true. The ref parameter is how the
        /// caller receives the live connection: on return 0 it holds the connected, logged-in
        /// instance; on return 1 it holds whatever the last attempt left, usually a disconnected
        /// object, or the caller's original value if the port could not be parsed. No alert is
        /// shown here, so the caller learns the outcome only from the return code and
        /// sourceLoginFlag.
        /// </summary>
        public int Tab1NextThread_LoginForMailBee(ref Imap objMailBeeL)
        {
            // Outer guard: anything not caught by a per-attempt handler, chiefly a bad port
            // string, is logged and turned into return 1 without touching sourceLoginFlag.
            try
            {
                // Parsed once and reused by every attempt except the STARTTLS retry, which uses
                // its own fixed port. A non-numeric, empty or null Tab1SourcePort throws here and
                // goes straight to the outer catch, so no connection is attempted at all.
                int portInt = Int32.Parse(Tab1SourcePort);
                // Carries the outcome from one attempt to the next: true means the previous
                // attempt failed and the next fallback should run. Each fallback clears it before
                // trying, so only its own failure can set it again.
                bool isloginrequired = false;
                #region Amazon Workmail
                // Exact, case-sensitive comparison with the provider label; a label matching none
                // of the named branches falls to the default branch, which tries only the typed
                // host.
                if (selectedSource == "Amazon Workmail")
                {
                    #region alternate 1
                    try
                    {
                        // A fresh Imap is created only for this first attempt; the two regional
                        // fallbacks below reuse this same object after it has been disconnected or
                        // left unconnected.
                        objMailBeeL = new Imap();
                        // Connect returning false and Login returning false are handled alike;
                        // both mark the attempt as failed instead of throwing.
                        if (objMailBeeL.Connect(Tab1SourceHost, portInt))
                        {
                            if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                // Success path: set the shared flag and return at once, so none of
                                // the fallbacks below run.
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                // The connection is dropped after a refused login so the same
                                // object can Connect again in the next attempt.
                                objMailBeeL.Disconnect();
                                isloginrequired = true;
                            }
                        }
                        else
                            { isloginrequired = true; }
                    }
                    catch (Exception tt0)
                    {
                        // String.Format with {0} calls the exception's ToString, so the log line
                        // carries the type name, message and stack trace; the trailing tag marks
                        // which attempt it came from.
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101001L");
                        // An exception counts as a failed attempt, not a fatal error, so the next
                        // host is still tried.
                        isloginrequired = true;
                    }
                    #endregion
                    #region alternate 2
                    // Runs only when the typed host failed by refused connection, refused login or
                    // exception. Trace: typed host connects but rejects the password, so
                    // Disconnect runs and the flag is true; this block then connects to the first
                    // regional host, logs in and returns 0.
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            // Second candidate: a fixed regional server for this provider, on the
                            // same port the user entered and with the same credentials.
                            if (objMailBeeL.Connect("imap.mail.us-west-2.awsapps.com", portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else 
                                {
                                    // Same cleanup as the first attempt, leaving the object ready
                                    // for the third candidate.
                                    objMailBeeL.Disconnect();
                                    isloginrequired = true;
                                }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101002L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                    #region alternate 3
                    // Third and last candidate for this provider; if it also fails, control leaves
                    // the branch with isloginrequired true and reaches the common failure exit at
                    // the end of the method.
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            // Another fixed regional host; the credentials and port are unchanged
                            // across all three attempts.
                            if (objMailBeeL.Connect("imap.mail.us-west-1.awsapps.com", portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else 
                                {
                                    objMailBeeL.Disconnect();
                                    isloginrequired = true;
                                }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101003L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                }
                #endregion
                #region GoDaddy
                else if (selectedSource == "GoDaddy")
                {
                    #region alternate 1
                    try
                    {
                        // Same three-step pattern as the branch above: the typed host first, then
                        // two fixed regional hosts, both reusing this object.
                        objMailBeeL = new Imap();
                        if (objMailBeeL.Connect(Tab1SourceHost, portInt))
                        {
                            if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBeeL.Disconnect();
                                isloginrequired = true;
                            }
                        }
                        else
                            { isloginrequired = true; }
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101004L");
                        isloginrequired = true;
                    }
                    #endregion
                    #region alternate 2
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            // First regional fallback for this provider; a refused login
                            // disconnects and moves on.
                            if (objMailBeeL.Connect("imap.europe.secureserver.net", portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101005L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                    #region alternate 3
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            // Final regional host for this provider; failure here ends the branch
                            // and leads to return 1.
                            if (objMailBeeL.Connect("imap.asia.secureserver.net", portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101006L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                }
                #endregion
                #region Horde
                else if (selectedSource == "Horde Webmail")
                {
                    #region alternate 1
                    try
                    {
                        // This branch differs from the fixed-host ones: its fallbacks derive hosts
                        // from the user's own input instead of using constants.
                        objMailBeeL = new Imap();
                        if (objMailBeeL.Connect(Tab1SourceHost, portInt))
                        {
                            if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            { objMailBeeL.Disconnect(); isloginrequired = true; }
                        }
                        else
                            { isloginrequired = true; }
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101007L");
                        isloginrequired = true;
                    }
                    #endregion
                    #region alternate 2
                    // Second attempt, reached after any failure of the typed host.
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            string strHost = Tab1SourceHost;
                            // Strips one leading "mail." if present, so a host typed as mail.X
                            // becomes X. A host without that prefix is retried unchanged, which
                            // repeats the first attempt. StartsWith(string) is case-sensitive and
                            // culture-sensitive, so "Mail." is not stripped.
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            if (objMailBeeL.Connect(strHost, portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101008L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                    #region alternate 3
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            string strHost = Tab1SourceHost;
                            // Uses everything after the first "@" in the email as the host, so
                            // user@X gives X. With no "@", strHost stays Tab1SourceHost and this
                            // attempt repeats the first one; an email ending in "@" yields an
                            // empty host string.
                            int emailIndex = Tab1SourceEmail.IndexOf("@");
                            if (emailIndex != -1)
                            {
                                strHost = Tab1SourceEmail.Substring(emailIndex + 1);
                            }
                            // The port stays the user's value even though the host now comes from
                            // the email address.
                            if (objMailBeeL.Connect(strHost, portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101009L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                }
                #endregion
                #region IBM Verse
                else if (selectedSource == "IBM Verse")
                {
                    #region alternate 1
                    try
                    {
                        // Fixed-host pattern again: typed host, then two constant regional hosts.
                        objMailBeeL = new Imap();
                        if (objMailBeeL.Connect(Tab1SourceHost, portInt))
                        {
                            if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            { objMailBeeL.Disconnect(); isloginrequired = true; }
                        }
                        else
                            { isloginrequired = true; }
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101010L");
                        isloginrequired = true;
                    }
                    #endregion
                    #region alternate 2
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            // Second candidate for this provider, a constant regional host on the
                            // user's port.
                            if (objMailBeeL.Connect("imap.notes.ap.collabserv.com", portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL1010011L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                    #region alternate 3
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired = false;
                            // Last candidate for this provider; its failure falls through to the
                            // common failure exit.
                            if (objMailBeeL.Connect("imap.notes.ce.collabserv.com", portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL1010012L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                }
                #endregion
                #region other accounts
                #region common for all  
                else if(selectedSource == "EarthLink" || selectedSource == "BlueHost" || selectedSource == "HostGator" || selectedSource == "HostMonster"
                    || selectedSource == "DreamHost" || selectedSource == "SiteGround" || selectedSource == "IceWarp Cloud" || selectedSource == "Roundcube Webmail"
                    || selectedSource == "SquirrelMail Webmail" || selectedSource == "Zimbra Cloud" || selectedSource == "Axigen" || selectedSource == "SmarterMail" || selectedSource == "Network Solutions")
                {
                    #region alternate 1
                    // The listed hosting and webmail labels share one sequence of four attempts:
                    // the typed host on the typed port, the typed host on port 143 with STARTTLS,
                    // the host without "mail.", and the email's domain, each tried only if the
                    // previous one failed.
                    try
                    {
                        objMailBeeL = new Imap();
                        if (objMailBeeL.Connect(Tab1SourceHost, portInt))
                        {
                            if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            { objMailBeeL.Disconnect(); isloginrequired = true; }
                        }
                        else
                            { isloginrequired = true; }
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL1010013L");
                        isloginrequired = true;
                    }
                    #endregion
                    #region alternate 1.1
                    // isloginrequired is not reset on entry here, but that changes nothing:
                    // success returns and every failure path below sets it true again.
                    if (isloginrequired)
                    {
                        try
                        {
                            // A new Imap replaces the previous object instead of reusing it; the
                            // remaining fallbacks then reuse this new one.
                            objMailBeeL = new Imap();
                            // Ignores the user's port and uses 143, the standard IMAP port for
                            // connections that begin unencrypted and are then upgraded.
                            if (objMailBeeL.Connect(Tab1SourceHost, 143))
                            {
                                // && short-circuits, so Login runs only after StartTls has
                                // returned true and the credentials go over the upgraded
                                // connection. A false StartTls and a refused login both disconnect
                                // and fall through.
                                if (objMailBeeL.StartTls() && objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL1010013L.001");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                    #region alternate 2
                    //try the host without its "mail." prefix
                    if (isloginrequired)
                    {
                        try 
                        {
                            isloginrequired = false;
                            string strHost = Tab1SourceHost;
                            // Same prefix stripping as the branch above; the port goes back to the
                            // user's value rather than 143.
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            if (objMailBeeL.Connect(strHost, portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired = true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL1010014L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                        #region alternate 3
                    if (isloginrequired)
                    {
                        try
                        {
                            isloginrequired=false;
                            string strHost = Tab1SourceHost;
                            // Email-domain fallback as in the earlier branch; this is the last
                            // attempt for the listed labels.
                            int emailIndex = Tab1SourceEmail.IndexOf("@");
                            if (emailIndex != -1)
                            {
                                strHost = Tab1SourceEmail.Substring(emailIndex + 1);
                            }
                            if (objMailBeeL.Connect(strHost, portInt))
                            {
                                if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                { objMailBeeL.Disconnect(); isloginrequired = true; }
                            }
                            else
                            { isloginrequired=true; }
                        }
                        catch (Exception tt0)
                        {
                            string mee = string.Format("{0} exception caught", tt0);
                            Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL101015L");
                            isloginrequired = true;
                        }
                    }
                    #endregion
                }
                #endregion
                #region default host
                else
                {
                        // Default branch: a single attempt against the typed host with no fallback
                        // hosts.
                        try
                        {
                        isloginrequired = false;
                        // A new Imap is always created here, so on failure the ref parameter holds
                        // this object rather than the caller's original.
                        objMailBeeL = new Imap();
                        if (objMailBeeL.Connect(Tab1SourceHost, portInt))
                        {
                            if (objMailBeeL.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            { objMailBeeL.Disconnect(); isloginrequired = true; }
                        }
                        else
                            { isloginrequired = true; }
                    }
                    catch (Exception tt0)
                    {
                        // Unlike the other handlers, this one leaves isloginrequired unchanged;
                        // the code after the branches never reads it, so the outcome is still
                        // return 1.
                        string mee= string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" "+mee+" in VC.T1NT_LFL10016L");
                    }
                    
                }
                #endregion
                #endregion
                //invalid credentials
                sourceLoginFlag = false;
                // Common exit for every branch whose attempts all failed: the shared flag is
                // overwritten with false, replacing any earlier value, and 1 is returned.
                return 1;
            }
            catch(Exception tt3)
            {
                // Reached only for errors outside the per-attempt handlers, such as the port
                // parse; sourceLoginFlag keeps whatever value it had before the call.
                string mee = string.Format("{0} exception caught", tt3);
                Log.WriteErrorLog(" " + mee + " in VC.T1NT_LFL10019L");
                return 1;
            }
        }
        #endregion
        #region [Aspose Login]
        /// <summary>
        /// Builds the shared imapClient field for the selected source, trying the same kinds of
        /// fallback hosts as the MailBee method. Each attempt is a constructor call plus a timeout
        /// setting, and an exception from either moves to the next candidate, nested one catch
        /// inside the last. Success in any attempt falls out of the if-chain to set sourceLoginFlag
        /// and return 0. When the last candidate fails, its error text decides which alert is
        /// queued on the main thread, and the method returns 1.
        /// </summary>
        public int Tab1NextThread_Login()
        {
            try
            {
                // A bad port throws here and reaches the outer catch, which shows the generic
                // IMAPAlert because a parse error's text matches none of the login phrases.
                int portInt = Int32.Parse(Tab1SourcePort);
                #region Amazon Workmail
                if (selectedSource == "Amazon Workmail")
                {
                    try
                    {
                        // First attempt with the user's own host; if it does not throw, all nested
                        // fallbacks are skipped.
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(Tab1SourceHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                        // 10000 ms for this provider; the branches with derived fallback hosts use
                        // 15000, and the default branch leaves the client's own default.
                        imapClient.Timeout = 10000;
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L01001");
                        // Second attempt, run only from inside the first attempt's catch.
                        try
                        {
                            // If the constructor threw, the assignment never happened, so this
                            // disposes whatever the field held before, possibly a client from an
                            // earlier call; the null-conditional skips the call when the field is
                            // null.
                            imapClient?.Dispose();
                            // Second candidate: the same fixed regional host the MailBee path uses
                            // for this provider.
                            imapClient = new ImapClient("imap.mail.us-west-2.awsapps.com", portInt, Tab1SourceEmail, Tab1SourcePass);
                            imapClient.Timeout = 10000;
                        }
                        catch (Exception tt11)
                        {
                            string mee1 = string.Format("{0} exception caught", tt11);
                            Log.WriteErrorLog(" " + mee1 + " in VC.T1NT_L01002");
                            try
                            {
                                imapClient?.Dispose();
                                // Third and last candidate; only its failure reaches the user, the
                                // earlier ones are just logged.
                                imapClient = new ImapClient("imap.mail.us-west-1.awsapps.com", portInt, Tab1SourceEmail, Tab1SourcePass);
                                imapClient.Timeout = 10000;
                            }
                            catch (Exception tt2)
                            {
                                string mee2 = string.Format("{0} exception caught", tt2);
                                Log.WriteErrorLog(" " + mee2 + " in VC.T1NT_L01003");
                                // Disposes the client in the field before returning, so the method
                                // does not leave the last candidate's object in use.
                                imapClient?.Dispose();
                                // Classifies by case-insensitive substring search over the full
                                // ToString text, which includes the exception type name, message,
                                // inner exceptions and stack trace. Both credential phrases lead
                                // to the same login alert; only the last attempt's error is
                                // examined.
                                if (mee2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    // AppKit UI must be updated on the main thread;
                                    // BeginInvokeOnMainThread queues the alert and returns at
                                    // once, so the method returns 1 before the alert appears.
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    // Matches the type name in the text, so a TimeoutException
                                    // anywhere in the chain, including an inner exception, selects
                                    // the timeout alert, as long as neither credential phrase
                                    // appeared first.
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPTimeOutAlert();
                                    });
                                }
                                else
                                {
                                    // Any other failure text gets the general login error.
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginError();
                                    });
                                }
                                // Exits without setting sourceLoginFlag, which therefore keeps its
                                // previous value.
                                return 1;
                            }
                        }
                    }
                }
                #endregion
                #region GoDaddy
                else if (selectedSource == "GoDaddy")
                {
                    try
                    {
                        // Same three-candidate pattern as the first branch: user host, then two
                        // fixed regional hosts, each with a 10000 ms timeout.
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(Tab1SourceHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                        imapClient.Timeout = 10000;
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L01004");
                        try
                        {
                            // Dispose-then-replace, as in the first branch, before the first
                            // regional fallback.
                            imapClient?.Dispose();
                            imapClient = new Aspose.Email.Clients.Imap.ImapClient("imap.europe.secureserver.net", portInt, Tab1SourceEmail, Tab1SourcePass);
                            imapClient.Timeout = 10000;
                        }
                        catch (Exception tt1)
                        {
                            string mee1 = string.Format("{0} exception caught", tt1);
                            Log.WriteErrorLog(" " + mee1 + " in VC.T1NT_L01005");
                            try
                            {
                                imapClient?.Dispose();
                                // Last regional candidate for this provider.
                                imapClient = new Aspose.Email.Clients.Imap.ImapClient("imap.asia.secureserver.net", portInt, Tab1SourceEmail, Tab1SourcePass);
                                imapClient.Timeout = 10000;
                            }
                            catch (Exception tt2)
                            {
                                string mee2 = string.Format("{0} exception caught", tt2);
                                Log.WriteErrorLog(" " + mee2 + " in VC.T1NT_L01006");
                                // Same cleanup and classification as the first branch after its
                                // last candidate fails.
                                imapClient?.Dispose();
                                if (mee2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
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
                                // Failure exit for this branch; sourceLoginFlag is left unchanged.
                                return 1;
                            }
                        }
                    }
                }
                #endregion
                #region Horde
                else if (selectedSource == "Horde Webmail")
                {
                    // First of three attempts whose fallback hosts come from the user's input,
                    // each with a 15000 ms timeout.
                    try
                    {
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(Tab1SourceHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                        imapClient.Timeout = 15000;
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L01007");
                        try
                        {
                            imapClient?.Dispose();
                            string strHost = Tab1SourceHost;
                            // Strips one leading "mail." (case-sensitive); a host without it is
                            // simply tried again as typed.
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            imapClient = new Aspose.Email.Clients.Imap.ImapClient(strHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                            imapClient.Timeout = 15000;
                        }
                        catch (Exception tt11)
                        {
                            string mee1 = string.Format("{0} exception caught", tt11);
                            Log.WriteErrorLog(" " + mee1 + " in VC.T1NT_L01008");
                            try
                            {
                                imapClient?.Dispose();
                                string strHost = Tab1SourceHost;
                                // Fallback host is the email's domain, everything after the first
                                // "@"; without an "@" the typed host is tried a third time.
                                int emailIndex = Tab1SourceEmail.IndexOf("@");
                                if (emailIndex != -1)
                                {
                                    strHost = Tab1SourceEmail.Substring(emailIndex + 1);
                                }
                                imapClient = new Aspose.Email.Clients.Imap.ImapClient(strHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                                imapClient.Timeout = 15000;
                            }
                            catch (Exception tt2)
                            {
                                string mee2 = string.Format("{0} exception caught", tt2);
                                Log.WriteErrorLog(" " + mee2 + " in VC.T1NT_L01009");
                                // After the last derived host fails: dispose, classify the text,
                                // queue one alert and return 1.
                                imapClient?.Dispose();
                                if (mee2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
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
                #endregion
                #region IBM
                else if (selectedSource == "IBM Verse")
                {
                    try
                    {
                        // Fixed regional fallbacks for this provider, with a 10000 ms timeout on
                        // each attempt.
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(Tab1SourceHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                        imapClient.Timeout = 10000;
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L010010");
                        try
                        {
                            imapClient?.Dispose();
                            // Second candidate, reached only after the typed host's constructor or
                            // timeout setting threw.
                            imapClient = new Aspose.Email.Clients.Imap.ImapClient("imap.notes.ap.collabserv.com", portInt, Tab1SourceEmail, Tab1SourcePass);
                            imapClient.Timeout = 10000;
                        }
                        catch (Exception tt1)
                        {
                            string mee1 = string.Format("{0} exception caught", tt1);
                            Log.WriteErrorLog(" " + mee1 + " in VC.T1NT_L010011");
                            try
                            {
                                imapClient?.Dispose();
                                // Third and last candidate; failure leads to the alert and return
                                // 1 below.
                                imapClient = new Aspose.Email.Clients.Imap.ImapClient("imap.notes.ce.collabserv.com", portInt, Tab1SourceEmail, Tab1SourcePass);
                                imapClient.Timeout = 10000;
                            }
                            catch (Exception tt2)
                            {
                                string mee2 = string.Format("{0} exception caught", tt2);
                                Log.WriteErrorLog(" " + mee2 + " in VC.T1NT_L010012");
                                // Same cleanup and classification as the other branches.
                                imapClient?.Dispose();
                                if (mee2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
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
                #endregion
                #region other accounts
                #region common for all 
                else if(selectedSource == "EarthLink" || selectedSource == "BlueHost" || selectedSource == "HostGator" || selectedSource == "HostMonster"
                    || selectedSource == "DreamHost" || selectedSource == "SiteGround" || selectedSource == "IceWarp Cloud" || selectedSource == "Roundcube Webmail"
                    || selectedSource == "SquirrelMail Webmail" || selectedSource == "Zimbra Cloud" || selectedSource == "Axigen" || selectedSource == "SmarterMail" || selectedSource == "Network Solutions")
                {
                    // The listed hosting and webmail labels: three attempts, user host, host
                    // without "mail.", then the email's domain. Unlike the MailBee path there is
                    // no separate STARTTLS attempt on port 143.
                    try
                    {
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(Tab1SourceHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                        imapClient.Timeout = 15000;
                    }
                    catch (Exception tt0)
                    {
                        string mee = string.Format("{0} exception caught", tt0);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L010013");
                        try
                        {
                            imapClient?.Dispose();
                            string strHost = Tab1SourceHost;
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            // Host derived by stripping one leading "mail."; the port stays the
                            // user's value.
                            imapClient = new Aspose.Email.Clients.Imap.ImapClient(strHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                            imapClient.Timeout = 15000;
                        }
                        catch (Exception tt1)
                        {
                            string mee1 = string.Format("{0} exception caught", tt1);
                            Log.WriteErrorLog(" " + mee1 + " in VC.T1NT_L010014");
                            try
                            {
                                imapClient?.Dispose();
                                string strHost = Tab1SourceHost;
                                int emailIndex = Tab1SourceEmail.IndexOf("@");
                                if (emailIndex != -1)
                                {
                                    // Email-domain fallback; without an "@" the typed host is
                                    // tried again.
                                    strHost = Tab1SourceEmail.Substring(emailIndex + 1);
                                }
                                imapClient = new Aspose.Email.Clients.Imap.ImapClient(strHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                                imapClient.Timeout = 15000;
                            }
                            catch (Exception tt2)
                            {
                                string mee2 = string.Format("{0} exception caught", tt2);
                                Log.WriteErrorLog(" " + mee2 + " in VC.T1NT_L010015");
                                // Last attempt failed: dispose, classify the error text, queue one
                                // alert, return 1.
                                imapClient?.Dispose();
                                if (mee2.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPLoginAlert();
                                    });
                                }
                                else if (mee2.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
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
                #endregion
                #region default host
                else
                {
                    // Default branch: one attempt, no fallback hosts, and extra checks after
                    // construction instead of a timeout setting.
                    try
                    {
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(Tab1SourceHost, portInt, Tab1SourceEmail, Tab1SourcePass);
                        // The only branch that assigns SecurityOptions, and it does so after
                        // construction.
                        imapClient.SecurityOptions = SecurityOptions.Auto;
                    }
                    catch (Exception tt1)
                    {
                        string mee = string.Format("{0} exception caught", tt1);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L01");
                        // Same phrase checks as the other branches, but the fallback alert is
                        // IMAPAlert, as in the outer catch, rather than IMAPLoginError.
                        if (mee.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                IMAPLoginAlert();
                            });
                        }
                        else if (mee.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                IMAPLoginAlert();
                            });
                        }
                        else if (mee.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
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
                        // Construction failed, so there is no client to check further; the method
                        // reports failure.
                        return 1;
                    }
                    try
                    {
                        // Reading AccessToken is wrapped on its own: an exception here is logged
                        // only and the checks continue.
                        var strAccessToken = imapClient.AccessToken;
                    }
                                        catch (Exception tt1)
                    {
                        string mee = string.Format("{0} exception caught", tt1);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L0100001");
                    }
                    try
                    {
                        // Reading CurrentConnection is used as a check: if it throws, the login is
                        // reported as failed, though no alert is queued.
                        var objConnection = imapClient.CurrentConnection;
                    }
                    catch (Exception tt1)
                    {
                        string mee = string.Format("{0} exception caught", tt1);
                        Log.WriteErrorLog(" " + mee + " in VC.T1NT_L0100002");
                        return 1;                        
                    }
                    // Final guard before success; a null client gives return 1 with a log line but
                    // no alert.
                    if (imapClient == null)
                    {
                        Log.WriteErrorLog("imapclient is null in VC.T1NT_L02");
                        return 1;
                    }
                }
                #endregion
                #endregion
                // Shared success exit for every branch that did not return 1; imapClient holds the
                // client from the first attempt that did not throw.
                sourceLoginFlag = true;
                return 0;
            }
            catch (Exception tt3) 
            {
                // Catches failures outside the per-attempt handlers, such as a non-numeric port or
                // an exception thrown by Dispose inside a handler. The same phrase checks apply,
                // with IMAPAlert as the fallback.
                string mee = string.Format("{0} exception caught", tt3);
                Log.WriteErrorLog(" " + mee + " in VC.T1NT_L03");
                if (mee.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        IMAPLoginAlert();
                    });
                }
                else if (mee.IndexOf("NO LOGIN failed", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    BeginInvokeOnMainThread(() =>
                    {
                        IMAPLoginAlert();
                    });
                }
                else if (mee.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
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
                // sourceLoginFlag is not changed on this path.
                return 1;
            }
        }
        #endregion
    }
}
