using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.IO;
using ExchangeWebService;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using ExchangeWebService.Common;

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
                ThreadInitializaion();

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
                            CreatFolderFailedAlert();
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
                iFileCountForDispaly = 0;
                iCurThreadCount = 0;
                if (iLibFlag == 1)
                {
                    try
                    {
                        if (Tab1NextThread_LoginForLib1(out imap) == 1)
                        {
                            Connection1AlertResponse = 0;
                            BeginInvokeOnMainThread(() =>
                            {
                                Connection1Alert1();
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
                            Tab1NextThread_Login(out imapClient);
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
                        Tab1NextThread_Login(out imapClient);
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
                    bool btmp1 = false;
                    int lStartPoint = 1;
                    try
                    {
                        if (bResume)
                        {
                            Log.FindEntryInInfoFile(sScanInfoStr, out lStartPoint, out btmp1);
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
                        iFileCountForDispaly++;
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
                    iFileCountForDispaly++;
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


                    int iTmpCount1 = 0;
                    Aspose.Email.Clients.Imap.PageSettings pageSettings1 = null;
                    Aspose.Email.Clients.Imap.ImapPageInfo imapPageInfo1 = null;
                    Aspose.Email.Clients.Imap.ImapMessageInfoCollection imapMessageInfoCollection = null;
                    try
                    {
                        if (iLibFlag == 1)
                        {
                            imap.SelectFolder(folder);
                            int v13 = imap.MessageCount;
                            iTmpCount1 = v13;
                        }
                        else if (iLibFlag == 2)
                        {
                            imapClient.SelectFolder(folder);
                            pageSettings1 = new Aspose.Email.Clients.Imap.PageSettings();
                            pageSettings1.AscendingSorting = true;
                            imapPageInfo1 = imapClient.ListMessagesByPage(iCount, pageSettings1);
                            imapPageInfo1 = imapClient.ListMessagesByPage(iCount, pageSettings1);
                            imapMessageInfoCollection = imapPageInfo1.Items;
                        }
                    }
                    catch (Exception e1)
                    {
                        string strNemsg1 = string.Format("{0} exception caught", e1);
                        Log.WriteErrorLog(" " + strNemsg1 + " in VC.Thread1901");
                        Connection1AlertResponse = 0;
                        BeginInvokeOnMainThread(() =>
                        {
                            Connection1Alert1();
                        });
                    }
                    iTotalMessages = 0;
                    num = 0;
                    int kkij = 0;
                    iFlag1 = 0;



                    if (iLibFlag == 1)
                    {
                        int ii;
                        for (ii = lStartPoint; ii <= iTmpCount1; ii++)
                        {
                            if (ii % 10 == 0)
                            {
                                BeginInvokeOnMainThread(() =>
                                {
                                    Log.AddEntryToInfoFile(sScanInfoStr, ii - 1);
                                });
                            }
                            string strUserInfo = string.Empty;
                            string strMsgNum1 = string.Empty;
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
                                int iDummy = iForIndex;
                                Aspose.Email.MailMessage mm1 = null;
                                MailBee.Mime.MailMessage msg = null;
                                try
                                {
                                    msg = imap.DownloadEntireMessage(ii, false);
                                    if(msg==null)
                                    {
                                        iTotFailedEmailsCount++;
                                        try
                                        {
                                            int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                            FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                        while (!CheckForInternetConnection1())
                                        {
                                            Connection1AlertResponse = 0;
                                            BeginInvokeOnMainThread(() =>
                                            {
                                                Connection1Alert();
                                            });
                                            while (Connection1AlertResponse != 1)
                                            {
                                                Thread.Sleep(100);
                                            }
                                            if (!Connection1AlertFlag)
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
                                    if(!Connection1AlertFlag)
                                    {
                                        break;
                                    }
                                    string strMsg = string.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + strMsg + " in VC.TP01");
                                    Log.WriteErrorLog("Message no : " + ii + ", Folder : " + folder);
                                    iTotFailedEmailsCount++;
                                    try
                                    {
                                        int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                        FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                        Tab1NextThread_LoginForLib1(out imap);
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
                                        int v13 = imap.MessageCount;
                                        iTmpCount1 = v13;
                                    }
                                    continue;
                                }

                                Stream stream1 = new MemoryStream();
                                msg.SaveMessage(stream1);
                                mm1 = Aspose.Email.MailMessage.Load(stream1);
                                if(mm1==null)
                                {
                                    iTotFailedEmailsCount++;
                                    try
                                    {
                                        int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                        FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                    strMsgNum1 = ii.ToString();
                                    strUserInfo = mm1.Subject + "_" + mm1.From + "_" + mm1.Date;
                                }
                                catch (Exception ex20)
                                {
                                    string strNemsg = string.Format("{0} exception caught", ex20);
                                    Log.WriteErrorLog(" " + strNemsg + " in VC.Thread20");
                                }
                                bool bDummy = true;
                                if (T3C1)
                                {
                                    bDummy = CheckMessageSave(mm1.From.ToString(), mm1.To.ToString(), mm1.Subject.ToString(), mm1.Date);
                                }
                                if (bDummy)
                                {
                                    try
                                    {
                                        try
                                        {
                                            mm1.BodyEncoding = Encoding.UTF8;
                                        }catch(Exception exTP03)
                                        {
                                            string strMsg1 = string.Format("{0} exception caught", exTP03);
                                            Log.WriteErrorLog(" " + strMsg1 + " in VC.TP03");
                                        }
                                        if (T3C2 && T3C22)
                                        {
                                            try
                                            {
                                                mm1.Body = "";
                                                mm1.HtmlBody = "";
                                            }
                                            catch (Exception exTP04)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTP04);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP04");
                                            }
                                            try
                                            {
                                                if (mm1.Attachments != null && mm1.Attachments.Count > 0)
                                                {
                                                    mm1.Attachments.Clear();
                                                }
                                            }
                                            catch (Exception exTP05)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTP05);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TP05");
                                            }
                                            try
                                            {
                                                if (mm1.LinkedResources != null && mm1.LinkedResources.Count > 0)
                                                {
                                                    mm1.LinkedResources.Clear();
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
                                            Aspose.Email.Mapi.MapiMessage msg1 = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mm1, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                            if(msg1==null)
                                            {
                                                Log.WriteErrorLog(" mapiMessage is null in VC.TP0701");
                                                iTotFailedEmailsCount++;
                                                try
                                                {
                                                    int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                    FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                    mm1.Save(msStream, Aspose.Email.SaveOptions.DefaultEml);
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
                                                                        int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                                        FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                int itry1 = 0;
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

                                                                                Client.AppendMessage(exchangeFolderInfo.Uri, mm1);
                                                                            }
                                                                            try
                                                                            {
                                                                                int iDummy1 = ConvertedEMailsPerFolderCountList[iDummy];
                                                                                ConvertedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                        if (itry1 >= 2)
                                                                        {
                                                                            string strPath22 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                                                                            strPath22 = strPath22 + "/" + "TalsaTix/" + Constants.PRODUCTNAMEDIR + "/" + IMAPDestPath;
                                                                            if (!System.IO.Directory.Exists(strPath22))
                                                                            {
                                                                                System.IO.Directory.CreateDirectory(strPath22);
                                                                            }
                                                                            string strEmlName1 = ToEmlFileName(mm1.Subject);
                                                                            string strEmlPath1 = strPath22 + "/" + strEmlName1 + ".eml";
                                                                            int itmp22 = 1;
                                                                            while (File.Exists(strEmlPath1))
                                                                            {
                                                                                strEmlPath1 = strPath22 + "/" + strEmlName1 + "_" + itmp22 + ".eml";
                                                                                itmp22++;
                                                                            }
                                                                            mm1.Save(strEmlPath1, Aspose.Email.SaveOptions.DefaultEml);
                                                                            try
                                                                            {
                                                                                int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                                                FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                        itry1++;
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
                                                IntermediateProgress = iDummy * ProgressValue + ii * (ProgressValue / TotEMailsPerFolderCountList[iDummy]);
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

                                    kkij++;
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
                                        string temp2 = "Previous Mail converted number(Mail Subject_From_Date): " + strMsgNum1 + "(" + strUserInfo + ")";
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
                        iFlag1 = 0;
                        if (ii < iTmpCount1)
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

                            foreach (Aspose.Email.Clients.Imap.ImapMessageInfo fInfo in imapMessageInfoCollection)
                            {
                                string strUserInfo = string.Empty;
                                string strMsgNum1 = string.Empty;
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
                                        strMsgNum1 = iTotalMessages.ToString();

                                        strUserInfo = fInfo.Subject + "_" + fInfo.From + "_" + fInfo.Date;
                                    }
                                    catch (Exception ex20)
                                    {
                                        string strNemsg = string.Format("{0} exception caught", ex20);
                                        Log.WriteErrorLog(" " + strNemsg + " in VC.ThreadN20");
                                    }
                                    bool bDummy = true;
                                    if (T3C1)
                                    {
                                        bDummy = CheckMessageSave(fInfo.From.ToString(), fInfo.To.ToString(), fInfo.Subject.ToString(), fInfo.Date);
                                    }
                                    if (bDummy)
                                    {
                                        try
                                        {
                                            int iDummy = iForIndex;
                                            Aspose.Email.MailMessage mm1 = null;

                                            {
                                                try
                                                {
                                                    mm1 = imapClient.FetchMessage(fInfo.UniqueId);
                                                    if( mm1==null)
                                                    {
                                                        iTotFailedEmailsCount++;
                                                        try
                                                        {
                                                            int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                            FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                        int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                        FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                mm1.BodyEncoding = Encoding.UTF8;
                                            }
                                            catch (Exception exTPN03)
                                            {
                                                string strMsg1 = string.Format("{0} exception caught", exTPN03);
                                                Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN03");
                                            }
                                            if (T3C2 && T3C22)
                                            {
                                                try
                                                {
                                                    mm1.Body = "";
                                                    mm1.HtmlBody = "";
                                                }
                                                catch (Exception exTPN04)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN04);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN04");
                                                }
                                                try
                                                {
                                                    if (mm1.Attachments != null && mm1.Attachments.Count > 0)
                                                    {
                                                        mm1.Attachments.Clear();
                                                    }
                                                }
                                                catch (Exception exTPN05)
                                                {
                                                    string strMsg1 = string.Format("{0} exception caught", exTPN05);
                                                    Log.WriteErrorLog(" " + strMsg1 + " in VC.TPN05");
                                                }
                                                try
                                                {
                                                    if (mm1.LinkedResources != null && mm1.LinkedResources.Count > 0)
                                                    {
                                                        mm1.LinkedResources.Clear();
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
                                                Aspose.Email.Mapi.MapiMessage msg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mm1, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                if(msg==null)
                                                {
                                                    Log.WriteErrorLog(" mapiMessage is null in VC.TPN0701");
                                                    iTotFailedEmailsCount++;
                                                    try
                                                    {
                                                        int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                        FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                    int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                    FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                            mm1.Save(msStream, Aspose.Email.SaveOptions.DefaultEml);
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
                                                                                int iDummy1 = FailedEMailsPerFolderCountList[iDummy];
                                                                                FailedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                                    imapClientDest.AppendMessages(IMAPDestPath, new List<Aspose.Email.MailMessage> { mm1 });
                                                                                    try
                                                                                    {
                                                                                        int iDummy1 = ConvertedEMailsPerFolderCountList[iDummy];
                                                                                        ConvertedEMailsPerFolderCountList[iDummy] = ++iDummy1;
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
                                                                                    int iDummy2 = FailedEMailsPerFolderCountList[iDummy];
                                                                                    FailedEMailsPerFolderCountList[iDummy] = ++iDummy2;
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
                                                IntermediateProgress = iDummy * ProgressValue + ConvertedEMailsPerFolderCountList[iDummy] * (ProgressValue / TotEMailsPerFolderCountList[iDummy]);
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
                                        kkij++;
                                    }
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        string temp1 = "Mail not converted number : " + iTotalMessages;
                                        if (strUserInfo.Length > 0)
                                        {
                                            string temp2 = "Previous Mail converted number(Mail Subject_From_Date): " + strMsgNum1 + "(" + strUserInfo + ")";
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
                            iFlag1 = 0;
                            while (num1 < 5)
                            {
                                try
                                {
                                    if (!imapPageInfo1.LastPage)
                                    {
                                        imapPageInfo1 = imapClient.ListMessagesByPage(imapPageInfo1.NextPage, pageSettings1);
                                        imapMessageInfoCollection = imapPageInfo1.Items;
                                        iFlag1 = 1;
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
                                    iFlag1 = 2;
                                    num1++;
                                }
                            }
                        } while (iFlag != 1);
                    }

                    if (StopFlag)
                    {
                        ExportedStatusList[iForIndex] = "Aborted";
                    }
                    else
                    {
                        if (iFlag1 == 2)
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
                        CreatFolderFailedAlert();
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
    }
}
