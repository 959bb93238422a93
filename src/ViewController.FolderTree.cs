using AppKit;
using System;
using Aspose.Email.Clients.Imap;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        public int FillDataForTab2Tree()
        {
            nodeTree.NodeList.Clear();
            nodeTree.State = 2;
            long iNodeCount;
            long iCount;

            if (iLibFlag == 1)
            {
                try
                {
                    iNodeCount = 102;
                    iCount = 0;

                    MailBee.ImapMail.FolderCollection objFolders = objMailBee.DownloadFolders();
                    Log.WriteErrorLog("Folder Count :" + objFolders.Count);

                    Node object1Lib1 = nodeTree;
                    Node NNObj1Lib1 = nodeTree;

                    foreach (MailBee.ImapMail.Folder strFolder in objFolders)
                    {
                        MailBeeDelimiter = strFolder.Delimiter;

                        Log.WriteErrorLog("Folder name :" + strFolder.Name);
                        if (Tab2StopFlag == 1)
                        {
                            break;
                        }

                        int iMsgCount = 0;

                        //This code is added to avoid exception in case of non-selectable folders
                        try
                        {
                            if (objMailBee.SelectFolder(strFolder.Name))
                            {
                                iMsgCount = objMailBee.MessageCount;
                            }
                        }
                        catch (Exception exc2)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc2);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2.001");
                        }

                        Node object2Lib1 = nodeTree;
                        int iNextDir = 0;

                        int iRet = FindNodeTree(ref object2Lib1, nodeTree.Name, strFolder.Name, ref iNextDir);

                        string[] strSubStr = getSubDirInfoTree(nodeTree.Name, strFolder.Name);
                        if (strSubStr == null)
                        {
                            Log.WriteErrorLog("VC.FDFT2.002");
                            return 1;
                        }
                        int iLen = strSubStr.Length;


                        if (iRet == 1)
                        {
                            iCount = iNodeCount;
                            NNObj1Lib1 = object2Lib1;
                            string strTemp = "";
                            if (iNextDir == 0)
                            {
                                strTemp = strSubStr[0];
                            }

                            for (int i = 0; i < iNextDir; i++)
                            {
                                if (i == 0)
                                {
                                    strTemp = strSubStr[i];
                                }
                                else
                                {
                                    strTemp = strTemp + MailBeeDelimiter + strSubStr[i];
                                }
                            }

                            for (int i = iNextDir; i < iLen; i++)
                            {
                                strTemp = (i == 0) ? strSubStr[i] : strTemp + MailBeeDelimiter + strSubStr[i];

                                //This code is added to avoid exception in case of non-selectable folders
                                try
                                {
                                    if (objMailBee.SelectFolder(strTemp))
                                    {
                                        iMsgCount = objMailBee.MessageCount;
                                    }
                                }
                                catch (Exception exc3)
                                {
                                    string strErrMsg = string.Format("{0} exception caught", exc3);
                                    Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2.003");
                                    iMsgCount = 0;
                                }

                                Node _objNode = new Node(strSubStr[i] + " (" + iMsgCount + ")", strSubStr[i], strTemp, iNodeCount, iCount, 1, 0, iMsgCount);
                                if (_objNode == null)
                                {
                                    NSAlert alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Critical,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        MessageText = "Memory allocation error during dir2 Tree creation."
                                    };
                                    alert.RunModal();
                                    Log.WriteErrorLog("FileInfo1: " + nodeTree.Name + "FileInfo2: " + strFolder.Name + " Memory allocation error in VC.FDFT2.003");
                                    return 1;
                                }
                                _objNode.State = 2;
                                _objNode.Parent = NNObj1Lib1;
                                NNObj1Lib1.NodeList.Add(_objNode);
                                iCount = iNodeCount;
                                iNodeCount++;
                                NNObj1Lib1 = _objNode;

                            }
                        }
                        else
                        {
                            iCount = 1;
                            NNObj1Lib1 = object1Lib1;
                            string strTemp = "";
                            int iCounter = 0;
                            foreach (string strSub in strSubStr)
                            {
                                if (iCounter == 0)
                                {
                                    strTemp = strSub;
                                }
                                else
                                {
                                    strTemp = strTemp + MailBeeDelimiter + strSub;
                                }

                                try
                                {
                                    //This code is added to avoid exception in case of non-selectable folders
                                    if (objMailBee.SelectFolder(strTemp))
                                    {
                                        iMsgCount = objMailBee.MessageCount;
                                    }
                                }
                                catch (Exception exc4)
                                {
                                    string strErrMsg = string.Format("{0} exception caught", exc4);
                                    Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2T.004");
                                    iMsgCount = 0;
                                }

                                iCounter = iCounter + 1;

                                Node _objNode = new Node(strSub + " (" + iMsgCount + ")", strSub, strTemp, iNodeCount, iCount, 1, 0, iMsgCount);
                                if (_objNode == null)
                                {
                                    NSAlert alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Critical,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        MessageText = "Memory allocation error during dir3 Tree creation."
                                    };
                                    alert.RunModal();
                                    Log.WriteErrorLog("FileInfo1: " + nodeTree.Name + "FileInfo2: " + strFolder.Name + " Memory allocation error in VC.FDFT2.005");
                                    return 1;
                                }
                                _objNode.State = 2;
                                _objNode.Parent = NNObj1Lib1;
                                NNObj1Lib1.NodeList.Add(_objNode);
                                iCount = iNodeCount;
                                iNodeCount++;
                                NNObj1Lib1 = _objNode;
                            }
                        }


                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }

                }
                catch (Exception exc5)
                {
                    string strErrMsg = string.Format("{0} exception caught", exc5);
                    Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2.006");
                    try
                    {
                        objMailBee.Disconnect();
                    }
                    catch
                    {

                    }
                    return 1;
                }

                try
                {
                    objMailBee.Disconnect();
                }
                catch
                {

                }
                return 0;

            }
            else if (iLibFlag == 2)
            {

                try
                {
                    long iNodeCountAspose = 102;
                    long iRootId = 101;

                    ImapFolderInfo folderAspose = null;
                    int iMsgCountAspose = 0;


                    foreach (ImapFolderInfo item in imapClient.ListFolders())
                    {
                        if (Tab2StopFlag == 1)
                        {
                            break;
                        }

                        folderAspose = null;
                        try
                        {
                            folderAspose = imapClient.GetFolderInfo(item.Name);
                        }
                        catch
                        {

                        }

                        string strStatusText = string.Empty;

                        if (folderAspose == null)
                        {
                            strStatusText = item.Name + " (" + 0 + ")";
                            iMsgCountAspose = 0;
                        }
                        else
                        {
                            strStatusText = folderAspose.Name + " (" + folderAspose.TotalMessageCount + ")";
                            iMsgCountAspose = folderAspose.TotalMessageCount;
                        }

                        Tab2StatusText = item.Name;
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateTab2Status();
                        });

                        Node object1Lib2 = new Node(strStatusText, item.Name, "", iNodeCountAspose, iRootId, 1, 0, iMsgCountAspose);
                        if (object1Lib2 == null)
                        {
                            Log.WriteErrorLog("Null reference for in VC.FDFT2T04");
                            continue;
                        }
                        object1Lib2.Parent = nodeTree;
                        object1Lib2.State = 2;
                        iTotMsgFilesCount = iTotMsgFilesCount + iMsgCountAspose;

                        getSubDir GetSourceSubDirInst = GetSourceSubDir;
                        GetSourceSubDirInst(item.Name, "", "", ref iNodeCountAspose, object1Lib2);
                        iNodeCountAspose = iNodeCountAspose + 1;
                        nodeTree.NodeList.Add(object1Lib2);
                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }

                }
                catch (Exception exc6)
                {
                    string strErrMsg = string.Format("{0} exception caught", exc6);
                    Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2T04");
                    return 1;
                }
                return 0;

            }

            return 1;
        }

        //For only Aspose
        public void GetSourceSubDir(string dir, string root, string superRoot, ref long Pid, Node NN)
        {
            try
            {
                long RootId = Pid;

                ImapFolderInfo folderAspose = null;

                foreach (ImapFolderInfo childAspose in imapClient.ListFolders(dir, true))
                {
                    try
                    {
                        if (Tab2StopFlag == 1)
                        {
                            break;
                        }

                        folderAspose = null;
                        try
                        {
                            folderAspose = imapClient.GetFolderInfo(childAspose.Name);
                        }
                        catch
                        {

                        }

                        int iMsgCountAspose = 0;
                        string strStatusText = string.Empty;
                        string strStatus = childAspose.Name;
                        int preSufIndex = -1;

                        if (folderAspose == null)
                        {
                            preSufIndex = childAspose.Name.LastIndexOf("/");
                            if (preSufIndex != -1)
                            {
                                strStatus = childAspose.Name.Remove(0, preSufIndex + 1);
                            }
                            strStatusText = strStatus + " (" + 0 + ")";
                        }
                        else
                        {
                            preSufIndex = folderAspose.Name.LastIndexOf("/");
                            if (preSufIndex != -1)
                            {
                                strStatus = folderAspose.Name.Remove(0, preSufIndex + 1);
                            }
                            strStatusText = strStatus + " (" + folderAspose.TotalMessageCount + ")";
                            iMsgCountAspose = folderAspose.TotalMessageCount;
                        }

                        Pid++;
                        Node NN1Aspose = new Node(strStatusText, childAspose.Name, "", Pid, RootId, 1, 0, iMsgCountAspose);
                        if (NN1Aspose == null)
                        {
                            Log.WriteErrorLog(" Memory allocation error in VC.GSSD01");
                            return;
                        }

                        NN1Aspose.State = 2;

                        NN1Aspose.Parent = NN;

                        GetSourceSubDir(childAspose.Name, "", "", ref Pid, NN1Aspose);
                        NN.leaf.Add(NN1Aspose);

                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }
                    catch (Exception exc)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.GSSD02");
                    }
                }
            }
            catch (Exception exc)
            {
                string strErrMsg = string.Format("{0} exception caught", exc);
                Log.WriteErrorLog(" " + strErrMsg + " in VC.GSSD03");
            }
        }

        public int Tab1NextThread_LoginForMailBee()
        {
            try
            {
                int srcPort = 993;
                srcPort = int.Parse(Tab1SourcePort);
                bool bFlag = false;
                objMailBee = new MailBee.ImapMail.Imap();

                if (selectedSource == "Amazon Workmail")
                {
                    try
                    {
                        objMailBee = new MailBee.ImapMail.Imap();
                        if (objMailBee.Connect(Tab1SourceHost, srcPort))
                        {
                            if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBee.Disconnect();
                                bFlag = true;
                            }
                        }
                        else
                        {
                            bFlag = true;
                        }
                    }
                    catch (Exception exc1)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc1);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101001");
                        bFlag = true;
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            if (objMailBee.Connect("imap.mail.us-west-2.awsapps.com", srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc2)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc2);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101002");
                            bFlag = true;
                        }
                    }


                    if (bFlag == true)
                    {
                        try
                        {
                            bFlag = false;
                            if (objMailBee.Connect("imap.mail.us-west-1.awsapps.com", srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc3)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc3);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101003");
                            bFlag = true;
                        }
                    }

                }
                else if (selectedSource == "GoDaddy")
                {
                    try
                    {
                        objMailBee = new MailBee.ImapMail.Imap();
                        if (objMailBee.Connect(Tab1SourceHost, srcPort))
                        {
                            if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBee.Disconnect();
                                bFlag = true;
                            }
                        }
                        else
                        {
                            bFlag = true;
                        }
                    }
                    catch (Exception exc4)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc4);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101004");
                        bFlag = true;
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            if (objMailBee.Connect("imap.europe.secureserver.net", srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc5)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc5);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101005");
                            bFlag = true;
                        }
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            if (objMailBee.Connect("imap.asia.secureserver.net", srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc6)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc6);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101006");
                            bFlag = true;
                        }
                    }

                }
                else if (selectedSource == "Horde Webmail")
                {
                    try
                    {
                        objMailBee = new MailBee.ImapMail.Imap();
                        if (objMailBee.Connect(Tab1SourceHost, srcPort))
                        {
                            if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBee.Disconnect();
                                bFlag = true;
                            }
                        }
                        else
                        {
                            bFlag = true;
                        }
                    }
                    catch (Exception exc7)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc7);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101007");
                        bFlag = true;
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            string mailUrl = Tab1SourceHost;
                            mailUrl = mailUrl.Replace("mail.", "");
                            if (objMailBee.Connect(mailUrl, srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc8)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc8);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101008");
                            bFlag = true;
                        }
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            string mailUrl = Tab1SourceHost;
                            int iPreSuffldx = Tab1SourceEmail.IndexOf("@");
                            if (iPreSuffldx != -1)
                            {
                                mailUrl = Tab1SourceEmail.Substring(iPreSuffldx + 1);
                            }
                            if (objMailBee.Connect(mailUrl, srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc9)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc9);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101009");
                            bFlag = true;
                        }
                    }

                }
                else if (selectedSource == "IBM Verse")
                {
                    try
                    {
                        objMailBee = new MailBee.ImapMail.Imap();
                        if (objMailBee.Connect(Tab1SourceHost, srcPort))
                        {
                            if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBee.Disconnect();
                                bFlag = true;
                            }
                        }
                        else
                        {
                            bFlag = true;
                        }
                    }
                    catch (Exception exc10)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc10);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101010");
                        bFlag = true;
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            if (objMailBee.Connect("imap.notes.ap.collabserv.com", srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc11)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc11);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL1010011");
                            bFlag = true;
                        }
                    }

                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            if (objMailBee.Connect("imap.notes.ce.collabserv.com", srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc12)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc12);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL1010012");
                            bFlag = true;
                        }
                    }
                }
                else if (selectedSource == "EarthLink" || selectedSource == "BlueHost" || selectedSource == "HostGator"
                    || selectedSource == "HostMonster" || selectedSource == "DreamHost" || selectedSource == "SiteGround"
                    || selectedSource == "IceWarp Cloud" || selectedSource == "Roundcube Webmail" || selectedSource == "SquirrelMail Webmail"
                    || selectedSource == "Zimbra Cloud" || selectedSource == "Axigen" || selectedSource == "SmarterMail" || selectedSource == "Network Solutions")
                {
                    try
                    {
                        objMailBee = new MailBee.ImapMail.Imap();
                        if (objMailBee.Connect(Tab1SourceHost, srcPort))
                        {
                            if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBee.Disconnect();
                                bFlag = true;
                            }
                        }
                        else
                        {
                            bFlag = true;
                        }
                    }
                    catch (Exception exc13)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc13);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL1010013");
                        bFlag = true;
                    }

                    if (bFlag == true)
                    {
                        try
                        {
                            objMailBee = new MailBee.ImapMail.Imap();
                            if (objMailBee.Connect(Tab1SourceHost, 143))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc16)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc16);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL1010013001");
                            bFlag = true;
                        }
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            string mailUrl = Tab1SourceHost;
                            mailUrl = mailUrl.Replace("mail.", "");
                            if (objMailBee.Connect(mailUrl, srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc14)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc14);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL1010014");
                            bFlag = true;
                        }
                    }


                    if (bFlag == true)
                    {
                        try
                        {

                            bFlag = false;
                            string mailUrl = Tab1SourceHost;
                            int iPreSuffldx = Tab1SourceEmail.IndexOf("@");
                            if (iPreSuffldx != -1)
                            {
                                mailUrl = Tab1SourceEmail.Substring(iPreSuffldx + 1);
                            }
                            if (objMailBee.Connect(mailUrl, srcPort))
                            {
                                if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                                {
                                    sourceLoginFlag = true;
                                    return 0;
                                }
                                else
                                {
                                    objMailBee.Disconnect();
                                    bFlag = true;
                                }
                            }
                            else
                            {
                                bFlag = true;
                            }
                        }
                        catch (Exception exc15)
                        {
                            string strErrMsg = string.Format("{0} exception caught", exc15);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL101015");
                            bFlag = true;
                        }
                    }
                }
                else
                {
                    //Default Host
                    try
                    {
                        bFlag = false;
                        if (objMailBee.Connect(Tab1SourceHost, srcPort))
                        {
                            if (objMailBee.Login(Tab1SourceEmail, Tab1SourcePass))
                            {
                                sourceLoginFlag = true;
                                return 0;
                            }
                            else
                            {
                                objMailBee.Disconnect();
                                bFlag = true;
                            }
                        }
                        else
                        {
                            bFlag = true;
                        }
                    }
                    catch (Exception exc17)
                    {
                        string strErrMsg = string.Format("{0} exception caught", exc17);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL10016");
                    }


                }

                sourceLoginFlag = false;
                return 1;

            }
            catch (Exception exc1)
            {
                string strErrMsg = string.Format("{0} exception caught", exc1);
                Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL10019");
                return 1;
            }
        }
    }

}
