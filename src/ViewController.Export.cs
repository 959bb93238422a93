/*
 * Retries the export of every message number in FailedList. Each one is downloaded again over a
 * MailBee IMAP session, converted to an Aspose.Email MailMessage and then to a MAPI message, and
 * written out in the format selected by iExportType: a per-folder store, EML/EMLX, MSG, MBox, MHT,
 * HTML, CSV, PDF, DOC, TXT, OLM XML, a type 8 writer, or an IMAP append. Progress is kept in
 * shared controller fields (per-folder and total converted/failed counters, progress values,
 * status lists and flags such as StopFlag), and each UI refresh is queued with
 * BeginInvokeOnMainThread. A successful retry moves one count from the failed tallies to the
 * converted tallies. Numbers that fail again on most paths are gathered in NewFailedList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Text;
using Aspose.Words;
using iText.Kernel.Pdf;

namespace MacMBoxExport
{

    public partial class ViewController : AppKit.NSViewController
    {
        /// <summary>
        /// Loops once over FailedList, reading it and never changing it, and handles each number in
        /// a fresh try so one bad message cannot end the pass. The only early exits are the returns
        /// on StopFlag, the product-type cap and a declined reconnect. imapClientObjMailBee and
        /// iMsgFileNo are by-value parameters. A new session created after a lost connection
        /// replaces the client only inside this method, and the increments of iMsgFileNo that
        /// number the OLM XML files never reach the caller. item is the folder name reselected
        /// after a reconnect.
        /// </summary>
        public void retry(MailBee.ImapMail.Imap imapClientObjMailBee, string item, int iMsgFileNo)
        {
            // Emptied first so that when the method returns, NewFailedList holds only the numbers
            // that failed during this pass. A caller can feed it into another retry round.
            NewFailedList.Clear();
            foreach (int iMsgNo in FailedList)
            {


                // Declared outside the inner try so the catch at the end of the loop body can name
                // the message being processed. Both start empty, so if the failure comes before
                // they are set, the catch writes the generic "Mail not converted" line.
                string curSubject = string.Empty;
                string curSubjectEncode = string.Empty;
                try
                {

                    // Checked before any network work. Returning here leaves the rest of
                    // FailedList untouched, and NewFailedList holds only the failures collected so
                    // far in this pass.
                    if (StopFlag)
                    {
                        return;
                    }

                    // While strProductType is "1", the whole pass stops as soon as the running
                    // total of converted emails reaches 25, counted across all folders and earlier
                    // passes. For example, with 24 already converted, one more success lets the
                    // next iteration return here.
                    if (strProductType == "1" && iTotConvertedEmailsCount >= 25)
                    {
                        return;
                    }
                    // The folder index is read from the shared iForIndex at every iteration. Each
                    // retried message is therefore booked against whatever folder that field names
                    // at that moment, in every per-folder list used below.
                    int iFolderIndex = iForIndex;
                    Aspose.Email.MailMessage messageVal = null;
                    MailBee.Mime.MailMessage mailBeeMessage = null;
                    try
                    {
                        // A null result and a thrown exception take different routes. Null counts
                        // as an ordinary failure and the loop moves on. An exception is treated as
                        // a possible lost connection, which can pause the pass and rebuild the
                        // IMAP session.
                        mailBeeMessage = imapClientObjMailBee.DownloadEntireMessage(iMsgNo, false);
                        if (mailBeeMessage == null)
                        {
                            // The total and per-folder failed counters rise by one, and the number
                            // is kept in NewFailedList so a later pass can try it again.
                            iTotFailedEmailsCount++;
                            try
                            {
                                FailedEMailsPerFolderCountList[iFolderIndex]++;
                                NewFailedList.Add(iMsgNo);

                                // The counters are changed on this thread, and only the label
                                // refresh is queued to the main thread. The UI shows the values as
                                // they are when the queued call runs.
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });
                            }
                            catch (Exception ex1) { 
                                // Every catch in this method logs the exception text with its own
                                // location tag. The tag lets a log entry be traced back to the
                                // step that failed; the error is otherwise swallowed.
                                string resultString = String.Format("{0} exception caught", ex1);
                                Log.WriteErrorLog(" " + resultString + " in VC.TPR0201"); 
                            }
                            continue;
                        }

                    }
                    catch (Exception ex)
                    { 

                        try
                        {
                            // Blocks this pass while the connection is down. Each round resets the
                            // response, shows ConnectionLostAlert on the main thread and waits for
                            // an answer. The wait depends on this method running off the main
                            // thread, because the alert is queued there while this loop sleeps.
                            while (!IsInternetConnected())
                            {
                                // Reset to 0 before the alert is queued, so a 1 left over from an
                                // earlier alert cannot end the wait below before the user has
                                // answered this one.
                                ConnectionAlertResponse = 0;

                                BeginInvokeOnMainThread(() =>
                                {
                                    ConnectionLostAlert();
                                });

                                // Polls every 100 ms until ConnectionAlertResponse becomes 1.
                                // There is no timeout, so the pass waits for as long as the alert
                                // stays unanswered.
                                while (ConnectionAlertResponse != 1)
                                {
                                    Thread.Sleep(100);
                                }
                                // A false ConnectionAlertFlag after the answer leaves the loop at
                                // once. Otherwise the connection is tested again and, if it is
                                // still down, the alert is shown once more.
                                if (!ConnectionAlertFlag)
                                { break; }
                            }
                        }
                        catch (Exception ex1) {
                            string resultString = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + resultString + " in VC.TPR201.01"); }
                        

                        // The flag is also read when the connection was up and the wait loop never
                        // ran, so its current value alone decides whether the pass ends here.
                        // Returning skips the logging and counting of this message.
                        if (!ConnectionAlertFlag)
                        {
                            return;
                        }


                        // The exception and the message number with its folder name are logged
                        // before the session is rebuilt, so the failure can be matched to the
                        // message.
                        string resultString1 = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + resultString1 + " in VC.TPR01");

                        Log.WriteErrorLog("Message no : " + iMsgNo.ToString() + ", Folder : " + item);

                        // The download failure is counted, and the number goes into NewFailedList
                        // exactly as on the null-result path.
                        iTotFailedEmailsCount++;

                        try
                        {
                            // This index into FailedEMailsPerFolderCountList can throw if
                            // iFolderIndex is out of range. The try keeps that from skipping the
                            // reconnect steps that follow.
                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                            NewFailedList.Add(iMsgNo);
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateExportStatus();
                            });
                        }
                        catch (Exception ex2) {
                            string resultString = String.Format("{0} exception caught", ex2);
                            Log.WriteErrorLog(" " + resultString + " in VC.TPR02"); 
                        }

                        try
                        {
                            // Errors from Disconnect are ignored outright, since the old session
                            // may already be broken.
                            imapClientObjMailBee.Disconnect();
                        }
                        catch
                        {

                        }
                        // Set to null before logging in again, so a failed login leaves no
                        // reference to the dead session.
                        imapClientObjMailBee = null;

                        try
                        {
                            // The login helper fills the local variable through ref. From here on
                            // this method uses the new session for every later download.
                            Tab1NextThread_LoginForMailBee(ref imapClientObjMailBee);
                        }
                        catch (Exception ex1) { 
                                                        
                            string resultString = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + resultString + " in VC.Thread03001"); 

                            // A throwing login also leaves the client null. The next iteration's
                            // DownloadEntireMessage call then throws a NullReferenceException,
                            // lands in this same catch, and the whole reconnect sequence runs
                            // again for that message.
                            imapClientObjMailBee = null;
                        }


                        if (imapClientObjMailBee != null)
                        {
                            Log.WriteErrorLog("Server Connected again");

                            // A new IMAP connection has no folder selected, so item is selected
                            // again before later message numbers are downloaded from it.
                            imapClientObjMailBee.SelectFolder(item);

                        }

                        // Moves to the next number. This message is not downloaded a second time
                        // in this pass; it waits in NewFailedList.
                        continue;
                    }

                    // The MailBee message is written in raw form to a memory stream, which
                    // Aspose.Email then loads, turning the MailBee object into the Aspose
                    // MailMessage used by every export branch.
                    System.IO.MemoryStream messageStream = new System.IO.MemoryStream();
                    mailBeeMessage.SaveMessage(messageStream);
                    messageVal = Aspose.Email.MailMessage.Load(messageStream);

                    // A null load is counted as a failure and recorded in NewFailedList, like a
                    // null download.
                    if (messageVal == null)
                    {

                        iTotFailedEmailsCount++;

                        try
                        {
                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                            NewFailedList.Add(iMsgNo);
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateExportStatus();
                            });
                        }
                        catch (Exception ex1)
                        {

                            string resultString = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + resultString + " in VC.TPR0201001"); 
                        }

                        continue;
                    }

                    // Refreshes the status display once the message is in memory, before any
                    // filtering or conversion.
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateExportStatus();
                    });

                    try
                    {
                        // curSubject holds the message number rather than a subject. The catch at
                        // the end writes it as the "previous" message, together with the
                        // Subject_From_Date text built on the next line.
                        curSubject = iMsgNo.ToString();
                        curSubjectEncode = messageVal.Subject + "_" + messageVal.From + "_" + messageVal.Date.ToString();
                    }
                    catch (Exception ex1) { 
                        string resultString = String.Format("{0} exception caught", ex1);
                        Log.WriteErrorLog(" " + resultString + " in VC.Thread20"); 
                    }

                    // Starts true, so without filters every message is saved. When bApplyFilters
                    // is set, CheckMessageSave decides from the From, To and Subject strings and
                    // the date.
                    bool saveFlag = true;

                    if (bApplyFilters)
                    {
                        saveFlag = CheckMessageSave(messageVal.From.ToString(), messageVal.To.ToString(), messageVal.Subject.ToString(), messageVal.Date);

                    }

                    // A filtered-out message skips everything below. It is neither counted nor
                    // added to NewFailedList, and iMsgFileNo is not advanced.
                    if (saveFlag)
                    {
                        try
                        {

                            try
                            {
                                // The body encoding is set to UTF-8 before any branch serializes
                                // the message. If setting it throws, the error is only logged and
                                // the message keeps its own encoding.
                                messageVal.BodyEncoding = System.Text.Encoding.UTF8;
                            }
                            catch (Exception ex1) { 
                                string resultString = String.Format("{0} exception caught", ex1);
                                Log.WriteErrorLog(" " + resultString + " in VC.TPR03"); 
                            }


                            // Header-only export, applied only when bAdvancedOptions is also on.
                            // It empties the plain and HTML bodies and removes attachments and
                            // linked resources. This happens before the MAPI conversion, so both
                            // copies lose them.
                            if (bAdvancedOptions && bHeadersOnly)
                            {

                                try
                                {
                                    // Each clearing step has its own try, so a failure clearing
                                    // the bodies does not stop the attachments and linked
                                    // resources from being removed.
                                    messageVal.Body = ""; messageVal.HtmlBody = "";
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR04");
                                }

                                try
                                {
                                    // Cleared only when the collection is non-null and non-empty.
                                    // This keeps the call off null collections.
                                    if (messageVal.Attachments != null && messageVal.Attachments.Count > 0)
                                    { messageVal.Attachments.Clear(); }

                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR05");
                                }

                                try
                                {
                                    if (messageVal.LinkedResources != null && messageVal.LinkedResources.Count > 0)
                                    { messageVal.LinkedResources.Clear(); }

                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR06"); 
                                }

                            }

                            // The MAPI copy is built for every export type. Type 0 stores it,
                            // GetSavingName and the CSV and OLM writers receive it, and the HTML,
                            // PDF, DOC and TXT headers take their delivery time from it.
                            Aspose.Email.Mapi.MapiMessage messageValDest = null;

                            try
                            {
                                // UnicodeFormat is the Aspose MAPI conversion option chosen here;
                                // the same option is used again for the attachment copy in the
                                // HTML, PDF, DOC and TXT branches.
                                messageValDest = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageVal, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);

                                // A null MAPI result is counted as failed and the loop continues.
                                // Unlike download failures, this path leaves NewFailedList
                                // unchanged.
                                if (messageValDest == null)
                                {
                                    Log.WriteErrorLog(" mapiMessage is null in VC.TPR0701");
                                    iTotFailedEmailsCount++;

                                    try
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR0801"); 
                                    }
                                    // continue also skips the shared progress update and the
                                    // iMsgFileNo increment at the end of the loop body.
                                    continue;

                                }
                            }
                            catch (Exception ex)
                            {
                                // A thrown conversion error is handled like the null result above:
                                // logged, counted as failed, NewFailedList left unchanged, loop
                                // continues.
                                string resultString = String.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + resultString + " in VC.TPR07");

                                iTotFailedEmailsCount++;

                                try
                                {
                                    FailedEMailsPerFolderCountList[iFolderIndex]++;
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });
                                }
                                catch (Exception ex1)
                                {
                                    string resultString1 = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString1 + " in VC.TPR08"); 
                                }
                                continue;
                            }

                            // Type 0 adds the MAPI message to the folder object held in
                            // inputListFinPSTFolderInfo at the current folder index.
                            if (iExportType == 0)
                            {

                                try
                                {

                                    // Only the MAPI copy is added here, so everything the
                                    // header-only step removed is missing from what is stored.
                                    inputListFinPSTFolderInfo[iFolderIndex].AddMessage(messageValDest);

                                }
                                catch (Exception ex1)
                                {

                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR09");

                                    try
                                    {
                                        // The failure is counted before the completion check
                                        // below, so a last message that fails can still complete
                                        // its folder.
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        iTotFailedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex2)
                                    {
                                        string resultString2 = String.Format("{0} exception caught", ex2);
                                        Log.WriteErrorLog(" " + resultString2 + " in VC.TPR10"); 
                                    }

                                    // The folder is complete once converted plus failed reaches
                                    // its total. For example, a total of 10 with 7 converted and 3
                                    // failed gives 10 >= 10, so the folder is marked done.
                                    if (ConvertedEMailsPerFolderCountList[iFolderIndex] + FailedEMailsPerFolderCountList[iFolderIndex] >= TotEMailsPerFolderCountList[iFolderIndex])
                                    {
                                        // Logs the three counts that triggered completion, so a
                                        // folder marked complete can be checked against its
                                        // numbers.
                                        Log.WriteErrorLog("1=ConvertedEMailsPerFolderCountList[index] :" + ConvertedEMailsPerFolderCountList[iFolderIndex] + "FailedEMailsPerFolderCountList[index]" + FailedEMailsPerFolderCountList[iFolderIndex] + "TotEMailsPerFolderCountList[index]" + TotEMailsPerFolderCountList[iFolderIndex]);

                                        // The status text for this folder becomes "Completed".
                                        // UpdateLog then runs on a BackgroundWorker with a
                                        // ThreadParam carrying an empty string, the folder index
                                        // and 0, so the log work does not block this loop.
                                        ExportedStatusList[iFolderIndex] = "Completed";

                                        ThreadParam param = new ThreadParam("", iFolderIndex, 0);

                                        BackgroundWorker worker = new BackgroundWorker();
                                        worker.DoWork += UpdateLog;
                                        worker.RunWorkerAsync(param);


                                        // The main bar jumps to the end of this folder's share.
                                        // For example, with ProgressValue 20 and iFolderIndex 1,
                                        // Progress becomes 20 × 2 = 40.
                                        Progress = ProgressValue * (iFolderIndex + 1);

                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateProgressBar();

                                        });
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Partial progress: the whole shares of the earlier
                                            // folders plus this folder's share scaled by
                                            // converted/total. For example, iFolderIndex 1,
                                            // ProgressValue 20, 5 of 10 converted gives 1×20 +
                                            // 5×(20/10) = 30. Any exception, such as from the
                                            // division, is only logged.
                                            IntermediateProgress = iFolderIndex * ProgressValue + ConvertedEMailsPerFolderCountList[iFolderIndex] * (ProgressValue / TotEMailsPerFolderCountList[iFolderIndex]);

                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateIntermediateProgressBar();
                                            });
                                        }
                                        catch (Exception ex2) { string resultString2 = string.Format("{0} exception caught", ex2); Log.WriteErrorLog(" " + resultString2 + " in VC.TPR10-01"); }


                                        // With strProductType "1", a folder also counts as
                                        // complete once 25 of its messages have been converted or
                                        // failed, even if its total is higher.
                                        if (strProductType == "1" && ConvertedEMailsPerFolderCountList[iFolderIndex] + FailedEMailsPerFolderCountList[iFolderIndex] >= 25)
                                        {

                                            ExportedStatusList[iFolderIndex] = "Completed";

                                            ThreadParam param = new ThreadParam("", iFolderIndex, 0);

                                            BackgroundWorker worker = new BackgroundWorker();
                                            worker.DoWork += UpdateLog;
                                            worker.RunWorkerAsync(param);


                                            Progress = ProgressValue * (iFolderIndex + 1);

                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateProgressBar();

                                            });

                                        }

                                    }
                                    // The failed PST add is kept for another pass. continue skips
                                    // the shared progress update and the iMsgFileNo increment.
                                    NewFailedList.Add(iMsgNo);
                                    continue;
                                }

                                try
                                {
                                    // Success moves one count from failed to converted in both the
                                    // per-folder and total tallies. For example, a folder at 8
                                    // converted and 2 failed becomes 9 and 1, so converted plus
                                    // failed stays the same.
                                    FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;

                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR11"); 
                                }


                            }

                            else if (iExportType == 1 || iExportType == 2) // EML or EMLX Export
                            {
                                string fileName = "";
                                string fileName1 = "";
                                try
                                {
                                    // For EML and EMLX the third argument is the folder's
                                    // converted count. The MSG, MHT, HTML, PDF, DOC and TXT
                                    // branches pass iCurConvertedEMailsPerFolder instead.
                                    fileName = GetSavingName(messageValDest, messageVal, ConvertedEMailsPerFolderCountList[iFolderIndex]);
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR12");
                                    // If naming fails, the file is named after
                                    // iCurConvertedEMailsPerFolder alone, for example "12" giving
                                    // "12.eml".
                                    fileName = iCurConvertedEMailsPerFolder.ToString();
                                }

                                // Target path: destination root, then the folder name, then the
                                // saving name. For example, ".../Out/Inbox/Hello.eml".
                                fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".eml";

                                // A name that is taken gets the converted count appended. For
                                // example, with "Hello.eml" present and a count of 7, the path
                                // becomes ".../Inbox/Hello_7.eml".
                                if (System.IO.File.Exists(fileName1)) { fileName1 = ""; fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + ConvertedEMailsPerFolderCountList[iFolderIndex].ToString() + ".eml"; }

                                try
                                {
                                    // Paths longer than 250 characters are cut down. Remove keeps
                                    // the first 250 characters and ".eml" is added. For example, a
                                    // 300-character path becomes 254 characters. If that name
                                    // exists, "_0.eml", "_1.eml" and so on are tried until one is
                                    // free.
                                    if (fileName1.Length > 250)
                                    {
                                        string truncatedPath = "";
                                        truncatedPath = fileName1;
                                        truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                        fileName1 = truncatedPath;
                                        fileName1 = fileName1 + ".eml";
                                        int i3 = 0;
                                        while (System.IO.File.Exists(fileName1))
                                        {
                                            fileName1 = truncatedPath + "_" + i3.ToString() + ".eml";
                                            i3++;
                                        }
                                    }
                                    // An empty file is created and closed at once as a probe that
                                    // the folder exists and the name is writable. The result is
                                    // checked below.
                                    System.IO.File.Create(fileName1).Close();
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR13");
                                }

                                // A successful probe is deleted again so the real save can create
                                // the file. If the delete fails, the file goes to the destination
                                // root, named by the converted count.
                                if (System.IO.File.Exists(fileName1))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(fileName1);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR14");
                                        // Fallback target at the destination root, named by the
                                        // converted count. For example, ".../Out/7.eml".
                                        fileName1 = strDestFilePath + "/" + ConvertedEMailsPerFolderCountList[iFolderIndex].ToString() + ".eml";
                                    }
                                }
                                else { fileName1 = strDestFilePath + "/" + ConvertedEMailsPerFolderCountList[iFolderIndex].ToString() + ".eml"; }

                                // msgFileName is only set for EMLX. It names the temporary MSG
                                // file written next to the target and deleted once the EMLX copy
                                // exists.
                                string msgFileName = "";
                                if (iExportType == 2)
                                {
                                    // Appending "x" turns ".eml" into ".emlx". This holds for
                                    // every path shape built above, since each ends in ".eml".
                                    fileName1 = fileName1 + "x";
                                    msgFileName = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".msg";
                                }

                                try
                                {
                                    if (iExportType == 2)
                                    {
                                        // EMLX is produced in two hops. The message is saved as
                                        // MSG, that file is loaded into a new MailMessage, and the
                                        // loaded copy is saved in EMLX format.
                                        messageVal.Save(msgFileName, Aspose.Email.SaveOptions.DefaultMsg);
                                        Aspose.Email.MailMessage.Load(msgFileName).Save(fileName1, Aspose.Email.SaveOptions.CreateSaveOptions(Aspose.Email.MailMessageSaveType.EmlxFormat));
                                        // The temporary MSG is removed once the EMLX write has
                                        // returned. If either save throws, the catch below runs
                                        // and this delete is skipped.
                                        if (System.IO.File.Exists(msgFileName))
                                        {
                                            System.IO.File.Delete(msgFileName);
                                        }
                                    }
                                    else
                                    {
                                        // Plain EML uses the default EML save options, with the
                                        // body encoding set to UTF-8 earlier.
                                        messageVal.Save(fileName1, Aspose.Email.SaveOptions.DefaultEml);
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR15");

                                    try
                                    {
                                        // A failed save is counted as failed and the number is
                                        // kept in NewFailedList for another pass.
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        iTotFailedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex2)
                                    {
                                        string resultString2 = String.Format("{0} exception caught", ex2);
                                        Log.WriteErrorLog(" " + resultString2 + " in VC.TPR16");
                                    }
                                    NewFailedList.Add(iMsgNo);
                                    continue;
                                }

                                try
                                {
                                    // Success moves one count from failed to converted, the same
                                    // rule as in the other branches.
                                    FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR17");
                                }
                            }

                            else if (iExportType == 3) //Outlook MSG Export
                            {
                                string fileName = "";
                                string fileName1 = "";
                                try
                                {
                                    // MSG names use iCurConvertedEMailsPerFolder both for the name
                                    // and, below, for the collision suffix and the fallback path.
                                    fileName = GetSavingName(messageValDest, messageVal, iCurConvertedEMailsPerFolder);
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR18");
                                    fileName = iCurConvertedEMailsPerFolder.ToString();
                                }

                                // Same naming steps as for EML but with ".msg": folder path, count
                                // suffix when taken, 250-character cut with a numbered loop,
                                // probe, then fallback to the destination root.
                                fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".msg";

                                if (System.IO.File.Exists(fileName1)) { fileName1 = ""; fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + iCurConvertedEMailsPerFolder.ToString() + ".msg"; }

                                try
                                {
                                    if (fileName1.Length > 250)
                                    {
                                        string truncatedPath = "";
                                        truncatedPath = fileName1;
                                        truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                        fileName1 = truncatedPath;
                                        fileName1 = fileName1 + ".msg";
                                        int i3 = 0;
                                        while (System.IO.File.Exists(fileName1))
                                        {
                                            fileName1 = truncatedPath + "_" + i3.ToString() + ".msg";
                                            i3++;
                                        }
                                    }
                                    System.IO.File.Create(fileName1).Close();
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR19"); 
                                }

                                if (System.IO.File.Exists(fileName1))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(fileName1);

                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR20");
                                        fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".msg";
                                    }
                                }
                                else { fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".msg"; }

                                try
                                {
                                    // Saved as a Unicode Outlook message with
                                    // PreserveOriginalDates on. The original message dates are
                                    // carried into the file rather than replaced at save time.
                                    Aspose.Email.MsgSaveOptions messageMSGSaveOptions = new Aspose.Email.MsgSaveOptions(Aspose.Email.MailMessageSaveType.OutlookMessageFormatUnicode);
                                    messageMSGSaveOptions.PreserveOriginalDates = true;
                                    messageVal.Save(fileName1, messageMSGSaveOptions);

                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR21");

                                    try
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        iTotFailedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex2)
                                    {
                                        string resultString2 = String.Format("{0} exception caught", ex2);
                                        Log.WriteErrorLog(" " + resultString2 + " in VC.TPR22"); 
                                    }

                                    // A failed MSG save is counted as failed, and the number is
                                    // kept for another pass.
                                    NewFailedList.Add(iMsgNo);
                                    continue;
                                }

                                try
                                {
                                    FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR23"); 
                                }
                            }

                            else if (iExportType == 4) // MBox Export
                            {
                                try
                                {
                                    // Type 4 appends the Aspose MailMessage, not the MAPI copy, to
                                    // the writer held in inputListFinMBOXFileInfo for this folder.
                                    inputListFinMBOXFileInfo[iFolderIndex].WriteMessage(messageVal);

                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR24");

                                    try
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        iTotFailedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex2)
                                    {
                                        string resultString2 = String.Format("{0} exception caught", ex2);
                                        Log.WriteErrorLog(" " + resultString2 + " in VC.TPR25"); 
                                    }
                                    // A failed MBox write is counted and recorded in NewFailedList
                                    // like the other file saves.
                                    NewFailedList.Add(iMsgNo);
                                    continue;
                                }

                                try
                                {
                                    FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR26"); 
                                }

                            }

                            else if (iExportType == 5 || iExportType == 6) // Create MHTML or HTML file
                            {

                                // Type 6 writes a single MHT file. Type 5, in the else part,
                                // writes an HTML page with a header block and saves the
                                // attachments to a folder beside it.
                                if (iExportType == 6)
                                {

                                    string fileName = "";
                                    string fileName1 = "";
                                    try
                                    {
                                        // MHT naming follows the MSG pattern with ".mht", using
                                        // iCurConvertedEMailsPerFolder for the name fallback and
                                        // the collision suffix.
                                        fileName = GetSavingName(messageValDest, messageVal, iCurConvertedEMailsPerFolder);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR28");
                                        fileName = iCurConvertedEMailsPerFolder.ToString();
                                    }

                                    fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".mht";

                                    if (System.IO.File.Exists(fileName1)) { fileName1 = ""; fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + iCurConvertedEMailsPerFolder.ToString() + ".mht"; }

                                    try
                                    {
                                        if (fileName1.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName1;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName1 = truncatedPath;
                                            fileName1 = fileName1 + ".mht";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName1))
                                            {
                                                fileName1 = truncatedPath + "_" + i3.ToString() + ".mht";
                                                i3++;
                                            }
                                        }
                                        // The probe file tells the branch whether the folder path
                                        // can be written. If it cannot, the MHT file goes to the
                                        // destination root.
                                        System.IO.File.Create(fileName1).Close();
                                    }
                                    catch (Exception ex1) { 

                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " VC.TPR29"); 
                                    
                                    }

                                    if (System.IO.File.Exists(fileName1))
                                    {
                                        try
                                        {
                                            System.IO.File.Delete(fileName1);
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR30");
                                            fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".mht";
                                        }
                                    }
                                    else { fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".mht"; }


                                    try
                                    {
                                        // The encoding is set again just before the MHTML save, so
                                        // the UTF-8 body holds even if the earlier attempt failed.
                                        messageVal.BodyEncoding = System.Text.Encoding.UTF8;
                                        messageVal.Save(fileName1, Aspose.Email.SaveOptions.DefaultMhtml);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR31");

                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR32"); 
                                        }
                                        // A failed MHTML save counts as failed and the number is
                                        // kept in NewFailedList.
                                        NewFailedList.Add(iMsgNo);
                                        continue;
                                    }

                                    try
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR33");
                                    }


                                }
                                else
                                {


                                    // The HTML export builds its page in two steps. Aspose first
                                    // writes the message as HTML, then that file is read back and
                                    // wrapped in a header block listing date, addresses, subject
                                    // and attachment names.
                                    try
                                    {
                                        string fileName = "";
                                        string fileName1 = "";

                                        try
                                        {
                                            fileName = GetSavingName(messageValDest, messageVal, iCurConvertedEMailsPerFolder);
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR34");
                                            fileName = iCurConvertedEMailsPerFolder.ToString();
                                        }

                                        // Attachment folder: when the destination root exists,
                                        // "folder/Attachments" is created under it. If the root is
                                        // missing or creating the folder fails, attachments go
                                        // straight into the destination root.
                                        string  tempFileloc = strDestFilePath;
                                        fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".html";

                                        try
                                        {
                                            if (System.IO.Directory.Exists(tempFileloc))

                                            {
                                                tempFileloc = tempFileloc + "/" + curFolderList[iFolderIndex] +  "/Attachments";

                                                try
                                                {
                                                    // CreateDirectory also creates a missing folder
                                                    // level in between and does nothing if the directory
                                                    // already exists.
                                                    System.IO.Directory.CreateDirectory(tempFileloc);
                                                }
                                                catch (Exception ex1)
                                                {
                                                    string resultString = String.Format("{0} exception caught", ex1);
                                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR35");
                                                    tempFileloc = strDestFilePath;
                                                }
                                            }
                                            else { tempFileloc = strDestFilePath; }
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR36");
                                            tempFileloc = strDestFilePath;
                                        }


                                        // Collision and long-path handling match the other
                                        // branches, with ".html" and iCurConvertedEMailsPerFolder
                                        // as the suffix.
                                        if (System.IO.File.Exists(fileName1)) { fileName1 = ""; fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }

                                        try
                                        {
                                            if (fileName1.Length > 250)
                                            {
                                                string truncatedPath = "";
                                                truncatedPath = fileName1;
                                                truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                                fileName1 = truncatedPath;
                                                fileName1 = fileName1 + ".html";
                                                int i3 = 0;
                                                while (System.IO.File.Exists(fileName1))
                                                {
                                                    fileName1 = truncatedPath + "_" + i3.ToString() + ".html";
                                                    i3++;
                                                }
                                            }
                                            System.IO.File.Create(fileName1).Close();
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR37");
                                        }

                                        if (System.IO.File.Exists(fileName1))
                                        {
                                            try
                                            {
                                                System.IO.File.Delete(fileName1);
                                            }
                                            catch (Exception ex1)
                                            {
                                                string resultString = String.Format("{0} exception caught", ex1);
                                                Log.WriteErrorLog(" " + resultString + " in VC.TPR38");
                                                fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".html";
                                            }
                                        }
                                        else { fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }


                                        // fileName3 holds the final HTML path. The file is written
                                        // twice: first by Aspose, then overwritten with the
                                        // wrapped page.
                                        string fileName3 = fileName1;


                                        try
                                        {
                                            messageVal.BodyEncoding = System.Text.Encoding.UTF8;
                                            // This first save produces the body HTML that is read
                                            // back below and placed under the header block.
                                            messageVal.Save(fileName3, Aspose.Email.SaveOptions.DefaultHtml);
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TP39");

                                            try
                                            {
                                                FailedEMailsPerFolderCountList[iFolderIndex]++;
                                                iTotFailedEmailsCount++;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                            }
                                            catch (Exception ex2)
                                            {
                                                string resultString2 = String.Format("{0} exception caught", ex2);
                                                Log.WriteErrorLog(" " + resultString2 + " in VC.TPR40"); 
                                            }

                                            // If the first HTML save fails, the message is counted
                                            // as failed and skipped, so no header page is built
                                            // for it.
                                            NewFailedList.Add(iMsgNo);
                                            continue;
                                        }

                                        try
                                        {
                                            // The message counts as converted as soon as the body
                                            // HTML exists. Errors in the header and attachment
                                            // steps below are only logged at the outer catch and
                                            // do not undo this.
                                            FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;

                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR41"); 
                                        }

                                        // The saved body HTML is read as raw bytes. It is decoded
                                        // as UTF-8 when appended after the header block.
                                        byte[] bytes = System.IO.File.ReadAllBytes(fileName3);


                                        Aspose.Email.Mapi.MapiMessage mapiMessage = null;
                                        try
                                        {
                                            // A second MAPI copy is made from the current
                                            // messageVal, only to list and save attachments. If
                                            // this conversion throws, mapiMessage stays null and
                                            // the attachment loop below ends in its catch.
                                            mapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageVal, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR42"); 
                                        }

                                        // The received time and Cc text are copied into locals
                                        // here. The header block below reads the same properties
                                        // again directly from the messages.
                                        string messageReceivedTime = string.Empty;
                                        try
                                        {
                                            messageReceivedTime = messageVal.Date.ToString();
                                        }
                                        catch (Exception ex1) { 
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR43"); 
                                        }
                                        string ccAddresses = string.Empty;
                                        try
                                        {
                                            if (messageVal.CC.Count > 0)
                                            { ccAddresses = messageVal.CC.ToString(); }
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR44");
                                        }
                                        // Collects every non-empty attachment name followed by
                                        // ";". For example, two files give "a.pdf;b.png;". The
                                        // list is shown in the header after the subject.
                                        string AttachmentName = string.Empty;

                                        try
                                        {
                                            // Any exception inside the loop ends it in the catch
                                            // below. Attachments after the failing one are neither
                                            // saved nor added to the list.
                                            foreach (Aspose.Email.Mapi.MapiAttachment attachment in mapiMessage.Attachments)
                                            {
                                                string fName = string.Empty;
                                                // Name choice: LongFileName, then DisplayName, then
                                                // FileName, taking the first non-null one. If all
                                                // three are null, the name stays empty and is left
                                                // out of the list.
                                                if (attachment.LongFileName != null)
                                                {
                                                    fName = attachment.LongFileName;
                                                }
                                                else if (attachment.DisplayName != null)
                                                {
                                                    fName = attachment.DisplayName;
                                                }
                                                else if (attachment.FileName != null)
                                                {
                                                    fName = attachment.FileName;
                                                }
                                                // The name is added to the list before it is made
                                                // safe for the file system, so the header shows the
                                                // original characters.
                                                if (fName.Length > 0)
                                                {
                                                    AttachmentName = AttachmentName + fName;
                                                    AttachmentName = AttachmentName + ";";
                                                }
                                                // After trimming, each of : * ? > < | " \ / tab and
                                                // newline becomes "_". For example, " Q3: plan?.pdf
                                                // " becomes "Q3_ plan_.pdf".
                                                fName = fName.Trim();
                                                fName = fName.Replace(':', '_');
                                                fName = fName.Replace('*', '_');
                                                fName = fName.Replace('?', '_');
                                                fName = fName.Replace('>', '_');
                                                fName = fName.Replace('<', '_');
                                                fName = fName.Replace('|', '_');
                                                fName = fName.Replace('"', '_');
                                                fName = fName.Replace('\\', '_');
                                                fName = fName.Replace('/', '_');
                                                fName = fName.Replace('\t', '_');
                                                fName = fName.Replace('\n', '_');

                                                // Every attachment of the message is saved into the
                                                // attachment folder under its cleaned name.
                                                string attachmentPath = tempFileloc + "/" + fName;
                                                attachment.Save(attachmentPath);
                                            }
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR45"); 
                                        }

                                        string strMsgHtml = string.Empty;
                                        string curSubject1 = string.Empty;
                                        string strAddress = string.Empty;
                                        string charset = string.Empty;
                                        string curMsgBody = string.Empty;
                                        try
                                        {
                                            // The charset is fixed at "utf-8", matching the UTF-8
                                            // bytes the finished page is written with below.
                                            charset = "utf-8";
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR46"); 
                                        }

                                        // The page opens with a meta tag declaring the charset.
                                        // Header lines follow in bold, each ending in a line
                                        // break.
                                        strMsgHtml = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charset + "\"></head><body>";
                                        try
                                        {
                                            // The date line prefers the MAPI copy's DeliveryTime
                                            // and falls back to messageVal.Date only if that text
                                            // is empty. Only one date line is written.
                                            if (messageValDest.DeliveryTime.ToString().Length > 0)
                                            { strMsgHtml = strMsgHtml + "<b>Date : " + messageValDest.DeliveryTime.ToString() + "</b><br />"; }
                                            else if (messageVal.Date.ToString().Length > 0)
                                            { strMsgHtml = strMsgHtml + "<b>Date : " + messageVal.Date.ToString() + "</b><br />"; }
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR47"); 
                                        }
                                        try
                                        {
                                            if (messageVal.From.ToString().Length > 0)
                                            { strAddress = messageVal.From.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>From : " + strAddress + "</b><br />"; }
                                        }
                                        catch (Exception ex1) { 
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR48"); 
                                        }
                                        try
                                        {
                                            if (messageVal.To.ToString().Length > 0)
                                            { strAddress = messageVal.To.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>To : " + strAddress + "</b><br />"; }
                                        }
                                        catch (Exception ex1) { 
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR49"); }
                                        try
                                        {
                                            // Cc and Bcc lines appear only when the collection has
                                            // at least one address, with the same bracket
                                            // stripping as From and To.
                                            if (messageVal.CC.Count > 0)
                                            {
                                                strAddress = messageVal.CC.ToString();
                                                strAddress = strAddress.Replace("<", "");
                                                strAddress = strAddress.Replace(">", "");
                                                strMsgHtml = strMsgHtml + "<b>Cc : " + strAddress + "</b><br />";
                                            }
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR50"); 
                                        }
                                        try
                                        {
                                            if (messageVal.Bcc.Count > 0)
                                            {
                                                strAddress = messageVal.Bcc.ToString();
                                                strAddress = strAddress.Replace("<", "");
                                                strAddress = strAddress.Replace(">", "");
                                                strMsgHtml = strMsgHtml + "<b>BCc : " + strAddress + "</b><br />";
                                            }
                                        }
                                        catch (Exception ex1) { 
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR51"); 
                                        }
                                        try
                                        {
                                            // The subject is HTML-encoded, so a subject like "a <
                                            // b" is shown as text. curSubject1 gets a copy cleaned
                                            // with the same character rules used for attachment
                                            // names.
                                            if (messageVal.Subject.ToString().Length > 0)
                                            {
                                                strMsgHtml = strMsgHtml + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageVal.Subject.ToString()) + "</b><br />";
                                                curSubject1 = messageVal.Subject.ToString();

                                                curSubject1 = curSubject1.Trim();
                                                curSubject1 = curSubject1.Replace(':', '_');
                                                curSubject1 = curSubject1.Replace('*', '_');
                                                curSubject1 = curSubject1.Replace('?', '_');
                                                curSubject1 = curSubject1.Replace('>', '_');
                                                curSubject1 = curSubject1.Replace('<', '_');
                                                curSubject1 = curSubject1.Replace('|', '_');
                                                curSubject1 = curSubject1.Replace('"', '_');
                                                curSubject1 = curSubject1.Replace('\\', '_');
                                                curSubject1 = curSubject1.Replace('/', '_');
                                                curSubject1 = curSubject1.Replace('\t', '_');
                                                curSubject1 = curSubject1.Replace('\n', '_');

                                            }
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR52"); 
                                        }

                                        // The attachment list is HTML-encoded and appears only
                                        // when at least one attachment had a name.
                                        if (AttachmentName.Length > 0)
                                        {
                                            strMsgHtml = strMsgHtml + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(AttachmentName.ToString()) + "</b><br />";
                                        }
                                        // A CRLF separates the header block from the Aspose body
                                        // HTML, which is decoded from the saved bytes as UTF-8 and
                                        // placed inside this page's body element.
                                        strMsgHtml = strMsgHtml + "\r\n";
                                        strMsgHtml = strMsgHtml + Encoding.UTF8.GetString(bytes);
                                        strMsgHtml = strMsgHtml + "</body></html>";

                                        // The Aspose output is overwritten with the composed page,
                                        // encoded as UTF-8 to match the declared charset.
                                        System.IO.File.WriteAllBytes(fileName3, Encoding.UTF8.GetBytes(strMsgHtml));
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR53"); 
                                    }

                                }




                            }
                            else if (iExportType == 7)
                            {


                                try
                                {
                                    // When strCsvFileName does not exist, the header row is
                                    // written with WriteAllText to this folder's CSV path, which
                                    // replaces whatever that path held. The header ends without a
                                    // newline.
                                    if (!System.IO.File.Exists(strCsvFileName))
                                    {
                                        // Eight quoted columns: date, subject, body, from, to, cc,
                                        // attachment names and attachment path. The row from
                                        // GetCSVStringFromEmail is expected to follow this order.
                                        string csvHeader = "\"Date\",\"Subject\",\"Body\",\"From:\",\"To:\",\"CC:\",\"Attachments:\",\"Attachments Path:\"";
                                        System.IO.File.WriteAllText(inputListFinCSVFolderInfo[iFolderIndex], csvHeader, System.Text.Encoding.UTF8);

                                    }

                                }
                                catch (Exception ex1) {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR55"); 
                                }


                                string csvLine = string.Empty;
                                try
                                {
                                    // The row is built from both message copies, and its
                                    // attachments go to the folder's CSV attachment path. If
                                    // building fails, csvLine stays empty and an empty row is
                                    // still appended below.
                                    csvLine = GetCSVStringFromEmail(messageValDest, messageVal, inputListFinCSVAttFolderInfo[iFolderIndex]);

                                }
                                catch (Exception ex1) {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR56"); 
                                }


                                try
                                {

                                    // Each row is written as a newline followed by the row, so the
                                    // header and every row stay on separate lines without a
                                    // trailing newline.
                                    System.IO.File.AppendAllText(inputListFinCSVFolderInfo[iFolderIndex], "\n");
                                    System.IO.File.AppendAllText(inputListFinCSVFolderInfo[iFolderIndex], csvLine);
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR57");


                                    try
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        iTotFailedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex2)
                                    {
                                        string resultString2 = String.Format("{0} exception caught", ex2);
                                        Log.WriteErrorLog(" " + resultString2 + " in VC.TPR58"); 
                                    }
                                    // A failed append is counted as failed and the number is kept
                                    // in NewFailedList.
                                    NewFailedList.Add(iMsgNo);
                                    continue;
                                }


                                try
                                {
                                    // Success moves one count from failed to converted, even when
                                    // the row was empty because building it failed.
                                    FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateExportStatus();
                                    });
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR59"); 
                                }


                            }
                            
                            else if (iExportType == 12) //PDF Saving Option
                            {

                                // Attachments for the PDF are staged under the system temp
                                // directory. A "/" is added when the temp path does not already
                                // end with one.
                                string pdfAttachDir = System.IO.Path.GetTempPath();
                                if (pdfAttachDir.Substring(pdfAttachDir.Length - 1, 1) != "/") { pdfAttachDir = pdfAttachDir + "/"; }
                                string fileName1 = string.Empty;

                                try
                                {
                                    // A fixed subfolder under the temp directory is used. It is
                                    // created when missing and otherwise emptied of top-level
                                    // files, so only this message's attachments end up embedded.
                                    pdfAttachDir = pdfAttachDir + "TalsaTix/Pdf";

                                    if (!System.IO.Directory.Exists(pdfAttachDir)) { System.IO.Directory.CreateDirectory(pdfAttachDir); }
                                    else
                                    {
                                        foreach (string file in System.IO.Directory.EnumerateFiles(pdfAttachDir, "*.*", SearchOption.TopDirectoryOnly))
                                        {
                                            // Delete each file found
                                            System.IO.File.Delete(file);
                                        }
                                    }
                                }
                                catch (Exception ex1) { 
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR60"); 
                                }

                                try
                                {


                                    string fileName = "";
                                    string fileName2 = "";


                                    try
                                    {
                                        // PDF naming uses the same saving name for the
                                        // intermediate HTML file and for the final PDF.
                                        fileName = GetSavingName(messageValDest, messageVal, iCurConvertedEMailsPerFolder);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR61");
                                        fileName = iCurConvertedEMailsPerFolder.ToString();
                                    }

                                    // The intermediate HTML path follows the usual folder,
                                    // collision, long-path and probe steps, with
                                    // iCurConvertedEMailsPerFolder as the suffix.
                                    fileName2 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".html";

                                    if (System.IO.File.Exists(fileName2)) { fileName2 = ""; fileName2 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }

                                    try
                                    {
                                        if (fileName2.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName2;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName2 = truncatedPath;
                                            fileName2 = fileName2 + ".html";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName2))
                                            {
                                                fileName2 = truncatedPath + "_" + i3.ToString() + ".html";
                                                i3++;
                                            }
                                        }
                                        System.IO.File.Create(fileName2).Close();
                                    }
                                    catch (Exception ex1) { 
                                    
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR62"); 
                                    }

                                    // Here the probe is deleted without its own try, so a failed
                                    // delete ends the whole PDF step in the outer catch. The
                                    // fallback path reuses the saving name rather than a count.
                                    if (System.IO.File.Exists(fileName2))
                                    {
                                        System.IO.File.Delete(fileName2);
                                    }
                                    else { fileName2 = strDestFilePath + "/" + fileName + ".html"; }


                                    string fileName3 = fileName2;


                                    try
                                    {
                                        messageVal.BodyEncoding = System.Text.Encoding.UTF8;
                                        // This writes the body HTML that the header page wraps. If
                                        // the save throws, the failure is counted and the branch
                                        // carries on to read fileName3.
                                        messageVal.Save(fileName3, Aspose.Email.SaveOptions.DefaultHtml);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR63");

                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR64"); 
                                        }
                                    }


                                    // Whatever is at fileName3 is read back as the body. If no
                                    // file is there, ReadAllBytes throws and the outer PDF catch
                                    // handles it.
                                    byte[] bytes = System.IO.File.ReadAllBytes(fileName3);

                                    Aspose.Email.Mapi.MapiMessage mapiMessage = null;
                                    try
                                    {
                                        // A conversion failure here is counted as failed but does
                                        // not stop the branch; the attachment loop below then runs
                                        // on mapiMessage.
                                        mapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageVal, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR65");

                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR66"); 
                                        }
                                    }

                                    string messageReceivedTime = string.Empty;
                                    try
                                    {
                                        // The received time comes from the MAPI copy's
                                        // DeliveryTime, falling back to messageVal.Date only if
                                        // reading it throws.
                                        messageReceivedTime = messageValDest.DeliveryTime.ToString();
                                    }
                                    catch (Exception ex1) {  messageReceivedTime = messageVal.Date.ToString();
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR67"); 
                                    }
                                    string ccAddresses = string.Empty;
                                    try
                                    {
                                        if (messageVal.CC.Count > 0)
                                        { ccAddresses = messageVal.CC.ToString(); }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR68"); 
                                    }
                                    string AttachmentName = string.Empty;

                                    // This attachment loop has no try of its own. A failing
                                    // attachment ends the whole PDF step in the outer catch, which
                                    // deletes fileName1 if that file exists.
                                    foreach (Aspose.Email.Mapi.MapiAttachment attachment in mapiMessage.Attachments)
                                    {
                                        string fName = string.Empty;
                                        if (attachment.LongFileName != null)
                                        {
                                            fName = attachment.LongFileName;
                                        }
                                        else if (attachment.DisplayName != null)
                                        {
                                            fName = attachment.DisplayName;
                                        }
                                        else if (attachment.FileName != null)
                                        {
                                            fName = attachment.FileName;
                                        }
                                        if (fName.Length > 0)
                                        {
                                            AttachmentName = AttachmentName + fName;
                                            AttachmentName = AttachmentName + ";";
                                        }
                                        fName = fName.Trim();
                                        fName = fName.Replace(':', '_');
                                        fName = fName.Replace('*', '_');
                                        fName = fName.Replace('?', '_');
                                        fName = fName.Replace('>', '_');
                                        fName = fName.Replace('<', '_');
                                        fName = fName.Replace('|', '_');
                                        fName = fName.Replace('"', '_');
                                        fName = fName.Replace('\\', '_');
                                        fName = fName.Replace('/', '_');
                                        fName = fName.Replace('\t', '_');
                                        fName = fName.Replace('\n', '_');

                                        // Attachments are saved into the cleared temp folder. Each
                                        // file found there is embedded in the PDF below.
                                        string attachmentPath = pdfAttachDir + "/" + fName;
                                        attachment.Save(attachmentPath);
                                    }
                                    string strMsgHtml = string.Empty;
                                    string curSubject1 = string.Empty;
                                    string strAddress = string.Empty;
                                    string charset = string.Empty;
                                    string curMsgBody = string.Empty;
                                    try
                                    {
                                        charset = "utf-8";
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR69"); 
                                    }

                                    // The header page is built exactly as in the HTML export and
                                    // then written to fileName3, which serves as the source for
                                    // the PDF.
                                    strMsgHtml = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charset + "\"></head><body>";
                                    try
                                    {
                                        if (messageValDest.DeliveryTime.ToString().Length > 0)
                                        { strMsgHtml = strMsgHtml + "<b>Date : " + messageValDest.DeliveryTime.ToString() + "</b><br />"; }
                                        else if (messageVal.Date.ToString().Length > 0)
                                        { strMsgHtml = strMsgHtml + "<b>Date : " + messageVal.Date.ToString() + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR70"); 
                                    }
                                    try
                                    {
                                        if (messageVal.From.ToString().Length > 0)
                                        { strAddress = messageVal.From.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>From : " + strAddress + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR71"); 
                                    }
                                    try
                                    {
                                        if (messageVal.To.ToString().Length > 0)
                                        { strAddress = messageVal.To.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>To : " + strAddress + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR72"); 
                                    }
                                    try
                                    {
                                        if (messageVal.CC.Count > 0)
                                        {
                                            strAddress = messageVal.CC.ToString();
                                            strAddress = strAddress.Replace("<", "");
                                            strAddress = strAddress.Replace(">", "");
                                            strMsgHtml = strMsgHtml + "<b>Cc : " + strAddress + "</b><br />";
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR73"); 
                                    }
                                    try
                                    {
                                        if (messageVal.Bcc.Count > 0)
                                        {
                                            strAddress = messageVal.Bcc.ToString();
                                            strAddress = strAddress.Replace("<", "");
                                            strAddress = strAddress.Replace(">", "");
                                            strMsgHtml = strMsgHtml + "<b>BCc : " + strAddress + "</b><br />";
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR74"); 
                                    }

                                    try
                                    {
                                        if (messageVal.Subject.ToString().Length > 0)
                                        {
                                            strMsgHtml = strMsgHtml + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageVal.Subject.ToString()) + "</b><br />";
                                            curSubject1 = messageVal.Subject.ToString();

                                            curSubject1 = curSubject1.Trim();
                                            curSubject1 = curSubject1.Replace(':', '_');
                                            curSubject1 = curSubject1.Replace('*', '_');
                                            curSubject1 = curSubject1.Replace('?', '_');
                                            curSubject1 = curSubject1.Replace('>', '_');
                                            curSubject1 = curSubject1.Replace('<', '_');
                                            curSubject1 = curSubject1.Replace('|', '_');
                                            curSubject1 = curSubject1.Replace('"', '_');
                                            curSubject1 = curSubject1.Replace('\\', '_');
                                            curSubject1 = curSubject1.Replace('/', '_');
                                            curSubject1 = curSubject1.Replace('\t', '_');
                                            curSubject1 = curSubject1.Replace('\n', '_');

                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR75"); 
                                    }

                                    if (AttachmentName.Length > 0)
                                    {
                                        strMsgHtml = strMsgHtml + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(AttachmentName.ToString()) + "</b><br />";
                                    }
                                    strMsgHtml = strMsgHtml + "\r\n";
                                    strMsgHtml = strMsgHtml + Encoding.UTF8.GetString(bytes);
                                    strMsgHtml = strMsgHtml + "</body></html>";

                                    System.IO.File.WriteAllBytes(fileName3, Encoding.UTF8.GetBytes(strMsgHtml));

                                    string fileName4 = "";
                                    // PDF path: same folder and name as the HTML, with ".pdf". A
                                    // taken name gets the folder's converted count appended, for
                                    // example "Hello_7.pdf".
                                    fileName4 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".pdf";

                                    if (System.IO.File.Exists(fileName4)) { fileName4 = ""; fileName4 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + ConvertedEMailsPerFolderCountList[iFolderIndex].ToString() + ".pdf"; }

                                    try
                                    {
                                        if (fileName4.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName4;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName4 = truncatedPath;
                                            fileName4 = fileName4 + ".pdf";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName4))
                                            {
                                                fileName4 = truncatedPath + "_" + i3.ToString() + ".pdf";
                                                i3++;
                                            }
                                        }
                                        // The same probe as for the other files. If creation
                                        // fails, the PDF goes to the destination root named by the
                                        // converted count, for example ".../Out/7.pdf".
                                        System.IO.File.Create(fileName4).Close();
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR76");
                                    }

                                    if (System.IO.File.Exists(fileName4))
                                    {
                                        System.IO.File.Delete(fileName4);
                                    }
                                    else { fileName4 = strDestFilePath + "/" + ConvertedEMailsPerFolderCountList[iFolderIndex].ToString() + ".pdf"; }

                                    try
                                    {
                                        // The composed HTML string is turned into UTF-8 bytes in a
                                        // memory stream, loaded into an Aspose.Words Document with
                                        // UTF-8 as the load encoding, and saved as PDF. Errors are
                                        // only logged.
                                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strMsgHtml));
                                        StreamWriter writer = new StreamWriter(stream); writer.Write(strMsgHtml); writer.Flush();
                                        LoadOptions loadOptions = new LoadOptions();
                                        loadOptions.Encoding = System.Text.Encoding.UTF8;

                                        Document doc = new Document(stream, loadOptions);
                                        doc.Save(fileName4, Aspose.Words.SaveFormat.Pdf);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TP80");
                                    }

                                    string destpath = "";
                                    // The temporary PDF name drops ".pdf" and adds "1.pdf". For
                                    // example, ".../Inbox/Hello.pdf" becomes
                                    // ".../Inbox/Hello1.pdf".
                                    destpath = fileName4.Remove(fileName4.Length - 4);
                                    destpath = destpath + "1.pdf";

                                    try
                                    {
                                        // Attachments are embedded only when at least one
                                        // attachment had a name. The embedded files are whatever
                                        // files sit in the temp folder, not the names in the list.
                                        if (AttachmentName.Length > 0)
                                        {
                                            PdfReader reader = new PdfReader(fileName4);
                                            // iText reads the generated PDF and writes a copy
                                            // declared as PDF 2.0 to destpath. The reader and
                                            // writer are joined in one PdfDocument for stamping.
                                            PdfWriter writer = new PdfWriter(destpath, new WriterProperties().SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0));
                                            PdfDocument document = new PdfDocument(reader, writer);
                                            iText.Layout.Document doc1 = new iText.Layout.Document(document);

                                            foreach (string file in System.IO.Directory.EnumerateFiles(pdfAttachDir, "*.*", SearchOption.TopDirectoryOnly))
                                            {
                                                System.IO.FileInfo fi = new System.IO.FileInfo(file);
                                                byte[] bytes1 = System.IO.File.ReadAllBytes(file);
                                                // Each staged file is read whole into memory and
                                                // added as an embedded file attachment named after
                                                // the file. The other optional fields of the
                                                // specification are left null.
                                                var pdfSpec = iText.Kernel.Pdf.Filespec.PdfFileSpec.CreateEmbeddedFileSpec(document, bytes1, null, fi.Name, null, null, null);
                                                document.AddFileAttachment(fi.Name, pdfSpec);

                                            }

                                            // Closing the document finishes writing destpath. Only
                                            // after that is the copy moved over the original.
                                            document.Close();
                                            // File.Move throws when the target exists, so the
                                            // original PDF is deleted first. The embedded copy
                                            // then takes its name.
                                            System.IO.File.Delete(fileName4);
                                            System.IO.File.Move(destpath, fileName4);
                                            // After the move nothing is left at destpath.
                                            // File.Delete does not throw for a missing file, so
                                            // this call has no effect.
                                            System.IO.File.Delete(destpath);

                                        }

                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR79"); 
                                    }
                                    // When strProductType is "1", WaterMarkPdf is applied to the
                                    // final PDF after any attachments are embedded.
                                    if (strProductType == "1")
                                    {
                                        try
                                        {
                                            WaterMarkPdf(fileName4);
                                        }

                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR7901"); 
                                        }
                                    }

                                    try
                                    {
                                        // Success moves one count from failed to converted. This
                                        // also happens when the PDF conversion or the embedding
                                        // step only logged an error.
                                        FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;

                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR81");
                                    }

                                    // The intermediate HTML file is removed, leaving only the PDF
                                    // in the destination folder.
                                    if (System.IO.File.Exists(fileName3))
                                    {
                                        System.IO.File.Delete(fileName3);
                                    }

                                    // The catch below deletes fileName1. Until this point it is
                                    // the empty string, and File.Exists on an empty string returns
                                    // false, so nothing is deleted.
                                    fileName1 = fileName3;

                                    // The staged attachments are cleared, so the temp folder
                                    // starts empty for the next PDF even apart from the clearing
                                    // at the top of this branch.
                                    foreach (string file in System.IO.Directory.EnumerateFiles(pdfAttachDir, "*.*", SearchOption.TopDirectoryOnly))
                                    {
                                        // Delete each file found
                                        System.IO.File.Delete(file);
                                    }


                                }
                                catch (Exception ex1) { 
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR82"); 

                                    if (System.IO.File.Exists(fileName1))
                                        System.IO.File.Delete(fileName1);

                                }



                            }
                            else if (iExportType == 8) //Thunderbird Export
                            {
                                try
                                {
                                    try
                                    {
                                        try
                                        {
                                            // Type 8 appends the MailMessage to the writer in
                                            // inputListFinTBFileInfo for this folder. The counters
                                            // are shifted only after the write returns.
                                            inputListFinTBFileInfo[iFolderIndex].WriteMessage(messageVal);
                                            try
                                            {
                                                FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                            }
                                            catch (Exception ex1) { 
                                                string resultString = String.Format("{0} exception caught", ex1);
                                                Log.WriteErrorLog(" " + resultString + " in VC.TPR84"); 
                                            }
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR85");
                                            try
                                            {
                                                // A failed write is counted as failed. This branch
                                                // does not add the number to NewFailedList.
                                                FailedEMailsPerFolderCountList[iFolderIndex]++;
                                                iTotFailedEmailsCount++;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                            }
                                            catch (Exception ex2)
                                            {
                                                string resultString2 = String.Format("{0} exception caught", ex2);
                                                Log.WriteErrorLog(" " + resultString2 + " in VC.TPR86"); 
                                            }
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR87"); 
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR88");
                                }

                            }
                            else if (iExportType == 13 || iExportType == 14 || iExportType == 15 || iExportType == 16 || iExportType == 17 || iExportType == 18 || iExportType == 19 || iExportType == 23)
                            {
                                try
                                {
                                    try
                                    {
                                        // Starts false. The message is appended only if its EML
                                        // form could be measured and was smaller than the limit
                                        // below.
                                        bool isNotAttTooLarge = false;

                                        try
                                        {
                                            MemoryStream emlStream = new MemoryStream();
                                            messageVal.Save(emlStream, Aspose.Email.SaveOptions.DefaultEml);


                                            // The EML serialization must be under 26214400 bytes.
                                            // A message at or above that size is never appended,
                                            // and its counters stay as they are.
                                            if (emlStream.Length < 26214400)
                                            {
                                                isNotAttTooLarge = true;
                                            }
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR89");


                                            // A message whose EML form cannot be produced is
                                            // counted as failed. isNotAttTooLarge stays false, so
                                            // the loop below does not try to upload it.
                                            try
                                            {
                                                FailedEMailsPerFolderCountList[iFolderIndex]++;
                                                iTotFailedEmailsCount++;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                            }
                                            catch (Exception ex2)
                                            {
                                                string resultString2 = String.Format("{0} exception caught", ex2);
                                                Log.WriteErrorLog(" " + resultString2 + " in VC.TPR90"); 
                                            }
                                        }

                                        // Repeats the upload until it succeeds, is skipped for
                                        // size, or the user chooses to give up in the append
                                        // alert.
                                        while (true)
                                        {
                                            try
                                            {

                                                // A set SkipFile raises StopFlag, but this message
                                                // is still handled. The StopFlag check after the
                                                // export branches then ends the pass.
                                                if (SkipFile)
                                                {
                                                    StopFlag = true;
                                                }
                                                if (isNotAttTooLarge)
                                                {
                                                    // The message goes to the destination IMAP client in
                                                    // the folder named by IMAPDestPath. Success moves
                                                    // one count from failed to converted.
                                                    imapClientDest.AppendMessages(IMAPDestPath, messageVal);
                                                    try
                                                    {
                                                        FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                    catch (Exception ex1) { 
                                                        string resultString = String.Format("{0} exception caught", ex1);
                                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR91"); 
                                                    }
                                                }

                                                break;
                                            }
                                            catch (Exception ex1)
                                            {
                                                string resultString = String.Format("{0} exception caught", ex1);
                                                Log.WriteErrorLog(" " + resultString + " in VC.TPR92");

                                                // Set to 2 before the alert is queued, so the wait
                                                // below lasts until the alert's handler stores a
                                                // different value.
                                                IMAPAppendAlertReturnFlag = 2;

                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    IMAPAppendAlert();
                                                });

                                                // An empty loop that spins without sleeping until
                                                // the flag leaves 2. Only 1 gives up; any other
                                                // value retries the append.
                                                do { } while (IMAPAppendAlertReturnFlag == 2);

                                                // Giving up counts the message as failed again and
                                                // leaves the loop. The number is not added to
                                                // NewFailedList.
                                                if (IMAPAppendAlertReturnFlag == 1)
                                                {
                                                    iTotFailedEmailsCount++;
                                                    FailedEMailsPerFolderCountList[iFolderIndex]++;

                                                    break;
                                                }
                                            }

                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR93"); 
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR94"); 
                                }
                            }
                            else if (iExportType == 10) //MS Word Saving Option 
                            {


                                try
                                {

                                    string fileName = "";
                                    string fileName1 = "";


                                    try
                                    {
                                        fileName = GetSavingName(messageValDest, messageVal, iCurConvertedEMailsPerFolder);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR95");
                                        fileName = iCurConvertedEMailsPerFolder.ToString();
                                    }

                                    // The DOC export follows the HTML export: attachment folder,
                                    // header page and body HTML. It then converts the page to a
                                    // Word document and deletes the HTML.
                                    string tempFileloc = strDestFilePath;

                                    fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".html";

                                    try
                                    {
                                        if (System.IO.Directory.Exists(tempFileloc))

                                        {
                                            tempFileloc = tempFileloc + "/" + curFolderList[iFolderIndex]  + "/Attachments";

                                            try

                                            {
                                                System.IO.Directory.CreateDirectory(tempFileloc);
                                            }
                                            catch (Exception ex1)
                                            {
                                                string resultString = String.Format("{0} exception caught", ex1);
                                                Log.WriteErrorLog(" " + resultString + " in VC.TPR96");
                                                tempFileloc = strDestFilePath;
                                            }
                                        }
                                        else { tempFileloc = strDestFilePath; }
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR97");
                                        tempFileloc = strDestFilePath;
                                    }

                                    if (System.IO.File.Exists(fileName1)) { fileName1 = ""; fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }

                                    try
                                    {
                                        if (fileName1.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName1;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName1 = truncatedPath;
                                            fileName1 = fileName1 + ".html";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName1))
                                            {
                                                fileName1 = truncatedPath + "_" + i3.ToString() + ".html";
                                                i3++;
                                            }
                                        }
                                        System.IO.File.Create(fileName1).Close();
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR98"); 
                                    }

                                    if (System.IO.File.Exists(fileName1))
                                    {
                                        try
                                        {
                                            System.IO.File.Delete(fileName1);
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR99");
                                            fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".html";
                                        }
                                    }
                                    else { fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }


                                    string fileName3 = fileName1;


                                    try
                                    {
                                        messageVal.BodyEncoding = System.Text.Encoding.UTF8;
                                        // Writes the body HTML to fileName3. A failure is counted
                                        // but does not stop the branch; reading the file below may
                                        // then throw into the outer catch.
                                        messageVal.Save(fileName3, Aspose.Email.SaveOptions.DefaultHtml);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR100");

                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR101"); 
                                        }

                                    }

                                    int k = fileName3.Length;

                                    string fileName5 = "";

                                    try
                                    {
                                        // Dropping the last four characters of ".html" keeps the
                                        // dot. For example, ".../Inbox/Hello.html" becomes
                                        // ".../Inbox/Hello." and then ".../Inbox/Hello.doc".
                                        fileName5 = fileName3.Substring(0, k - 4);
                                        fileName5 = fileName5 + "doc";
                                        // An over-long DOC name is rebuilt from the first 250
                                        // characters of the HTML path plus ".doc". Numbered names
                                        // are tried while the result is taken.
                                        if (fileName5.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName3;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName5 = truncatedPath;
                                            fileName5 = fileName5 + ".doc";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName5))
                                            {
                                                fileName5 = truncatedPath + "_" + i3.ToString() + ".doc";
                                                i3++;
                                            }
                                        }

                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.Thread102");
                                        // If building the name throws, the plain four-character
                                        // swap is used without the length limit.
                                        fileName5 = fileName3.Substring(0, k - 4);
                                        fileName5 = fileName5 + "doc";
                                    }

                                    byte[] bytes = System.IO.File.ReadAllBytes(fileName3);


                                    Aspose.Email.Mapi.MapiMessage mapiMessage = null;
                                    try
                                    {
                                        // A separate MAPI copy is used for the attachments. If the
                                        // conversion throws, the attachment loop ends in its catch
                                        // and the header has no attachment line.
                                        mapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageVal, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR103"); 
                                    }



                                    string messageReceivedTime = string.Empty;

                                    try
                                    {
                                        messageReceivedTime = messageVal.Date.ToString();
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR104"); 
                                    }
                                    string ccAddresses = string.Empty;
                                    try
                                    {
                                        if (messageVal.CC.Count > 0)
                                        { ccAddresses = messageVal.CC.ToString(); }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR105"); 
                                    }
                                    string AttachmentName = string.Empty;

                                    try
                                    {
                                        // Attachment names are listed and saved exactly as in the
                                        // HTML export, into the folder's Attachments directory or
                                        // the destination root.
                                        foreach (Aspose.Email.Mapi.MapiAttachment attachment in mapiMessage.Attachments)
                                        {
                                            string fName = string.Empty;
                                            if (attachment.LongFileName != null)
                                            {
                                                fName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null)
                                            {
                                                fName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null)
                                            {
                                                fName = attachment.FileName;
                                            }
                                            if (fName.Length > 0)
                                            {
                                                AttachmentName = AttachmentName + fName;
                                                AttachmentName = AttachmentName + ";";
                                            }
                                            fName = fName.Trim();
                                            fName = fName.Replace(':', '_');
                                            fName = fName.Replace('*', '_');
                                            fName = fName.Replace('?', '_');
                                            fName = fName.Replace('>', '_');
                                            fName = fName.Replace('<', '_');
                                            fName = fName.Replace('|', '_');
                                            fName = fName.Replace('"', '_');
                                            fName = fName.Replace('\\', '_');
                                            fName = fName.Replace('/', '_');
                                            fName = fName.Replace('\t', '_');
                                            fName = fName.Replace('\n', '_');

                                            string attachmentPath = tempFileloc + "/" + fName;
                                            attachment.Save(attachmentPath);
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR106"); 
                                    }

                                    string strMsgHtml = string.Empty;
                                    string curSubject1 = string.Empty;
                                    string strAddress = string.Empty;
                                    string charset = string.Empty;
                                    string curMsgBody = string.Empty;
                                    try
                                    {
                                        charset = "utf-8";
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR107"); }

                                    // The header block is the same as in the HTML and PDF exports.
                                    // It wraps the body HTML read back from fileName3.
                                    strMsgHtml = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charset + "\"></head><body>";
                                    try
                                    {
                                        if (messageValDest.DeliveryTime.ToString().Length > 0)
                                        { strMsgHtml = strMsgHtml + "<b>Date : " + messageValDest.DeliveryTime.ToString() + "</b><br />"; }
                                        else if (messageVal.Date.ToString().Length > 0)
                                        { strMsgHtml = strMsgHtml + "<b>Date : " + messageVal.Date.ToString() + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR108"); 
                                    }
                                    try
                                    {
                                        if (messageVal.From.ToString().Length > 0)
                                        { strAddress = messageVal.From.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>From : " + strAddress + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR109"); 
                                    }
                                    try
                                    {
                                        if (messageVal.To.ToString().Length > 0)
                                        { strAddress = messageVal.To.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>To : " + strAddress + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR110"); 
                                    }
                                    try
                                    {
                                        if (messageVal.CC.Count > 0)
                                        {
                                            strAddress = messageVal.CC.ToString();
                                            strAddress = strAddress.Replace("<", "");
                                            strAddress = strAddress.Replace(">", "");
                                            strMsgHtml = strMsgHtml + "<b>Cc : " + strAddress + "</b><br />";
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR111"); 
                                    }
                                    try
                                    {
                                        if (messageVal.Bcc.Count > 0)
                                        {
                                            strAddress = messageVal.Bcc.ToString();
                                            strAddress = strAddress.Replace("<", "");
                                            strAddress = strAddress.Replace(">", "");
                                            strMsgHtml = strMsgHtml + "<b>BCc : " + strAddress + "</b><br />";
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR112"); 
                                    }

                                    try
                                    {
                                        if (messageVal.Subject.ToString().Length > 0)
                                        {
                                            strMsgHtml = strMsgHtml + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageVal.Subject.ToString()) + "</b><br />";
                                            curSubject1 = messageVal.Subject.ToString();

                                            curSubject1 = curSubject1.Trim();
                                            curSubject1 = curSubject1.Replace(':', '_');
                                            curSubject1 = curSubject1.Replace('*', '_');
                                            curSubject1 = curSubject1.Replace('?', '_');
                                            curSubject1 = curSubject1.Replace('>', '_');
                                            curSubject1 = curSubject1.Replace('<', '_');
                                            curSubject1 = curSubject1.Replace('|', '_');
                                            curSubject1 = curSubject1.Replace('"', '_');
                                            curSubject1 = curSubject1.Replace('\\', '_');
                                            curSubject1 = curSubject1.Replace('/', '_');
                                            curSubject1 = curSubject1.Replace('\t', '_');
                                            curSubject1 = curSubject1.Replace('\n', '_');

                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR113"); 
                                    }

                                    if (AttachmentName.Length > 0)
                                    {
                                        strMsgHtml = strMsgHtml + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(AttachmentName.ToString()) + "</b><br />";
                                    }
                                    strMsgHtml = strMsgHtml + "\r\n";
                                    strMsgHtml = strMsgHtml + Encoding.UTF8.GetString(bytes);
                                    strMsgHtml = strMsgHtml + "</body></html>";
                                    try
                                    {

                                        // A DOC name that is taken gets a counter starting at 1.
                                        // For example, "Hello.doc" becomes "Hello_1.doc", then
                                        // "Hello_2.doc", until no file of that name exists.
                                        string docPathStem = fileName5.Substring(0, fileName5.Length - 4);
                                        int i3 = 1;
                                        while (System.IO.File.Exists(fileName5))
                                        {
                                            fileName5 = docPathStem + "_" + i3.ToString() + ".doc";
                                            i3++;
                                        }

                                        // The composed page is loaded from UTF-8 bytes into an
                                        // Aspose.Words Document with UTF-8 load encoding and saved
                                        // in Word DOC format.
                                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strMsgHtml));
                                        {
                                            StreamWriter writer = new StreamWriter(stream); writer.Write(strMsgHtml); writer.Flush();
                                            LoadOptions loadOptions = new LoadOptions();
                                            loadOptions.Encoding = System.Text.Encoding.UTF8;

                                            Document doc = new Document(stream, loadOptions);

                                            doc.Save(fileName5, Aspose.Words.SaveFormat.Doc);
                                        }

                                        try
                                        {
                                            // The counters shift only after the DOC save returns.
                                            // A failed save falls to the catch below and is
                                            // counted as failed instead.
                                            FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex1) { 
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR114"); 
                                        }

                                        // The intermediate HTML is removed once the DOC file has
                                        // been written.
                                        if (System.IO.File.Exists(fileName3))
                                        {
                                            System.IO.File.Delete(fileName3);
                                        }

                                    }
                                    catch (Exception ex1)
                                    {
                                        // A failed DOC save counts as failed. This branch does not
                                        // add the number to NewFailedList.
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.Thread115");
                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR116"); 
                                        }

                                    }

                                }
                                catch (Exception ex1) {
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR117"); 
                                }
                            }
                            else if (iExportType == 11) //Txtsaving Option
                            {

                                try
                                {


                                    string fileName = "";
                                    string fileName1 = "";

                                    string fileName3 = "";


                                    try
                                    {
                                        fileName = GetSavingName(messageValDest, messageVal, iCurConvertedEMailsPerFolder);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR118");
                                        fileName = iCurConvertedEMailsPerFolder.ToString();
                                    }


                                    // The TXT export repeats the DOC steps (attachment folder,
                                    // body HTML, header page) and saves the result as plain text.
                                    string  tempFileloc = strDestFilePath;
                                    fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + ".html";

                                    try
                                    {
                                        if (System.IO.Directory.Exists(tempFileloc))

                                        {
                                            tempFileloc = tempFileloc + "/" + curFolderList[iFolderIndex]  + "/Attachments";

                                            try
                                            {
                                                System.IO.Directory.CreateDirectory(tempFileloc);
                                            }
                                            catch (Exception ex1)
                                            {
                                                string resultString = String.Format("{0} exception caught", ex1);
                                                Log.WriteErrorLog(" " + resultString + " in VC.TPR119");
                                                tempFileloc = strDestFilePath;
                                            }
                                        }
                                        else { tempFileloc = strDestFilePath; }
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR120");
                                        tempFileloc = strDestFilePath;
                                    }





                                    if (System.IO.File.Exists(fileName1)) { fileName1 = ""; fileName1 = strDestFilePath + "/" + curFolderList[iFolderIndex] + "/" + fileName + "_" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }

                                    try
                                    {
                                        if (fileName1.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName1;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName1 = truncatedPath;
                                            fileName1 = fileName1 + ".html";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName1))
                                            {
                                                fileName1 = truncatedPath + "_" + i3.ToString() + ".html";
                                                i3++;
                                            }
                                        }
                                        System.IO.File.Create(fileName1).Close();
                                    }
                                    catch (Exception ex1) {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR121"); 
                                    }

                                    if (System.IO.File.Exists(fileName1))
                                    {
                                        try
                                        {
                                            System.IO.File.Delete(fileName1);
                                        }
                                        catch (Exception ex1)
                                        {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR122");
                                            fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".html";
                                        }
                                    }
                                    else { fileName1 = strDestFilePath + "/" + iCurConvertedEMailsPerFolder.ToString() + ".html"; }


                                    fileName3 = fileName1;


                                    try
                                    {
                                        messageVal.BodyEncoding = System.Text.Encoding.UTF8;
                                        // A failed HTML save is counted but does not stop the
                                        // branch; reading the file below may throw into the outer
                                        // catch.
                                        messageVal.Save(fileName3, Aspose.Email.SaveOptions.DefaultHtml);
                                    }
                                    catch (Exception ex1)
                                    {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR123");

                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR124"); 
                                        }

                                    }



                                    int k = fileName3.Length;

                                    string fileName7 = "";
                                    try
                                    {
                                        // ".html" minus four characters plus "txt" gives ".txt".
                                        // For example, "Hello.html" becomes "Hello.txt". Names
                                        // over 250 characters are cut from the HTML path and
                                        // numbered.
                                        fileName7 = fileName3.Substring(0, k - 4);
                                        fileName7 = fileName7 + "txt";
                                        if (fileName7.Length > 250)
                                        {
                                            string truncatedPath = "";
                                            truncatedPath = fileName3;
                                            truncatedPath = truncatedPath.Remove(250, truncatedPath.Length - 250);
                                            fileName7 = truncatedPath;
                                            fileName7 = fileName7 + ".txt";
                                            int i3 = 0;
                                            while (System.IO.File.Exists(fileName7))
                                            {
                                                fileName7 = truncatedPath + "_" + i3.ToString() + ".txt";
                                                i3++;
                                            }
                                        }

                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.Thread125"); 
                                    }

                                    // The body HTML bytes are read back and placed after the
                                    // header block, as in the other page-based exports.
                                    byte[] bytes = System.IO.File.ReadAllBytes(fileName3);


                                    Aspose.Email.Mapi.MapiMessage mapiMessage = null;
                                    try
                                    {
                                        mapiMessage = Aspose.Email.Mapi.MapiMessage.FromMailMessage(messageVal, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR126"); 
                                    }
                                    string messageReceivedTime = string.Empty;

                                    try
                                    {
                                        messageReceivedTime = messageVal.Date.ToString();
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR127"); 
                                    }
                                    string ccAddresses = string.Empty;
                                    try
                                    {
                                        if (messageVal.CC.Count > 0)
                                        { ccAddresses = messageVal.CC.ToString(); }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR128"); 
                                    }
                                    string AttachmentName = string.Empty;

                                    try
                                    {
                                        // Attachments are saved and listed as in the HTML export,
                                        // so the text file's header names them and the files sit
                                        // in the attachment folder.
                                        foreach (Aspose.Email.Mapi.MapiAttachment attachment in mapiMessage.Attachments)
                                        {
                                            string fName = string.Empty;
                                            if (attachment.LongFileName != null)
                                            {
                                                fName = attachment.LongFileName;
                                            }
                                            else if (attachment.DisplayName != null)
                                            {
                                                fName = attachment.DisplayName;
                                            }
                                            else if (attachment.FileName != null)
                                            {
                                                fName = attachment.FileName;
                                            }
                                            if (fName.Length > 0)
                                            {
                                                AttachmentName = AttachmentName + fName;
                                                AttachmentName = AttachmentName + ";";
                                            }
                                            fName = fName.Trim();
                                            fName = fName.Replace(':', '_');
                                            fName = fName.Replace('*', '_');
                                            fName = fName.Replace('?', '_');
                                            fName = fName.Replace('>', '_');
                                            fName = fName.Replace('<', '_');
                                            fName = fName.Replace('|', '_');
                                            fName = fName.Replace('"', '_');
                                            fName = fName.Replace('\\', '_');
                                            fName = fName.Replace('/', '_');
                                            fName = fName.Replace('\t', '_');
                                            fName = fName.Replace('\n', '_');

                                            string attachmentPath = tempFileloc + "/" + fName;
                                            attachment.Save(attachmentPath);
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR129"); 
                                    }

                                    string strMsgHtml = string.Empty;
                                    string curSubject1 = string.Empty;
                                    string strAddress = string.Empty;
                                    string charset = string.Empty;
                                    string curMsgBody = string.Empty;
                                    try
                                    {
                                        charset = "utf-8";
                                    }
                                    catch (Exception ex1) {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR130"); 
                                    }

                                    // The same header markup is built even for text output; the
                                    // conversion below turns the page into plain text.
                                    strMsgHtml = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charset + "\"></head><body>";

                                    try
                                    {
                                        if (messageValDest.DeliveryTime.ToString().Length > 0)
                                        { strMsgHtml = strMsgHtml + "<b>Date : " + messageValDest.DeliveryTime.ToString() + "</b><br />"; }
                                        else if (messageVal.Date.ToString().Length > 0)
                                        { strMsgHtml = strMsgHtml + "<b>Date : " + messageVal.Date.ToString() + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR131"); 
                                    }
                                    try
                                    {
                                        if (messageVal.From.ToString().Length > 0)
                                        { strAddress = messageVal.From.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>From : " + strAddress + "</b><br />"; }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR132"); }
                                    try
                                    {
                                        if (messageVal.To.ToString().Length > 0)
                                        { strAddress = messageVal.To.ToString(); strAddress = strAddress.Replace("<", ""); strAddress = strAddress.Replace(">", ""); strMsgHtml = strMsgHtml + "<b>To : " + strAddress + "</b><br />"; }
                                    }
                                    catch (Exception ex1) {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR133"); }
                                    try
                                    {
                                        if (messageVal.CC.Count > 0)
                                        {
                                            strAddress = messageVal.CC.ToString();
                                            strAddress = strAddress.Replace("<", "");
                                            strAddress = strAddress.Replace(">", "");
                                            strMsgHtml = strMsgHtml + "<b>Cc : " + strAddress + "</b><br />";
                                        }
                                    }
                                    catch (Exception ex1) { 
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR134"); 
                                    }
                                    try
                                    {
                                        if (messageVal.Bcc.Count > 0)
                                        {
                                            strAddress = messageVal.Bcc.ToString();
                                            strAddress = strAddress.Replace("<", "");
                                            strAddress = strAddress.Replace(">", "");
                                            strMsgHtml = strMsgHtml + "<b>BCc : " + strAddress + "</b><br />";
                                        }
                                    }
                                    catch (Exception ex1) {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR135"); 
                                    }

                                    try
                                    {
                                        if (messageVal.Subject.ToString().Length > 0)
                                        {
                                            strMsgHtml = strMsgHtml + "<b>Subject : " + System.Net.WebUtility.HtmlEncode(messageVal.Subject.ToString()) + "</b><br />";
                                            curSubject1 = messageVal.Subject.ToString();

                                            curSubject1 = curSubject1.Trim();
                                            curSubject1 = curSubject1.Replace(':', '_');
                                            curSubject1 = curSubject1.Replace('*', '_');
                                            curSubject1 = curSubject1.Replace('?', '_');
                                            curSubject1 = curSubject1.Replace('>', '_');
                                            curSubject1 = curSubject1.Replace('<', '_');
                                            curSubject1 = curSubject1.Replace('|', '_');
                                            curSubject1 = curSubject1.Replace('"', '_');
                                            curSubject1 = curSubject1.Replace('\\', '_');
                                            curSubject1 = curSubject1.Replace('/', '_');
                                            curSubject1 = curSubject1.Replace('\t', '_');
                                            curSubject1 = curSubject1.Replace('\n', '_');

                                        }
                                    }
                                    catch (Exception ex1) {
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR136"); 
                                    }

                                    if (AttachmentName.Length > 0)
                                    {
                                        strMsgHtml = strMsgHtml + "<b>Attachment : " + System.Net.WebUtility.HtmlEncode(AttachmentName.ToString()) + "</b><br />";
                                    }
                                    strMsgHtml = strMsgHtml + "\r\n";
                                    strMsgHtml = strMsgHtml + Encoding.UTF8.GetString(bytes);
                                    strMsgHtml = strMsgHtml + "</body></html>";
                                    try
                                    {

                                        // A taken TXT name gets "_1", "_2" and so on. For example,
                                        // "Hello.txt" becomes "Hello_1.txt" while "Hello.txt"
                                        // exists.
                                        string txtPathStem = fileName7.Substring(0, fileName7.Length - 4);
                                        int i3 = 1;
                                        while (System.IO.File.Exists(fileName7))
                                        {
                                            fileName7 = txtPathStem + "_" + i3.ToString() + ".txt";
                                            i3++;
                                        }


                                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(strMsgHtml));
                                        {
                                            StreamWriter writer = new StreamWriter(stream); writer.Write(strMsgHtml); writer.Flush();
                                            LoadOptions loadOptions = new LoadOptions();
                                            loadOptions.Encoding = System.Text.Encoding.UTF8;

                                            Document doc = new Document(stream, loadOptions);


                                            // Aspose.Words loads the composed page and saves it in
                                            // its plain-text format, giving the header lines
                                            // followed by the body text.
                                            doc.Save(fileName7, Aspose.Words.SaveFormat.Text);
                                        }

                                        try
                                        {
                                            // Success moves one count from failed to converted,
                                            // and the intermediate HTML is then deleted.
                                            FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex1) {
                                            string resultString = String.Format("{0} exception caught", ex1);
                                            Log.WriteErrorLog(" " + resultString + " in VC.TPR137");
                                        }

                                        if (System.IO.File.Exists(fileName3))
                                        {
                                            System.IO.File.Delete(fileName3);
                                        }
                                    }
                                    catch (Exception ex1)
                                    {
                                        // A failed text save counts as failed, without adding the
                                        // number to NewFailedList.
                                        string resultString = String.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + resultString + " in VC.TPR138");
                                        try
                                        {
                                            FailedEMailsPerFolderCountList[iFolderIndex]++;
                                            iTotFailedEmailsCount++;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception ex2)
                                        {
                                            string resultString2 = String.Format("{0} exception caught", ex2);
                                            Log.WriteErrorLog(" " + resultString2 + " in VC.TPR139"); 
                                        }

                                    }

                                }
                                catch (Exception ex1) { 
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR140"); 
                                }
                            }
                            else if (iExportType == 9) //MS-Outlook (OLM) Export
                            {
                                try
                                {
                                    // OLM files are named from iMsgFileNo with a fixed
                                    // "message_0000" prefix. For example, iMsgFileNo 12 gives
                                    // "message_000012.xml" in the folder's OLM directory.
                                    string fileName = inputListFinOLMFolderInfo[iFolderIndex] + "/" + "message_0000" + iMsgFileNo.ToString() + ".xml";
                                    // CreateXMLFile receives both message copies, the target file
                                    // and the folder path. The counters shift only if it returns
                                    // without throwing.
                                    CreateXMLFile(messageVal, messageValDest, fileName, inputListFinOLMFolderInfo[iFolderIndex]);
                                    try
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]--; iTotFailedEmailsCount--; ConvertedEMailsPerFolderCountList[iFolderIndex]++; iTotConvertedEmailsCount++;
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception ex1) {string resultString = String.Format("{0} exception caught", ex1); Log.WriteErrorLog(" " + resultString + " in VC.TPR141"); }

                                }
                                catch (Exception ex1) { 
                                    // A failed XML write is only logged. The message keeps its
                                    // failed count and is not added to NewFailedList.
                                    string resultString = String.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + resultString + " in VC.TPR142"); }
                            }

                            try
                            {
                                // After any branch that did not continue, the partial bar is
                                // recomputed from the folder's converted count. For example,
                                // ProgressValue 20, iFolderIndex 0, 4 of 8 converted gives 0 +
                                // 4×(20/8) = 10.
                                IntermediateProgress = iFolderIndex * ProgressValue + ConvertedEMailsPerFolderCountList[iFolderIndex] * (ProgressValue / TotEMailsPerFolderCountList[iFolderIndex]);

                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateIntermediateProgressBar();
                                });
                            }
                            catch (Exception ex1)
                            {
                                string resultString = String.Format("{0} exception caught", ex1);
                                Log.WriteErrorLog(" " + resultString + " in VC.TPR94-01");
                            }

                            // StopFlag is checked again after each saved message, so a stop
                            // request or SkipFile ends the pass before the next number.
                            if (StopFlag)
                            { return; }

                        }
                        catch (Exception ex1) { 
                            // Any error escaping a branch lands here. The number is kept in
                            // NewFailedList, but the counters are not changed.
                            string resultString = String.Format("{0} exception caught", ex1);
                            Log.WriteErrorLog(" " + resultString + " in VC.TPR95");
                            NewFailedList.Add(iMsgNo); }

                        // Advanced only for messages that passed the filter and reached the end of
                        // the branch without continue. The OLM XML numbering therefore skips
                        // filtered and continued messages.
                        iMsgFileNo++;
                    }

                }
                catch
                {
                    try
                    {
                        // Last-resort handling for errors outside the export branches, such as
                        // converting the download or reading header fields. The default line
                        // reports iTotalMessages.
                        string logLine = "Mail not converted number : " + iTotalMessages.ToString();

                        // Once curSubjectEncode has been filled, the line names the message number
                        // and its "Subject_From_Date" text instead of the total.
                        if (curSubjectEncode.Length > 0)
                        {
                            logLine = "Previous Mail converted number(Mail Subject_From_Date): " + curSubject.ToString() + "(" + curSubjectEncode + ")";
                        }
                        Log.WriteErrorLog(" " + logLine + " in VC.ThreadPR20");
                    }
                    catch (Exception ex1)
                    {

                        string resultString = String.Format("{0} exception caught", ex1);
                        Log.WriteErrorLog(" " + resultString + " in VC.ThreadPR21");
                    }
                    // Every message reaching this catch is kept for another pass, whatever step
                    // failed.
                    NewFailedList.Add(iMsgNo);
                }


            }

        }

    }
}
