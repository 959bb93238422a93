/*
 * Builds the XML document for one exported message, and separately packs an exported folder into
 * one archive file; small helpers start upload work and disable the authorization controls.
 * CreateXMLFile copies the message.dat template and edits it as plain text: it splices in an
 * attachment list, body, address lists, subject, dates and an HTML flag, saving each attachment
 * through GetAttachmentPath into a com.microsoft.__Attachments subfolder. CreateOLMFile walks a
 * folder recursively and writes its entries in two passes: headers with data first, then a
 * directory pointing back at the recorded header offsets, then trailer records. Attachment URLs
 * are made relative by cutting the strDestFilePath field off the saved path, and every failure is
 * reported through Log.WriteErrorLog with a short code.
 */
using System;
using System.IO;
using Foundation;
using AppKit;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Security;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Produces the XML for one message at strXMLPath from the message.dat template in the
        /// working directory, reading data from both the MailMessage and the MapiMessage view of
        /// the same message. Each section runs in its own try block with its own log code. A
        /// failing section leaves its elements as the template had them, or partly edited, and the
        /// later sections still run. Only a failure in the copy, the read or the final write skips
        /// the whole file.
        /// </summary>
        private void CreateXMLFile(Aspose.Email.MailMessage mailMessage, Aspose.Email.Mapi.MapiMessage mapiMessage, string strXMLPath, string strFolderPath)
        {
            try
            {
                // The template is copied with overwrite enabled, so an existing file at strXMLPath
                // is replaced; the copy is then read back, and all later edits work on the
                // in-memory string str.
                File.Copy("message.dat", strXMLPath, true);
                Byte[] bytes = File.ReadAllBytes(strXMLPath);
                // Every edit below finds its place with IndexOf on this string, which returns the
                // first occurrence. So each template tag is expected to appear once, with its
                // start tag before its end tag.
                string str = System.Text.Encoding.UTF8.GetString(bytes);

                // if there is any attachment, add all them in xml like below

                /* <OPFMessageCopyAttachmentList xml:space="preserve">
                 <messageAttachment xml:space="preserve" OPFAttachmentContentExtension="xml" OPFAttachmentContentFileSize="3B" OPFAttachmentContentID="cid:..." OPFAttachmentContentType="application/xml" OPFAttachmentGUID="0" OPFAttachmentName="form.xml" OPFAttachmentURL="com.microsoft.__Attachments/form.xml"></messageAttachment>
                </OPFMessageCopyAttachmentList>*/

                try
                {
                    string strAttachmentTag = string.Empty;

                    // Attachments are saved into this fixed subfolder of strFolderPath, and
                    // because each URL is derived from the saved path, the folder name also
                    // appears in every OPFAttachmentURL.
                    string strFolderCalledAttachment = strFolderPath + @"/" + "com.microsoft.__Attachments";

                    // The folder and the opening list tag are created only when either view
                    // reports an attachment; otherwise strAttachmentTag stays empty and no list is
                    // inserted.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        if (!Directory.Exists(strFolderCalledAttachment))
                        {
                            Directory.CreateDirectory(strFolderCalledAttachment);
                        }
                        try
                        {
                            strAttachmentTag = "<" + "OPFMessageCopyAttachmentList" + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">";
                        }
                        catch (Exception ex)
                        {
                            string Message = string.Format("{0} exception caught", ex);
                            // Each catch logs the full exception text followed by a code, CXF001
                            // to CXF015 in this method, so a log line shows which section failed.
                            Log.WriteErrorLog(" " + Message + " CXF001");
                        }
                    }

                    // MAPI attachments are handled first, so their messageAttachment elements come
                    // before the MailMessage ones inside the list.
                    Aspose.Email.Mapi.MapiAttachmentCollection lstAttachments = mapiMessage.Attachments
                ;
                    for (int iIndex = 0; iIndex < lstAttachments.Count; iIndex++)
                    {
                        Aspose.Email.Mapi.MapiAttachment mapiAttachment = lstAttachments[iIndex];
                        // From the MAPI side, only attachments whose display name occurs somewhere
                        // in the HTML body are listed. For example, a DisplayName of logo.png is
                        // kept when the body mentions logo.png and skipped otherwise. This test
                        // sits outside the per-attachment try, so an exception here goes to the
                        // CXF005 handler and ends all remaining attachment work for the message.
                        if (mapiMessage.BodyHtml.Contains(mapiAttachment.DisplayName))
                        {
                            try
                            {
                                string strAttachmentContentID = string.Empty;
                                try
                                {
                                    // the content id may be held in PR_ATTACH_CONTENT_ID or PR_ATTACH_CONTENT_ID_W
                                    if (mapiAttachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) ||
                                        mapiAttachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                    {
                                        // PR_ATTACH_CONTENT_ID wins when both tags are present;
                                        // the _W tag is read only when the first is absent. A read
                                        // failure leaves the id empty, which later just omits the
                                        // OPFAttachmentContentID attribute.
                                        strAttachmentContentID = mapiAttachment.Properties.ContainsKey(Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID) ?
                                            mapiAttachment.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() :
                                            mapiAttachment.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string Message = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + Message + " CXF002");
                                }

                                // The name falls back from LongFileName to DisplayName to
                                // FileName, taking the first non-null one. If all three are null
                                // the name stays empty, GetAttachmentPath throws, and this
                                // attachment is logged as CXF003 and left out of the list.
                                string strAttachmentFileName = string.Empty;

                                // get attachment name
                                if (mapiAttachment.LongFileName != null)
                                {
                                    strAttachmentFileName = mapiAttachment.LongFileName;
                                }
                                else if (mapiAttachment.DisplayName != null)
                                {
                                    strAttachmentFileName = mapiAttachment.DisplayName;
                                }
                                else if (mapiAttachment.FileName != null)
                                {
                                    strAttachmentFileName = mapiAttachment.FileName;
                                }

                                // GetAttachmentPath keeps only the last segment of the name and
                                // throws for names that would resolve outside the attachment
                                // folder. Two attachments with the same name map to the same path,
                                // so the later save replaces the earlier file.
                                string strAttachmentPath = GetAttachmentPath(strFolderCalledAttachment, strAttachmentFileName);

                                // save attachment

                                mapiAttachment.Save(strAttachmentPath);

                                // An element is built only when the save left a file behind; the
                                // size is taken from the file on disk.
                                if (File.Exists(strAttachmentPath))
                                {
                                    FileInfo fiAttachment = new FileInfo(strAttachmentPath);
                                    long lAttachmentFileSize = fiAttachment.Length;
                                    // Attributes are appended in a fixed order, each followed by
                                    // one space: extension, size, optional content id, type, name
                                    // and URL.
                                    string strAttachmentInfo = "<" + "messageAttachment" + " " + "xml:space=" + "\"" + "preserve" + "\"";
                                    strAttachmentInfo += " ";

                                    string strAttachmentExtension = string.Empty;
                                    // A non-null MAPI Extension is used as given. Otherwise the
                                    // text after the last dot of the name is taken:
                                    // report.final.pdf gives pdf, and a name with no dot gives an
                                    // empty attribute.
                                    if (mapiAttachment.Extension != null)
                                    {
                                        strAttachmentExtension = mapiAttachment.Extension;
                                    }
                                    else
                                    {
                                        int iDotIndex = strAttachmentFileName.LastIndexOf(".");
                                        if (iDotIndex != -1)
                                        {
                                            strAttachmentExtension = strAttachmentFileName.Substring(iDotIndex + 1);
                                        }
                                    }

                                    strAttachmentInfo += "OPFAttachmentContentExtension" + "=" + "\"" + SecurityElement.Escape(strAttachmentExtension) + "\"";

                                    strAttachmentInfo += " ";

                                    string strHexFormat = @"X";

                                    // The size is written in uppercase hexadecimal with no prefix
                                    // or padding: a 59-byte file gives 3B and a 4096-byte file
                                    // gives 1000.
                                    string strLength = (lAttachmentFileSize).ToString(strHexFormat);

                                    strAttachmentInfo += "OPFAttachmentContentFileSize" + "=" + "\"" + strLength + "\"";

                                    strAttachmentInfo += " ";

                                    // The content-id attribute and its trailing space are emitted
                                    // only for a non-empty id, so spacing between the other
                                    // attributes stays the same either way.
                                    if (strAttachmentContentID.Length > 0)
                                    {
                                        strAttachmentInfo += "OPFAttachmentContentID" + "=" + "\"" + SecurityElement.Escape(strAttachmentContentID) + "\"";

                                        strAttachmentInfo += " ";
                                    }


                                    // The MIME tag is inserted as is, without
                                    // SecurityElement.Escape, unlike the extension, id, name and
                                    // URL attributes.
                                    strAttachmentInfo += "OPFAttachmentContentType" + "=" + "\"" + mapiAttachment.MimeTag.ToString() + "\"";

                                    strAttachmentInfo += " ";

                                    // The name attribute carries the full name from the fallback
                                    // chain, while the file was saved under its last segment only.
                                    // A name with directory parts therefore differs from the last
                                    // segment of the URL.
                                    strAttachmentInfo += "OPFAttachmentName" + "=" + "\"" + SecurityElement.Escape(strAttachmentFileName) + "\"";
                                    strAttachmentInfo += " ";


                                    string strAttachmentLocalURL = string.Empty;


                                    // Cuts strDestFilePath plus one separator character off the
                                    // front of the saved path. For example, with strDestFilePath
                                    // /out and saved path
                                    // /out/m1/com.microsoft.__Attachments/a.pdf, the URL becomes
                                    // m1/com.microsoft.__Attachments/a.pdf. A path shorter than
                                    // that prefix makes Remove throw, and the attachment is
                                    // dropped under CXF003.
                                    strAttachmentLocalURL = strAttachmentPath.Remove(0, strDestFilePath.Length + 1);
                                    // Backslashes become forward slashes, so the URL uses one
                                    // separator style whatever form the path had.
                                    strAttachmentLocalURL = strAttachmentLocalURL.Replace("\\", "/");

                                    strAttachmentInfo += "OPFAttachmentURL" + "=" + "\"" + SecurityElement.Escape(strAttachmentLocalURL) + "\"" + @"></messageAttachment>";


                                    // Elements are appended directly after the opening tag in
                                    // processing order, with no whitespace between them.
                                    strAttachmentTag += strAttachmentInfo;
                                }
                            }
                            catch (Exception ex)
                            {
                                string Message = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + Message + " CXF003");
                            }
                        }
                    }

                    // Every MailMessage attachment is listed, with no body-reference filter, and
                    // its Name serves as file name, extension source and name attribute.
                    foreach (Aspose.Email.Attachment mailAttachment in mailMessage.Attachments)
                    {
                        try
                        {
                            // A null or path-like Name is rejected here by GetAttachmentPath; the
                            // exception is logged as CXF004 and the loop continues with the next
                            // attachment.
                            string strAttachmentPath = GetAttachmentPath(strFolderCalledAttachment, mailAttachment.Name);

                            mailAttachment.Save(strAttachmentPath);
                            if (File.Exists(strAttachmentPath))
                            {
                                FileInfo fiAttachment = new FileInfo(strAttachmentPath);
                                long lAttachmentFileSize = fiAttachment.Length;
                                string strAttachmentInfo = "<" + "messageAttachment" + " " + "xml:space=" + "\"" + "preserve" + "\"";
                                strAttachmentInfo += " ";

                                string strAttachmentExtension = string.Empty;

                                int iDotIndex = mailAttachment.Name.LastIndexOf(".");
                                if (iDotIndex != -1)
                                {
                                    strAttachmentExtension = mailAttachment.Name.Substring(iDotIndex + 1);
                                }

                                strAttachmentInfo += "OPFAttachmentContentExtension" + "=" + "\"" + SecurityElement.Escape(strAttachmentExtension) + "\"";

                                strAttachmentInfo += " ";


                                string strHexFormat = @"X";

                                // Same uppercase hexadecimal size as on the MAPI side; no
                                // OPFAttachmentContentID is written for this kind of attachment.
                                string strLength = (lAttachmentFileSize).ToString(strHexFormat);

                                strAttachmentInfo += "OPFAttachmentContentFileSize" + "=" + "\"" + strLength + "\"";

                                strAttachmentInfo += " ";


                                // The content type is taken from ContentType.MediaType and, like
                                // the MAPI MimeTag, is not escaped.
                                strAttachmentInfo += "OPFAttachmentContentType" + "=" + "\"" + mailAttachment.ContentType.MediaType.ToString() + "\"";

                                strAttachmentInfo += " ";

                                strAttachmentInfo += "OPFAttachmentName" + "=" + "\"" + SecurityElement.Escape(mailAttachment.Name) + "\"";
                                strAttachmentInfo += " ";

                                string strAttachmentLocalURL = string.Empty;

                                // Same relative-URL rule as for MAPI attachments: strDestFilePath
                                // and one separator are cut from the front.
                                strAttachmentLocalURL = strAttachmentPath.Remove(0, strDestFilePath.Length + 1);

                                strAttachmentLocalURL = strAttachmentLocalURL.Replace("\\", "/");

                                strAttachmentInfo += "OPFAttachmentURL" + "=" + "\"" + SecurityElement.Escape(strAttachmentLocalURL) + "\"" + @"></messageAttachment>";

                                strAttachmentTag += strAttachmentInfo;
                            }
                        }
                        catch (Exception ex)
                        {
                            string Message = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + Message + " CXF004");
                        }
                    }

                    // The closing tag is appended under the same condition that produced the
                    // opening tag, so the list is either complete or absent. Even when every
                    // attachment failed, an empty list element is still inserted.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        strAttachmentTag += "</OPFMessageCopyAttachmentList>";

                        // insert attachmentTag before attribute <OPFMessageCopyBody
                        string strCopyBodyTag = "<OPFMessageCopyBody";

                        // The list goes directly before the first <OPFMessageCopyBody. If the
                        // template lacks that tag, IndexOf returns -1, Insert throws, and the
                        // whole list is logged as CXF005 instead of being inserted.
                        int iCopyBodyTagIndex = str.IndexOf(strCopyBodyTag, 0);

                        str = str.Insert(iCopyBodyTagIndex, strAttachmentTag);
                    }
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF005");
                }


                try
                {
                    // update content of message body

                    /*<OPFMessageCopyHTMLBody xml:space="preserve">Happy today!
                   <o:p></o:p>
                   </OPFMessageCopyHTMLBody>*/

                    // must set start and end position

                    /* <OPFMessageCopyBody xml:space="preserve"></OPFMessageCopyBody>*/

                    string strStartCopyTag = string.Empty;
                    string strEndCopyTag = string.Empty;

                    // An HTML body replaces the OPFMessageCopyHTMLBody element; any other body
                    // type replaces OPFMessageCopyBody. The element that is not chosen keeps its
                    // template content.
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        strStartCopyTag = "<OPFMessageCopyHTMLBody";
                        strEndCopyTag = "</OPFMessageCopyHTMLBody>";
                    }
                    else
                    {
                        strStartCopyTag = "<OPFMessageCopyBody";
                        strEndCopyTag = "</OPFMessageCopyBody>";
                    }

                    // Searching again from 0 finds the body tag at its new position after the
                    // attachment list was inserted in front of it.
                    int iMessageBodyCopyTagIndex = str.IndexOf(strStartCopyTag, 0);

                    // The end tag is searched from the start tag onward, so an end tag that
                    // appears earlier cannot match. A missing start tag makes this search from -1
                    // throw before anything is removed, leaving str unchanged.
                    int iEndTagIndex = str.IndexOf(strEndCopyTag, iMessageBodyCopyTagIndex);

                    // Moving past the end tag makes the removal cover the whole element. For
                    // example, with the start tag at 100 and </OPFMessageCopyBody> (21 characters)
                    // at 140, the end becomes 161 and 61 characters are removed.
                    iEndTagIndex += strEndCopyTag.Length;


                    // The old element is removed before the body text is read. If reading or
                    // escaping the body fails below, the saved file has no element of this kind at
                    // all.
                    str = str.Remove(iMessageBodyCopyTagIndex, iEndTagIndex - iMessageBodyCopyTagIndex);

                    string strCopyMessageBody = string.Empty;
                    string strMessageBody = string.Empty;
                    if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        strMessageBody = mapiMessage.BodyHtml;
                    }
                    else
                    {
                        strMessageBody = mapiMessage.Body;
                    }

                    // Ampersands are escaped first, so the &lt; and &gt; produced next are not
                    // escaped a second time; a<b & c becomes a&lt;b &amp; c. Quotes stay as they
                    // are because the text sits in element content.
                    strMessageBody = strMessageBody.Replace("&", "&amp;");
                    strMessageBody = strMessageBody.Replace("<", "&lt;");
                    strMessageBody = strMessageBody.Replace(">", "&gt;");

                    // The rebuilt element always carries xml:space="preserve", whatever attributes
                    // the template's element had, and is inserted where the old one started.
                    strCopyMessageBody = strStartCopyTag + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">" + strMessageBody + strEndCopyTag;

                    str = str.Insert(iMessageBodyCopyTagIndex, strCopyMessageBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF006");
                }

                try
                {
                    // update CC addresses

                    /* <OPFMessageCopyCCAddresses xml:space="preserve">
                     <emailAddress OPFContactEmailAddressAddress="..." OPFContactEmailAddressName="..." OPFContactEmailAddressType="0"></emailAddress>
                     </OPFMessageCopyCCAddresses>*/

                    string strCCAddressTag = string.Empty;

                    // A CC block is built only when there is at least one CC address. Unlike From
                    // and To, it is inserted as a new element rather than replacing one from the
                    // template.
                    if (mailMessage.CC.Count > 0)
                    {
                        strCCAddressTag = "<" + "OPFMessageCopyCCAddresses" + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">";
                    }
                    for (int iIndex = 0; iIndex < mailMessage.CC.Count; iIndex++)
                    {
                        // User becomes the display name and Address the address; both are escaped
                        // for use inside attributes, and the type attribute is always 0.
                        string strCCEmailNickName = mailMessage.CC[iIndex].User;
                        string strCCEmailAddress = mailMessage.CC[iIndex].Address;

                        strCCAddressTag += "<" + "emailAddress" + " " + "xml:space=" + "\"" + "preserve" + "\"" + " ";

                        strCCAddressTag += "OPFContactEmailAddressAddress" + "=" + "\"" + SecurityElement.Escape(strCCEmailAddress) + "\"" + " ";

                        strCCAddressTag += "OPFContactEmailAddressName" + "=" + "\"" + SecurityElement.Escape(strCCEmailNickName) + "\"" + " ";

                        strCCAddressTag += "OPFContactEmailAddressType" + "=" + "\"" + "0\"" + ">" + "</emailAddress>";
                    }

                    if (mailMessage.CC.Count > 0)
                    {
                        strCCAddressTag += "</OPFMessageCopyCCAddresses>";
                    }


                    if (mailMessage.CC.Count > 0 && strCCAddressTag.Length > 0)
                    {

                        // insert Cc address before <OPFMessageCopyToAddresses
                        string strToAddressCopyTag = "<OPFMessageCopyToAddresses";

                        // The CC element goes directly before the first
                        // <OPFMessageCopyToAddresses; the To section below finds that tag again by
                        // a fresh search. If the tag is absent, Insert throws and the CC list is
                        // logged as CXF007.
                        int iCCAddressTagIndex = str.IndexOf(strToAddressCopyTag, 0);

                        str = str.Insert(iCCAddressTagIndex, strCCAddressTag);
                    }
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF007");
                }

                try
                {

                    // update fromaddress nodes

                    /*
                     <OPFMessageCopyFromAddresses xml:space="preserve">
                     <emailAddress xml:space="preserve" OPFContactEmailAddressAddress="..." OPFContactEmailAddressName="..." OPFContactEmailAddressType="0"></emailAddress>
                     </OPFMessageCopyFromAddresses>*/

                    // must set start and end position

                    string strStartFromAddressCopyTag = "<OPFMessageCopyFromAddresses";
                    string strEndFromAddressCopyTag = "</OPFMessageCopyFromAddresses>";

                    // remove all duplcated fields to avoid XML update errors

                    int iStartFromAddressCopyTagIndex = str.IndexOf(strStartFromAddressCopyTag, 0);

                    // Same remove-then-rebuild pattern as the body: a missing start tag throws
                    // before removal and leaves the template's From element in place.
                    int iEndFromAddressTagIndex = str.IndexOf(strEndFromAddressCopyTag, iStartFromAddressCopyTagIndex);

                    iEndFromAddressTagIndex += strEndFromAddressCopyTag.Length;


                    // For example, a start at 500 and </OPFMessageCopyFromAddresses> (30
                    // characters) at 900 give an end of 930, so 430 characters are removed.
                    str = str.Remove(iStartFromAddressCopyTagIndex, iEndFromAddressTagIndex - iStartFromAddressCopyTagIndex);

                    // The From element is always rebuilt, so an empty From collection yields an
                    // element with no emailAddress children.
                    string strCopyFromAddressBody = "<OPFMessageCopyFromAddresses" + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">";

                    for (int ifromIndex = 0; ifromIndex < mailMessage.From.Count; ifromIndex++)
                    {
                        string strFromEmailNickName = mailMessage.From[ifromIndex].User;
                        string strFromEmailAddress = mailMessage.From[ifromIndex].Address;

                        strCopyFromAddressBody += "<" + "emailAddress" + " " + "xml:space=" + "\"" + "preserve" + "\"" + " ";

                        strCopyFromAddressBody += "OPFContactEmailAddressAddress" + "=" + "\"" + SecurityElement.Escape(strFromEmailAddress) + "\"" + " ";

                        strCopyFromAddressBody += "OPFContactEmailAddressName" + "=" + "\"" + SecurityElement.Escape(strFromEmailNickName) + "\"" + " ";

                        strCopyFromAddressBody += "OPFContactEmailAddressType" + "=" + "\"" + "0\"" + ">" + "</emailAddress>";

                    }

                    strCopyFromAddressBody += "</OPFMessageCopyFromAddresses>";

                    str = str.Insert(iStartFromAddressCopyTagIndex, strCopyFromAddressBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF008");
                }


                try
                {

                    // update toaddress nodes

                    /*
                     <OPFMessageCopyToAddresses xml:space="preserve">
                     <emailAddress xml:space="preserve" OPFContactEmailAddressAddress="..." OPFContactEmailAddressName="..." OPFContactEmailAddressType="0"></emailAddress>
                     </OPFMessageCopyToAddresses>*/

                    // must set start and end position

                    string strStartToAddressCopyTag = "<OPFMessageCopyToAddresses";
                    string strEndToAddressCopyTag = "</OPFMessageCopyToAddresses>";

                    int iToAddressCopyTagIndex = str.IndexOf(strStartToAddressCopyTag, 0);

                    // Searched afresh after the CC insertion, so the shifted position of the To
                    // tag is still found.
                    int iEndToAddressTagIndex = str.IndexOf(strEndToAddressCopyTag, iToAddressCopyTagIndex);

                    iEndToAddressTagIndex += strEndToAddressCopyTag.Length;

                    str = str.Remove(iToAddressCopyTagIndex, iEndToAddressTagIndex - iToAddressCopyTagIndex);

                    // Each To address becomes one emailAddress child in collection order; an empty
                    // To collection leaves the element with no children.
                    string strCopyToAddressBody = "<OPFMessageCopyToAddresses" + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">";


                    for (int iToIndex = 0; iToIndex < mailMessage.To.Count; iToIndex++)
                    {
                        string strToEmailNickName = mailMessage.To[iToIndex].User;
                        string strToEmailAddress = mailMessage.To[iToIndex].Address;

                        strCopyToAddressBody += "<" + "emailAddress" + " " + "xml:space=" + "\"" + "preserve" + "\"" + " ";

                        strCopyToAddressBody += "OPFContactEmailAddressAddress" + "=" + "\"" + SecurityElement.Escape(strToEmailAddress) + "\"" + " ";

                        strCopyToAddressBody += "OPFContactEmailAddressName" + "=" + "\"" + SecurityElement.Escape(strToEmailNickName) + "\"" + " ";

                        strCopyToAddressBody += "OPFContactEmailAddressType" + "=" + "\"" + "0\"" + ">" + "</emailAddress>";
                    }

                    strCopyToAddressBody += "</OPFMessageCopyToAddresses>";


                    str = str.Insert(iToAddressCopyTagIndex, strCopyToAddressBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF009");
                }

                try
                {
                    //update subject

                    /*   <OPFMessageCopySubject xml:space="preserve">Qz测试邮件-1</OPFMessageCopySubject>*/

                    string strSubjectCopyTag = "<OPFMessageCopySubject";

                    string strEndSubjectCopyTag = "</OPFMessageCopySubject>";

                    int iSubjectCopyTagIndex = str.IndexOf(strSubjectCopyTag, 0);

                    int iEndSubjectTagIndex = str.IndexOf(strEndSubjectCopyTag, iSubjectCopyTagIndex);

                    iEndSubjectTagIndex += strEndSubjectCopyTag.Length;


                    str = str.Remove(iSubjectCopyTagIndex, iEndSubjectTagIndex - iSubjectCopyTagIndex);

                    string strSubjectBody = string.Empty;

                    // The subject comes from the MAPI view. SecurityElement.Escape turns <, >, &,
                    // quotes and apostrophes into entities before the subject is placed between
                    // the tags.
                    strSubjectBody = strSubjectCopyTag + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">" + SecurityElement.Escape(mapiMessage.Subject) + strEndSubjectCopyTag;


                    str = str.Insert(iSubjectCopyTagIndex, strSubjectBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF010");
                }

                try
                {
                    // updateTime
                    /*    <OPFMessageCopyModDate xml:space="preserve">2018-03-21T12:34:51</OPFMessageCopyModDate>

                        <OPFMessageCopyReceivedTime xml:space="preserve">2018-03-21T12:34:51</OPFMessageCopyReceivedTime>
                        <OPFMessageCopySentTime xml:space="preserve">2018-03-21T12:34:51</OPFMessageCopySentTime>
                        */
                    string strStartDateCopyTag = "<OPFMessageCopyModDate";

                    string strEndDateCopyTag = "</OPFMessageCopyModDate>";

                    int iStartDateCopyTagIndex = str.IndexOf(strStartDateCopyTag, 0);

                    int iEndDateTagIndex = str.IndexOf(strEndDateCopyTag, iStartDateCopyTagIndex);

                    iEndDateTagIndex += strEndDateCopyTag.Length;


                    str = str.Remove(iStartDateCopyTagIndex, iEndDateTagIndex - iStartDateCopyTagIndex);


                    string strDateBody = string.Empty;

                    // The sortable format gives yyyy-MM-ddTHH:mm:ss with no fraction and no
                    // time-zone suffix, so the clock value is written in whatever kind
                    // DeliveryTime holds.
                    string dateValue = mapiMessage.DeliveryTime.ToString("s");

                    strDateBody = strStartDateCopyTag + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">" + dateValue + strEndDateCopyTag;

                    str = str.Insert(iStartDateCopyTagIndex, strDateBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF011");
                }

                try
                {
                    // update receiveTime

                    string strStartReceiveTimeTag = "<OPFMessageCopyReceivedTime";

                    string strEndReceiveTimeCopyTag = "</OPFMessageCopyReceivedTime>";

                    int iStartReceiveTimeTagIndex = str.IndexOf(strStartReceiveTimeTag, 0);

                    int iEndReceiveTimeTagIndex = str.IndexOf(strEndReceiveTimeCopyTag, iStartReceiveTimeTagIndex);

                    iEndReceiveTimeTagIndex += strEndReceiveTimeCopyTag.Length;


                    str = str.Remove(iStartReceiveTimeTagIndex, iEndReceiveTimeTagIndex - iStartReceiveTimeTagIndex);


                    string strReceiveTimeBody = string.Empty;

                    // Received time also comes from DeliveryTime, so after these sections the
                    // modification, received and sent elements carry the same value.
                    string receiveValue = mapiMessage.DeliveryTime.ToString("s");

                    strReceiveTimeBody = strStartReceiveTimeTag + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">" + receiveValue + strEndReceiveTimeCopyTag;

                    str = str.Insert(iStartReceiveTimeTagIndex, strReceiveTimeBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF012");
                }

                try
                {
                    // update sentTime

                    string strStartSentTimeTag = "<OPFMessageCopySentTime";

                    string strEndSentTimeCopyTag = "</OPFMessageCopySentTime>";

                    int iStartSentTimeTagIndex = str.IndexOf(strStartSentTimeTag, 0);

                    int iEndSentTimeTagIndex = str.IndexOf(strEndSentTimeCopyTag, iStartSentTimeTagIndex);

                    iEndSentTimeTagIndex += strEndSentTimeCopyTag.Length;


                    str = str.Remove(iStartSentTimeTagIndex, iEndSentTimeTagIndex - iStartSentTimeTagIndex);


                    string strSentTimeBody = string.Empty;

                    // Sent time uses DeliveryTime as well, in the same sortable format as the two
                    // elements above.
                    string sentValue = mapiMessage.DeliveryTime.ToString("s");

                    strSentTimeBody = strStartSentTimeTag + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">" + sentValue + strEndSentTimeCopyTag;

                    str = str.Insert(iStartSentTimeTagIndex, strSentTimeBody);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " CXF013");
                }
                // update if has HTML text
                if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                {
                    /* <OPFMessageGetHasHTML xml:space="preserve">0</OPFMessageGetHasHTML> */
                    try
                    {

                        // Runs only for HTML bodies and sets the flag to 1 with the usual
                        // remove-and-insert steps; for other body types the template's flag value
                        // is kept.
                        string strGetHasHTMLCopyTag = "<OPFMessageGetHasHTML";

                        string strEndGetHasHTMLCopyTag = "</OPFMessageGetHasHTML>";

                        int iGetHasHTMLCopyTagIndex = str.IndexOf(strGetHasHTMLCopyTag, 0);

                        int iEndGetHasHTMLTagIndex = str.IndexOf(strEndGetHasHTMLCopyTag, iGetHasHTMLCopyTagIndex);

                        iEndGetHasHTMLTagIndex += strEndGetHasHTMLCopyTag.Length;

                        str = str.Remove(iGetHasHTMLCopyTagIndex, iEndGetHasHTMLTagIndex - iGetHasHTMLCopyTagIndex);


                        string strGetHasHTMLBody = string.Empty;

                        strGetHasHTMLBody = strGetHasHTMLCopyTag + " " + "xml:space=" + "\"" + "preserve" + "\"" + ">" + "1" + strEndGetHasHTMLCopyTag;

                        str = str.Insert(iGetHasHTMLCopyTagIndex, strGetHasHTMLBody);

                    }
                    catch (Exception ex)
                    {
                        string Message = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + Message + " CXF014");
                    }
                }
                // The edited string is written back over the copied template as UTF-8. No
                // exception leaves this method, so the log is the only record of a failed section.
                File.WriteAllBytes(strXMLPath, System.Text.Encoding.UTF8.GetBytes(str));
            }
            catch (Exception ex)
            {
                string Message = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + Message + " CXF015");
            }
        }

        /// <summary>
        /// Maps an attachment name to a path inside strFolder, or throws IOException.
        /// Path.GetFileName keeps only the last segment, so ../x.pdf becomes x.pdf. Names that
        /// reduce to . or .. resolve to the folder itself or its parent, which fail the prefix
        /// check, and a null or empty result fails the first test.
        /// </summary>
        private static string GetAttachmentPath(string strFolder, string strFileName)
        {
            string strName = Path.GetFileName(strFileName);
            string strPath = strFolder + @"/" + strName;
            // The folder path gets exactly one trailing slash, so the prefix check needs a real
            // directory boundary; without it, a sibling such as com.microsoft.__AttachmentsX would
            // pass as starting with com.microsoft.__Attachments.
            string strFullFolder = Path.GetFullPath(strFolder).TrimEnd('/') + "/";
            if (string.IsNullOrEmpty(strName) || !Path.GetFullPath(strPath).StartsWith(strFullFolder, StringComparison.Ordinal))
            {
                throw new IOException("Invalid attachment file name: " + strFileName);
            }
            // The returned path is the unresolved strFolder/name form, not the full path used for
            // the check.
            return strPath;
        }

        /// <summary>
        /// Writes every file and directory under strFolderPath into one archive at strOLMPath, with
        /// entry names relative to strFolderPath and every multi-byte number stored lowest byte
        /// first. Unlike CreateXMLFile, it rethrows after logging COF011, so failing to list the
        /// folder or create the output reaches the caller. A failure inside one entry is only
        /// logged, and writing goes on with the next entry.
        /// </summary>
        private void CreateOLMFile(string strFolderPath, string strOLMPath)
        {
            try
            {
                // Holds the stream position of each entry's first header, in fileNames order. The
                // second pass writes these back as 8-byte offsets, and the trailer uses Count as
                // the number of entries.
                List<Int64> offsetList = new List<Int64>();

                //create file list array
                string[] fileNames = System.IO.Directory.GetFileSystemEntries(strFolderPath, "*", System.IO.SearchOption.AllDirectories);

                // create OLM
                using FileStream olmFile = File.Create(strOLMPath);

                byte[] buffer = { 0x50, 0x4B, 0x03, 0x04, 0x2D, 0x00, 0x00, 0x08, 0x00, 0x00 };

                int iFileCount = 0;

                //write heads of files
                foreach (string fileName in fileNames)
                {
                    try
                    {
                        System.IO.FileInfo fiElement = new System.IO.FileInfo(fileName);
                        string strFileName = string.Empty;
                        // The relative name drops strFolderPath and the separator after it, so
                        // /tmp/exp/a/b.xml under /tmp/exp becomes a/b.xml. Directories get a
                        // trailing slash, so a/ marks a folder entry.
                        strFileName = fileName.Remove(0, strFolderPath.Length + 1);

                        if (fiElement.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            strFileName += "/";
                        }

                        iFileCount += 1;

                        //record position
                        Int64 localHeaderPos = olmFile.Position;
                        // The position is recorded before any header byte is written, so it points
                        // at the first byte of this entry.
                        offsetList.Add(localHeaderPos);

                        olmFile.Write(buffer, 0, 10);

                        try
                        {

                            byte[] buffer1 = { 0x23, 0x3E, 0xA7, 0x4C };

                            // The same 4-byte constant goes into every entry in both passes.
                            olmFile.Write(buffer1, 0, 4);
                        }
                        catch (Exception ex)
                        {
                            string Message = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + Message + " COF01");
                        }


                        string fileData = string.Empty;

                        int iLength = 0;

                        try
                        {
                            if (!fiElement.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                byte[] fs = File.ReadAllBytes(fileName);
                                // The checksum from Crc32.CountCrc is split lowest byte first, so
                                // 0x12345678 is written as 78 56 34 12. Directories get four zero
                                // bytes instead, and their length stays 0.
                                uint iResult = Crc32.CountCrc(fs);

                                byte[] buffer1 = new byte[4];
                                buffer1[3] = (byte)((iResult >> 24) & 0xFF);
                                buffer1[2] = (byte)((iResult >> 16) & 0xFF);
                                buffer1[1] = (byte)((iResult >> 8) & 0xFF);
                                buffer1[0] = (byte)(iResult & 0xFF);
                                olmFile.Write(buffer1, 0, 4);


                                iLength = fs.Length;
                                fileData = System.Text.Encoding.UTF8.GetString(fs);

                            }
                            else
                            {
                                byte[] buffer1 = { 0x00, 0x00, 0x00, 0x00 };
                                olmFile.Write(buffer1, 0, 4);
                            }
                        }
                        catch (Exception ex)
                        {
                            string Message = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + Message + " COF02");
                        }

                        byte[] buffer2 = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

                        olmFile.Write(buffer2, 0, 8);

                        string fileNameWriteObject = strFileName;

                        // The name length is the UTF-8 byte count, not the character count,
                        // written as two bytes lowest first: a/b.xml gives 07 00, and a name of
                        // four ASCII characters plus one two-byte character gives 06 00.
                        short sLength = (short)System.Text.Encoding.UTF8.GetByteCount(fileNameWriteObject);
                        byte loByte = (byte)sLength;
                        olmFile.WriteByte(loByte);
                        byte hiByte = (byte)(sLength >> 8);
                        olmFile.WriteByte(hiByte);


                        byte[] buffer3 = { 0x14, 0x00 };
                        olmFile.Write(buffer3, 0, 2);
                        // The name bytes follow the two fixed bytes directly, with no terminator.
                        byte[] buffer4 = System.Text.Encoding.UTF8.GetBytes(fileNameWriteObject);
                        olmFile.Write(buffer4, 0, buffer4.Length);

                        byte[] buffer5 = { 0x01, 0x00, 0x10, 0x00 };
                        olmFile.Write(buffer5, 0, 4);

                        byte[] fileLength = new byte[4];
                        // The data length is written twice, each time followed by four zero bytes,
                        // so each copy forms an 8-byte value lowest byte first; 300 bytes gives 2C
                        // 01 00 00 00 00 00 00 both times.
                        fileLength[3] = (byte)((iLength >> 24) & 0xFF);
                        fileLength[2] = (byte)((iLength >> 16) & 0xFF);
                        fileLength[1] = (byte)((iLength >> 8) & 0xFF);
                        fileLength[0] = (byte)(iLength & 0xFF);

                        olmFile.Write(fileLength, 0, 4);

                        byte[] buffer6 = { 0x00, 0x00, 0x00, 0x00 };
                        olmFile.Write(buffer6, 0, 4);
                        olmFile.Write(fileLength, 0, 4);
                        olmFile.Write(buffer6, 0, 4);

                        if (!fiElement.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            // Only regular files get data bytes; a directory entry ends right
                            // after its length fields.
                            byte[] bFiledata = File.ReadAllBytes(fileName);
                            olmFile.Write(bFiledata, 0, bFiledata.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        string Message = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + Message + " COF03");
                    }

                }

                //finish write file heads

                //chang start position
                Int64 centralHeaderOffsetStart = olmFile.Position;

                //write copies
                byte[] buffer7 = { 0x50, 0x4B, 0x01, 0x02, 0x2D, 0x00, 0x0A, 0x00, 0x00, 0x08, 0x00, 0x00 };


                // The second pass starts where the first ended, at the position saved just above
                // as centralHeaderOffsetStart, which the trailer later records. iOffSetIndex picks
                // the matching first-pass offset and advances only after an entry is fully
                // written, so both loops must visit fileNames in the same order.
                int iOffSetIndex = 0;

                iFileCount = 0;
                foreach (string fileName in fileNames)
                {
                    try
                    {
                        System.IO.FileInfo fiElement = new System.IO.FileInfo(fileName);
                        string strFileName = string.Empty;
                        strFileName = fileName.Remove(0, strFolderPath.Length + 1);

                        if (fiElement.Attributes.HasFlag(FileAttributes.Directory))
                        {
                            strFileName += "/";
                        }

                        iFileCount += 1;

                        // Each second-pass entry starts with a fixed 12-byte prefix and repeats
                        // the checksum, name length and sizes of its first-pass entry, but not the
                        // file data.
                        olmFile.Write(buffer7, 0, 12);

                        try
                        {
                            byte[] buffer1 = { 0x23, 0x3E, 0xA7, 0x4C };

                            olmFile.Write(buffer1, 0, 4);
                        }
                        catch (Exception ex)
                        {
                            string Message = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + Message + " COF04");
                        }

                        string fileData = string.Empty;

                        int iLength = 0;

                        try
                        {
                            if (!fiElement.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                // The checksum is computed again from a fresh read of the file, in
                                // the same byte order as in the first pass.
                                byte[] fs = File.ReadAllBytes(fileName);
                                uint iResult = Crc32.CountCrc(fs);

                                byte[] buffer1 = new byte[4];
                                buffer1[3] = (byte)((iResult >> 24) & 0xFF);
                                buffer1[2] = (byte)((iResult >> 16) & 0xFF);
                                buffer1[1] = (byte)((iResult >> 8) & 0xFF);
                                buffer1[0] = (byte)(iResult & 0xFF);
                                olmFile.Write(buffer1, 0, 4);

                                if (!fiElement.Attributes.HasFlag(FileAttributes.Directory))
                                {
                                    iLength = fs.Length;
                                    fileData = System.Text.Encoding.UTF8.GetString(fs);

                                }

                            }
                            else
                            {
                                byte[] buffer1 = { 0x00, 0x00, 0x00, 0x00 };
                                olmFile.Write(buffer1, 0, 4);
                            }
                        }
                        catch (Exception ex)
                        {
                            string Message = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + Message + " COF05");
                        }

                        byte[] buffer2 = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

                        olmFile.Write(buffer2, 0, 8);

                        string fileNameWriteObject = strFileName;

                        // Same UTF-8 byte count as in the first pass, so both entries for a name
                        // store the same length.
                        short sLength = (short)System.Text.Encoding.UTF8.GetByteCount(fileNameWriteObject);
                        byte loByte = (byte)sLength;
                        olmFile.WriteByte(loByte);
                        byte hiByte = (byte)(sLength >> 8);
                        olmFile.WriteByte(hiByte);

                        // These fixed fields differ from the first pass: two other bytes after the
                        // name length, then eight zero bytes and a six-byte constant before the
                        // name.
                        byte[] buffer3 = { 0x1C, 0x00 };
                        olmFile.Write(buffer3, 0, 2);
                        byte[] buffer4 = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                        olmFile.Write(buffer4, 0, 8);
                        byte[] buffer5 = { 0xED, 0x41, 0xFF, 0xFF, 0xFF, 0xFF };
                        olmFile.Write(buffer5, 0, 6);


                        byte[] buffer6 = System.Text.Encoding.UTF8.GetBytes(fileNameWriteObject);
                        olmFile.Write(buffer6, 0, buffer6.Length);

                        byte[] buffer7Write = { 0x01, 0x00, 0x18, 0x00 };
                        olmFile.Write(buffer7Write, 0, 4);

                        byte[] fileLength = new byte[4];
                        fileLength[3] = (byte)((iLength >> 24) & 0xFF);
                        fileLength[2] = (byte)((iLength >> 16) & 0xFF);
                        fileLength[1] = (byte)((iLength >> 8) & 0xFF);
                        fileLength[0] = (byte)(iLength & 0xFF);

                        olmFile.Write(fileLength, 0, 4);

                        byte[] buffer8 = { 0x00, 0x00, 0x00, 0x00 };
                        olmFile.Write(buffer8, 0, 4);
                        olmFile.Write(fileLength, 0, 4);
                        olmFile.Write(buffer8, 0, 4);

                        // The recorded header position goes out as 8 bytes lowest first; a header
                        // starting at 0x1234 is written as 34 12 00 00 00 00 00 00.
                        byte[] headLocation = new byte[8];
                        headLocation[7] = (byte)((offsetList[iOffSetIndex] >> 56) & 0xFF);
                        headLocation[6] = (byte)((offsetList[iOffSetIndex] >> 48) & 0xFF);
                        headLocation[5] = (byte)((offsetList[iOffSetIndex] >> 40) & 0xFF);
                        headLocation[4] = (byte)((offsetList[iOffSetIndex] >> 32) & 0xFF);
                        headLocation[3] = (byte)((offsetList[iOffSetIndex] >> 24) & 0xFF);
                        headLocation[2] = (byte)((offsetList[iOffSetIndex] >> 16) & 0xFF);
                        headLocation[1] = (byte)((offsetList[iOffSetIndex] >> 8) & 0xFF);
                        headLocation[0] = (byte)((offsetList[iOffSetIndex]) & 0xFF);

                        olmFile.Write(headLocation, 0, 8);

                        iOffSetIndex += 1;
                    }
                    catch (Exception ex)
                    {
                        string Message = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + Message + " COF06");
                    }
                }


                //finish copies

                //chang end position
                Int64 offsetCentralDirectoryEnd = olmFile.Position;

                // The directory just written spans from centralHeaderOffsetStart to
                // offsetCentralDirectoryEnd, captured just above. The first trailer record begins
                // at that end position with this fixed 16-byte block.
                byte[] buffer8Total = { 0x50, 0x4B, 0x06, 0x06, 0x2C, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x2D, 0x00, 0x0A, 0x00 };

                try
                {

                    olmFile.Write(buffer8Total, 0, buffer8Total.Length);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " COF07");
                }

                // Eight zero bytes, reused below as padding by writing 8, 4 or 3 of them as each
                // field needs.
                byte[] buffer8Total1 = new byte[8];

                olmFile.Write(buffer8Total1, 0, 8);

                // The entry count is offsetList.Count, the number of entries whose offset was
                // recorded. It is written twice, each time as 4 bytes lowest first followed by
                // four zeros, so 3 entries gives 03 00 00 00 00 00 00 00.
                byte[] totalEntries = new byte[4];
                totalEntries[3] = (byte)((offsetList.Count >> 24) & 0xFF);
                totalEntries[2] = (byte)((offsetList.Count >> 16) & 0xFF);
                totalEntries[1] = (byte)((offsetList.Count >> 8) & 0xFF);
                totalEntries[0] = (byte)((offsetList.Count) & 0xFF);

                olmFile.Write(totalEntries, 0, 4);

                olmFile.Write(buffer8Total1, 0, 4);

                olmFile.Write(totalEntries, 0, 4);
                olmFile.Write(buffer8Total1, 0, 4);

                byte[] centralDirectorySize = new byte[8];

                // The directory size is end minus start; a directory from offset 1000 to 1500
                // gives 500, written as F4 01 00 00 00 00 00 00.
                centralDirectorySize[7] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 56 & 0xFF);
                centralDirectorySize[6] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 48 & 0xFF);
                centralDirectorySize[5] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 40 & 0xFF);
                centralDirectorySize[4] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 32 & 0xFF);
                centralDirectorySize[3] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 24 & 0xFF);
                centralDirectorySize[2] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 16 & 0xFF);
                centralDirectorySize[1] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) >> 8 & 0xFF);
                centralDirectorySize[0] = (byte)((offsetCentralDirectoryEnd - (centralHeaderOffsetStart)) & 0xFF);

                olmFile.Write(centralDirectorySize, 0, 8);

                byte[] lastLocationStart = new byte[8];
                // Next comes the directory's start offset, also 8 bytes lowest first.
                lastLocationStart[7] = (byte)((centralHeaderOffsetStart >> 56) & 0xFF);
                lastLocationStart[6] = (byte)((centralHeaderOffsetStart >> 48) & 0xFF);
                lastLocationStart[5] = (byte)((centralHeaderOffsetStart >> 40) & 0xFF);
                lastLocationStart[4] = (byte)((centralHeaderOffsetStart >> 32) & 0xFF);
                lastLocationStart[3] = (byte)((centralHeaderOffsetStart >> 24) & 0xFF);
                lastLocationStart[2] = (byte)((centralHeaderOffsetStart >> 16) & 0xFF);
                lastLocationStart[1] = (byte)((centralHeaderOffsetStart >> 8) & 0xFF);
                lastLocationStart[0] = (byte)((centralHeaderOffsetStart) & 0xFF);

                olmFile.Write(lastLocationStart, 0, 8);

                byte[] buffer_64_order = { 0x50, 0x4B, 0x06, 0x07 };

                try
                {

                    olmFile.Write(buffer_64_order, 0, buffer_64_order.Length);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " COF08");
                }

                // After the second record's 4-byte signature come four zero bytes and the position
                // where the first trailer record began, reusing lastLocationStart. All eight bytes
                // are overwritten, so nothing of the start offset remains.
                olmFile.Write(buffer8Total1, 0, 4);

                lastLocationStart[7] = (byte)((offsetCentralDirectoryEnd >> 56) & 0xFF);
                lastLocationStart[6] = (byte)((offsetCentralDirectoryEnd >> 48) & 0xFF);
                lastLocationStart[5] = (byte)((offsetCentralDirectoryEnd >> 40) & 0xFF);
                lastLocationStart[4] = (byte)((offsetCentralDirectoryEnd >> 32) & 0xFF);
                lastLocationStart[3] = (byte)((offsetCentralDirectoryEnd >> 24) & 0xFF);
                lastLocationStart[2] = (byte)((offsetCentralDirectoryEnd >> 16) & 0xFF);
                lastLocationStart[1] = (byte)((offsetCentralDirectoryEnd >> 8) & 0xFF);
                lastLocationStart[0] = (byte)((offsetCentralDirectoryEnd) & 0xFF);

                olmFile.Write(lastLocationStart, 0, 8);

                // One byte 0x01 followed by three zero bytes forms the 4-byte value 1.
                olmFile.WriteByte(0x01);

                olmFile.Write(buffer8Total1, 0, 3);

                // The last record is this signature plus 18 fixed bytes; it carries no counts or
                // offsets computed here.
                byte[] buffer9Total = { 0x50, 0x4B, 0x05, 0x06 };

                try
                {
                    olmFile.Write(buffer9Total, 0, buffer9Total.Length);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " COF09");
                }

                byte[] buffer11Total = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x00 };

                try
                {
                    olmFile.Write(buffer11Total, 0, buffer11Total.Length);
                }
                catch (Exception ex)
                {
                    string Message = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + Message + " COF010");
                }


                // Close flushes and closes the stream before returning; the using declaration also
                // disposes it when an exception leaves the try block.
                olmFile.Close();
            }
            catch (Exception ex)
            {
                string Message = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + Message + " COF011");
                // Rethrows after logging, so the caller sees the failure; the per-entry and
                // per-record catches above only log and continue.
                throw;
            }
        }

        /// <summary>
        /// Runs StartDropBoxSaving and then clears bIsThreadRunning, so the flag turns false only
        /// after that call returns normally. An exception from the call leaves the flag as it was.
        /// </summary>
        public void ThreadDropboxUpload()
        {
            DropBoxImpl.StartDropBoxSaving();

            bIsThreadRunning = false;
        }

        /// <summary>
        /// Same pattern as the Dropbox method: bIsThreadRunning is cleared only after
        /// GoogleDriveAPIV3.upload returns normally.
        /// </summary>
        public void ThreadGoogleDriveUpload()
        {
            GoogleDriveAPIV3.upload();

            bIsThreadRunning = false;
        }

        /// <summary>
        /// Disables the DestPopupAuth and AuthCombo controls together; nothing in this method turns
        /// them back on.
        /// </summary>
        public void DisableAuthButton()
        {
            DestPopupAuth.Enabled = false;
            AuthCombo.Enabled = false;
        }
    }
}
