using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace MacMBoxExport.Tests
{
	// job 9 (PST, OLM, DOC, TXT, PDF) and job 15's watermark: a folder of two messages, one with an attachment,
	// backed up from the start command; each test reads the files the export leaves.
	public class DocumentBackupTests
	{
		public DocumentBackupTests() { App.NewHome(); }

		// signs in to a fresh mailbox holding Work (two messages), backs it up as TYPE, returns the run's folder
		static string Backup(string type)
		{
			string user = Mailbox.NewUser("docs");
			DateTime date = new DateTime(2021, 3, 4, 10, 0, 0);
			Mailbox.Append(user, "Work", Mailbox.Message("First note", "Hello body one", date),
				Mailbox.Message("Second note", "Hello body two", date, attachment: "report.txt"));
			string dest = Path.Combine(App.Home, "out");
			Directory.CreateDirectory(dest);
			Directory.SetCurrentDirectory(App.Home); // started from elsewhere than the program's folder
			string output = App.Run(App.SignIn(user).Then("click StartEmailBk", "pick Tab2Combo " + type, "choose " + dest,
				"click Tab2Box1DestPathBrowseBT", "click Tab2StartBackup", "wait StopButton Show Report 60"));
			Assert.Contains("ALERT: Conversion Complete", output);
			return Directory.GetDirectories(dest).Single();
		}

		static string Tool(string name, string file)
		{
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
			var read = msgs.Select(f => { using (var m = new MsgReader.Outlook.Storage.Message(f)) return m.Subject + "|" + m.BodyText; }).ToArray();
			Assert.Equal(2, read.Length);
			Assert.Contains(read, r => r.StartsWith("First note|") && r.Contains("Hello body one"));
			Assert.Contains(read, r => r.StartsWith("Second note|") && r.Contains("Hello body two"));
		}

		[Fact]
		public void OlmIsAZipOfTheMessagesXml()
		{
			string run = Backup("OLM");
			using (var zip = ZipFile.OpenRead(Directory.GetFiles(run, "*.olm").Single()))
			{
				string[] xml = zip.Entries.Where(e => e.FullName.StartsWith("Local/com.microsoft.__Messages/Work/message_"))
					.Select(e => new StreamReader(e.Open()).ReadToEnd()).ToArray();
				Assert.Equal(2, xml.Length);
				Assert.Contains(xml, x => x.Contains(">First note</OPFMessageCopySubject>") && x.Contains("sender@example.com") && x.Contains("Hello body one"));
				Assert.Contains(zip.Entries, e => e.FullName.EndsWith("com.microsoft.__Attachments/report.txt"));
			}
			Assert.False(Directory.Exists(Path.Combine(run, "Local")));
		}

		[Fact]
		public void DocHoldsTheMessage()
		{
			string doc = File.ReadAllText(Directory.GetFiles(Path.Combine(Backup("DOC"), "Work"), "First note*.doc").Single());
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
			Assert.Contains("report.txt", Tool("pdfdetach", pdf));
		}
	}
}
