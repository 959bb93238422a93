using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using Foundation;
using AppKit;

using System.Web;
using System.Security.Authentication;
#if NET5_0
using System.Net.Http;
#endif
using MailBee.ImapMail;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        private static string ToEmlFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            char[] invalid = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
                sb.Append(Array.IndexOf(invalid, c) >= 0 || c == '\\' ? '_' : c);
            return sb.ToString();
        }

        private void bkThreadTab4Next_DoWorkOffice365(object sender, DoWorkEventArgs eArgs)
        {


            Aspose.Email.Clients.Imap.ImapClient imapClient = null;
            Imap imap = null;
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception ex2)
            {
                string strMsg1 = string.Format("{0} exception caught", ex2);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.Thread01");
            }

            try
            {
                string strExpType1 = GetExportTypeString(iExportType);
                Log.WriteLog("Saving Type : " + strExpType1);
                Log.WriteLog("\n");
                ThreadInitialization();

                Constants.iFileIndexForProgress = 0;
                Constants.iLastUpload = 0;
                Constants.lUploadFiles.Clear();
                iUploadCount = 0;
                bIsThreadRunning = false;

                DateTime v1 = DateTime.Now;
                String[] sss = v1.GetDateTimeFormats();
                Constants.strDestRoot = strDestFilePathTab3;
                string strdate = sss[15];
                strDestFilePath = "TalsaTix_" + strdate;
                bool bDestFolder = bDefaultFolder;
                Aspose.Email.Clients.Exchange.WebService.IEWSClient ewsClient = Client;
                string strUriRoot = string.Empty;
                if (bPMailBox)
                {
                    strUriRoot = mailboxInfo.RootUri;
                }
                else
                {
                    strUriRoot = "archivemsgfolderroot";
                }
                try
                {
                    if (!bDestFolder)
                    {
                        if (!ewsClient.FolderExists(strUriRoot, strDestFilePath))
                        {
                            RootFolder = ewsClient.CreateFolder(strUriRoot, strDestFilePath);
                        }
                        else
                            RootFolder = ewsClient.GetFolderInfo(strDestFilePath);
                    }
                }
                catch (Exception ex34)
                {
                    string strNemsg = string.Format("{0} exception caught", ex34);
                    Log.WriteErrorLog(" " + strNemsg + " in VC.Thread25");
                    if (strNemsg.IndexOf("Create folder failed") != -1)
                    {
                        BeginInvokeOnMainThread(() =>
                        {
                            CreateFolderFailedAlert();
                        });
                    }
                    bMainThreadComplete = true;
                    BeginInvokeOnMainThread(() =>
                    {
                        ShowXButton();
                    });
                    BeginInvokeOnMainThread(() =>
                    {
                        EnableStartBackupButton();
                    });
                    return;
                }
                iForIndex = 0;

                IntermediateProgress = 0;
                iCurMsgFilesCount = 0;
                iFileCountForDisplay = 0;
                iCurThreadCount = 0;
                if (iLibFlag == 1)
                {
                    try
                    {
                        if (Tab1NextThread_LoginForMailBee(ref imap) == 1)
                        {
                            ConnectionAlertResponse = 0;
                            BeginInvokeOnMainThread(() =>
                            {
                                ServerConnectionFailureAlert();
                            });
                            return;
                        }
                    }
                    catch (Exception ex35)
                    {
                        string strNemsg = string.Format("{0} exception caught", ex35);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.Thread03001");
                        imap = null;
                    }

                    if (imap == null)
                    {
                        try
                        {
                            Tab1NextThread_Login(ref imapClient);
                        }
                        catch (Exception ex35)
                        {
                            string strNemsg = string.Format("{0} exception caught", ex35);
                            Log.WriteErrorLog(" " + strNemsg + " in VC.Thread03002");
                            imapClient = null;
                        }
                        if (imapClient == null)
                        {
                            return;
                        }
                        iLibFlag = 2;
                    }
                }
                else if (iLibFlag == 2)
                {
                    try
                    {
                        Tab1NextThread_Login(ref imapClient);
                    }
                    catch (Exception ex35)
                    {
                        string strNemsg = string.Format("{0} exception caught", ex35);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.Thread03003");
                        imapClient = null;
                    }
                    if (imapClient == null)
                    {

                        return;
                    }
                }
                BeginInvokeOnMainThread(() =>
                {
                    DisableStartBackupButton();
                });

                Constants.PathForDropBox = strDestFilePath;
                Constants.RootPathForDropBox = sss[15];

                foreach (string folder in inputListFin)
                {
                    Constants.iFileIndexForProgress = 0;
                    FailedList.Clear();
                    
                    string sScanInfoStr = selectedSource + "," + Tab1SourceEmail + "," + folder;
                    bool bEntryFound = false;
                    int lStartPoint = 1;
                    try
                    {
                        if (bResume)
                        {
                            Log.FindEntryInInfoFile(sScanInfoStr, ref lStartPoint, ref bEntryFound);
                        }
                    }
                    catch (Exception ex75)
                    {
                        string strNemsg = string.Format("{0} exception caught", ex75);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.Thread030031");
                        lStartPoint = 1;
                    }

                    if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                    {
                        break;
                    }
                    curFolder = folder;
                    curFolderList.Insert(iForIndex, folder);
                    if (TotEMailsPerFolderCountList[iForIndex] == 0)
                    {
                        ConvertedEMailsPerFolderCountList.Insert(iForIndex, 0);
                        FailedEMailsPerFolderCountList.Insert(iForIndex, 0);
                        ExportedStatusList.Insert(iForIndex, "Skipped");
                        Log.WriteLog("Folder: " + inputListFin[iForIndex]);
                        Log.WriteLog("Converted Messages Count: " + 0);
                        Log.WriteLog("Failed Messages Count: " + 0);
                        Log.WriteLog("Status: " + "Skipped");
                        Log.WriteLog("\n");
                        iTotFoldersSkippedCount++;
                        iFileCountForDisplay++;
                        iForIndex++;
                        continue;
                    }

                    string strDestFolderPath = folder;
                    if (!bDefaultFolder)
                    {
                        strDestFolderPath = strDestFilePath;
                        strDestFolderPath = strDestFolderPath + "/" + folder;
                    }
                    Aspose.Email.Clients.Exchange.ExchangeFolderInfo exchangeFolderInfo = new Aspose.Email.Clients.Exchange.ExchangeFolderInfo();
                    if (!bDefaultFolder)
                    {
                        if (!ewsClient.FolderExists(strUriRoot, strDestFolderPath))
                        {
                            exchangeFolderInfo = ewsClient.CreateFolder(strDestFolderPath);
                        }
                        else
                            exchangeFolderInfo = ewsClient.GetFolderInfo(strDestFolderPath);
                        IMAPDestPath = strDestFolderPath;
                    }
                    else
                    {
                        if (!ewsClient.FolderExists(strUriRoot, strDestFolderPath))
                        {
                            exchangeFolderInfo = ewsClient.CreateFolder(strUriRoot, strDestFolderPath);
                        }
                        else
                            exchangeFolderInfo = ewsClient.GetFolderInfo(strDestFolderPath);
                        IMAPDestPath = strDestFilePath + "/"+strDestFolderPath;
                    }
                    iFileCountForDisplay++;
                    iCurConvertedEMailsPerFolder = 0;
                    ConvertedEMailsPerFolderCountList.Insert(iForIndex, 0);
                    FailedEMailsPerFolderCountList.Insert(iForIndex, 0);
                    ExportedStatusList.Insert(iForIndex, "in progress");

                    try
                    {
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateExportStatus();
                        });
                    }
                    catch (Exception ex1)
                    {
                        string strNemsg = string.Format("{0} exception caught", ex1);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.Thread19");
                    }

                    int iCount = 30;


                    int iMessageCount = 0;
                    Aspose.Email.Clients.Imap.PageSettings pageSettings1 = null;
                    Aspose.Email.Clients.Imap.ImapPageInfo imapPageInfo = null;
                    Aspose.Email.Clients.Imap.ImapMessageInfoCollection imapMessageInfoCollection = null;
                    try
                    {
                        if (iLibFlag == 1)
                        {
                            imap.SelectFolder(folder);
                            iMessageCount = imap.MessageCount;
                        }
                        else if (iLibFlag == 2)
                        {
                            imapClient.SelectFolder(folder);
                            pageSettings1 = new Aspose.Email.Clients.Imap.PageSettings();
                            pageSettings1.AscendingSorting = true;
                            imapPageInfo = imapClient.ListMessagesByPage(iCount, pageSettings1);
                            imapPageInfo = imapClient.ListMessagesByPage(iCount, pageSettings1);
                            imapMessageInfoCollection = imapPageInfo.Items;
                        }
                    }
                    catch (Exception e1)
                    {
                        string strNemsg1 = string.Format("{0} exception caught", e1);
                        Log.WriteErrorLog(" " + strNemsg1 + " in VC.Thread1901");
                        ConnectionAlertResponse = 0;
                        BeginInvokeOnMainThread(() =>
                        {
                            ServerConnectionFailureAlert();
                        });
                    }
                    iTotalMessages = 0;
                    num = 0;
                    int iProcessedCount = 0;
                    iPageListStatus = 0;



                    if (iLibFlag == 1)
                    {
                        int ii;
                        for (ii = lStartPoint; ii <= iMessageCount; ii++)
                        {
                            if (ii % 10 == 0)
                            {
                                int iLastDone = ii - 1;
                                BeginInvokeOnMainThread(() =>
                                {
                                    Log.AddEntryToInfoFile(sScanInfoStr, iLastDone);
                                });
                            }
                            string strUserInfo = string.Empty;
                            string strMsgNum = string.Empty;
                            try
                            {
                                if (StopFlag)
                                {
                                    break;
                                }
                                if (strProductType == "1")
                                {
                                    if (iTotConvertedEmailsCount >= 25)
                                    {
                                        break;
                                    }
                                }
                                int iFolderIndex = iForIndex;
                                Aspose.Email.MailMessage mailMessage = null;
                                MailBee.Mime.MailMessage msg = null;
                                try
                                {
                                    msg = imap.DownloadEntireMessage(ii, false);
                                    if(msg==null)
                                    {
                                        iTotFailedEmailsCount++;
                                        try
                                        {
                                            int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                            FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                            FailedList.Add(ii);
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                UpdateExportStatus();
                                            });
                                        }
                                        catch (Exception exTP0201)
                                        {
                                            string strMsg1 = string.Format("{0} exception caught", exTP0201);
                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TP0201");
                                        }
                                        continue;
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    try
                                    {
                                        while (!IsInternetConnected())
                                        {
                                            ConnectionAlertResponse = 0;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                ConnectionLostAlert();
                                            });
                                            while (ConnectionAlertResponse != 1)
                                            {
                                                Thread.Sleep(100);
                                            }
                                            if (!ConnectionAlertFlag)
                                            {
                                                StopFlag = true;
                                                break;
                                            }
                                        }
                                    }
                                    catch (Exception ex777)
                                    {
                                        string strMsg777 = string.Format("{0} exception caught", ex777);
                                        Log.WriteErrorLog(" " + strMsg777 + " in VC.TP201.01");
                                    }
                                    if(!ConnectionAlertFlag)
                                    {
                                        break;
                                    }
                                    string strMsg = string.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + strMsg + " in VC.TP01");
                                    Log.WriteErrorLog("Message no : " + ii + ", Folder : " + folder);
                                    iTotFailedEmailsCount++;
                                    try
                                    {
                                        int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                        FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                        FailedList.Add(ii);
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception exTP02)
                                    {
                                        string strMsg1 = string.Format("{0} exception caught", exTP02);
                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TP02");
                                    }
                                    try
                                    {
                                        imap.Disconnect();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    imap = null;
                                    try
                                    {
                                        Tab1NextThread_LoginForMailBee(ref imap);
                                    }
                                    catch (Exception ex35)
                                    {
                                        string strNemsg = string.Format("{0} exception caught", ex35);
                                        Log.WriteErrorLog(" " + strNemsg + " in VC.Thread03001");
                                        imap = null;
                                    }

                                    if (imap != null)
                                    {
                                        Log.WriteErrorLog("Server Connected again");
                                        imap.SelectFolder(folder);
                                        iMessageCount = imap.MessageCount;
                                    }
                                    continue;
                                }

                                Stream stream1 = new MemoryStream();
                                msg.SaveMessage(stream1);
                                mailMessage = Aspose.Email.MailMessage.Load(stream1);
                                if(mailMessage==null)
                                {
                                    iTotFailedEmailsCount++;
                                    try
                                    {
                                        int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                        FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                        FailedList.Add(ii);
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            UpdateExportStatus();
                                        });
                                    }
                                    catch (Exception exTP020101)
                                    {
                                        string strMsg1 = string.Format("{0} exception caught", exTP020101);
                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TP0201001");
                                    }
                                    continue;
                                }
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });
                                try
                                {
                                    strMsgNum = ii.ToString();
                                    strUserInfo = mailMessage.Subject + "_" + mailMessage.From + "_" + mailMessage.Date;
                                }
                                catch (Exception ex20)
                                {
                                    string strNemsg = string.Format("{0} exception caught", ex20);
                                    Log.WriteErrorLog(" " + strNemsg + " in VC.Thread20");
                                }
                                bool bSaveMessage = true;
                                if (bApplyFilters)
                                {
                                    bSaveMessage = CheckMessageSave(mailMessage.From.ToString(), mailMessage.To.ToString(), mailMessage.Subject.ToString(), mailMessage.Date);
                                }
                                if (bSaveMessage)
                                {
                                    try
                                    {
                                        try
                                        {
                                            mailMessage.BodyEncoding = Encoding.UTF8;
                                        }catch(Exception exTP03)
                                        {
                                            string strMsg1 = string.Format("{0} exception caught", exTP03);
                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TP03");
                                        }
                                        if (bAdvancedOptions && bHeadersOnly)
                                        {
                                            try
                                            {
                                                mailMessage.Body = "";
                                                mailMessage.HtmlBody = "";
                                            }
                                            catch (Exception exTP04)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTP04);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP04");
                                            }
                                            try
                                            {
                                                if (mailMessage.Attachments != null && mailMessage.Attachments.Count > 0)
                                                {
                                                    mailMessage.Attachments.Clear();
                                                }
                                            }
                                            catch (Exception exTP05)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTP05);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP05");
                                            }
                                            try
                                            {
                                                if (mailMessage.LinkedResources != null && mailMessage.LinkedResources.Count > 0)
                                                {
                                                    mailMessage.LinkedResources.Clear();
                                                }
                                            }
                                            catch (Exception exTP06)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTP06);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP06");
                                            }
                                        }
                                        try
                                        {
                                            Aspose.Email.Mapi.MapiMessage msg1 = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                            if(msg1==null)
                                            {
                                                Log.WriteErrorLog(" mapiMessage is null in VC.TP0701");
                                                iTotFailedEmailsCount++;
                                                try
                                                {
                                                    int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                    FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                    BeginInvokeOnMainThread(() =>
                                                    {
                                                        UpdateExportStatus();
                                                    });
                                                }
                                                catch (Exception exTP0801)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTP0801);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TP0801");
                                                }
                                                continue;

                                            }
                                        }
                                        catch (Exception exTP07)
                                        {
                                            string strMsg1 = string.Format("{0} exception caught", exTP07);
                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TP07");
                                            iTotFailedEmailsCount++;
                                            try
                                            {
                                                int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateExportStatus();
                                                });
                                            }
                                            catch (Exception exTP08)
                                            {
                                                string strMsg2 = string.Format("{0} exception caught", exTP08);
                                                Log.WriteErrorLog(" " + strMsg2 + " in VC.TP08");
                                            }
                                            continue;
                                        }
                                        try
                                        {
                                            try {
                                                {
                                                    Boolean bAttachment = false;
                                                    {
                                                        {
                                                            {
                                                                try
                                                                {
                                                                    MemoryStream msStream = new MemoryStream();
                                                                    mailMessage.Save(msStream, Aspose.Email.SaveOptions.DefaultEml);
                                                                    if (msStream.Length < 26214400)
                                                                    {
                                                                        bAttachment = true;
                                                                    }
                                                                }
                                                                catch (Exception exTP89)
                                                                {
                                                                    string strMsg1 = string.Format("{0} exception caught", exTP89);
                                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TP89");
                                                                    try
                                                                    {
                                                                        int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                                        FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                                        iTotFailedEmailsCount++;
                                                                        BeginInvokeOnMainThread(() =>
                                                                        {
                                                                            UpdateExportStatus();
                                                                        });
                                                                    }
                                                                    catch (Exception exTP90)
                                                                    {
                                                                        string strMsg2 = string.Format("{0} exception caught", exTP90);
                                                                        Log.WriteErrorLog(" " + strMsg2 + " in VC.TP90");
                                                                    }
                                                                }
                                                                int iAppendTry = 0;
                                                                while (true)
                                                                {
                                                                    try
                                                                    {
                                                                        if (SkipFile)
                                                                        {
                                                                            StopFlag = true;
                                                                        }
                                                                        if (bAttachment)
                                                                        {
                                                                            {

                                                                                Client.AppendMessage(exchangeFolderInfo.Uri, mailMessage);
                                                                            }
                                                                            try
                                                                            {
                                                                                int iConvertedCount = ConvertedEMailsPerFolderCountList[iFolderIndex];
                                                                                ConvertedEMailsPerFolderCountList[iFolderIndex] = ++iConvertedCount;
                                                                                iTotConvertedEmailsCount++;
                                                                                BeginInvokeOnMainThread(() =>
                                                                                {
                                                                                    UpdateExportStatus();
                                                                                });

                                                                            }
                                                                            catch (Exception exTP91)
                                                                            {
                                                                                string strMsg1 = string.Format("{0} exception caught", exTP91);
                                                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP91");
                                                                            }
                                                                        }
                                                                        break;
                                                                    }
                                                                    catch (Exception exTP92)
                                                                    {
                                                                        string strMsg1 = string.Format("{0} exception caught", exTP92);
                                                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TP92");
                                                                        if (iAppendTry >= 2)
                                                                        {
                                                                            string strPath22 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                                                                            strPath22 = strPath22 + "/" + "TalsaTix/" + Constants.PRODUCTNAMEDIR + "/" + IMAPDestPath;
                                                                            if (!System.IO.Directory.Exists(strPath22))
                                                                            {
                                                                                System.IO.Directory.CreateDirectory(strPath22);
                                                                            }
                                                                            string strEmlName1 = ToEmlFileName(mailMessage.Subject);
                                                                            string strEmlPath1 = strPath22 + "/" + strEmlName1 + ".eml";
                                                                            int itmp22 = 1;
                                                                            while (File.Exists(strEmlPath1))
                                                                            {
                                                                                strEmlPath1 = strPath22 + "/" + strEmlName1 + "_" + itmp22 + ".eml";
                                                                                itmp22++;
                                                                            }
                                                                            mailMessage.Save(strEmlPath1, Aspose.Email.SaveOptions.DefaultEml);
                                                                            try
                                                                            {
                                                                                int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                                                FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                                                iTotFailedEmailsCount++;
                                                                                BeginInvokeOnMainThread(() =>
                                                                                {
                                                                                    UpdateExportStatus();
                                                                                });
                                                                            }
                                                                            catch (Exception exTP92011)
                                                                            {
                                                                                string strMsg2 = string.Format("{0} exception caught", exTP92011);
                                                                                Log.WriteErrorLog(" " + strMsg2 + " in VC.TP92-01");
                                                                            }
                                                                            break;

                                                                        }
                                                                        iAppendTry++;
                                                                        if (strMsg1.IndexOf(@"401") != -1)
                                                                        {
                                                                            RefreshOfficeToken(16, strOffice365URINameTarget, ref exchangeFolderInfo, strDestFolderPath, "", "", false, false);
                                                                        }

                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception exTP93)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTP93);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP93");
                                            }
                                        }
                                        catch (Exception exTP94)
                                        {
                                            string strMsg1 = string.Format("{0} exception caught", exTP94);
                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TP94");
                                        }
                                        try
                                        {
                                            if (iExportType != 20 && iExportType != 21)
                                            {
                                                IntermediateProgress = iFolderIndex * ProgressValue + ii * (ProgressValue / TotEMailsPerFolderCountList[iFolderIndex]);
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateIntermediateProgressBar();
                                                });
                                            }
                                        }
                                        catch (Exception exTP94v1)
                                        {
                                            string strMsg777 = string.Format("{0} exception caught", exTP94v1);
                                            Log.WriteErrorLog(" " + strMsg777 + " in VC.TP94-01");
                                        }
                                        if (StopFlag)
                                        {
                                            break;
                                        }
                                    }
                                    catch (Exception exTP95)
                                    {
                                        string strMsg1 = string.Format("{0} exception caught", exTP95);
                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TP95");
                                    }

                                    iProcessedCount++;
                                }
                            }
                            catch (Exception ex27sdf)
                            {
                                string strMsg = string.Format("{0} exception caught", ex27sdf);
                                Log.WriteErrorLog(" " + strMsg + " in VC.Thread20-001");
                                try
                                {
                                    string temp1 = "Mail not converted number : " + iTotalMessages;
                                    if (strUserInfo.Length > 0)
                                    {
                                        string temp2 = "Previous Mail converted number(Mail Subject_From_Date): " + strMsgNum + "(" + strUserInfo + ")";
                                    }
                                }
                                catch (Exception ex27sdfg1)
                                {
                                    string strMsg1 = string.Format("{0} exception caught", ex27sdfg1);
                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.Thread21");
                                }
                            }

                            try
                            {
                                if (iExportType != 20 && iExportType != 21)
                                {
                                    IntermediateProgress = iForIndex * ProgressValue + ii * (ProgressValue / TotEMailsPerFolderCountList[iForIndex]);
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateIntermediateProgressBar();
                                    });
                                }
                            }
                            catch (Exception exTP94v1)
                            {
                                string strMsg777 = string.Format("{0} exception caught", exTP94v1);
                                Log.WriteErrorLog(" " + strMsg777 + " in VC.TP94-01");
                            }
                        }
                        NewFailedList.Clear();
                        iPageListStatus = 0;
                        if (ii < iMessageCount)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                Log.AddEntryToInfoFile(sScanInfoStr, ii);
                            });
                        }
                        else
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                Log.RemoveEntryFromInfoFile(sScanInfoStr);
                            });
                        }

                    }
                    else if (iLibFlag == 2)
                    {
                        lStartPoint = 1;
                        int num1;
                        int iFlag;
                        do
                        {

                            if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                            {
                                break;
                            }
                            if (imapMessageInfoCollection == null)
                            {
                                iPageListStatus = 2;
                                break;
                            }

                            foreach (Aspose.Email.Clients.Imap.ImapMessageInfo fInfo in imapMessageInfoCollection)
                            {
                                string strUserInfo = string.Empty;
                                string strMsgNum = string.Empty;
                                try
                                {
                                    if(StopFlag)
                                    {
                                        break;
                                    }
                                    if (strProductType == "1")
                                    {
                                        if (iTotConvertedEmailsCount >= 25)
                                        {
                                            break;
                                        }
                                    }
                                    try
                                    {
                                        strMsgNum = iTotalMessages.ToString();

                                        strUserInfo = fInfo.Subject + "_" + fInfo.From + "_" + fInfo.Date;
                                    }
                                    catch (Exception ex20)
                                    {
                                        string strNemsg = string.Format("{0} exception caught", ex20);
                                        Log.WriteErrorLog(" " + strNemsg + " in VC.ThreadN20");
                                    }
                                    bool bSaveMessage = true;
                                    if (bApplyFilters)
                                    {
                                        bSaveMessage = CheckMessageSave(fInfo.From.ToString(), fInfo.To.ToString(), fInfo.Subject.ToString(), fInfo.Date);
                                    }
                                    if (bSaveMessage)
                                    {
                                        try
                                        {
                                            int iFolderIndex = iForIndex;
                                            Aspose.Email.MailMessage mailMessage = null;

                                            {
                                                try
                                                {
                                                    mailMessage = imapClient.FetchMessage(fInfo.UniqueId);
                                                    if( mailMessage==null)
                                                    {
                                                        iTotFailedEmailsCount++;
                                                        try
                                                        {
                                                            int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                            FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                            BeginInvokeOnMainThread(() =>
                                                            {
                                                                UpdateExportStatus();
                                                            });
                                                        }
                                                        catch (Exception exTPN0201)
                                                        {
                                                            string strMsg1 = string.Format("{0} exception caught", exTPN0201);
                                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN0201");
                                                        }
                                                        continue;
                                                    }
                                                }
                                                catch (Exception exTPN01)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN01);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN01");
                                                    iTotFailedEmailsCount++;
                                                    try
                                                    {
                                                        int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                        FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                    catch (Exception exTPN02)
                                                    {
                                                        string strMsg2 = string.Format("{0} exception caught", exTPN02);
                                                        Log.WriteErrorLog(" " + strMsg2 + " in VC.TPN02");
                                                    }
                                                    continue;
                                                }
                                            }
                                            try
                                            {
                                                mailMessage.BodyEncoding = Encoding.UTF8;
                                            }
                                            catch (Exception exTPN03)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTPN03);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN03");
                                            }
                                            if (bAdvancedOptions && bHeadersOnly)
                                            {
                                                try
                                                {
                                                    mailMessage.Body = "";
                                                    mailMessage.HtmlBody = "";
                                                }
                                                catch (Exception exTPN04)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN04);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN04");
                                                }
                                                try
                                                {
                                                    if (mailMessage.Attachments != null && mailMessage.Attachments.Count > 0)
                                                    {
                                                        mailMessage.Attachments.Clear();
                                                    }
                                                }
                                                catch (Exception exTPN05)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN05);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN05");
                                                }
                                                try
                                                {
                                                    if (mailMessage.LinkedResources != null && mailMessage.LinkedResources.Count > 0)
                                                    {
                                                        mailMessage.LinkedResources.Clear();
                                                    }
                                                }
                                                catch (Exception exTPN06)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN06);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN06");
                                                }
                                            }
                                            try
                                            {
                                                Aspose.Email.Mapi.MapiMessage msg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                if(msg==null)
                                                {
                                                    Log.WriteErrorLog(" mapiMessage is null in VC.TPN0701");
                                                    iTotFailedEmailsCount++;
                                                    try
                                                    {
                                                        int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                        FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                        BeginInvokeOnMainThread(() =>
                                                        {
                                                            UpdateExportStatus();
                                                        });
                                                    }
                                                    catch (Exception exTPN0801)
                                                    {
                                                        string strMsg1 = string.Format("{0} exception caught", exTPN0801);
                                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN0801");
                                                    }
                                                }
                                            }
                                            catch (Exception exTPN07)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTPN07);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN07");
                                                iTotFailedEmailsCount++;
                                                try
                                                {
                                                    int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                    FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                    BeginInvokeOnMainThread(() =>
                                                    {
                                                        UpdateExportStatus();
                                                    });
                                                }
                                                catch (Exception exTPN08)
                                                {
                                                    string strMsg2 = string.Format("{0} exception caught", exTPN08);
                                                    Log.WriteErrorLog(" " + strMsg2 + " in VC.TPN08");
                                                }
                                                continue;
                                            }
                                            if (iExportType == 13 || iExportType == 14 || iExportType == 15 || iExportType == 16 || iExportType == 17 || iExportType == 18 || iExportType == 19 || iExportType == 23)
                                            {
                                                try
                                                {
                                                    try
                                                    {
                                                        Boolean bAttachment = false;
                                                        {
                                                            {
                                                                {
                                                                    {
                                                                        try
                                                                        {
                                                                            MemoryStream msStream = new MemoryStream();
                                                                            mailMessage.Save(msStream, Aspose.Email.SaveOptions.DefaultEml);
                                                                            if (msStream.Length < 26214400)
                                                                            {
                                                                                bAttachment = true;
                                                                            }
                                                                        }
                                                                        catch (Exception exTPN89)
                                                                        {
                                                                            string strMsg1 = string.Format("{0} exception caught", exTPN89);
                                                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN89");
                                                                            try
                                                                            {
                                                                                int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                                                FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                                                iTotFailedEmailsCount++;
                                                                                BeginInvokeOnMainThread(() =>
                                                                                {
                                                                                    UpdateExportStatus();
                                                                                });
                                                                            }
                                                                            catch (Exception exTPN90)
                                                                            {
                                                                                string strMsg2 = string.Format("{0} exception caught", exTPN90);
                                                                                Log.WriteErrorLog(" " + strMsg2 + " in VC.TPN90");
                                                                            }
                                                                        }
                                                                        while (true)
                                                                        {
                                                                            try
                                                                            {
                                                                                if (SkipFile)
                                                                                {
                                                                                    StopFlag = true;
                                                                                }
                                                                                if (bAttachment)
                                                                                {
                                                                                    imapClientDest.AppendMessages(IMAPDestPath, new List<Aspose.Email.MailMessage> { mailMessage });
                                                                                    try
                                                                                    {
                                                                                        int iConvertedCount = ConvertedEMailsPerFolderCountList[iFolderIndex];
                                                                                        ConvertedEMailsPerFolderCountList[iFolderIndex] = ++iConvertedCount;
                                                                                        iTotConvertedEmailsCount++;
                                                                                        BeginInvokeOnMainThread(() =>
                                                                                        {
                                                                                            UpdateExportStatus();
                                                                                        });

                                                                                    }
                                                                                    catch (Exception exTPN91)
                                                                                    {
                                                                                        string strMsg1 = string.Format("{0} exception caught", exTPN91);
                                                                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN91");
                                                                                    }
                                                                                }
                                                                                break;
                                                                            }
                                                                            catch (Exception exTPN92)
                                                                            {
                                                                                string strMsg1 = string.Format("{0} exception caught", exTPN92);
                                                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN92");
                                                                                IMAPAppendAlertReturnFlag = 2;
                                                                                BeginInvokeOnMainThread(() =>
                                                                                {
                                                                                    IMAPAppendAlert();
                                                                                });
                                                                                do
                                                                                {
                                                                                } while (IMAPAppendAlertReturnFlag == 2);
                                                                                if (IMAPAppendAlertReturnFlag == 1)
                                                                                {
                                                                                    iTotFailedEmailsCount++;
                                                                                    int iFailedCount = FailedEMailsPerFolderCountList[iFolderIndex];
                                                                                    FailedEMailsPerFolderCountList[iFolderIndex] = ++iFailedCount;
                                                                                    break;
                                                                                }

                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exTPN93)
                                                    {
                                                        string strMsg1 = string.Format("{0} exception caught", exTPN93);
                                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN93");
                                                    }
                                                }
                                                catch (Exception exTPN94)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN94);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN94");
                                                }
                                            }
                                            try
                                            {
                                                IntermediateProgress = iFolderIndex * ProgressValue + ConvertedEMailsPerFolderCountList[iFolderIndex] * (ProgressValue / TotEMailsPerFolderCountList[iFolderIndex]);
                                                BeginInvokeOnMainThread(() =>
                                                {
                                                    UpdateIntermediateProgressBar();
                                                });
                                            }
                                            catch (Exception exTPN94v1)
                                            {
                                                string strMsg777 = string.Format("{0} exception caught", exTPN94v1);
                                                Log.WriteErrorLog(" " + strMsg777 + " in VC.TPN94-01");
                                            }
                                            if (StopFlag)
                                            {
                                                break;
                                            }
                                        }
                                        catch (Exception exTPN95)
                                        {
                                            string strMsg1 = string.Format("{0} exception caught", exTPN95);
                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN95");
                                        }
                                        iProcessedCount++;
                                    }
                                }
                                catch (Exception exTPN96)
                                {
                                    string strMsg = string.Format("{0} exception caught", exTPN96);
                                    Log.WriteErrorLog(" " + strMsg + " in VC.TPN96");
                                    iTotFailedEmailsCount++;
                                    FailedEMailsPerFolderCountList[iForIndex]++;
                                    try
                                    {
                                        string temp1 = "Mail not converted number : " + iTotalMessages;
                                        if (strUserInfo.Length > 0)
                                        {
                                            string temp2 = "Previous Mail converted number(Mail Subject_From_Date): " + strMsgNum + "(" + strUserInfo + ")";
                                        }
                                    }
                                    catch (Exception ex27sdfg1)
                                    {
                                        string strMsg1 = string.Format("{0} exception caught", ex27sdfg1);
                                        Log.WriteErrorLog(" " + strMsg1 + " in VC.Thread21");
                                    }
                                }
                            }
                            if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                            {
                                break;
                            }
                            num1 = 0;
                            iFlag = 0;
                            iPageListStatus = 0;
                            while (num1 < 5)
                            {
                                try
                                {
                                    if (!imapPageInfo.LastPage)
                                    {
                                        imapPageInfo = imapClient.ListMessagesByPage(imapPageInfo.NextPage, pageSettings1);
                                        imapMessageInfoCollection = imapPageInfo.Items;
                                        iPageListStatus = 1;
                                        break;
                                    }
                                    else
                                    {
                                        iFlag = 1;
                                        break;
                                    }
                                }
                                catch (Exception exTP22)
                                {
                                    string strMsg = string.Format("{0} exception caught", exTP22);
                                    Log.WriteErrorLog(" " + strMsg + " in VC.Thread22");
                                    iPageListStatus = 2;
                                    num1++;
                                }
                            }
                        } while (iFlag != 1 && iPageListStatus != 2);
                    }

                    if (StopFlag)
                    {
                        ExportedStatusList[iForIndex] = "Aborted";
                    }
                    else
                    {
                        if (iPageListStatus == 2)
                        {
                            ExportedStatusList[iForIndex] = "Failed";
                        }
                        else
                        {
                            ExportedStatusList[iForIndex] = "Completed";
                        }
                    }
                    Progress = ProgressValue * (iForIndex + 1);
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateProgressBar();
                    });
                    Log.WriteLog("Folder: " + inputListFin[iForIndex]);
                    Log.WriteLog("Messages Starting Point: " + lStartPoint);
                    Log.WriteLog("Converted Messages Count: " + ConvertedEMailsPerFolderCountList[iForIndex]);
                    Log.WriteLog("Failed Messages Count: " + FailedEMailsPerFolderCountList[iForIndex]);
                    if (NewFailedList.Count > 0)
                    {
                        string strFailedDetails = "";
                        foreach (int v in NewFailedList)
                        {
                            if (strFailedDetails.Length < 1)
                                strFailedDetails = v.ToString();
                            else
                                strFailedDetails = strFailedDetails + ", " + v.ToString();
                        }
                        Log.WriteLog("Failed Messages details: " + strFailedDetails);
                    }
                    if (iLibFlag == 2 && FailedList.Count > 0)
                    {
                        string strFailedDetails = "";
                        foreach (int v in NewFailedList)
                        {
                            if (strFailedDetails.Length < 1)
                                strFailedDetails = v.ToString();
                            else
                                strFailedDetails = strFailedDetails + ", " + v.ToString();
                        }
                        Log.WriteLog("Failed Messages details: " + strFailedDetails);
                    }
                    Log.WriteLog("Total Messages: " + TotEMailsPerFolderCountList[iForIndex]);
                    Log.WriteLog("----------------------------------------------");
                    Log.WriteLog("\n");
                    iCurMsgFilesCount++;
                    iForIndex++;
                }
                try
                {
                    if (iLibFlag == 1)
                    {
                        imap.Disconnect();
                    }
                    if (iLibFlag == 2)
                    {
                        imapClient.Dispose();
                    }
                }
                catch (Exception exTP2202)
                {
                    string strMsg1 = string.Format("{0} exception caught", exTP2202);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.Thread2202");
                }
                bMainThreadComplete = true;
                BeginInvokeOnMainThread(() =>
                {
                    MainThreadCompleteProc();
                });
                BeginInvokeOnMainThread(() =>
                {
                    EnableStartBackupButton();
                });
            }
            catch (Exception ex31)
            {
                string strNemsg = string.Format("{0} exception caught", ex31);
                Log.WriteErrorLog(" " + strNemsg + " in VC.Thread25");
                if (strNemsg.IndexOf("Create folder failed") != -1)
                {

                    BeginInvokeOnMainThread(() =>
                    {
                        CreateFolderFailedAlert();
                    });
                }
                try
                {
                    if (iLibFlag == 1)
                    {
                        imap.Disconnect();
                    }
                    if (iLibFlag == 2)
                    {
                        imapClient.Dispose();
                    }
                }
                catch (Exception exTP220)
                {
                    string strMsg1 = string.Format("{0} exception caught", exTP220);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.Thread220201");
                }
                bMainThreadComplete = true;
                BeginInvokeOnMainThread(() =>
                {
                    MainThreadCompleteProc();
                });
                BeginInvokeOnMainThread(() =>
                {
                    EnableStartBackupButton();
                });
            }
        }

        // Folder paths of the EWS source tree (FillDataForTab2TreeEWS) and their folder URIs
        private Dictionary<string, string> EWSFolderUriList = new Dictionary<string, string>();

        private bool IsIMAPDestType(int iType)
        {
            return iType == 13 || iType == 14 || iType == 15 || iType == 16 || iType == 17 || iType == 18 || iType == 19 || iType == 23;
        }

        private Aspose.Email.Storage.Pst.FolderInfo GetPSTFolder(Aspose.Email.Storage.Pst.PersonalStorage pst, string strFolderPath)
        {
            Aspose.Email.Storage.Pst.FolderInfo folderInfo = pst.RootFolder;
            foreach (string strName in strFolderPath.Split('/'))
            {
                if (strName.Length == 0)
                {
                    continue;
                }
                Aspose.Email.Storage.Pst.FolderInfo subFolder = null;
                try
                {
                    subFolder = folderInfo.GetSubFolder(strName);
                }
                catch (Exception exGPF01)
                {
                    string strMsg1 = string.Format("{0} exception caught", exGPF01);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.GPF01");
                }
                if (subFolder == null)
                {
                    subFolder = folderInfo.AddSubFolder(strName);
                }
                folderInfo = subFolder;
            }
            return folderInfo;
        }

        // Prepares, for the folder at iForIndex, the output the export switch of retry expects.
        private void AddFolderOutputPlaceholders()
        {
            inputListFinPSTFolderInfo.Add(null);
            inputListFinMBOXFileInfo.Add(null);
            inputListFinTBFileInfo.Add(null);
            inputListFinCSVFolderInfo.Add("");
            inputListFinCSVAttFolderInfo.Add("");
            inputListFinOLMFolderInfo.Add("");
        }

        private void CreateFolderOutput(string strFolderPath, string strRunName, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            if (iExportType == 0)
            {
                inputListFinPSTFolderInfo[iForIndex] = GetPSTFolder(pst, strFolderPath);
            }
            else if (iExportType == 4)
            {
                string strMboxFile = strDestFilePath + "/" + strFolderPath + ".mbox";
                Directory.CreateDirectory(Path.GetDirectoryName(strMboxFile));
                inputListFinMBOXFileInfo[iForIndex] = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(strMboxFile, false);
            }
            else if (iExportType == 8)
            {
                string strTBParent = strDestFilePath + ".sbd";
                string[] strSegs = strFolderPath.Split('/');
                for (int k = 0; k < strSegs.Length; k++)
                {
                    string strTBFile = strTBParent + "/" + strSegs[k];
                    if (k < strSegs.Length - 1)
                    {
                        if (!File.Exists(strTBFile))
                        {
                            File.Create(strTBFile).Close();
                        }
                        strTBParent = strTBFile + ".sbd";
                        Directory.CreateDirectory(strTBParent);
                    }
                    else
                    {
                        inputListFinTBFileInfo[iForIndex] = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(strTBFile, false);
                    }
                }
            }
            else if (iExportType == 7)
            {
                string strCsvDir = strDestFilePath + "/" + strFolderPath;
                Directory.CreateDirectory(strCsvDir + "/Attachments");
                strCsvFileName = strCsvDir + "/" + Path.GetFileName(strFolderPath) + ".csv";
                inputListFinCSVFolderInfo[iForIndex] = strCsvFileName;
                inputListFinCSVAttFolderInfo[iForIndex] = strCsvDir + "/Attachments";
            }
            else if (iExportType == 9)
            {
                string strOLMDir = strDestFilePath + "/Local/com.microsoft.__Messages/" + strFolderPath;
                Directory.CreateDirectory(strOLMDir);
                inputListFinOLMFolderInfo[iForIndex] = strOLMDir;
            }
            else if (IsIMAPDestType(iExportType))
            {
                string strIMAPDir = strFolderPath;
                if (!bDefaultFolder)
                {
                    strIMAPDir = strRunName + "/" + strFolderPath;
                }
                if (CreateIMAPFolder(ref strIMAPDir, imapClientDest) == 1)
                {
                    throw new Exception("Create folder failed: " + strIMAPDir);
                }
                IMAPDestPath = strIMAPDir;
            }
            else if (iExportType == 20 || iExportType == 21)
            {
                Directory.CreateDirectory(Constants.strDestRoot + "/" + strRunName + "/" + strFolderPath);
            }
            else
            {
                Directory.CreateDirectory(strDestFilePath + "/" + strFolderPath);
            }
        }

        private void CloseFolderOutput(int index)
        {
            try
            {
                if (iExportType == 4 && inputListFinMBOXFileInfo[index] != null)
                {
                    inputListFinMBOXFileInfo[index].Dispose();
                }
                if (iExportType == 8 && inputListFinTBFileInfo[index] != null)
                {
                    inputListFinTBFileInfo[index].Dispose();
                }
            }
            catch (Exception exCFO01)
            {
                string strMsg1 = string.Format("{0} exception caught", exCFO01);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.CFO01");
            }
        }

        // One message through the export switch of retry; counts it once.
        // Returns 0 converted, 1 failed, 2 not saved (filtered out, stopped or trial limit).
        private int ExportMessageThroughRetry(ref Imap imap, string folder, int iMsgNo, int iFolderIndex, bool bCounted)
        {
            int iConvertedBefore = ConvertedEMailsPerFolderCountList[iFolderIndex];
            int iFailedBefore = FailedEMailsPerFolderCountList[iFolderIndex] - (bCounted ? 1 : 0);
            int iTotFailedBefore = iTotFailedEmailsCount - (bCounted ? 1 : 0);
            int iTotConvertedBefore = iTotConvertedEmailsCount;
            FailedEMailsPerFolderCountList[iFolderIndex] = iFailedBefore + 1;
            iTotFailedEmailsCount = iTotFailedBefore + 1;
            FailedList.Clear();
            FailedList.Add(iMsgNo);
            iCurConvertedEMailsPerFolder = iConvertedBefore;
            try
            {
                retry(imap, folder, iMsgNo);
            }
            catch (Exception exERT01)
            {
                string strMsg1 = string.Format("{0} exception caught", exERT01);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.ERT01");
            }
            bool bDownloadFailed = NewFailedList.Contains(iMsgNo);
            int iRet;
            if (ConvertedEMailsPerFolderCountList[iFolderIndex] > iConvertedBefore)
            {
                iRet = 0;
                ConvertedEMailsPerFolderCountList[iFolderIndex] = iConvertedBefore + 1;
                iTotConvertedEmailsCount = iTotConvertedBefore + 1;
                FailedEMailsPerFolderCountList[iFolderIndex] = iFailedBefore;
                iTotFailedEmailsCount = iTotFailedBefore;
            }
            else if (bDownloadFailed || FailedEMailsPerFolderCountList[iFolderIndex] > iFailedBefore + 1)
            {
                iRet = 1;
                FailedEMailsPerFolderCountList[iFolderIndex] = iFailedBefore + 1;
                iTotFailedEmailsCount = iTotFailedBefore + 1;
            }
            else
            {
                iRet = 2;
                FailedEMailsPerFolderCountList[iFolderIndex] = iFailedBefore;
                iTotFailedEmailsCount = iTotFailedBefore;
            }
            iCurConvertedEMailsPerFolder = ConvertedEMailsPerFolderCountList[iFolderIndex];
            if (bDownloadFailed)
            {
                // retry reconnects only its own copy of the connection
                try
                {
                    imap.Disconnect();
                }
                catch (Exception exERT02)
                {
                    string strMsg1 = string.Format("{0} exception caught", exERT02);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.ERT02");
                }
                try
                {
                    Imap imapNew = null;
                    if (Tab1NextThread_LoginForMailBee(ref imapNew) == 0 && imapNew != null)
                    {
                        imap = imapNew;
                        imap.SelectFolder(folder);
                    }
                }
                catch (Exception exERT03)
                {
                    string strMsg1 = string.Format("{0} exception caught", exERT03);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.ERT03");
                }
            }
            BeginInvokeOnMainThread(() =>
            {
                UpdateExportStatus();
            });
            return iRet;
        }

        // "Save message headers only" (tab 3): the message keeps its headers, without bodies and attachments
        private void KeepHeadersOnly(Aspose.Email.MailMessage mailMessage)
        {
            if (bAdvancedOptions && bHeadersOnly)
            {
                try
                {
                    mailMessage.Body = "";
                    mailMessage.HtmlBody = "";
                    if (mailMessage.Attachments != null && mailMessage.Attachments.Count > 0)
                    {
                        mailMessage.Attachments.Clear();
                    }
                    if (mailMessage.LinkedResources != null && mailMessage.LinkedResources.Count > 0)
                    {
                        mailMessage.LinkedResources.Clear();
                    }
                }
                catch (Exception exKHO01)
                {
                    string strMsg1 = string.Format("{0} exception caught", exKHO01);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.KHO01");
                }
            }
        }

        // A message fetched by the thread itself (Dropbox/GoogleDrive, IMAP destinations with the Aspose source).
        // Returns 0 saved, 1 failed, 2 not saved (filtered out).
        private int ExportFetchedMessage(Aspose.Email.MailMessage mailMessage, int iFolderIndex, string strUploadDir, bool bCounted)
        {
            int iRet = 1;
            try
            {
                bool bSaveMessage = true;
                if (bApplyFilters)
                {
                    bSaveMessage = CheckMessageSave(mailMessage.From.ToString(), mailMessage.To.ToString(), mailMessage.Subject.ToString(), mailMessage.Date);
                }
                if (!bSaveMessage)
                {
                    if (bCounted)
                    {
                        FailedEMailsPerFolderCountList[iFolderIndex]--;
                        iTotFailedEmailsCount--;
                    }
                    return 2;
                }
                try
                {
                    mailMessage.BodyEncoding = Encoding.UTF8;
                }
                catch (Exception exEFM01)
                {
                    string strMsg1 = string.Format("{0} exception caught", exEFM01);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.EFM01");
                }
                KeepHeadersOnly(mailMessage);
                if (iExportType == 20 || iExportType == 21)
                {
                    string strName = string.Empty;
                    // number of the message in its folder: the files saved since the last folder's upload
                    int iFileNo = Constants.lUploadFiles.Count - Constants.iLastUpload;
                    try
                    {
                        Aspose.Email.Mapi.MapiMessage msg1 = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailMessage, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                        strName = GetSavingName(msg1, mailMessage, iFileNo);
                    }
                    catch (Exception exEFM03)
                    {
                        string strMsg1 = string.Format("{0} exception caught", exEFM03);
                        Log.WriteErrorLog(" " + strMsg1 + " in VC.EFM03");
                    }
                    strName = ToEmlFileName(strName);
                    if (string.IsNullOrEmpty(strName))
                    {
                        strName = iFileNo.ToString();
                    }
                    string strEmlPath = strUploadDir + "/" + strName + ".eml";
                    int itmp = 1;
                    while (File.Exists(strEmlPath))
                    {
                        strEmlPath = strUploadDir + "/" + strName + "_" + itmp + ".eml";
                        itmp++;
                    }
                    mailMessage.Save(strEmlPath, Aspose.Email.SaveOptions.DefaultEml);
                    Constants.lUploadFiles.Add(strEmlPath);
                    iUploadCount++;
                    iRet = 0;
                }
                else if (IsIMAPDestType(iExportType))
                {
                    imapClientDest.AppendMessages(IMAPDestPath, new List<Aspose.Email.MailMessage> { mailMessage });
                    ConvertedEMailsPerFolderCountList[iFolderIndex]++;
                    iTotConvertedEmailsCount++;
                    iRet = 0;
                }
                else
                {
                    Log.WriteErrorLog("The " + GetExportTypeString(iExportType) + " export needs the MailBee connection (retry) in VC.EFM04");
                }
            }
            catch (Exception exEFM05)
            {
                string strMsg1 = string.Format("{0} exception caught", exEFM05);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.EFM05");
                iRet = 1;
            }
            if (iRet == 0 && bCounted)
            {
                FailedEMailsPerFolderCountList[iFolderIndex]--;
                iTotFailedEmailsCount--;
            }
            if (iRet == 1 && !bCounted)
            {
                FailedEMailsPerFolderCountList[iFolderIndex]++;
                iTotFailedEmailsCount++;
            }
            BeginInvokeOnMainThread(() =>
            {
                UpdateExportStatus();
            });
            return iRet;
        }

        private void UploadFolderFiles()
        {
            if ((iExportType != 20 && iExportType != 21) || Constants.lUploadFiles.Count <= Constants.iLastUpload)
            {
                return;
            }
            try
            {
                bIsThreadRunning = true;
                Thread uploadThread;
                if (iExportType == 20)
                {
                    uploadThread = new Thread(ThreadDropboxUpload);
                }
                else
                {
                    uploadThread = new Thread(ThreadGoogleDriveUpload);
                }
                uploadThread.Start();
                while (bIsThreadRunning)
                {
                    Thread.Sleep(100);
                }
            }
            catch (Exception exUFF01)
            {
                string strMsg1 = string.Format("{0} exception caught", exUFF01);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.UFF01");
                bIsThreadRunning = false;
            }
        }

        private void bkThreadTab4Next_DoWork(object sender, DoWorkEventArgs eArgs)
        {
            Aspose.Email.Clients.Imap.ImapClient imapClientSrc = null;
            Imap imap = null;
            Aspose.Email.Storage.Pst.PersonalStorage pst = null;
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception exTH01)
            {
                string strMsg1 = string.Format("{0} exception caught", exTH01);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.TH01");
            }

            try
            {
                string strExpType1 = GetExportTypeString(iExportType);
                Log.WriteLog("Saving Type : " + strExpType1);
                Log.WriteLog("\n");
                ThreadInitialization();

                Constants.iFileIndexForProgress = 0;
                Constants.iLastUpload = 0;
                Constants.lUploadFiles.Clear();
                iUploadCount = 0;
                bIsThreadRunning = false;

                DateTime v1 = DateTime.Now;
                String[] sss = v1.GetDateTimeFormats();
                string strdate = sss[15].Replace('/', '-').Replace(':', '-');
                string strRunName = "TalsaTix_" + strdate;
                Constants.strDestRoot = strDestFilePathTab3;
                Constants.PathForDropBox = strRunName;
                Constants.RootPathForDropBox = strdate;
                if (iExportType < 13)
                {
                    strDestFilePath = strDestFilePathTab3 + "/" + strRunName;
                }
                else
                {
                    strDestFilePath = strRunName;
                }
                try
                {
                    if (iExportType == 8)
                    {
                        Directory.CreateDirectory(strDestFilePath + ".sbd");
                        File.Create(strDestFilePath).Close();
                    }
                    else if (iExportType < 13)
                    {
                        Directory.CreateDirectory(strDestFilePath);
                    }
                    if (iExportType == 0)
                    {
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.Create(strDestFilePath + "/" + Tab1SourceEmail + ".pst", Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    }
                }
                catch (Exception exTH02)
                {
                    string strNemsg = string.Format("{0} exception caught", exTH02);
                    Log.WriteErrorLog(" " + strNemsg + " in VC.TH02");
                    bMainThreadComplete = true;
                    BeginInvokeOnMainThread(() =>
                    {
                        OnExportCompleteInCaseOfError();
                    });
                    BeginInvokeOnMainThread(() =>
                    {
                        EnableStartBackupButton();
                    });
                    return;
                }

                iForIndex = 0;
                IntermediateProgress = 0;
                iCurMsgFilesCount = 0;
                iFileCountForDisplay = 0;
                iCurThreadCount = 0;
                if (iLibFlag == 1)
                {
                    try
                    {
                        if (Tab1NextThread_LoginForMailBee(ref imap) == 1)
                        {
                            ConnectionAlertResponse = 0;
                            BeginInvokeOnMainThread(() =>
                            {
                                ServerConnectionFailureAlert();
                            });
                            bMainThreadComplete = true;
                            BeginInvokeOnMainThread(() =>
                            {
                                ShowXButton();
                            });
                            BeginInvokeOnMainThread(() =>
                            {
                                EnableStartBackupButton();
                            });
                            return;
                        }
                    }
                    catch (Exception exTH03)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTH03);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TH03");
                        imap = null;
                    }
                    if (imap == null)
                    {
                        iLibFlag = 2;
                    }
                }
                if (iLibFlag == 2)
                {
                    try
                    {
                        if (Tab1NextThread_Login(ref imapClientSrc) == 1)
                        {
                            imapClientSrc = null;
                        }
                    }
                    catch (Exception exTH04)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTH04);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TH04");
                        imapClientSrc = null;
                    }
                    if (imapClientSrc == null)
                    {
                        bMainThreadComplete = true;
                        BeginInvokeOnMainThread(() =>
                        {
                            ShowXButton();
                        });
                        BeginInvokeOnMainThread(() =>
                        {
                            EnableStartBackupButton();
                        });
                        return;
                    }
                }
                BeginInvokeOnMainThread(() =>
                {
                    DisableStartBackupButton();
                });

                string strDelim = MailBeeDelimiter;
                foreach (string folder in inputListFin)
                {
                    Constants.iFileIndexForProgress = 0;
                    FailedList.Clear();
                    NewFailedList.Clear();
                    List<int> lFailedMsgs = new List<int>();
                    List<string> lFailedUids = new List<string>();

                    string sScanInfoStr = selectedSource + "," + Tab1SourceEmail + "," + folder;
                    bool bEntryFound = false;
                    int lStartPoint = 1;
                    try
                    {
                        if (bResume)
                        {
                            Log.FindEntryInInfoFile(sScanInfoStr, ref lStartPoint, ref bEntryFound);
                            if (lStartPoint < 1)
                            {
                                lStartPoint = 1;
                            }
                        }
                    }
                    catch (Exception exTH05)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTH05);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TH05");
                        lStartPoint = 1;
                    }

                    if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                    {
                        break;
                    }
                    curFolder = folder;
                    string strFolderPath = folder;
                    if (iLibFlag == 1 && strDelim.Length > 0 && strDelim != "/")
                    {
                        strFolderPath = folder.Replace(strDelim, "/");
                    }
                    strFolderPath = strFolderPath.Trim('/');
                    curFolderList.Insert(iForIndex, strFolderPath);
                    AddFolderOutputPlaceholders();
                    if (TotEMailsPerFolderCountList[iForIndex] == 0)
                    {
                        ConvertedEMailsPerFolderCountList.Insert(iForIndex, 0);
                        FailedEMailsPerFolderCountList.Insert(iForIndex, 0);
                        ExportedStatusList.Insert(iForIndex, "Skipped");
                        Log.WriteLog("Folder: " + inputListFin[iForIndex]);
                        Log.WriteLog("Converted Messages Count: " + 0);
                        Log.WriteLog("Failed Messages Count: " + 0);
                        Log.WriteLog("Status: " + "Skipped");
                        Log.WriteLog("\n");
                        iTotFoldersSkippedCount++;
                        iFileCountForDisplay++;
                        iForIndex++;
                        continue;
                    }

                    bool bFolderReady = true;
                    try
                    {
                        CreateFolderOutput(strFolderPath, strRunName, pst);
                    }
                    catch (Exception exTH06)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTH06);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TH06");
                        bFolderReady = false;
                    }
                    string strUploadDir = Constants.strDestRoot + "/" + strRunName + "/" + strFolderPath;

                    iFileCountForDisplay++;
                    iCurConvertedEMailsPerFolder = 0;
                    ConvertedEMailsPerFolderCountList.Insert(iForIndex, 0);
                    FailedEMailsPerFolderCountList.Insert(iForIndex, 0);
                    ExportedStatusList.Insert(iForIndex, "in progress");
                    try
                    {
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateExportStatus();
                        });
                    }
                    catch (Exception exTH07)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTH07);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TH07");
                    }

                    iTotalMessages = 0;
                    iPageListStatus = 0;
                    int iQueued = 0;
                    int iFolderIndex = iForIndex;
                    int ii = lStartPoint;
                    int iMessageCount = 0;
                    if (!bFolderReady)
                    {
                        iPageListStatus = 2;
                    }
                    else if (iLibFlag == 1)
                    {
                        try
                        {
                            imap.SelectFolder(folder);
                            iMessageCount = imap.MessageCount;
                        }
                        catch (Exception exTH08)
                        {
                            string strNemsg1 = string.Format("{0} exception caught", exTH08);
                            Log.WriteErrorLog(" " + strNemsg1 + " in VC.TH08");
                            iPageListStatus = 2;
                            ConnectionAlertResponse = 0;
                            BeginInvokeOnMainThread(() =>
                            {
                                ServerConnectionFailureAlert();
                            });
                        }
                        for (ii = lStartPoint; ii <= iMessageCount; ii++)
                        {
                            if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount + iQueued >= 25))
                            {
                                break;
                            }
                            if (ii % 10 == 0)
                            {
                                int iNext = ii;
                                BeginInvokeOnMainThread(() =>
                                {
                                    Log.AddEntryToInfoFile(sScanInfoStr, iNext);
                                });
                            }
                            iTotalMessages++;
                            int iRet = 1;
                            if (iExportType == 20 || iExportType == 21)
                            {
                                Aspose.Email.MailMessage mailMessage = null;
                                try
                                {
                                    MailBee.Mime.MailMessage msg = imap.DownloadEntireMessage(ii, false);
                                    if (msg != null)
                                    {
                                        MemoryStream stream1 = new MemoryStream();
                                        msg.SaveMessage(stream1);
                                        stream1.Position = 0;
                                        mailMessage = Aspose.Email.MailMessage.Load(stream1);
                                    }
                                }
                                catch (Exception exTH09)
                                {
                                    string strNemsg1 = string.Format("{0} exception caught", exTH09);
                                    Log.WriteErrorLog(" " + strNemsg1 + " in VC.TH09");
                                    Log.WriteErrorLog("Message no : " + ii + ", Folder : " + folder);
                                }
                                if (mailMessage == null)
                                {
                                    FailedEMailsPerFolderCountList[iFolderIndex]++;
                                    iTotFailedEmailsCount++;
                                    iRet = 1;
                                }
                                else
                                {
                                    iRet = ExportFetchedMessage(mailMessage, iFolderIndex, strUploadDir, false);
                                }
                                if (iRet == 0)
                                {
                                    iQueued++;
                                }
                            }
                            else
                            {
                                iRet = ExportMessageThroughRetry(ref imap, folder, ii, iFolderIndex, false);
                            }
                            if (iRet == 1)
                            {
                                lFailedMsgs.Add(ii);
                            }
                            try
                            {
                                if (iExportType != 20 && iExportType != 21)
                                {
                                    IntermediateProgress = iFolderIndex * ProgressValue + (ii - lStartPoint + 1) * (ProgressValue / (iMessageCount - lStartPoint + 1));
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        UpdateIntermediateProgressBar();
                                    });
                                }
                            }
                            catch (Exception exTH10)
                            {
                                string strMsg777 = string.Format("{0} exception caught", exTH10);
                                Log.WriteErrorLog(" " + strMsg777 + " in VC.TH10");
                            }
                        }
                        // retry for the failed ones
                        if (iExportType != 20 && iExportType != 21)
                        {
                            foreach (int f in lFailedMsgs.ToArray())
                            {
                                if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                                {
                                    break;
                                }
                                if (ExportMessageThroughRetry(ref imap, folder, f, iFolderIndex, true) != 1)
                                {
                                    lFailedMsgs.Remove(f);
                                }
                            }
                        }
                    }
                    else if (iLibFlag == 2)
                    {
                        int iCount = 30;
                        Aspose.Email.Clients.Imap.PageSettings pageSettings1 = null;
                        Aspose.Email.Clients.Imap.ImapPageInfo imapPageInfo = null;
                        try
                        {
                            imapClientSrc.SelectFolder(folder);
                            pageSettings1 = new Aspose.Email.Clients.Imap.PageSettings();
                            pageSettings1.AscendingSorting = true;
                            imapPageInfo = imapClientSrc.ListMessagesByPage(iCount, pageSettings1);
                        }
                        catch (Exception exTH11)
                        {
                            string strNemsg1 = string.Format("{0} exception caught", exTH11);
                            Log.WriteErrorLog(" " + strNemsg1 + " in VC.TH11");
                            iPageListStatus = 2;
                            imapPageInfo = null;
                        }
                        int iSeq = 0;
                        while (imapPageInfo != null)
                        {
                            foreach (Aspose.Email.Clients.Imap.ImapMessageInfo fInfo in imapPageInfo.Items)
                            {
                                iSeq++;
                                if (iSeq < lStartPoint)
                                {
                                    continue;
                                }
                                if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount + iQueued >= 25))
                                {
                                    break;
                                }
                                if (iSeq % 10 == 0)
                                {
                                    int iNext = iSeq;
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        Log.AddEntryToInfoFile(sScanInfoStr, iNext);
                                    });
                                }
                                iTotalMessages++;
                                Aspose.Email.MailMessage mailMessage = null;
                                try
                                {
                                    mailMessage = imapClientSrc.FetchMessage(fInfo.UniqueId);
                                }
                                catch (Exception exTH12)
                                {
                                    string strNemsg1 = string.Format("{0} exception caught", exTH12);
                                    Log.WriteErrorLog(" " + strNemsg1 + " in VC.TH12");
                                }
                                int iRet;
                                if (mailMessage == null)
                                {
                                    FailedEMailsPerFolderCountList[iFolderIndex]++;
                                    iTotFailedEmailsCount++;
                                    iRet = 1;
                                }
                                else
                                {
                                    iRet = ExportFetchedMessage(mailMessage, iFolderIndex, strUploadDir, false);
                                }
                                if (iRet == 1)
                                {
                                    lFailedMsgs.Add(iSeq);
                                    lFailedUids.Add(fInfo.UniqueId);
                                }
                                if (iRet == 0 && (iExportType == 20 || iExportType == 21))
                                {
                                    iQueued++;
                                }
                                ii = iSeq + 1;
                            }
                            if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount + iQueued >= 25))
                            {
                                break;
                            }
                            try
                            {
                                if (imapPageInfo.LastPage)
                                {
                                    break;
                                }
                                imapPageInfo = imapClientSrc.ListMessagesByPage(imapPageInfo.NextPage, pageSettings1);
                            }
                            catch (Exception exTH13)
                            {
                                string strMsg = string.Format("{0} exception caught", exTH13);
                                Log.WriteErrorLog(" " + strMsg + " in VC.TH13");
                                iPageListStatus = 2;
                                break;
                            }
                        }
                        // ii is the first message not done; pages not listed yet still hold messages
                        iMessageCount = (imapPageInfo != null && !imapPageInfo.LastPage) ? ii : iSeq;
                        // retry for the failed ones
                        if (iExportType != 20 && iExportType != 21)
                        {
                            for (int k = lFailedUids.Count - 1; k >= 0; k--)
                            {
                                if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                                {
                                    break;
                                }
                                Aspose.Email.MailMessage mailMessage = null;
                                try
                                {
                                    mailMessage = imapClientSrc.FetchMessage(lFailedUids[k]);
                                }
                                catch (Exception exTH14)
                                {
                                    string strNemsg1 = string.Format("{0} exception caught", exTH14);
                                    Log.WriteErrorLog(" " + strNemsg1 + " in VC.TH14");
                                }
                                if (mailMessage != null && ExportFetchedMessage(mailMessage, iFolderIndex, strUploadDir, true) != 1)
                                {
                                    lFailedMsgs.RemoveAt(k);
                                    lFailedUids.RemoveAt(k);
                                }
                            }
                        }
                    }

                    UploadFolderFiles();
                    CloseFolderOutput(iForIndex);

                    if (bFolderReady)
                    {
                        if (ii <= iMessageCount)
                        {
                            int iNext = ii;
                            BeginInvokeOnMainThread(() =>
                            {
                                Log.AddEntryToInfoFile(sScanInfoStr, iNext);
                            });
                        }
                        else if (iPageListStatus != 2)
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                Log.RemoveEntryFromInfoFile(sScanInfoStr);
                            });
                        }
                    }
                    NewFailedList.Clear();
                    NewFailedList.AddRange(lFailedMsgs);

                    if (StopFlag)
                    {
                        ExportedStatusList[iForIndex] = "Aborted";
                    }
                    else if (iPageListStatus == 2)
                    {
                        ExportedStatusList[iForIndex] = "Failed";
                    }
                    else
                    {
                        ExportedStatusList[iForIndex] = "Completed";
                    }
                    Progress = ProgressValue * (iForIndex + 1);
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateProgressBar();
                    });
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateExportStatus();
                    });
                    Log.WriteLog("Folder: " + inputListFin[iForIndex]);
                    Log.WriteLog("Messages Starting Point: " + lStartPoint);
                    Log.WriteLog("Converted Messages Count: " + ConvertedEMailsPerFolderCountList[iForIndex]);
                    Log.WriteLog("Failed Messages Count: " + FailedEMailsPerFolderCountList[iForIndex]);
                    if (NewFailedList.Count > 0)
                    {
                        string strFailedDetails = "";
                        foreach (int v in NewFailedList)
                        {
                            if (strFailedDetails.Length < 1)
                                strFailedDetails = v.ToString();
                            else
                                strFailedDetails = strFailedDetails + ", " + v.ToString();
                        }
                        Log.WriteLog("Failed Messages details: " + strFailedDetails);
                    }
                    Log.WriteLog("Total Messages: " + TotEMailsPerFolderCountList[iForIndex]);
                    Log.WriteLog("Status: " + ExportedStatusList[iForIndex]);
                    Log.WriteLog("----------------------------------------------");
                    Log.WriteLog("\n");
                    iCurMsgFilesCount++;
                    iForIndex++;
                }
                try
                {
                    if (imap != null)
                    {
                        imap.Disconnect();
                    }
                    if (imapClientSrc != null)
                    {
                        imapClientSrc.Dispose();
                    }
                    if (pst != null)
                    {
                        pst.Dispose();
                    }
                }
                catch (Exception exTH15)
                {
                    string strMsg1 = string.Format("{0} exception caught", exTH15);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TH15");
                }
                bMainThreadComplete = true;
                BeginInvokeOnMainThread(() =>
                {
                    MainThreadCompleteProc();
                });
                BeginInvokeOnMainThread(() =>
                {
                    EnableStartBackupButton();
                });
            }
            catch (Exception exTH16)
            {
                string strNemsg = string.Format("{0} exception caught", exTH16);
                Log.WriteErrorLog(" " + strNemsg + " in VC.TH16");
                try
                {
                    if (imap != null)
                    {
                        imap.Disconnect();
                    }
                    if (imapClientSrc != null)
                    {
                        imapClientSrc.Dispose();
                    }
                    if (pst != null)
                    {
                        pst.Dispose();
                    }
                }
                catch (Exception exTH17)
                {
                    string strMsg1 = string.Format("{0} exception caught", exTH17);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TH17");
                }
                bMainThreadComplete = true;
                BeginInvokeOnMainThread(() =>
                {
                    MainThreadCompleteProc();
                });
                BeginInvokeOnMainThread(() =>
                {
                    EnableStartBackupButton();
                });
            }
        }

        public int FillDataForTab2TreeEWS()
        {
            nodeTree.State = 2;
            EWSFolderUriList.Clear();
            try
            {
                long iNodeCount = 102;
                long iRootId = 101;
                foreach (Aspose.Email.Clients.Exchange.ExchangeFolderInfo folderInfo in ClientSource.ListSubFolders(mailboxInfoSource.RootUri))
                {
                    if (Tab2StopFlag == 1)
                    {
                        break;
                    }
                    GetSourceSubDirEWS(folderInfo, "", nodeTree, ref iNodeCount, iRootId);
                }
            }
            catch (Exception exFEWS01)
            {
                string strErrMsg = string.Format("{0} exception caught", exFEWS01);
                Log.WriteErrorLog(" " + strErrMsg + " in VC.FEWS01");
                return 1;
            }
            return 0;
        }

        private void GetSourceSubDirEWS(Aspose.Email.Clients.Exchange.ExchangeFolderInfo folderInfo, string strParentPath, Node parentNode, ref long Pid, long RootId)
        {
            try
            {
                string strPath = folderInfo.DisplayName;
                if (strParentPath.Length > 0)
                {
                    strPath = strParentPath + "/" + folderInfo.DisplayName;
                }
                int iMsgCount = folderInfo.TotalCount;
                Node NN1 = new Node(folderInfo.DisplayName + " (" + iMsgCount + ")", folderInfo.DisplayName, strPath, Pid, RootId, 1, 0, iMsgCount);
                NN1.State = 2;
                NN1.Parent = parentNode;
                EWSFolderUriList[strPath] = folderInfo.Uri;
                iTotMsgFilesCount = iTotMsgFilesCount + iMsgCount;
                long iId = Pid;
                Pid++;

                Tab2StatusText = strPath;
                BeginInvokeOnMainThread(() =>
                {
                    UpdateTab2Status();
                });

                foreach (Aspose.Email.Clients.Exchange.ExchangeFolderInfo childInfo in ClientSource.ListSubFolders(folderInfo.Uri))
                {
                    if (Tab2StopFlag == 1)
                    {
                        break;
                    }
                    GetSourceSubDirEWS(childInfo, strPath, NN1, ref Pid, iId);
                }
                parentNode.NodeList.Add(NN1);
                BeginInvokeOnMainThread(() =>
                {
                    RefreshTab2();
                });
            }
            catch (Exception exGSEWS01)
            {
                string strErrMsg = string.Format("{0} exception caught", exGSEWS01);
                Log.WriteErrorLog(" " + strErrMsg + " in VC.GSEWS01");
            }
        }

        private void bkThreadTab4Next_DoWorkSourceOffice365(object sender, DoWorkEventArgs eArgs)
        {
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception exTS01)
            {
                string strMsg1 = string.Format("{0} exception caught", exTS01);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.TS01");
            }

            try
            {
                string strExpType1 = GetExportTypeString(iExportType);
                Log.WriteLog("Saving Type : " + strExpType1);
                Log.WriteLog("\n");
                ThreadInitialization();

                DateTime v1 = DateTime.Now;
                String[] sss = v1.GetDateTimeFormats();
                Constants.strDestRoot = strDestFilePathTab3;
                string strdate = sss[15].Replace('/', '-').Replace(':', '-');
                strDestFilePath = "TalsaTix_" + strdate;
                Aspose.Email.Clients.Exchange.WebService.IEWSClient ewsClient = Client;
                Aspose.Email.Clients.Exchange.WebService.IEWSClient ewsClientSource = ClientSource;
                string strUriRoot = string.Empty;
                if (bPMailBox)
                {
                    strUriRoot = mailboxInfo.RootUri;
                }
                else
                {
                    strUriRoot = "archivemsgfolderroot";
                }
                try
                {
                    if (!bDefaultFolder)
                    {
                        if (!ewsClient.FolderExists(strUriRoot, strDestFilePath))
                        {
                            RootFolder = ewsClient.CreateFolder(strUriRoot, strDestFilePath);
                        }
                        else
                            RootFolder = ewsClient.GetFolderInfo(strDestFilePath);
                    }
                }
                catch (Exception exTS02)
                {
                    string strNemsg = string.Format("{0} exception caught", exTS02);
                    Log.WriteErrorLog(" " + strNemsg + " in VC.TS02");
                    if (strNemsg.IndexOf("Create folder failed") != -1)
                    {
                        BeginInvokeOnMainThread(() =>
                        {
                            CreateFolderFailedAlert();
                        });
                    }
                    bMainThreadComplete = true;
                    BeginInvokeOnMainThread(() =>
                    {
                        ShowXButton();
                    });
                    BeginInvokeOnMainThread(() =>
                    {
                        EnableStartBackupButton();
                    });
                    return;
                }
                iForIndex = 0;
                IntermediateProgress = 0;
                iCurMsgFilesCount = 0;
                iFileCountForDisplay = 0;
                iCurThreadCount = 0;
                BeginInvokeOnMainThread(() =>
                {
                    DisableStartBackupButton();
                });

                foreach (string folder in inputListFin)
                {
                    FailedList.Clear();
                    NewFailedList.Clear();
                    string sScanInfoStr = selectedSource + "," + Tab1SourceEmail + "," + folder;
                    bool bEntryFound = false;
                    int lStartPoint = 1;
                    try
                    {
                        if (bResume)
                        {
                            Log.FindEntryInInfoFile(sScanInfoStr, ref lStartPoint, ref bEntryFound);
                            if (lStartPoint < 1)
                            {
                                lStartPoint = 1;
                            }
                        }
                    }
                    catch (Exception exTS03)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTS03);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TS03");
                        lStartPoint = 1;
                    }

                    if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                    {
                        break;
                    }
                    curFolder = folder;
                    curFolderList.Insert(iForIndex, folder);
                    if (TotEMailsPerFolderCountList[iForIndex] == 0)
                    {
                        ConvertedEMailsPerFolderCountList.Insert(iForIndex, 0);
                        FailedEMailsPerFolderCountList.Insert(iForIndex, 0);
                        ExportedStatusList.Insert(iForIndex, "Skipped");
                        Log.WriteLog("Folder: " + inputListFin[iForIndex]);
                        Log.WriteLog("Converted Messages Count: " + 0);
                        Log.WriteLog("Failed Messages Count: " + 0);
                        Log.WriteLog("Status: " + "Skipped");
                        Log.WriteLog("\n");
                        iTotFoldersSkippedCount++;
                        iFileCountForDisplay++;
                        iForIndex++;
                        continue;
                    }

                    iFileCountForDisplay++;
                    iCurConvertedEMailsPerFolder = 0;
                    ConvertedEMailsPerFolderCountList.Insert(iForIndex, 0);
                    FailedEMailsPerFolderCountList.Insert(iForIndex, 0);
                    ExportedStatusList.Insert(iForIndex, "in progress");
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateExportStatus();
                    });
                    int iFolderIndex = iForIndex;
                    iPageListStatus = 0;

                    string strDestFolderPath = folder;
                    Aspose.Email.Clients.Exchange.ExchangeFolderInfo exchangeFolderInfo = null;
                    Aspose.Email.Clients.Exchange.ExchangeMessageInfoCollection messageInfoCollection = null;
                    try
                    {
                        if (!bDefaultFolder)
                        {
                            strDestFolderPath = strDestFilePath + "/" + folder;
                        }
                        if (!ewsClient.FolderExists(strUriRoot, strDestFolderPath))
                        {
                            exchangeFolderInfo = ewsClient.CreateFolder(strUriRoot, strDestFolderPath);
                        }
                        else
                            exchangeFolderInfo = ewsClient.GetFolderInfo(strDestFolderPath);
                        IMAPDestPath = strDestFolderPath;
                        string strSourceUri = EWSFolderUriList[folder];
                        messageInfoCollection = ewsClientSource.ListMessages(strSourceUri);
                    }
                    catch (Exception exTS04)
                    {
                        string strNemsg = string.Format("{0} exception caught", exTS04);
                        Log.WriteErrorLog(" " + strNemsg + " in VC.TS04");
                        if (strNemsg.IndexOf("401") != -1)
                        {
                            RefreshOffice365SourceToken(ref ewsClientSource, Tab1SourceEmail);
                            ClientSource = ewsClientSource;
                        }
                        iPageListStatus = 2;
                    }

                    int ii = lStartPoint;
                    int iMessageCount = 0;
                    if (messageInfoCollection != null)
                    {
                        iMessageCount = messageInfoCollection.Count;
                        for (ii = lStartPoint; ii <= iMessageCount; ii++)
                        {
                            if (StopFlag || (strProductType == "1" && iTotConvertedEmailsCount >= 25))
                            {
                                break;
                            }
                            if (ii % 10 == 0)
                            {
                                int iNext = ii;
                                BeginInvokeOnMainThread(() =>
                                {
                                    Log.AddEntryToInfoFile(sScanInfoStr, iNext);
                                });
                            }
                            Aspose.Email.Clients.Exchange.ExchangeMessageInfo messageInfo = messageInfoCollection[ii - 1];
                            Aspose.Email.MailMessage mailMessage = null;
                            int iFetchTry = 0;
                            while (mailMessage == null && iFetchTry < 2)
                            {
                                try
                                {
                                    mailMessage = ewsClientSource.FetchMessage(messageInfo.UniqueUri);
                                }
                                catch (Exception exTS05)
                                {
                                    string strNemsg = string.Format("{0} exception caught", exTS05);
                                    Log.WriteErrorLog(" " + strNemsg + " in VC.TS05");
                                    Log.WriteErrorLog("Message no : " + ii + ", Folder : " + folder);
                                    if (strNemsg.IndexOf("401") != -1)
                                    {
                                        RefreshOffice365SourceToken(ref ewsClientSource, Tab1SourceEmail);
                                        ClientSource = ewsClientSource;
                                    }
                                }
                                iFetchTry++;
                            }
                            if (mailMessage == null)
                            {
                                FailedEMailsPerFolderCountList[iFolderIndex]++;
                                iTotFailedEmailsCount++;
                                NewFailedList.Add(ii);
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateExportStatus();
                                });
                                continue;
                            }
                            bool bSaveMessage = true;
                            try
                            {
                                if (bApplyFilters)
                                {
                                    bSaveMessage = CheckMessageSave(mailMessage.From.ToString(), mailMessage.To.ToString(), mailMessage.Subject.ToString(), mailMessage.Date);
                                }
                            }
                            catch (Exception exTS06)
                            {
                                string strNemsg = string.Format("{0} exception caught", exTS06);
                                Log.WriteErrorLog(" " + strNemsg + " in VC.TS06");
                            }
                            if (!bSaveMessage)
                            {
                                continue;
                            }
                            KeepHeadersOnly(mailMessage);
                            int iAppendTry = 0;
                            while (true)
                            {
                                try
                                {
                                    ewsClient.AppendMessage(exchangeFolderInfo.Uri, mailMessage);
                                    ConvertedEMailsPerFolderCountList[iFolderIndex]++;
                                    iTotConvertedEmailsCount++;
                                    break;
                                }
                                catch (Exception exTS08)
                                {
                                    string strMsg1 = string.Format("{0} exception caught", exTS08);
                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TS08");
                                    if (iAppendTry >= 2)
                                    {
                                        FailedEMailsPerFolderCountList[iFolderIndex]++;
                                        iTotFailedEmailsCount++;
                                        NewFailedList.Add(ii);
                                        break;
                                    }
                                    iAppendTry++;
                                    if (strMsg1.IndexOf(@"401") != -1 && iExportType == 16)
                                    {
                                        RefreshOfficeToken(16, strOffice365URINameTarget, ref exchangeFolderInfo, strDestFolderPath, "", "", false, false);
                                        ewsClient = Client;
                                    }
                                }
                            }
                            BeginInvokeOnMainThread(() =>
                            {
                                UpdateExportStatus();
                            });
                            try
                            {
                                IntermediateProgress = iFolderIndex * ProgressValue + (ii - lStartPoint + 1) * (ProgressValue / (iMessageCount - lStartPoint + 1));
                                BeginInvokeOnMainThread(() =>
                                {
                                    UpdateIntermediateProgressBar();
                                });
                            }
                            catch (Exception exTS09)
                            {
                                string strMsg777 = string.Format("{0} exception caught", exTS09);
                                Log.WriteErrorLog(" " + strMsg777 + " in VC.TS09");
                            }
                        }
                        if (ii <= iMessageCount)
                        {
                            int iNext = ii;
                            BeginInvokeOnMainThread(() =>
                            {
                                Log.AddEntryToInfoFile(sScanInfoStr, iNext);
                            });
                        }
                        else
                        {
                            BeginInvokeOnMainThread(() =>
                            {
                                Log.RemoveEntryFromInfoFile(sScanInfoStr);
                            });
                        }
                    }

                    if (StopFlag)
                    {
                        ExportedStatusList[iForIndex] = "Aborted";
                    }
                    else if (iPageListStatus == 2)
                    {
                        ExportedStatusList[iForIndex] = "Failed";
                    }
                    else
                    {
                        ExportedStatusList[iForIndex] = "Completed";
                    }
                    Progress = ProgressValue * (iForIndex + 1);
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateProgressBar();
                    });
                    BeginInvokeOnMainThread(() =>
                    {
                        UpdateExportStatus();
                    });
                    Log.WriteLog("Folder: " + inputListFin[iForIndex]);
                    Log.WriteLog("Messages Starting Point: " + lStartPoint);
                    Log.WriteLog("Converted Messages Count: " + ConvertedEMailsPerFolderCountList[iForIndex]);
                    Log.WriteLog("Failed Messages Count: " + FailedEMailsPerFolderCountList[iForIndex]);
                    if (NewFailedList.Count > 0)
                    {
                        string strFailedDetails = "";
                        foreach (int v in NewFailedList)
                        {
                            if (strFailedDetails.Length < 1)
                                strFailedDetails = v.ToString();
                            else
                                strFailedDetails = strFailedDetails + ", " + v.ToString();
                        }
                        Log.WriteLog("Failed Messages details: " + strFailedDetails);
                    }
                    Log.WriteLog("Total Messages: " + TotEMailsPerFolderCountList[iForIndex]);
                    Log.WriteLog("----------------------------------------------");
                    Log.WriteLog("\n");
                    iCurMsgFilesCount++;
                    iForIndex++;
                }
                bMainThreadComplete = true;
                BeginInvokeOnMainThread(() =>
                {
                    MainThreadCompleteProc();
                });
                BeginInvokeOnMainThread(() =>
                {
                    EnableStartBackupButton();
                });
            }
            catch (Exception exTS10)
            {
                string strNemsg = string.Format("{0} exception caught", exTS10);
                Log.WriteErrorLog(" " + strNemsg + " in VC.TS10");
                bMainThreadComplete = true;
                BeginInvokeOnMainThread(() =>
                {
                    MainThreadCompleteProc();
                });
                BeginInvokeOnMainThread(() =>
                {
                    EnableStartBackupButton();
                });
            }
        }

        [Action("Tab1LoginButtonClick:")]
        void Tab1LoginButtonClick(NSObject sender)
        {
            try
            {
                DisableTab1LoginButton();
                Tab1ProgressBar.StartAnimation(this);
                CheckForInternetConnection();
            }
            catch (Exception exT1LB01)
            {
                string strMsg1 = string.Format("{0} exception caught", exT1LB01);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.T1LB01");
                EnableTab1LoginButton();
            }
        }

        [Action("Tab2StartBackupClick:")]
        void Tab2StartBackupClick(NSObject sender)
        {
            try
            {
                GetSelectedExportType();
                inputListFin.Clear();
                inputListFinRoot.Clear();
                TotEMailsPerFolderCountList.Clear();
                GetSelectedItems(nodeTree);
                if (inputListFin.Count == 0)
                {
                    NSAlert objAlert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        InformativeText = "Please select at least one folder to back up.",
                        MessageText = "No folder selected",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    objAlert.RunModal();
                    return;
                }
                if ((iExportType == 20 && !bDropBoxAuth) || (iExportType == 21 && !bGoogleDriveAuth))
                {
                    NSAlert objAlert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        InformativeText = "Please authorize your " + GetExportTypeString(iExportType) + " account first.",
                        MessageText = "Authorization required",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    objAlert.RunModal();
                    return;
                }

                if (!string.IsNullOrEmpty(DestPathField.StringValue))
                {
                    strDestFilePathTab3 = DestPathField.StringValue.Trim();
                }
                if (string.IsNullOrEmpty(strDestFilePathTab3))
                {
                    strDestFilePathTab3 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }

                bApplyFilters = Tab3Check1.State == NSCellStateValue.On;
                bDateRangeFilter = Tab3Check1DateRangeCheck.State == NSCellStateValue.On;
                bFromFilter = Tab3Check1FromCheck.State == NSCellStateValue.On;
                bToFilter = Tab3Check1ToCheck.State == NSCellStateValue.On;
                bSubjectFilter = Tab3Check1SubCheck.State == NSCellStateValue.On;
                strFromFilter = Tab3Check1FromText.StringValue.Trim();
                strToFilter = Tab3Check1ToText.StringValue.Trim();
                strSubjectFilter = Tab3Check1SubText.StringValue.Trim();
                if (bApplyFilters && bDateRangeFilter)
                {
                    try
                    {
                        // the popups only trim February's days: a 31 left on a 30-day month means its last day
                        int iSY = Int32.Parse(SYear.SelectedItem.Title), iSM = DateTime.ParseExact(SMonth.SelectedItem.Title, "MMM", System.Globalization.CultureInfo.InvariantCulture).Month;
                        int iEY = Int32.Parse(EYear.SelectedItem.Title), iEM = DateTime.ParseExact(EMonth.SelectedItem.Title, "MMM", System.Globalization.CultureInfo.InvariantCulture).Month;
                        dtStartDate = new DateTime(iSY, iSM, Math.Min(Int32.Parse(SDate.SelectedItem.Title), DateTime.DaysInMonth(iSY, iSM)));
                        dtEndDate = new DateTime(iEY, iEM, Math.Min(Int32.Parse(EDate.SelectedItem.Title), DateTime.DaysInMonth(iEY, iEM)));
                    }
                    catch (Exception exT2SB01)
                    {
                        string strMsg1 = string.Format("{0} exception caught", exT2SB01);
                        Log.WriteErrorLog(" " + strMsg1 + " in VC.T2SB01");
                        bDateRangeFilter = false;
                    }
                }
                bAdvancedOptions = Tab3Check2.State == NSCellStateValue.On;
                bHeadersOnly = Tab3Check22.State == NSCellStateValue.On;
                SelectedNamingCon = (int)PopupNameCon.IndexOfSelectedItem;
                ProgressValue = 100.0 / inputListFin.Count;
                bDefaultFolder = Tab2DefaultFolder.State == NSCellStateValue.On;

                if (iExportType == 13 || iExportType == 14 || iExportType == 15 || iExportType == 18 || iExportType == 19 || iExportType == 23)
                {
                    IMAPEmailDest = Tab2Box3EmailEdit.StringValue.Trim();
                    IMAPPassDest = Tab2Box3PassEdit.StringValue.Trim();
                    IMAPPortDest = Constants.IMAP_PORT;
                    switch (iExportType)
                    {
                        case 13:
                            IMAPHostDest = Tab2Box3HostEdit.StringValue.Trim();
                            IMAPPortDest = Tab2Box3PortEdit.StringValue.Trim();
                            break;
                        case 14:
                        case 15:
                            IMAPHostDest = Constants.GMAIL_HOST;
                            break;
                        case 18:
                            IMAPHostDest = Constants.REDIFF_HOST;
                            break;
                        case 19:
                            IMAPHostDest = Constants.YAHOO_HOST;
                            break;
                        case 23:
                            IMAPHostDest = Constants.OUTLOOK_HOST;
                            break;
                    }
                }
                else if (iExportType == 16 || iExportType == 17 || iExportType == 22)
                {
                    EWSEmail = (iExportType == 17 ? Tab2Box3EmailEdit : Tab2Box4EmailEdit).StringValue.Trim();
                    EWSPass = (iExportType == 17 ? Tab2Box3PassEdit : Tab2Box4PassEdit).StringValue.Trim();
                    EWSServer = Tab2Box4ServerEdit.StringValue.Trim();
                    bPMailBox = Tab2Box4PCheck.State == NSCellStateValue.On;
                }

                bResume = false;
                bool bPrevScan = false;
                Log.CheckForPrevScan(selectedSource + "," + Tab1SourceEmail, inputListFin, ref bPrevScan);
                if (bPrevScan)
                {
                    NSAlert objAlert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "A previous backup of the selected folders stopped before it was complete. Do you want to resume it from where it stopped?",
                        MessageText = "Resume backup",
                        Icon = NSImage.ImageNamed(NSImageName.Caution)
                    };
                    objAlert.AddButton("Yes");
                    objAlert.AddButton("No");
                    bResume = objAlert.RunModal() == 1000;
                }

                StopFlag = false;
                SkipFile = false;
                bMainThreadComplete = false;
                Tab4ProgressBar.DoubleValue = 0;
                HideXButton();
                ShowStopButton();

                BackgroundWorker bkThread = new BackgroundWorker();
                if (iExportType == 13 || iExportType == 14 || iExportType == 15 || iExportType == 18 || iExportType == 19 || iExportType == 23)
                {
                    Tab2ShowBusyCursor();
                    Tab2WaitMessage2.StringValue = "Connecting. Please wait...";
                    bkThread.DoWork += new DoWorkEventHandler(Tab2_IMAPLoginThread);
                }
                else if (iExportType == 16 || iExportType == 17 || iExportType == 22)
                {
                    Tab2ShowBusyCursor();
                    Tab2WaitMessage2.StringValue = "Connecting. Please wait...";
                    bkThread.DoWork += new DoWorkEventHandler(Tab2_EWSLoginThread);
                }
                else
                {
                    CallTab4();
                    bkThread.DoWork += new DoWorkEventHandler(bkThreadTab4Next_DoWork);
                }
                bkThread.RunWorkerAsync();
            }
            catch (Exception exT2SB02)
            {
                string strMsg1 = string.Format("{0} exception caught", exT2SB02);
                Log.WriteErrorLog(" " + strMsg1 + " in VC.T2SB02");
            }
        }

        [Action("StopButtonClick:")]
        void StopButtonClick(NSObject sender)
        {
            if (StopButton.Title == "Show Report")
            {
                string fileMigrationLog = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                fileMigrationLog += "/TalsaTix" + "/" + Constants.PRODUCTNAMEDIR + "/" + "SavingLog.txt";
                try
                {
                    System.Diagnostics.Process.Start(fileMigrationLog);
                }
                catch (Exception exSBC01)
                {
                    string strMsg1 = string.Format("{0} exception caught", exSBC01);
                    Log.WriteErrorLog(" " + strMsg1 + " in VC.SBC01");
                }
                return;
            }
            StopFlag = true;
        }

        [Action("Tab2StopButtonClick:")]
        void Tab2StopButtonClick(NSObject sender)
        {
            Tab2StopFlag = 1;
            Tab2StopButton.Enabled = false;
        }

        [Action("PopupNameConClick:")]
        void PopupNameConClick(NSObject sender)
        {
            SelectedNamingCon = (int)PopupNameCon.IndexOfSelectedItem;
        }
    }
}
