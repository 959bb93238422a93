/*
 * Runs the app end to end once per export format and checks the files it leaves. Backup puts
 * messages in a new mailbox user, signs in, picks the format and an output folder, starts the
 * backup and waits for it to finish. It then returns the one run folder the export made. Each test
 * reads that folder with a format reader: MsgReader for .msg, ZipFile and XDocument for the OLM
 * archive, plain text for DOC and TXT, and the poppler command-line tools through Tool for PDF.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using MimeKit;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Back up to PST, OLM, DOC, TXT and PDF, and the trial watermark: a folder of two messages, one with an attachment,
	// backed up from the start command; each test reads the files the export leaves.
	public class DocumentBackupTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own HOME and an empty
		/// output folder.
		/// </summary>
		public DocumentBackupTests() { App.NewHome(); }

		static readonly DateTime Date = new DateTime(2021, 3, 4, 10, 0, 0);

		// signs in to a fresh mailbox holding the folder (Work, two messages), backs it up as TYPE, returns the run's folder
		static string Backup(string type, string folder = "Work", params MimeMessage[] messages)
		{
			string user = Mailbox.NewUser("docs");
			// With no messages given, the folder gets two notes, and only the second has the
			// report.txt attachment that the TXT and PDF tests look for.
			Mailbox.Append(user, folder, messages.Length > 0 ? messages : new[] { Mailbox.Message("First note", "Hello body one", Date),
				Mailbox.Message("Second note", "Hello body two", Date, attachment: "report.txt") });
			string dest = Path.Combine(App.Home, "out");
			Directory.CreateDirectory(dest);
			Directory.SetCurrentDirectory(App.Home); // started from elsewhere than the program's folder
			// The destination path is given by "choose" before the browse click that asks for it.
			string output = App.Run(App.SignIn(user).Then("click StartEmailBk", "pick Tab2Combo " + type, "choose " + dest,
				"click Tab2Box1DestPathBrowseBT", "click Tab2StartBackup", "wait StopButton Show Report 60"));
			Assert.Contains("ALERT: Conversion Complete", output);
			// Single fails the test if the export made no run folder or more than one.
			return Directory.GetDirectories(dest).Single();
		}

		static string Tool(string name, string file)
		{
			// pdftotext with "-" prints the page text to standard output, and pdfdetach with
			// "-list" lists the embedded files. Output is read to the end before WaitForExit so a
			// full pipe cannot stall the child process.
			var p = Process.Start(new ProcessStartInfo(name) { ArgumentList = { file, name == "pdftotext" ? "-" : "-list" }, RedirectStandardOutput = true });
			string text = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return text;
		}

		[Fact]
		public void PstKeepsEachMessageOfTheFolder()
		{
			string pst = Directory.GetDirectories(Backup("PST"), "*.pst").Single();
			string[] msgs = Directory.GetFiles(Path.Combine(pst, "Work"), "*.msg");
			// Subject and body are joined into one string so that a single Contains check covers
			// both.
			var read = msgs.Select(f => { using (var m = new MsgReader.Outlook.Storage.Message(f)) return m.Subject + "|" + m.BodyText; }).ToArray();
			Assert.Equal(2, read.Length);
			Assert.Contains(read, r => r.StartsWith("First note|") && r.Contains("Hello body one"));
			Assert.Contains(read, r => r.StartsWith("Second note|") && r.Contains("Hello body two"));
		}

		// a folder name outside ASCII, and message fields that XML has to escape
		[Fact]
		public void OlmIsAZipOfTheMessagesXml()
		{
			string attachment = "Q&A \"v2\".txt";
			string run = Backup("OLM", "Entw\u00fcrfe", Mailbox.Message("First note", "Hello body one", Date),
				Mailbox.Message("Q&A <draft>", "Fish&nbsp;&amp;&nbsp;chips", new DateTime(2021, 3, 4, 9, 5, 7, DateTimeKind.Utc), "r&d@example.com", attachment));
			using (var zip = ZipFile.OpenRead(Directory.GetFiles(run, "*.olm").Single()))
			{
				XElement[] xml = zip.Entries.Where(e => e.FullName.StartsWith("Local/com.microsoft.__Messages/Entw\u00fcrfe/message_"))
					.Select(e => XDocument.Load(e.Open()).Root.Element("email")).ToArray();
				Assert.Equal(2, xml.Length);
				Assert.Contains(xml, x => x.Element("OPFMessageCopySubject").Value == "First note" && x.ToString().Contains("sender@example.com")
					&& x.Element("OPFMessageCopyHTMLBody").Value.Contains("Hello body one"));
				XElement odd = xml.Single(x => x.Element("OPFMessageCopySubject").Value == "Q&A <draft>");
				Assert.Equal("r&d@example.com", odd.Element("OPFMessageCopyFromAddresses").Element("emailAddress").Attribute("OPFContactEmailAddressAddress").Value);
				Assert.Contains("<p>Fish&nbsp;&amp;&nbsp;chips</p>", odd.Element("OPFMessageCopyHTMLBody").Value);
				foreach (string time in new[] { "OPFMessageCopyModDate", "OPFMessageCopyReceivedTime", "OPFMessageCopySentTime" })
					Assert.Equal("2021-03-04T09:05:07", odd.Element(time).Value);
				XElement attached = odd.Element("OPFMessageCopyAttachmentList").Element("messageAttachment");
				Assert.Equal(attachment, attached.Attribute("OPFAttachmentName").Value);
				// The size is the hex byte count. "attached " plus the 12-character name is 21
				// bytes, which is written as "15".
				Assert.Equal(System.Text.Encoding.UTF8.GetByteCount("attached " + attachment).ToString("X"), attached.Attribute("OPFAttachmentContentFileSize").Value);
				Assert.Contains(zip.Entries, e => e.FullName == attached.Attribute("OPFAttachmentURL").Value);
			}
			// Only the .olm archive may remain; the Local tree it was built from must not be left
			// in the run folder.
			Assert.False(Directory.Exists(Path.Combine(run, "Local")));
		}

		// two messages of the same name: the second file takes the whole name and a number
		[Fact]
		public void DocHoldsTheMessage()
		{
			string[] docs = Directory.GetFiles(Path.Combine(Backup("DOC", "Work", Mailbox.Message("First note", "Hello body one", Date),
				Mailbox.Message("First note", "Hello body one", Date)), "Work"), "*.doc").OrderBy(f => f.Length).ToArray();
			// Sorting by path length puts the plain name first, and the duplicate must be that
			// name plus "_1.doc".
			Assert.Equal(Path.ChangeExtension(docs[0], null) + "_1.doc", docs[1]);
			string doc = File.ReadAllText(docs[0]);
			Assert.Contains("First note", doc);
			Assert.Contains("Hello body one", doc);
		}

		[Fact]
		public void TxtHoldsTheBodyAsText()
		{
			string work = Path.Combine(Backup("TXT"), "Work");
			string txt = File.ReadAllText(Directory.GetFiles(work, "Second note*.txt").Single());
			Assert.Contains("Subject : Second note", txt);
			Assert.Contains("Hello body two", txt);
			// The text export must not copy the raw HTML body.
			Assert.DoesNotContain("<p>", txt);
			Assert.True(File.Exists(Path.Combine(work, "Attachments", "report.txt")));
		}

		[Fact]
		public void PdfHoldsTheMessageTheWatermarkAndTheAttachment()
		{
			string pdf = Directory.GetFiles(Path.Combine(Backup("PDF"), "Work"), "Second note*.pdf").Single();
			string text = Tool("pdftotext", pdf);
			Assert.Contains("Second note", text);
			Assert.Contains("Hello body two", text);
			Assert.Contains("www.talsatix.com", text);
			// The attachment must be embedded in the PDF, not only named in its text.
			Assert.Contains("report.txt", Tool("pdfdetach", pdf));
		}
	}
}
