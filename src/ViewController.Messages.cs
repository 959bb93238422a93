/*
 * Export-side helpers of the view controller. They finish an export run, filter messages, turn a
 * message into a CSV row or a file name, read and write the encrypted product config file, and
 * feed IMAP messages into PST folders on the thread pool. Shared fields are set elsewhere in the
 * partial class and read here, such as iExportType, the filter flags and texts, SelectedNamingCon,
 * the per-folder count lists and the IMAP clients. MainThreadCompleteProc ends a run: it finishes
 * OLM packaging and logs totals, then posts the status update and the completion handler to the
 * main thread. Config entries are stored one encrypted entry per line, so readers decrypt and test
 * each line in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using AppKit;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Pst;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Closes an export run in order: it marks completion, optionally packs the OLM archive,
        /// writes the summary to the log, then queues the UI refresh and the completion handler.
        /// Each step has its own try/catch, so a logging failure does not stop later steps. Only an
        /// OLM creation failure ends the method early.
        /// </summary>
        public void MainThreadCompleteProc()
        {
            // Set first, before any step that can return early or throw.
            MainThreadCompleteFlag = 1;
            ShowXButton();

            // Type 9 calls CreateOLMFile with the destination folder and a timestamped .olm path
            // inside it, then removes the Local subfolder of that destination.
            if (iExportType == 9)
            {
                try
                {
                    // hh is the 12-hour hour with no AM/PM marker, so 14:05 and 02:05 on the same
                    // day both end in "02-05". Names are distinct only to the minute.
                    string strTimeNow = System.DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                    string strOLMFileName = "Outlook for Mac Archive_" + strTimeNow + ".olm";
                    string strOLMPath = strDestFilePath + "/" + strOLMFileName;
                    // On failure the catch posts the error completion handler and returns. The
                    // summary lines and the normal OnExportComplete below then do not run.
                    CreateOLMFile(strDestFilePath, strOLMPath);
                }
                catch (Exception ex)
                {
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in VC.MTCP01");
                    BeginInvokeOnMainThread(() =>
                    {
                        OnExportCompleteInCaseOfError();
                    });
                    return;
                }

                try
                {
                    // Removes the Local folder recursively once the .olm has been created. A
                    // failure here is only logged, so the summary below still runs.
                    Directory.Delete(strDestFilePath + "/" + "Local", true);
                }
                catch (Exception ex)
                {
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in VC.MTCP02");
                }
            }

            try
            {
                // For these export types the logged destination is prefixed with IMAPEmailDest and
                // a slash.
                if (iExportType == 13 || iExportType == 14 || iExportType == 15 || iExportType == 16 || iExportType == 17 || iExportType == 18 || iExportType == 19 || iExportType == 23)
                {
                    Log.WriteLog("Destination Path : " + IMAPEmailDest + "/" + strDestFilePath);
                }
                else
                {
                    Log.WriteLog("Destination Path : " + strDestFilePath);
                }
                Log.WriteLog("\n");
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.MTCP03");
            }

            int iTotFoldersProcessed = 0;
            try {
                // Processed folders are the selected folders minus the skipped ones. With 10
                // entries in inputListFin and 3 skipped this gives 7, logged as "7/10". If the
                // subtraction throws, the value stays 0.
                iTotFoldersProcessed = inputListFin.Count - iTotFoldersSkippedCount;
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.MTCP04");
            }

            try
            {
                Log.WriteLog("Total Folders Processed :" + iTotFoldersProcessed.ToString() + "/" + inputListFin.Count.ToString());
                Log.WriteLog("Total Folders Skipped :" + iTotFoldersSkippedCount.ToString());
                Log.WriteLog("Total Messages Converted : " + iTotConvertedEmailsCount.ToString());
                Log.WriteLog("Total Messages Failed : " + iTotFailedEmailsCount.ToString());
                Log.WriteLog("\n");
                // When StopFlag is set the run is logged as aborted. The totals above still show
                // the counts reached up to that point.
                if (StopFlag)
                {
                    Log.WriteLog("Conversion aborted.");
                }
                else
                {
                    Log.WriteLog("Conversion completed successfully");
                }
                Log.WriteLog("----------------------------------------------");
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.MTCP05");
            }

            try
            {
                // Both callbacks are posted in this order, so the status is refreshed with the
                // final counts before OnExportComplete runs.
                BeginInvokeOnMainThread(() =>
                {
                    UpdateExportStatus();
                });
                BeginInvokeOnMainThread(() =>
                {
                    OnExportComplete();
                });
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.MTCP06");
            }
        }
        /// <summary>
        /// Decides whether a message passes the enabled filters, combining them with logical AND.
        /// Each enabled filter adds one to SelectedItemCount, and one to MatchedItemCount if it
        /// matches. The message passes when no filter is enabled or when both counts are equal. A
        /// filter that throws, such as a null field reaching Length, has been counted as selected
        /// but not matched, so it rejects the message.
        /// </summary>
        public bool CheckMessageSave(string strFromMailMessage, string strToMailMessage, string strSubMailMessage, DateTime dtTimeMailMessage)
        {
            string strSubjectToSave = strSubMailMessage;
            string strFromToSave = string.Empty;
            try
            {
                strFromToSave = strFromMailMessage;
            }
            catch { }
            string strToToSave = string.Empty;
            try
            {
                strToToSave = strToMailMessage;
            }
            catch { }
            DateTime dtDeliveryTimeToSave = dtTimeMailMessage;

            if (dtTimeMailMessage.ToString() != "01-01-0001 00:00:00")
            {
                dtDeliveryTimeToSave = dtTimeMailMessage;
            }
            else
            {
                dtDeliveryTimeToSave = dtTimeMailMessage;
            }

            int SelectedItemCount = 0;
            int MatchedItemCount = 0;
            try
            {
                // The subject is trimmed and has file-name characters replaced by '_' before
                // matching, so the match runs against that altered text. Subject "Re: Invoice"
                // becomes "Re_ Invoice", which contains filter "invoice" but not filter "Re:".
                if (bSubjectFilter == true)
                {
                    SelectedItemCount++;

                    if (strSubjectToSave.Length > 0)
                    {
                        strSubjectToSave = strSubjectToSave.Trim();
                        strSubjectToSave = strSubjectToSave.Replace(':', '_');
                        strSubjectToSave = strSubjectToSave.Replace('*', '_');
                        strSubjectToSave = strSubjectToSave.Replace('?', '_');
                        strSubjectToSave = strSubjectToSave.Replace('>', '_');
                        strSubjectToSave = strSubjectToSave.Replace('<', '_');
                        strSubjectToSave = strSubjectToSave.Replace('|', '_');
                        strSubjectToSave = strSubjectToSave.Replace('\"', '_');
                        strSubjectToSave = strSubjectToSave.Replace('\\', '_');
                        strSubjectToSave = strSubjectToSave.Replace('/', '_');
                        strSubjectToSave = strSubjectToSave.Replace('\t', '_');
                        strSubjectToSave = strSubjectToSave.Replace('\n', '_');
                    }
                    string strSubjectToMatch = strSubjectFilter;

                    // Case-insensitive substring test via ToLower and IndexOf. An empty subject or
                    // an empty filter text never matches, so enabling the filter with no text
                    // rejects every message.
                    if (((strSubjectToSave.Length > 0) && (strSubjectToMatch.Length > 0)) && (strSubjectToSave.ToLower().IndexOf(strSubjectToMatch.ToLower(), 0) != -1))
                    {
                        MatchedItemCount++;
                    }
                }
            }
            catch { }

            try
            {
                // Same rule as the subject filter, applied to the sender text passed in. A filter
                // text containing '<' or '>' cannot match, because those characters are already
                // '_' in the sender string.
                if (bFromFilter == true)
                {
                    SelectedItemCount++;

                    if (strFromToSave.Length > 0)
                    {
                        strFromToSave = strFromToSave.Trim();
                        strFromToSave = strFromToSave.Replace(':', '_');
                        strFromToSave = strFromToSave.Replace('*', '_');
                        strFromToSave = strFromToSave.Replace('?', '_');
                        strFromToSave = strFromToSave.Replace('>', '_');
                        strFromToSave = strFromToSave.Replace('<', '_');
                        strFromToSave = strFromToSave.Replace('|', '_');
                        strFromToSave = strFromToSave.Replace('\"', '_');
                        strFromToSave = strFromToSave.Replace('\\', '_');
                        strFromToSave = strFromToSave.Replace('/', '_');
                        strFromToSave = strFromToSave.Replace('\t', '_');
                        strFromToSave = strFromToSave.Replace('\n', '_');
                    }
                    string strFromToMatch = strFromFilter;

                    if (((strFromToSave.Length > 0) && (strFromToMatch.Length > 0)) && (strFromToSave.ToLower().IndexOf(strFromToMatch.ToLower(), 0) != -1))
                    {
                        MatchedItemCount++;
                    }
                }
            }
            catch { }

            try
            {
                // Same cleaning and matching rule again, for the recipient text.
                if (bToFilter == true)
                {
                    SelectedItemCount++;

                    if (strToToSave.Length > 0)
                    {
                        strToToSave = strToToSave.Trim();
                        strToToSave = strToToSave.Replace(':', '_');
                        strToToSave = strToToSave.Replace('*', '_');
                        strToToSave = strToToSave.Replace('?', '_');
                        strToToSave = strToToSave.Replace('>', '_');
                        strToToSave = strToToSave.Replace('<', '_');
                        strToToSave = strToToSave.Replace('|', '_');
                        strToToSave = strToToSave.Replace('\"', '_');
                        strToToSave = strToToSave.Replace('\\', '_');
                        strToToSave = strToToSave.Replace('/', '_');
                        strToToSave = strToToSave.Replace('\t', '_');
                        strToToSave = strToToSave.Replace('\n', '_');
                    }

                    string strToToMatch = strToFilter;
                    if (((strToToSave.Length > 0) && (strToToMatch.Length > 0)) && (strToToSave.ToLower().IndexOf(strToToMatch.ToLower(), 0) != -1))
                    {
                        MatchedItemCount++;
                    }
                }
            }
            catch { }

            try
            {
                // Compares calendar days only, dropping the time of day. Compare must be >= 0
                // against the start day and < 0 against the end day, so the start is inclusive and
                // the end exclusive. A message on the end day is rejected, and with start and end
                // on the same day nothing passes.
                if (bDateRangeFilter == true)
                {
                    SelectedItemCount++;

                    System.DateTime DayDateTimePicker1 = new DateTime(dtStartDate.Year, dtStartDate.Month, dtStartDate.Day);
                    System.DateTime DayDateTimeMessage = new DateTime(dtDeliveryTimeToSave.Year, dtDeliveryTimeToSave.Month, dtDeliveryTimeToSave.Day);
                    if ((System.DateTime.Compare(DayDateTimeMessage, DayDateTimePicker1)) >= 0)
                    {
                        System.DateTime DayDateTimePicker2 = new DateTime(dtEndDate.Year, dtEndDate.Month, dtEndDate.Day);
                        if ((System.DateTime.Compare(DayDateTimeMessage, DayDateTimePicker2)) < 0)
                        {
                            MatchedItemCount++;
                        }
                    }
                }
            }
            catch { }

            // With no filter enabled the method returns true for every message.
            if (SelectedItemCount == 0)
            {
                return true;
            }
            else if ((MatchedItemCount > 0) && (MatchedItemCount == SelectedItemCount))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one CSV record from a message's MAPI form. Its fields are delivery time, subject,
        /// body, sender address, To, Cc, attachment names and, when attachments were named, the
        /// folder path. Each field is quoted and followed by a comma, the last one included, and no
        /// line ending is added. A field that throws is written as an empty quoted field, so later
        /// columns keep their place. Attachments are also saved as files into strFolderPath while
        /// the record is built.
        /// </summary>
        public string GetCSVStringFromEmail(MapiMessage mapiMessageObj, MailMessage mailMessageObj, string strFolderPath)
        {
            string strMessageCSVRecord = string.Empty;

            try
            {
                char cDQT = '"';
                char cDelimiter = ',';

                try
                {
                    DateTime DeliveryTimeMAPI = mapiMessageObj.DeliveryTime;
                    // DateTime.ToString() uses the current culture, so the text of this column
                    // depends on the system locale.
                    strMessageCSVRecord += cDQT + DeliveryTimeMAPI.ToString() + cDQT + cDelimiter;
                }
                catch { strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter; }

                try
                {
                    // Embedded quotes are doubled, which is how CSV escapes them inside a quoted
                    // field. A null subject throws and yields an empty field.
                    strMessageCSVRecord += cDQT + mapiMessageObj.Subject.Replace("\"", "\"\"") + cDQT + cDelimiter;
                }
                catch { strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter; }

                try
                {
                    string strBodyToSave = mapiMessageObj.Body;
                    // Body quotes are removed rather than doubled, and the text is cut to its
                    // first 32500 characters. A 40000-character body keeps characters 0 to 32499.
                    strBodyToSave = strBodyToSave.Replace("\"", "");
                    if (strBodyToSave.Length > 32500)
                    {
                        strBodyToSave = strBodyToSave.Remove(32500);
                    }
                    strMessageCSVRecord += cDQT + strBodyToSave + cDQT + cDelimiter;
                }
                catch { strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter; }

                try
                {
                    string strFromToSave = mapiMessageObj.SenderEmailAddress;
                    // Quotes are dropped and commas become semicolons. An address list "a@x, b@y"
                    // is written as "a@x; b@y".
                    strFromToSave = strFromToSave.Replace("\"", "");
                    strFromToSave = strFromToSave.Replace(",", ";");
                    strMessageCSVRecord += cDQT + strFromToSave + cDQT + cDelimiter;
                }
                catch { strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter; }

                try
                {
                    string strToToSave = mapiMessageObj.DisplayTo;
                    strToToSave = strToToSave.Replace("\"", "");
                    strToToSave = strToToSave.Replace(",", ";");
                    strMessageCSVRecord += cDQT + strToToSave + cDQT + cDelimiter;
                }
                catch { strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter; }

                try
                {
                    string strCCToSave = mapiMessageObj.DisplayCc;
                    strCCToSave = strCCToSave.Replace("\"", "");
                    strCCToSave = strCCToSave.Replace(",", ";");
                    strMessageCSVRecord += cDQT + strCCToSave + cDQT + cDelimiter;
                }
                catch { strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter; }


                string strAttachments = string.Empty;
                try
                {
                    // Each attachment adds its name followed by "; " to the list column. With two
                    // attachments the column reads "a.pdf; b.png; ".
                    foreach (MapiAttachment mapiAttachmentObj in mapiMessageObj.Attachments)
                    {
                        string attachmentFileName = string.Empty;
                        // The name is taken from LongFileName, then DisplayName, then FileName.
                        // When all three are null the name stays empty, and the attachment is
                        // neither listed nor saved.
                        if (mapiAttachmentObj.LongFileName != null)
                        {
                            attachmentFileName = mapiAttachmentObj.LongFileName;
                        }
                        else if (mapiAttachmentObj.DisplayName != null)
                        {
                            attachmentFileName = mapiAttachmentObj.DisplayName;
                        }
                        else if (mapiAttachmentObj.FileName != null)
                        {
                            attachmentFileName = mapiAttachmentObj.FileName;
                        }

                        if (attachmentFileName.Length > 0)
                        {
                            // The listed name is the original one. Only the name used for saving
                            // is trimmed and has file-name characters replaced by '_'.
                            strAttachments += attachmentFileName;
                            strAttachments += "; ";

                            try
                            {
                                attachmentFileName = attachmentFileName.Trim();
                                attachmentFileName = attachmentFileName.Replace(':', '_');
                                attachmentFileName = attachmentFileName.Replace('*', '_');
                                attachmentFileName = attachmentFileName.Replace('?', '_');
                                attachmentFileName = attachmentFileName.Replace('>', '_');
                                attachmentFileName = attachmentFileName.Replace('<', '_');
                                attachmentFileName = attachmentFileName.Replace('|', '_');
                                attachmentFileName = attachmentFileName.Replace('\"', '_');
                                attachmentFileName = attachmentFileName.Replace('\\', '_');
                                attachmentFileName = attachmentFileName.Replace('/', '_');
                                attachmentFileName = attachmentFileName.Replace('\t', '_');
                                attachmentFileName = attachmentFileName.Replace('\n', '_');
                                string attachmentSavingFullLocation = strFolderPath + "/" + attachmentFileName;
                                // Saves into strFolderPath under the cleaned name, so two
                                // attachments whose cleaned names are equal resolve to the same
                                // path. A save failure is logged and the loop goes on with the
                                // next attachment, while the name stays in the list.
                                mapiAttachmentObj.Save(attachmentSavingFullLocation);
                            }
                            catch (Exception ex)
                            {
                                string ExceptionInfo = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + ExceptionInfo + " in ThreadRunFunc60 func");
                            }
                        }
                    }
                    strMessageCSVRecord += cDQT + strAttachments.Replace("\"", "\"\"") + cDQT + cDelimiter;
                }
                catch (Exception ex)
                {
                    // An exception from the loop itself replaces the whole list with an empty
                    // field. Attachments saved before the failure stay on disk.
                    strMessageCSVRecord += cDQT.ToString() + cDQT + cDelimiter;
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in ThreadRunFunc61 func");
                }

                try
                {
                    // The folder column is appended only when some attachment was named. A record
                    // without attachments therefore has one field fewer than one with them.
                    if (strAttachments.Length > 0)
                    {
                        strMessageCSVRecord += cDQT + strFolderPath + cDQT + cDelimiter;
                    }
                }
                catch (Exception ex)
                {
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in ThreadRunFunc62 func");
                }
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in ThreadRunFunc63 func");
            }
            return strMessageCSVRecord;
        }

        /// <summary>
        /// Builds a file name, without extension, for a saved message. SelectedNamingCon chooses
        /// the layout from the cleaned subject and sender and the zero-padded date and time parts.
        /// A SelectedNamingCon outside 0 to 9 returns an empty string. iFileNo is used only by
        /// layout 9.
        /// </summary>
        public string GetSavingName(MapiMessage mapiMessage, MailMessage mailMessage, int iFileNo)
        {
            string strMessageFileName = string.Empty;

            string strSubjectPart = string.Empty;
            string strFromPart = string.Empty;
            string strDay = string.Empty;
            string strMonth = string.Empty;
            string strYear = string.Empty;
            string strHour = string.Empty;
            string strMin = string.Empty;
            string strSec = string.Empty;

            try
            {
                // A null Subject throws here; the catch logs it and the subject part stays empty.
                // Layouts that start with the subject then start with "_".
                if (mailMessage.Subject.ToString().Length > 0)
                {
                    strSubjectPart = mailMessage.Subject.ToString();
                    strSubjectPart = strSubjectPart.Trim();
                    // Every name part built here gets the same replacements, each by '_': colon,
                    // asterisk, question mark, angle brackets, pipe, double quote, both slashes,
                    // tab and newline.
                    strSubjectPart = strSubjectPart.Replace(':', '_');
                    strSubjectPart = strSubjectPart.Replace('*', '_');
                    strSubjectPart = strSubjectPart.Replace('?', '_');
                    strSubjectPart = strSubjectPart.Replace('>', '_');
                    strSubjectPart = strSubjectPart.Replace('<', '_');
                    strSubjectPart = strSubjectPart.Replace('|', '_');
                    strSubjectPart = strSubjectPart.Replace('\"', '_');
                    strSubjectPart = strSubjectPart.Replace('\\', '_');
                    strSubjectPart = strSubjectPart.Replace('/', '_');
                    strSubjectPart = strSubjectPart.Replace('\t', '_');
                    strSubjectPart = strSubjectPart.Replace('\n', '_');
                }
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in GetSavingName01 func");
            }

            try
            {
                // From is turned into text with ToString(), so this part holds whatever text that
                // gives for the sender, cleaned like the subject.
                if (mailMessage.From.ToString().Length > 0)
                {
                    strFromPart = mailMessage.From.ToString();
                    strFromPart = strFromPart.Trim();
                    strFromPart = strFromPart.Replace(':', '_');
                    strFromPart = strFromPart.Replace('*', '_');
                    strFromPart = strFromPart.Replace('?', '_');
                    strFromPart = strFromPart.Replace('>', '_');
                    strFromPart = strFromPart.Replace('<', '_');
                    strFromPart = strFromPart.Replace('|', '_');
                    strFromPart = strFromPart.Replace('\"', '_');
                    strFromPart = strFromPart.Replace('\\', '_');
                    strFromPart = strFromPart.Replace('/', '_');
                    strFromPart = strFromPart.Replace('\t', '_');
                    strFromPart = strFromPart.Replace('\n', '_');
                }
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in GetSavingName02 func");
            }

            try
            {
                // Each part is padded to two digits, and the year to four. Day 7 gives "07" and
                // year 987 gives "0987".
                strDay = mapiMessage.DeliveryTime.Day.ToString();
                if (strDay.Length == 1) { strDay = strDay.Insert(0, "0"); }

                strMonth = mapiMessage.DeliveryTime.Month.ToString();
                if (strMonth.Length == 1) { strMonth = strMonth.Insert(0, "0"); }

                strYear = mapiMessage.DeliveryTime.Year.ToString();
                if (strYear.Length == 1) { strYear = strYear.Insert(0, "000"); }
                else if (strYear.Length == 2) { strYear = strYear.Insert(0, "00"); }
                else if (strYear.Length == 3) { strYear = strYear.Insert(0, "0"); }

                strHour = mapiMessage.DeliveryTime.Hour.ToString();
                if (strHour.Length == 1) { strHour = strHour.Insert(0, "0"); }

                strMin = mapiMessage.DeliveryTime.Minute.ToString();
                if (strMin.Length == 1) { strMin = strMin.Insert(0, "0"); }

                strSec = mapiMessage.DeliveryTime.Second.ToString();
                if (strSec.Length == 1) { strSec = strSec.Insert(0, "0"); }
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                // If reading the MAPI delivery time throws, for example with a null mapiMessage,
                // all six parts come from MailMessage.Date instead. They get the same widths
                // through format strings.
                strDay = mailMessage.Date.Day.ToString("00");

                strMonth = mailMessage.Date.Month.ToString("00");
                strYear = mailMessage.Date.Year.ToString("0000");
                strHour = mailMessage.Date.Hour.ToString("00");
                strMin = mailMessage.Date.Minute.ToString("00");
                strSec = mailMessage.Date.Second.ToString("00");
                Log.WriteErrorLog(" " + ExceptionInfo + " in GetSavingName03 func");
            }

            if (SelectedNamingCon == 0)
            {
                // Layout 0 is subject, then day-month-year joined by '-'.
                strMessageFileName = strSubjectPart + "_" + strDay + "-" + strMonth + "-" + strYear;
            }
            // From - Subject - Date (year first)
            else if (SelectedNamingCon == 1)
            {
                strMessageFileName = strFromPart + "_" + strSubjectPart + "_" + strYear + "-" + strMonth + "-" + strDay;
            }
            // From - Subject - Date
            else if (SelectedNamingCon == 2)
            {
                strMessageFileName = strFromPart + "_" + strSubjectPart + "_" + strDay + "-" + strMonth + "-" + strYear;
            }
            // Date - From - Subject
            else if (SelectedNamingCon == 3)
            {
                strMessageFileName = strDay + "-" + strMonth + "-" + strYear + "_" + strFromPart + "_" + strSubjectPart;
            }
            // Date - time - From - Subject
            else if (SelectedNamingCon == 4)
            {
                // Layout 4 puts a space between date and time and separates hour, minute and
                // second with '_'. Time 09:05:07 gives "09_05_07_" before sender and subject.
                strMessageFileName = strYear + "-" + strMonth + "-" + strDay + " " + strHour + "_" + strMin + "_" + strSec + "_" + strFromPart + "_" + strSubjectPart;
            }
            // Date - time
            else if (SelectedNamingCon == 5)
            {
                // Layouts 5 and 6 join hour and minute with no separator, so 09:05 gives "0905".
                // Seconds are left out, so two messages in the same minute get the same time text.
                strMessageFileName = strYear + "-" + strMonth + "-" + strDay + "-" + strHour + strMin;
            }
            // From - Date - time
            else if (SelectedNamingCon == 6)
            {
                strMessageFileName = strFromPart + "_" + strYear + "-" + strMonth + "-" + strDay + "-" + strHour + strMin;
            }
            // Date - Subject - From
            else if (SelectedNamingCon == 7)
            {
                // Layout 7 writes the month before the day, unlike layouts 0 to 3.
                strMessageFileName = strMonth + "-" + strDay + "-" + strYear + "_" + strSubjectPart + "_" + strFromPart;
            }
            // Date - from - subject
            else if (SelectedNamingCon == 8)
            {
                strMessageFileName = strYear + "-" + strMonth + "-" + strDay + "_" + strFromPart + "_" + strSubjectPart;
            }
            // FileNumber only
            else if (SelectedNamingCon == 9)
            {
                // Layout 9 is the bare number, so names differ only when callers pass different
                // iFileNo values.
                strMessageFileName = iFileNo.ToString();
            }
            return strMessageFileName;
        }

        /// <summary>
        /// Creates the config folder if needed, then creates the named file, truncating any
        /// existing content. It writes one encrypted header line. Entries added later by
        /// AddEntryInToConfigFile go to CONFIGFILENAMEWITHPATH, one encrypted line each.
        /// </summary>
        public void CreateConfigFile(string strFileName)
        {
            try
            {
                if (Directory.Exists(CONFIGFILEPATH) == false)
                {
                    Directory.CreateDirectory(CONFIGFILEPATH);
                }

                string ConfigFileFullPath = CONFIGFILEPATH + "/" + strFileName;

                FileStream fs = new FileStream(ConfigFileFullPath, FileMode.Create, FileAccess.ReadWrite);

                StreamWriter sw = new StreamWriter(fs);
                // The header is encrypted with Constants.SECURITY_KEY, the same key
                // AddEntryInToConfigFile uses, so each line of the file is a separate encrypted
                // string.
                string strEncryptedData = Security.Encrypt(Constants.PRODUCTNAMEDIR + " config File", Constants.SECURITY_KEY);
                sw.WriteLine(strEncryptedData);

                // Closing the writer flushes its buffered text before the underlying stream is
                // closed.
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in CreateConfigFile func");
            }
        }

        /// <summary>
        /// Appends one encrypted entry as a new line. FileMode.Append creates the file if it is
        /// absent, as long as the folder exists, and a file made that way has no header line.
        /// </summary>
        public void AddEntryInToConfigFile(string strData)
        {
            try
            {
                FileStream fs = new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Append, FileAccess.Write);

                StreamWriter sw = new StreamWriter(fs);
                string strEncryptedData = Security.Encrypt(strData, Constants.SECURITY_KEY);
                sw.WriteLine(strEncryptedData);

                sw.Close();
                fs.Close();

            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in AddEntryInToConfigFile func");
            }
        }
        /// <summary>
        /// Looks up a "key then value" entry. It decrypts each line with Constants.ENC_DEC_KEY and
        /// returns the text after the first strDataToRead.Length characters of the first line
        /// containing strDataToRead. For "PType:" and a line "PType:2" the result is "2". Returns
        /// "1" when the file is missing or reading fails, and an empty string when no line matches.
        /// </summary>
        public string ReadEntryFromConfigFile(string strFileName, string strDataToRead)
        {
            string returnStrDataReadValue = "";
            try
            {
                string ConfigFileFullPath = CONFIGFILEPATH + "/" + strFileName;
                if (File.Exists(ConfigFileFullPath) == false)
                {
                    return "1";
                }
                String line;
                StreamReader sr = new StreamReader(new FileStream(ConfigFileFullPath, FileMode.Open, FileAccess.Read));
                while ((line = sr.ReadLine()) != null)
                {
                    string strDecryptedString = Security.Decrypt(line, Constants.ENC_DEC_KEY);
                    // Contains matches anywhere in the line, but the value is cut by position from
                    // its start. The result is the value only for lines that begin with the key.
                    if (strDecryptedString.Contains(strDataToRead) == true)
                    {
                        returnStrDataReadValue = strDecryptedString.Substring(strDataToRead.Length);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in RConfig");

                // A read error is shown in a modal warning before "1" is returned. RunModal blocks
                // until the user dismisses it, and as an AppKit call it belongs on the main
                // thread.
                NSAlert ErrorAlert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = "ErrorCode008: Error in reading product config file. ",
                    Icon = NSImage.ImageNamed(NSImageName.Caution)
                };

                ErrorAlert.RunModal();
                returnStrDataReadValue = "1";
            }
            return returnStrDataReadValue;
        }
        /// <summary>
        /// Returns the product type from the config file. It returns 3 when the file is missing,
        /// after a warning and after showing and enabling ActLic. It returns 1 or 2 from the first
        /// "PType:" line holding that value, 0 when no such line exists, and 1 when reading throws.
        /// </summary>
        public int CheckProductType()
        {
            try
            {
                int productType = 0;
                if (File.Exists(CONFIGFILENAMEWITHPATH) == false)
                {
                    NSAlert ErrorAlert = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        MessageText = "Product config file is missing. You have to re-activate your product.",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    ErrorAlert.RunModal();

                    ActLic.Hidden = false;
                    ActLic.Enabled = true;
                    return 3;
                }
                String line;
                StreamReader sr = new StreamReader(new FileStream(CONFIGFILENAMEWITHPATH, FileMode.Open, FileAccess.Read));
                while ((line = sr.ReadLine()) != null)
                {
                    string strDecryptedString = Security.Decrypt(line, Constants.SECURITY_KEY);
                    if (strDecryptedString.Contains("PType:") == true)
                    {
                        // Substring(6) drops the six characters of "PType:", so "PType:2" gives
                        // "2". A line with any other value is passed over and the scan continues.
                        string strPT = strDecryptedString.Substring(6);
                        if (strPT == "1")
                        {
                            productType = 1;
                            break;
                        }
                        else if (strPT == "2")
                        {
                            productType = 2;
                            break;
                        }
                    }
                }
                return productType;
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in CheckProductType func");
                return 1;
            }
        }
        /// <summary>
        /// Sets the window title from the "PType:" entry, and for the standard type also the output
        /// format list. Type "2" gets the standard title and twelve formats with PST preselected,
        /// and "3" gets the pro title. Any other result gets the demo title, including "1" for a
        /// missing or unreadable file and "" for no entry.
        /// </summary>
        public void PostActivation()
        {
            strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");

            if (strProductType == "2")
            {
                try
                {
                    SetWindowTitle(Constants.STANDARD_PRODUCTNAME);
                    // The combo is cleared before refilling, so calling this again does not
                    // duplicate entries. Each item's position is fixed by the order below.
                    Tab2Combo.RemoveAllItems();
                    Tab2Combo.AddItem("PST");
                    Tab2Combo.AddItem("EML");
                    Tab2Combo.AddItem("EMLX");
                    Tab2Combo.AddItem("MSG");
                    Tab2Combo.AddItem("MBOX");
                    Tab2Combo.AddItem("HTML");
                    Tab2Combo.AddItem("MHT");
                    Tab2Combo.AddItem("CSV");
                    Tab2Combo.AddItem("Thunderbird");
                    Tab2Combo.AddItem("OLM");
                    Tab2Combo.AddItem("DOC");
                    Tab2Combo.AddItem("TXT");
                    Tab2Combo.SelectItem(0);
                }
                catch (Exception ex)
                {
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in VC.PA01");
                }
            }
            else
            {
                try
                {
                    if(strProductType == "3")
                    {
                        SetWindowTitle(Constants.PRO_PRODUCTNAME);
                    }
                    else
                    {
                        SetWindowTitle(Constants.PRODUCTNAMEDEMO);
                    }
                }
                catch (Exception ex)
                {
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in VC.PA02");
                }
            }
        }

        /// <summary>
        /// Queues one thread-pool work item per folder in pagesListArr and returns without waiting
        /// for them. Each item fetches every message of that folder's pages from imapClient,
        /// converts it to a Unicode MAPI message and adds it to the PST folder at the same index in
        /// inputListFinPSTFolderInfo. It counts each message in ConvertedEMailsPerFolderCountList
        /// or FailedEMailsPerFolderCountList at that index. These lists must line up index by index
        /// with pagesListArr.
        /// </summary>
        public void ExportPagesToPstInThreadPool() 
        {
            int i = 0;
            while (i < pagesListArr.Count)
            {
                if (i >= pagesListArr.Count)
                {
                    i--;
                    break;
                }

                List<ImapPageInfo> singleFolderPageInfoList = pagesListArr[i];

                // The lambda captures this copy rather than i, which keeps changing after the item
                // is queued. Capturing i would make each work item read whatever index the loop
                // had reached when it ran.
                int iFolderIndex = i;
                try
                {
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        // pagesListArr is indexed again when the item runs, so the list must stay
                        // unchanged while work items are pending.
                        foreach (ImapPageInfo pageInfo in pagesListArr[iFolderIndex])
                        {
                            foreach (ImapMessageInfo messageInfo in pageInfo.Items)
                            {
                                // A status refresh is posted to the main thread for every message,
                                // again after each page, and once more when the folder's work item
                                // finishes.
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });

                                MailMessage mailMessageObj = null;
                                try
                                {
                                    try
                                    {
                                        mailMessageObj = imapClient.FetchMessage(messageInfo.UniqueId);
                                    }
                                    catch (Exception ex)
                                    {
                                        string ExceptionInfo = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + ExceptionInfo + " in VC.0004");
                                    }

                                    // A fetch that throws leaves the message null. It is counted
                                    // as failed for this folder and the loop moves on to the next
                                    // message.
                                    if (mailMessageObj == null)
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        continue;
                                    }

                                    try
                                    {
                                        mailMessageObj.BodyEncoding = Encoding.UTF8;
                                    }
                                    catch (Exception ex)
                                    {
                                        string ExceptionInfo = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + ExceptionInfo + " in VC.0002");
                                    }
                                    MapiMessage mapiMsg = null;
                                    try
                                    {
                                        // Conversion uses Unicode format. A failed conversion
                                        // leaves mapiMsg null and is counted as failed, the same
                                        // way as a failed fetch.
                                        mapiMsg = MapiMessage.FromMailMessage(mailMessageObj, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                    }
                                    catch (Exception ex)
                                    {
                                        string ExceptionInfo = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + ExceptionInfo + " in VC.0003");
                                    }
                                    if (mapiMsg == null)
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        continue;
                                    }

                                    try
                                    {
                                        // The converted counter rises only after AddMessage
                                        // returns. A message whose add throws is counted in the
                                        // failed list instead.
                                        inputListFinPSTFolderInfo[iFolderIndex].AddMessage(mapiMsg);
                                        ConvertedEMailsPerFolderCountList[iFolderIndex]++;
                                    }
                                    catch (Exception ex)
                                    {
                                        string ExceptionInfo = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + ExceptionInfo + " in VC.0005");
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + ExceptionInfo + " in VC.0001");
                                }
                            }
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateExportStatus();
                            });
                        }
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateExportStatus();
                        });
                    });
                }
                catch (Exception ex)
                {
                    string ExceptionInfo = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + ExceptionInfo + " in VC.0006");
                }
               
                i = i + 1;
            }

            // This last refresh is posted right after queueing, so it can run before any work item
            // finishes. Later counts arrive through the refreshes the work items post.
            BeginInvokeOnMainThread(() =>
            {
                UpdateExportStatus();
            });
        }

        /// <summary>
        /// Rebuilds the destination IMAP connection. It disposes imapClientDest and creates a new
        /// client from IMAPHostDest, IMAPPortDest, IMAPEmailDest and IMAPPassDest, with automatic
        /// security selection. On success it sets IMAPAppendAlertReturnFlag to 0.
        /// </summary>
        public void IMAPAppendAlert()
        {
            try
            {
                // ReturnValue is set to 1001, so the reconnect branch is the one taken.
                int ReturnValue = 1001;
                if (ReturnValue == 1001)
                {
                    imapClientDest.Dispose();
                    // int.Parse throws on a non-numeric port. The outer catch logs that and still
                    // sets the flag to 0.
                    int iport = int.Parse(IMAPPortDest);

                    try
                    {
                        imapClientDest = new Aspose.Email.Clients.Imap.ImapClient(IMAPHostDest, iport, IMAPEmailDest, IMAPPassDest);
                        imapClientDest.SecurityOptions = SecurityOptions.Auto;
                        IMAPAppendAlertReturnFlag = 0;
                    }
                    catch (Exception ex)
                    {
                        // If the new client cannot be created, the error is logged and the flag
                        // keeps its previous value.
                        string ExceptionInfo = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + ExceptionInfo + " in VC.IAA01");
                    }
                }
                if (ReturnValue == 1002)
                {
                    IMAPAppendAlertReturnFlag = 1;
                }
            }
            catch (Exception ex)
            {
                string ExceptionInfo = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + ExceptionInfo + " in VC.IAA02");
                IMAPAppendAlertReturnFlag = 0;
            }
        }
    }
}
