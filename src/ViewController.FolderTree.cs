/*
 * Builds the folder tree shown on the second tab from a live IMAP mailbox, and logs into the
 * source server that feeds it. FillDataForTab2Tree clears the shared nodeTree root and refills it
 * through one of two client libraries, chosen by iLibFlag. With MailBee it turns each delimited
 * folder path into a chain of nodes and reuses branches that already exist. With Aspose.Email it
 * adds each listed top-level folder and lets GetSourceSubDir recurse into its children. The
 * MailBee path relies on objMailBee being connected and logged in, as
 * Tab1NextThread_LoginForMailBee leaves it on success, and it disconnects the client when done;
 * both paths poll Tab2StopFlag to stop early and queue RefreshTab2 on the main thread as nodes are
 * added.
 */
using AppKit;
using System;
using Aspose.Email.Clients.Imap;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Returns 0 when the walk finishes or is stopped through Tab2StopFlag. Returns 1 on a
        /// failure, or when iLibFlag is neither 1 nor 2. Node IDs start at 102 in both branches,
        /// and each created node takes the next one, so all nodes made in one call get distinct
        /// IDs.
        /// </summary>
        public int FillDataForTab2Tree()
        {
            // Emptying the root and marking it checked first means a repeated call rebuilds the
            // tree instead of appending to the previous result.
            nodeTree.NodeList.Clear();
            nodeTree.State = Constants.CHECKBOX_SELECTED;
            long iNodeCount;
            long iParentId;

            // iLibFlag 1 selects the MailBee client held in objMailBee, which must already be
            // connected and logged in, since nothing here connects it.
            if (iLibFlag == 1)
            {
                try
                {
                    // iNodeCount is the next free node ID and grows by one for each node created
                    // below.
                    iNodeCount = 102;
                    iParentId = 0;

                    // The folders come back as one flat collection of full delimited paths, and
                    // the hierarchy is rebuilt below from those paths.
                    MailBee.ImapMail.FolderCollection objFolders = objMailBee.DownloadFolders();
                    Log.WriteErrorLog("Folder Count :" + objFolders.Count);

                    // objRootNode stays on the root for paths with no existing branch, while
                    // objParentNode moves down the tree as each new node is added.
                    Node objRootNode = nodeTree;
                    Node objParentNode = nodeTree;

                    foreach (MailBee.ImapMail.Folder objFolder in objFolders)
                    {
                        // The delimiter of the latest folder is kept in the shared field and used
                        // below to join path segments back into full folder names that
                        // SelectFolder accepts.
                        MailBeeDelimiter = objFolder.Delimiter;

                        Log.WriteErrorLog("Folder name :" + objFolder.Name);
                        // Checked once per folder, so a stop request takes effect before the next
                        // folder. The break still reaches the normal disconnect and the return of
                        // 0.
                        if (Tab2StopFlag == 1)
                        {
                            break;
                        }

                        int iMsgCount = 0;

                        //This code is added to avoid exception in case of non-selectable folders
                        try
                        {
                            if (objMailBee.SelectFolder(objFolder.Name))
                            {
                                iMsgCount = objMailBee.MessageCount;
                            }
                        }
                        catch (Exception exc2)
                        {
                            // The exception is logged and the folder is still placed in the tree,
                            // so a folder that can't be selected doesn't stop the build.
                            string strErrMsg = string.Format("{0} exception caught", exc2);
                            Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2.001");
                        }

                        Node objFoundNode = nodeTree;
                        int iNextDir = 0;

                        // objFoundNode and iNextDir are passed by reference. The code below treats
                        // a return of 1 as a partial match: objFoundNode is then the deepest
                        // existing node on this path, and iNextDir is the number of leading path
                        // segments that node already covers.
                        int iRet = FindNodeTree(ref objFoundNode, nodeTree.Name, objFolder.Name, ref iNextDir);

                        // A null result stops the whole build at once and returns 1, without
                        // reaching the Disconnect calls further down.
                        string[] strSubStr = getSubDirInfoTree(nodeTree.Name, objFolder.Name);
                        if (strSubStr == null)
                        {
                            Log.WriteErrorLog("VC.FDFT2.002");
                            return 1;
                        }
                        int iLen = strSubStr.Length;


                        // Example with delimiter "/" and path "A/B/C", where A already exists:
                        // iNextDir is 1 and the first loop sets strTemp to "A". The second loop
                        // then creates B, with full path "A/B", under A, and C, with "A/B/C",
                        // under B.
                        if (iRet == 1)
                        {
                            iParentId = iNodeCount;
                            // New nodes go under the matched node, not under the root.
                            objParentNode = objFoundNode;
                            string strTemp = "";
                            if (iNextDir == 0)
                            {
                                strTemp = strSubStr[0];
                            }

                            // Rebuilds the full path of the matched prefix by joining its segments
                            // with the delimiter, so the segments that follow can be appended to
                            // it.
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

                            // Creates one node for each segment not yet in the tree. strTemp is
                            // extended by one segment on each pass, so it always holds the full
                            // path of the node being created.
                            for (int i = iNextDir; i < iLen; i++)
                            {
                                strTemp = (i == 0) ? strSubStr[i] : strTemp + MailBeeDelimiter + strSubStr[i];

                                //This code is added to avoid exception in case of non-selectable folders
                                iMsgCount = 0;
                                // Each intermediate path is selected on its own, so every node
                                // carries its own message count. A failed or throwing select
                                // leaves that node at 0.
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

                                // The first argument is the segment with its count in brackets,
                                // such as "B (12)". The bare segment, the full path in strTemp and
                                // the numeric count are passed alongside it.
                                Node objNewNode = new Node(strSubStr[i] + " (" + iMsgCount + ")", strSubStr[i], strTemp, iNodeCount, iParentId, 1, 0, iMsgCount);
                                if (objNewNode == null)
                                {
                                    NSAlert alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Critical,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        MessageText = "Memory allocation error during dir2 Tree creation."
                                    };
                                    alert.RunModal();
                                    Log.WriteErrorLog("FileInfo1: " + nodeTree.Name + "FileInfo2: " + objFolder.Name + " Memory allocation error in VC.FDFT2.003");
                                    return 1;
                                }
                                objNewNode.State = Constants.CHECKBOX_SELECTED;
                                objNewNode.Parent = objParentNode;
                                objParentNode.NodeList.Add(objNewNode);
                                iParentId = iNodeCount;
                                // One increment per created node keeps IDs unique across all
                                // folders in this walk.
                                iNodeCount++;
                                // Each new node becomes the parent of the next, so the segments
                                // form a single chain down from the matched node.
                                objParentNode = objNewNode;

                            }
                        }
                        else
                        {
                            // No existing branch matched, so the whole path is built from the
                            // root, one node per segment, linked the same way as in the branch
                            // above.
                            iParentId = 1;
                            objParentNode = objRootNode;
                            string strTemp = "";
                            int iCounter = 0;
                            // iCounter marks the first segment, which starts the path without a
                            // leading delimiter. With segments "A" and "B" and delimiter "/",
                            // strTemp is "A" and then "A/B".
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

                                // Reset for each segment, so a failed select can't carry over the
                                // previous segment's count.
                                iMsgCount = 0;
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

                                // The same label, name, path and count layout as in the
                                // partial-match branch.
                                Node objNewNode = new Node(strSub + " (" + iMsgCount + ")", strSub, strTemp, iNodeCount, iParentId, 1, 0, iMsgCount);
                                if (objNewNode == null)
                                {
                                    NSAlert alert = new NSAlert()
                                    {
                                        AlertStyle = NSAlertStyle.Critical,
                                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                                        MessageText = "Memory allocation error during dir3 Tree creation."
                                    };
                                    alert.RunModal();
                                    Log.WriteErrorLog("FileInfo1: " + nodeTree.Name + "FileInfo2: " + objFolder.Name + " Memory allocation error in VC.FDFT2.005");
                                    return 1;
                                }
                                objNewNode.State = Constants.CHECKBOX_SELECTED;
                                objNewNode.Parent = objParentNode;
                                objParentNode.NodeList.Add(objNewNode);
                                iParentId = iNodeCount;
                                iNodeCount++;
                                // Moving the parent down makes the next segment a child of this
                                // one.
                                objParentNode = objNewNode;
                            }
                        }


                        // Queued rather than run inline, so the refresh runs on the main thread
                        // while this loop goes on to the next folder.
                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }

                }
                catch (Exception exc5)
                {
                    // Any failure outside the per-folder select guards ends the build with 1. A
                    // disconnect is attempted first, and an exception from Disconnect itself is
                    // ignored.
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
                    // The connection is closed after a finished or stopped walk, so a later build
                    // needs a fresh login through Tab1NextThread_LoginForMailBee.
                    objMailBee.Disconnect();
                }
                catch
                {

                }
                return 0;

            }
            else if (iLibFlag == 2)
            {

                // iLibFlag 2 uses the Aspose.Email client in imapClient. Top-level folders hang
                // under parent ID 101. iNodeId is shared by reference with GetSourceSubDir, so IDs
                // stay unique through the recursion.
                try
                {
                    long iNodeId = 102;
                    long iRootId = 101;

                    ImapFolderInfo folderAspose = null;
                    int iMsgCountAspose = 0;


                    // This top-level listing uses ListFolders with no arguments; the children of
                    // each folder come from GetSourceSubDir.
                    foreach (ImapFolderInfo item in imapClient.ListFolders())
                    {
                        // A stop request ends the top-level loop and still returns 0.
                        if (Tab2StopFlag == 1)
                        {
                            break;
                        }

                        folderAspose = null;
                        try
                        {
                            // GetFolderInfo supplies the message count. If it throws, the folder
                            // still appears, labelled from item.Name with a count of 0.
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

                        // The status text names the folder being read. Like the refresh, the
                        // status update is queued to the main thread.
                        Tab2StatusText = item.Name;
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateTab2Status();
                        });

                        // The third argument is empty here, while the MailBee branch passes the
                        // full delimited path. item.Name is the name kept for the folder.
                        Node objFolderNode = new Node(strStatusText, item.Name, "", iNodeId, iRootId, 1, 0, iMsgCountAspose);
                        if (objFolderNode == null)
                        {
                            Log.WriteErrorLog("Null reference for in VC.FDFT2T04");
                            continue;
                        }
                        objFolderNode.Parent = nodeTree;
                        objFolderNode.State = Constants.CHECKBOX_SELECTED;
                        // Only top-level counts are added to iTotMsgFilesCount here;
                        // GetSourceSubDir doesn't add its children's counts.
                        iTotMsgFilesCount = iTotMsgFilesCount + iMsgCountAspose;

                        // Children are filled in before this node joins nodeTree. Trace: this
                        // folder has ID 102; its two children get 103 and 104, since Pid is bumped
                        // before each one. Pid comes back as 104, and the +1 gives 105 to the next
                        // top-level folder.
                        GetSourceSubDir(item.Name, "", "", ref iNodeId, objFolderNode);
                        iNodeId = iNodeId + 1;
                        nodeTree.NodeList.Add(objFolderNode);
                        // One refresh is queued per top-level folder, after its whole subtree is
                        // attached.
                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }

                }
                catch (Exception exc6)
                {
                    string strErrMsg = string.Format("{0} exception caught", exc6);
                    // Any error while listing top-level folders ends the build with 1. Folders
                    // already attached stay in nodeTree.
                    Log.WriteErrorLog(" " + strErrMsg + " in VC.FDFT2T04");
                    return 1;
                }
                return 0;

            }

            // Reached only when iLibFlag is neither 1 nor 2.
            return 1;
        }

        //For only Aspose
        public void GetSourceSubDir(string dir, string root, string superRoot, ref long Pid, Node parentNode)
        {
            // Adds each folder that ListFolders(dir, true) returns under parentNode and recurses
            // into it. Pid carries the last ID handed out, and each child takes the next one.
            // RootId holds the Pid on entry, which is the parent's ID, and serves as the parent ID
            // of all the children. The root and superRoot arguments aren't read here.
            try
            {
                long RootId = Pid;

                ImapFolderInfo folderAspose = null;

                foreach (ImapFolderInfo childAspose in imapClient.ListFolders(dir, true))
                {
                    try
                    {
                        // Checked at each child at every depth. The break ends only the current
                        // level's loop, so a stop request unwinds the recursion one level at a
                        // time.
                        if (Tab2StopFlag == 1)
                        {
                            break;
                        }

                        folderAspose = null;
                        try
                        {
                            // If GetFolderInfo throws, the child is still added, with a count of
                            // 0.
                            folderAspose = imapClient.GetFolderInfo(childAspose.Name);
                        }
                        catch
                        {

                        }

                        int iMsgCountAspose = 0;
                        string strStatusText = string.Empty;
                        string strFolderName = childAspose.Name;
                        int iSlashIndex = -1;

                        if (folderAspose == null)
                        {
                            // Labels use only the part after the last "/". For example,
                            // "Inbox/Receipts" with 12 messages is shown as "Receipts (12)". A
                            // name with no slash is kept whole.
                            iSlashIndex = childAspose.Name.LastIndexOf("/");
                            if (iSlashIndex != -1)
                            {
                                strFolderName = childAspose.Name.Remove(0, iSlashIndex + 1);
                            }
                            strStatusText = strFolderName + " (" + 0 + ")";
                        }
                        else
                        {
                            iSlashIndex = folderAspose.Name.LastIndexOf("/");
                            if (iSlashIndex != -1)
                            {
                                strFolderName = folderAspose.Name.Remove(0, iSlashIndex + 1);
                            }
                            strStatusText = strFolderName + " (" + folderAspose.TotalMessageCount + ")";
                            iMsgCountAspose = folderAspose.TotalMessageCount;
                        }

                        // Incremented before use, so the first child of a parent with ID 102 gets
                        // 103.
                        Pid++;
                        Node childNode = new Node(strStatusText, childAspose.Name, "", Pid, RootId, 1, 0, iMsgCountAspose);
                        if (childNode == null)
                        {
                            Log.WriteErrorLog(" Memory allocation error in VC.GSSD01");
                            return;
                        }

                        childNode.State = Constants.CHECKBOX_SELECTED;

                        // The child is linked to its parent before recursing, so its own children
                        // can be attached to it.
                        childNode.Parent = parentNode;

                        // Depth-first: the child's subtree is built, advancing Pid, before the
                        // child is added to parentNode. A later sibling therefore gets an ID after
                        // all the descendants of an earlier one.
                        GetSourceSubDir(childAspose.Name, "", "", ref Pid, childNode);
                        parentNode.NodeList.Add(childNode);

                        // One refresh is queued for each child added, at every depth.
                        BeginInvokeOnMainThread(() =>
                        {
                            RefreshTab2();
                        });
                    }
                    catch (Exception exc)
                    {
                        // The failing child is skipped. Siblings already added stay in the tree,
                        // and the loop goes on to the next child.
                        string strErrMsg = string.Format("{0} exception caught", exc);
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.GSSD02");
                    }
                }
            }
            catch (Exception exc)
            {
                string strErrMsg = string.Format("{0} exception caught", exc);
                // An error from the listing itself ends this level only. The caller keeps going
                // with its next folder.
                Log.WriteErrorLog(" " + strErrMsg + " in VC.GSSD03");
            }
        }

        /// <summary>
        /// Tries to connect and log in objMailBee, going through a fixed sequence of hosts that
        /// depends on selectedSource. The first attempt whose Connect and Login both return true
        /// sets sourceLoginFlag, returns 0 and leaves the client connected for FillDataForTab2Tree.
        /// If every attempt fails, sourceLoginFlag is cleared and 1 is returned.
        /// </summary>
        public int Tab1NextThread_LoginForMailBee()
        {
            try
            {
                // int.Parse throws on a non-numeric or out-of-range port. The outer catch turns
                // that into a return of 1 and leaves sourceLoginFlag unchanged.
                int srcPort = int.Parse(Tab1SourcePort);
                bool bFlag = false;
                objMailBee = new MailBee.ImapMail.Imap();

                // Each named branch follows the same pattern: one attempt on the entered host and
                // port, then fallbacks gated by bFlag. Every failed attempt sets bFlag to true,
                // and each fallback clears it before trying, so a fallback runs only if the
                // attempt before it failed.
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
                                // Login failed on an open connection, so it is closed before the
                                // same client connects to the next host.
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
                            // The first fallback uses a fixed alternate host with the same port
                            // and credentials.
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
                            // The second fixed alternate host is tried only after the first
                            // fallback has failed.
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
                            // A fixed alternate host for this source, on the same port.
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
                            // The last fixed alternate host for this source. If it fails,
                            // execution falls through to the failure return.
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
                            string strHost = Tab1SourceHost;
                            // This fallback drops a leading "mail." from the entered host, so
                            // "mail.abc" becomes "abc". Other hosts are retried unchanged.
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            if (objMailBee.Connect(strHost, srcPort))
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
                            string strHost = Tab1SourceHost;
                            // The last fallback uses the text after the first "@" in
                            // Tab1SourceEmail as the host. Without an "@", the entered host is
                            // retried.
                            int iAtIndex = Tab1SourceEmail.IndexOf("@");
                            if (iAtIndex != -1)
                            {
                                strHost = Tab1SourceEmail.Substring(iAtIndex + 1);
                            }
                            if (objMailBee.Connect(strHost, srcPort))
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
                            // Fixed fallback hosts for this source are tried in order, each on the
                            // entered port.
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
                    // This group of sources shares four attempts, in order: the entered host and
                    // port, the entered host on port 143 with a new client, the host with "mail."
                    // stripped, and the domain of the e-mail address.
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
                            // Port 143 is the standard IMAP port. This retry ignores
                            // Tab1SourcePort and uses a fresh client instance.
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
                            string strHost = Tab1SourceHost;
                            // The host with "mail." stripped is tried back on the entered port,
                            // not on 143.
                            strHost = strHost.StartsWith("mail.") ? strHost.Substring("mail.".Length) : strHost;
                            if (objMailBee.Connect(strHost, srcPort))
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
                            string strHost = Tab1SourceHost;
                            // The domain of the e-mail address serves as the host. Without an "@",
                            // the entered host is used once more.
                            int iAtIndex = Tab1SourceEmail.IndexOf("@");
                            if (iAtIndex != -1)
                            {
                                strHost = Tab1SourceEmail.Substring(iAtIndex + 1);
                            }
                            if (objMailBee.Connect(strHost, srcPort))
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
                        // Sources not named above get a single attempt on the entered host and
                        // port, using the client created at the start of the method.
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
                        // The exception is logged, and the method falls through to the failure
                        // return below.
                        Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL10016");
                    }


                }

                // Reached when every attempt for the selected source has failed.
                sourceLoginFlag = false;
                return 1;

            }
            catch (Exception exc1)
            {
                string strErrMsg = string.Format("{0} exception caught", exc1);
                // Catches failures outside the per-attempt guards, including the port parse.
                // sourceLoginFlag is left as it was.
                Log.WriteErrorLog(" " + strErrMsg + " in VC.T1NT_LFL10019");
                return 1;
            }
        }
    }

}
