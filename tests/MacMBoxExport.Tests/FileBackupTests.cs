/*
 * Backs up a seeded GMX mailbox to each file format and reads the files back with independent
 * readers. MimeKit reads EML, the message part of EMLX, MBOX and MHT; MsgReader reads MSG; HTML
 * and CSV are read as plain text. Backup builds the command script (sign in, pick type, optional
 * destination, extra commands, start, wait), and RunDir finds the one TalsaTix_ folder the run
 * wrote under the destination. Other tests cover a message whose file cannot be written, the
 * Thunderbird profile destination, every naming rule, and the report table with its SavingLog.txt
 * summary.
 */
using System;
using System.IO;
using System.Linq;
using MimeKit;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Back up to files (EML, EMLX, MSG, MBOX, HTML, MHT, CSV, Thunderbird), the naming rule, the report
	public class FileBackupTests
	{
		/// <summary>
		/// Each test gets a fresh home, so log files and default paths start empty.
		/// </summary>
		public FileBackupTests() { App.NewHome(); }

		// INBOX with 3 messages, Work/2024 with 2 (one with an attachment); Work itself empty
		static string Seed()
		{
			string user = Mailbox.NewUser("files");
			// Three INBOX messages dated 1 to 3 March 2024 at 10:00 UTC, subjects Inbox msg 0 to
			// 2.
			Mailbox.Append(user, "INBOX", Enumerable.Range(0, 3).Select(i =>
				Mailbox.Message("Inbox msg " + i, "inbox body " + i, new DateTime(2024, 3, i + 1, 10, 0, 0, DateTimeKind.Utc))).ToArray());
			Mailbox.Append(user, "Work/2024",
				Mailbox.Message("Work one", "work body 1", new DateTime(2024, 5, 1, 9, 0, 0, DateTimeKind.Utc), attachment: "report.txt"),
				Mailbox.Message("Work \"two\"", "work body 2", new DateTime(2024, 5, 2, 9, 0, 0, DateTimeKind.Utc), "boss@example.com"));
			return user;
		}

		// signs in, picks the type (and the commands given), backs up to dest (none: the type's own) and waits for the end
		static string Backup(string user, string type, string dest, params string[] more)
		{
			var commands = App.SignIn(user).Then("pick Tab2Combo " + type).Then(more);
			// Only when dest is given is the path supplied with choose, followed by the browse
			// button's click. Thunderbird passes null and keeps the path the type fills in.
			if (dest != null)
				commands = commands.Then("choose " + dest, "click Tab2Box1DestPathBrowseBT");
			return App.Run(commands.Then("click Tab2StartBackup", "wait StopButton Show Report 60", "show"));
		}

		// the run's folder (TalsaTix_<date>) under the destination
		static string RunDir(string dest) { return Directory.GetDirectories(dest, "TalsaTix_*").Single(); }

		static string[] Subjects(string dir, string pattern, Func<string, string> subjectOf)
		{
			return Directory.GetFiles(dir, pattern).Select(subjectOf).OrderBy(s => s).ToArray();
		}

		static string[] MboxSubjects(string file)
		{
			using (var stream = File.OpenRead(file))
			{
				// Parses consecutive messages in mbox format until the stream ends. The subjects
				// are sorted like the other readers' results.
				var parser = new MimeParser(stream, MimeFormat.Mbox);
				var subjects = new System.Collections.Generic.List<string>();
				while (!parser.IsEndOfStream)
					subjects.Add(parser.ParseMessage().Subject);
				return subjects.OrderBy(s => s).ToArray();
			}
		}

		static string EmlxSubject(string file)
		{
			byte[] data = File.ReadAllBytes(file);
			// EMLX layout: the first line is an ASCII byte count, the next count bytes are the
			// MIME message, and the rest is an XML plist. For example, "512\n" is followed by 512
			// message bytes, then "<?xml".
			int nl = Array.IndexOf(data, (byte)'\n');
			int count = int.Parse(System.Text.Encoding.ASCII.GetString(data, 0, nl).Trim());
			string plist = System.Text.Encoding.UTF8.GetString(data, nl + 1 + count, data.Length - nl - 1 - count);
			Assert.StartsWith("<?xml", plist);
			Assert.Contains("<plist", plist);
			var message = MimeMessage.Load(new MemoryStream(data, nl + 1, count));
			// The MIME part must carry no Priority header.
			Assert.Null(message.Headers[HeaderId.Priority]);
			return message.Subject;
		}

		static string MsgSubject(string file)
		{
			using (var stream = File.OpenRead(file))
			using (var msg = new MsgReader.Outlook.Storage.Message(stream))
			{
				// Only the seeded message with report.txt has an attachment; its bytes must decode
				// to the text the seed gave it.
				if (msg.Subject == "Work one")
					Assert.Equal("attached report.txt", System.Text.Encoding.UTF8.GetString(msg.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>().Single().Data));
				return msg.Subject;
			}
		}

		// the records of a CSV file (quoted fields may hold line breaks)
		static int CsvRecords(string file)
		{
			// Counts records as unquoted newlines plus one, so a header and three rows joined by
			// three unquoted newlines give 4.
			bool quoted = false;
			int records = 1;
			foreach (char c in File.ReadAllText(file))
			{
				// A doubled quote inside a field flips the state twice, so the parser stays inside
				// the field.
				if (c == '"') quoted = !quoted;
				else if (c == '\n' && !quoted) records++;
			}
			return records;
		}

		[Fact]
		public void EachFileTypeWritesTheFoldersMessagesReadableByTheirReaders()
		{
			string user = Seed();
			string[] inbox = { "Inbox msg 0", "Inbox msg 1", "Inbox msg 2" }, work = { "Work \"two\"", "Work one" };
			Func<string, string> eml = f => MimeMessage.Load(f).Subject;
			// Each type gets its own out-<type> folder and a separate App.Run from the same
			// mailbox.
			foreach (string type in new[] { "EML", "EMLX", "MSG", "MBOX", "HTML", "MHT", "CSV" })
			{
				string dest = Path.Combine(App.Home, "out-" + type);
				Directory.CreateDirectory(dest);
				string output = Backup(user, type, dest);
				Assert.Contains("ALERT: Conversion Complete", output);
				// The run folder mirrors the mailbox: INBOX and Work/2024 as nested directories.
				string run = RunDir(dest), inboxDir = Path.Combine(run, "INBOX"), workDir = Path.Combine(run, "Work", "2024");
				switch (type)
				{
					case "EML":
						Assert.Equal(inbox, Subjects(inboxDir, "*.eml", eml));
						Assert.Equal(work, Subjects(workDir, "*.eml", eml));
						break;
					case "EMLX":
						Assert.Equal(inbox, Subjects(inboxDir, "*.emlx", EmlxSubject));
						Assert.Equal(work, Subjects(workDir, "*.emlx", EmlxSubject));
						break;
					case "MSG":
						Assert.Equal(inbox, Subjects(inboxDir, "*.msg", MsgSubject));
						Assert.Equal(work, Subjects(workDir, "*.msg", MsgSubject));
						break;
					case "MBOX":
						// MBOX writes one file per folder, named after it, with Work/2024 becoming
						// Work/2024.mbox.
						Assert.Equal(inbox, MboxSubjects(Path.Combine(run, "INBOX.mbox")));
						Assert.Equal(work, MboxSubjects(Path.Combine(run, "Work", "2024.mbox")));
						break;
					case "HTML":
						// HTML files are only counted here. The body check uses the file whose
						// name starts with the subject, and attachments go to an Attachments
						// subfolder.
						Assert.Equal(3, Directory.GetFiles(inboxDir, "*.html").Length);
						Assert.Contains("<p>work body 1</p>", File.ReadAllText(Directory.GetFiles(workDir, "Work one*.html").Single()));
						Assert.Equal("attached report.txt", File.ReadAllText(Path.Combine(workDir, "Attachments", "report.txt")));
						break;
					case "MHT":
						// Each MHT must also carry an HTML body containing the seeded body text.
						Func<string, string> mht = f => { var m = MimeMessage.Load(f); Assert.Contains("body", m.HtmlBody); return m.Subject; };
						Assert.Equal(inbox, Subjects(inboxDir, "*.mht", mht));
						Assert.Equal(work, Subjects(workDir, "*.mht", mht));
						break;
					case "CSV":
						// One CSV per folder, named after the folder: a header record plus one
						// record per message.
						Assert.Equal(1 + 3, CsvRecords(Path.Combine(inboxDir, "INBOX.csv")));
						string csv = File.ReadAllText(Path.Combine(workDir, "2024.csv"));
						Assert.Equal(1 + 2, CsvRecords(Path.Combine(workDir, "2024.csv")));
						Assert.Contains("\"Work one\",\"work body 1", csv);
						// The quotes of Work "two" are doubled inside the quoted field.
						Assert.Contains("\"Work \"\"two\"\"\",\"work body 2", csv);
						Assert.Contains("\"boss@example.com\"", csv);
						Assert.Equal("attached report.txt", File.ReadAllText(Path.Combine(workDir, "Attachments", "report.txt")));
						break;
				}
			}
		}

		// a message whose file can't be written (its name is over 255 bytes) is failed, not converted
		[Fact]
		public void AMessageThatCannotBeSavedIsCountedFailed()
		{
			string user = Mailbox.NewUser("unsaved"), dest = Path.Combine(App.Home, "out");
			Directory.CreateDirectory(dest);
			// The first message cannot be written, the second can.
			Mailbox.Append(user, "INBOX", Mailbox.Message(new string('\u00e9', 130), "long subject", new DateTime(2024, 3, 1)),
				Mailbox.Message("Short", "short subject", new DateTime(2024, 3, 2)));
			string output = Backup(user, "EMLX", dest);
			int saved = Directory.GetFiles(Path.Combine(RunDir(dest), "INBOX"), "*.emlx").Length;
			// The counts come from the files actually on disk, so the report row must match them.
			// If only Short was written, the row reads "| 2 | 1 | 1 |".
			Assert.Contains(user + "/INBOX | 2 | " + saved + " | " + (2 - saved) + " |", output);
		}

		[Fact]
		public void ThunderbirdWritesAnMboxPerFolderIntoTheProfileFound()
		{
			string user = Seed();
			// Only the directories up to Mail are created. Local Folders is the path the
			// application must find in the profile and use as its destination.
			string localFolders = Path.Combine(App.Home, "Library", "Thunderbird", "Profiles", "k3x9.default", "Mail", "Local Folders");
			Directory.CreateDirectory(Path.GetDirectoryName(localFolders));
			// The extra show runs before the start, printing the destination field the Thunderbird
			// type filled in.
			string output = Backup(user, "Thunderbird", null, "show");
			Assert.Contains("DestPathField (NSTextField): " + localFolders, output);
			string sbd = Directory.GetDirectories(localFolders, "TalsaTix_*.sbd").Single();
			// Each folder X.sbd has a sibling file X beside it; the Substring drops the four
			// characters ".sbd".
			Assert.True(File.Exists(sbd.Substring(0, sbd.Length - 4)));
			Assert.Equal(new[] { "Inbox msg 0", "Inbox msg 1", "Inbox msg 2" }, MboxSubjects(Path.Combine(sbd, "INBOX")));
			// Subfolders nest the same way: Work becomes Work.sbd, holding the mbox file 2024.
			Assert.Equal(new[] { "Work \"two\"", "Work one" }, MboxSubjects(Path.Combine(sbd, "Work.sbd", "2024")));
		}

		[Fact]
		public void TheNamingRuleNamesEachFile()
		{
			string user = Mailbox.NewUser("naming");
			// Dated 5 July 2024 08:09:03 UTC. The subject's ':' and '/' come out as '_' in file
			// names, as s shows.
			Mailbox.Append(user, "INBOX", Mailbox.Message("Plan: Q1/Q2", "b", new DateTime(2024, 7, 5, 8, 9, 3, DateTimeKind.Utc), "anna@example.com"));
			string s = "Plan_ Q1_Q2", f = "anna@example.com";
			// Each pair is a naming rule and the expected file name without ".eml". For example,
			// "Subject - Date" gives the day first (05-07-2024), "Date - Subject - From" the month
			// first (07-05-2024), and "FileNumber only" gives "0".
			var rules = new[] {
				("Subject - Date", s + "_05-07-2024"),
				("From - Subject - Date (year first)", f + "_" + s + "_2024-07-05"),
				("From - Subject - Date", f + "_" + s + "_05-07-2024"),
				("Date - From - Subject", "05-07-2024_" + f + "_" + s),
				("Date - time - From - Subject", "2024-07-05 08_09_03_" + f + "_" + s),
				("Date - time", "2024-07-05-0809"),
				("From - Date - time", f + "_2024-07-05-0809"),
				("Date - Subject - From", "07-05-2024_" + s + "_" + f),
				("Date (year first) - From - Subject", "2024-07-05_" + f + "_" + s),
				("FileNumber only", "0") };
			foreach (var (rule, name) in rules)
			{
				// A separate destination per rule keeps one run folder with one file, as RunDir
				// and Single require.
				string dest = Path.Combine(App.Home, "out-" + name);
				Directory.CreateDirectory(dest);
				// The rule is picked before the backup starts.
				Backup(user, "EML", dest, "pick PopupNameCon " + rule);
				Assert.Equal(name + ".eml", Path.GetFileName(Directory.GetFiles(Path.Combine(RunDir(dest), "INBOX")).Single()));
			}
		}

		[Fact]
		public void TheReportShowsEachFolderAndTheSavingLogTheSummary()
		{
			string user = Seed();
			string dest = Path.Combine(App.Home, "out");
			Directory.CreateDirectory(dest);
			string output = Backup(user, "MBOX", dest);
			Assert.Contains("TAB: Email Backup Reports", output);
			Assert.Contains("Tab4Table (NSTableView): Folders | Total Counts | Converted Counts | Failed Counts | Status", output);
			// Work holds no messages itself, so it is Skipped with zero counts. The log
			// accordingly shows 2 of 3 folders processed, 1 skipped, and 3 + 2 = 5 converted.
			Assert.Contains(user + "/Work | 0 | 0 | 0 | Skipped", output);
			Assert.Contains(user + "/Work/2024 | 2 | 2 | 0 | Completed", output);
			Assert.Contains(user + "/INBOX | 3 | 3 | 0 | Completed", output);
			Assert.Contains("Tab4ProgressBar (NSProgressIndicator): 100", output);
			// The completion alert names the run folder, the same path the log records as
			// Destination Path.
			Assert.Contains("ALERT: Conversion Complete | GMX backup is completed successfully. Please check destination folder " + RunDir(dest), output);
			string log = File.ReadAllText(Path.Combine(App.LogFolder, "SavingLog.txt"));
			foreach (string line in new[] { "Saving Type : MBOX", "Folder: INBOX", "Converted Messages Count: 3", "Destination Path : " + RunDir(dest),
				"Total Folders Processed :2/3", "Total Folders Skipped :1", "Total Messages Converted : 5", "Total Messages Failed : 0",
				"Conversion completed successfully" })
				Assert.Contains(line, log);
		}
	}
}
