// Stand-in for MailBee.NET's MailBee.Mime.MailMessage (paid, not served on NuGet): a wrapper of a MimeKit
// message for the members this app calls.
using System.IO;

namespace MailBee.Mime
{
	public class MailMessage
	{
		public MailMessage(MimeKit.MimeMessage message)
		{
			Mime = message;
		}

		internal MimeKit.MimeMessage Mime { get; }

		// Writes the message as .eml.
		public void SaveMessage(Stream stream)
		{
			Mime.WriteTo(stream);
		}
	}
}
