// Stand-in for Aspose.Email.Storage.Mbox.MboxrdStorageWriter (paid, not served on NuGet): writes a real mboxrd file
// (each message after a "From " separator line, its ">*From " lines quoted with one more '>') through MimeKit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
	public class MboxrdStorageWriter : IDisposable
	{
		readonly Stream stream;
		static readonly Regex FromLine = new Regex("^(>*From )", RegexOptions.Multiline);

		// The file is appended to, so a resumed backup keeps the messages written before; the writer owns it.
		public MboxrdStorageWriter(string fileName, bool leaveOpen)
		{
			stream = new FileStream(fileName, FileMode.Append, FileAccess.Write);
		}

		public void WriteMessage(MailMessage message)
		{
			var mime = message.Mime;
			var data = new MemoryStream();
			mime.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, data);
			// Latin-1 maps every byte to one char and back, so 8-bit content passes unchanged.
			var latin1 = Encoding.Latin1;
			var text = FromLine.Replace(latin1.GetString(data.ToArray()), ">$1");
			if (!text.EndsWith("\n")) text += "\n";
			var first = mime.From.Mailboxes.FirstOrDefault();
			var sender = first != null && first.Address.Length > 0 ? first.Address : "MAILER-DAEMON";
			var date = (mime.Date == DateTimeOffset.MinValue ? DateTimeOffset.UtcNow : mime.Date).UtcDateTime;
			var separator = "From " + sender + " " + date.ToString("ddd MMM ", CultureInfo.InvariantCulture) + date.Day.ToString().PadLeft(2) + date.ToString(" HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n";
			var bytes = latin1.GetBytes(separator + text + "\n");
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
		}

		public void Dispose()
		{
			stream.Dispose();
		}
	}
}
