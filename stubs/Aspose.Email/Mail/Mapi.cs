// Stand-in for Aspose.Email.Mapi (MapiMessage, MapiAttachment, MapiPropertyTag ...), paid and not served on NuGet:
// a replacement on MimeKit for the members this app calls. A MapiMessage is read from a MailMessage's MimeMessage
// (FromMailMessage); it is written as an .msg through MsgKit where a writer (the PST stand-in) needs it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
	public class MapiConversionOptions
	{
		public static MapiConversionOptions UnicodeFormat { get { return new MapiConversionOptions(); } }
	}

	public enum BodyContentType { PlainText, Html }

	public class MapiMessage
	{
		MapiMessage(MimeMessage mime)
		{
			Mime = mime;
			Subject = mime.Subject ?? "";
			BodyHtml = mime.HtmlBody ?? "";
			BodyType = mime.HtmlBody != null ? BodyContentType.Html : BodyContentType.PlainText;
			Body = mime.TextBody ?? (mime.HtmlBody != null ? HtmlText(mime.HtmlBody) : "");
			DeliveryTime = mime.Date == DateTimeOffset.MinValue ? DateTime.MinValue : mime.Date.UtcDateTime;
			var sender = mime.From.Mailboxes.FirstOrDefault() ?? mime.Sender;
			SenderEmailAddress = sender?.Address ?? "";
			DisplayTo = Display(mime.To);
			DisplayCc = Display(mime.Cc);
			Attachments = new MapiAttachmentCollection();
			foreach (var part in mime.BodyParts)
				if (!MailMessage.IsBodyText(part))
					Attachments.Add(new MapiAttachment(part));
		}

		// The message as the app last left it (edits of Body, Attachments ... included).
		public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
		{
			return new MapiMessage(message.Mime);
		}

		internal MimeMessage Mime { get; }
		public string Subject { get; }
		public string Body { get; }
		public string BodyHtml { get; }
		public BodyContentType BodyType { get; }
		// The message's Date header in UTC.
		public DateTime DeliveryTime { get; }
		public string SenderEmailAddress { get; }
		public string DisplayTo { get; }
		public string DisplayCc { get; }
		public MapiAttachmentCollection Attachments { get; }

		// The text of an HTML body (for a message with no text body), through HtmlAgilityPack.
		static string HtmlText(string html)
		{
			var doc = new HtmlAgilityPack.HtmlDocument();
			doc.LoadHtml(html);
			foreach (var node in doc.DocumentNode.Descendants().Where(n => n.Name == "script" || n.Name == "style").ToList()) node.Remove();
			return HtmlAgilityPack.HtmlEntity.DeEntitize(doc.DocumentNode.InnerText).Trim();
		}

		static string Display(InternetAddressList list)
		{
			return string.Join("; ", list.Mailboxes.Select(m => string.IsNullOrEmpty(m.Name) ? m.Address : m.Name));
		}

		internal void SaveMsg(string fileName)
		{
			using (var stream = File.Create(fileName))
				MailMessage.WriteMsg(Mime, stream);
		}
	}

	public class MapiAttachmentCollection : List<MapiAttachment> { }

	public class MapiAttachment
	{
		readonly MimeEntity entity;
		internal MapiAttachment(MimeEntity entity)
		{
			this.entity = entity;
			LongFileName = DisplayName = FileName = Attachment.NameOf(entity);
			var extension = Path.GetExtension(LongFileName);
			Extension = extension.Length > 0 ? extension : null;
			MimeTag = entity.ContentType.MimeType;
			Properties = new MapiPropertyCollection();
			if (entity.ContentId != null)
				Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W] = new MapiProperty(entity.ContentId);
		}

		public string LongFileName { get; }
		public string DisplayName { get; }
		public string FileName { get; }
		public string Extension { get; }
		public string MimeTag { get; }
		public MapiPropertyCollection Properties { get; }

		public void Save(string fileName)
		{
			using (var stream = File.Create(fileName))
				Attachment.WriteContent(entity, stream);
		}
	}

	public static class MapiPropertyTag
	{
		public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
		public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
	}

	public class MapiPropertyCollection : Dictionary<long, MapiProperty> { }

	public class MapiProperty
	{
		readonly string value;
		internal MapiProperty(string value) { this.value = value; }
		public string GetString() { return value; }
	}
}
