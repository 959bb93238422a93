/*
 * Covers the run-time rules of an EML backup: the tab 3 filters (subject, date range, from and
 * to), headers only, Stop and resume, the trial limit, and the error log. Backup returns the
 * command script without running it, so each test appends its own waits and follow-ups before
 * App.Run. Saved loads every .eml under the destination. One test drives Log directly, adding,
 * finding and removing resume-point entries in the info file keyed by source, user and folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MimeKit;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Filters at run time (CheckMessageSave, headers only), Stop, resume, the trial limit, the error log
	public class RunRulesTests
	{
		public RunRulesTests() { App.NewHome(); }

		// signs in, picks EML to dest, sets the filters on tab 3 and starts the backup (then the given commands)
		static string[] Backup(string user, string dest, string[] filters, params string[] then)
		{
			// The script picks EML, chooses dest, clicks the browse button and opens
			// FilterOptions. The filter commands follow, and StartEmailBk precedes
			// Tab2StartBackup.
			return App.SignIn(user).Then("pick Tab2Combo EML", "choose " + dest, "click Tab2Box1DestPathBrowseBT",
				"click FilterOptions").Then(filters).Then("click StartEmailBk", "click Tab2StartBackup").Then(then);
		}

		static MimeMessage[] Saved(string dest)
		{
			// The search is recursive, since the files sit under the run folder and its folder
			// directories.
			return Directory.GetFiles(dest, "*.eml", SearchOption.AllDirectories).Select(f => MimeMessage.Load(f)).ToArray();
		}

		static MimeMessage Mail(string subject, DateTime date, string from, string to)
		{
			var m = Mailbox.Message(subject, "body of " + subject, date, from);
			// Replaces the recipients with the single given address, so the To filter has one
			// address per message to match.
			m.To.Clear();
			m.To.Add(MailboxAddress.Parse(to));
			return m;
		}

		/// <summary>
		/// The filters are ';'-separated; expected is the sorted subjects joined by '|', empty when
		/// nothing is saved. "invoice" matches both Invoice subjects, and June 2020 keeps the two
		/// June messages. Start year 2025 lies after every date. From BOB@ and To carol leave only
		/// Hello June.
		/// </summary>
		[Theory]
		[InlineData("click Tab3Check1SubCheck;set Tab3Check1SubText invoice", "Invoice June|Invoice March")]
		[InlineData("click Tab3Check1DateRangeCheck;pick SYear 2020;pick SMonth Jun;pick EYear 2020;pick EMonth Jun", "Hello June|Invoice June")]
		[InlineData("click Tab3Check1DateRangeCheck;pick SYear 2025", "")]
		[InlineData("click Tab3Check1FromCheck;set Tab3Check1FromText BOB@;click Tab3Check1ToCheck;set Tab3Check1ToText carol", "Hello June")]
		public void FiltersKeepOnlyTheMatchingMessages(string filters, string expected)
		{
			string user = Mailbox.NewUser("filter"), dest = Path.Combine(App.Home, "out");
			Mailbox.Append(user, "INBOX",
				Mail("Invoice March", new DateTime(2020, 3, 10, 12, 0, 0), "alice@example.com", "receiver@example.com"),
				Mail("Hello June", new DateTime(2020, 6, 15, 12, 0, 0), "bob@example.org", "carol@example.net"),
				Mail("Invoice June", new DateTime(2020, 6, 20, 12, 0, 0), "bob@example.org", "receiver@example.com"),
				Mail("Hello 2021", new DateTime(2021, 1, 5, 12, 0, 0), "alice@example.com", "carol@example.net"));

			// Tab3Check1 is clicked before the row's filter commands.
			string output = App.Run(Backup(user, dest, new[] { "click Tab3Check1" }.Concat(filters.Split(';')).ToArray(),
				"wait StopButton Show Report 60", "show"));

			Assert.Contains("ALERT: Conversion Complete", output);
			Assert.Equal(expected, string.Join("|", Saved(dest).Select(m => m.Subject).OrderBy(s => s)));
		}

		[Fact]
		public void HeadersOnlyLeavesNoBodies()
		{
			string user = Mailbox.NewUser("headers"), dest = Path.Combine(App.Home, "out");
			Mailbox.Append(user, "INBOX", Mailbox.Message("Quarterly", "SecretBodyWords", new DateTime(2020, 5, 1), attachment: "notes.txt"));

			// Both header-only check boxes are ticked. The file must keep the Subject header but
			// lose the body text and the attachment name.
			App.Run(Backup(user, dest, new[] { "click Tab3Check2", "click Tab3Check22" }, "wait StopButton Show Report 60"));

			string file = Directory.GetFiles(dest, "*.eml", SearchOption.AllDirectories).Single();
			string text = File.ReadAllText(file);
			Assert.Contains("Subject: Quarterly", text);
			Assert.DoesNotContain("SecretBodyWords", text);
			Assert.DoesNotContain("notes.txt", text);
		}

		[Fact]
		public void StopEndsTheRunAndResumeTakesUpWhereItStopped()
		{
			string user = Mailbox.NewUser("resume"), dest = Path.Combine(App.Home, "out");
			// Two-digit numbering keeps the subjects unique; uniqueness is what the duplicate
			// check below relies on.
			Mailbox.Append(user, "INBOX", Enumerable.Range(1, 20).Select(i =>
				Mailbox.Message("Message " + i.ToString("00"), "body " + i, new DateTime(2020, 1, i))).ToArray());

			// The stop comes once the table shows "| 20 | 1", the INBOX row with a converted count
			// starting with 1. On resume, 1000 is AppKit's first-button return, given to the alert
			// that follows.
			string output = App.Run(Backup(user, dest, new string[0],
				"wait Tab4Table | 20 | 1 60", "click StopButton", "wait StopButton Show Report 60", "show",
				"click StartEmailBk", "answer 1000", "click Tab2StartBackup", "wait StopButton Show Report 60", "show"));

			// Exactly one Resume backup alert splits the output into the stopped run and the
			// resumed one.
			string[] runs = output.Split("ALERT: Resume backup");
			Assert.Equal(2, runs.Length);
			Assert.Contains("ALERT: Conversion Aborted", runs[0]);
			Assert.Contains("| Aborted", runs[0]);
			Assert.Contains("StopButton (NSButton): Show Report", runs[0]);
			Assert.Contains("ALERT: Conversion Complete", runs[1]);
			// the second run starts at the message after the last one the first converted; each message saved once
			string log = File.ReadAllText(Path.Combine(App.LogFolder, "SavingLog.txt"));
			int[] starts = Regex.Matches(log, @"Messages Starting Point: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			int[] converted = Regex.Matches(log, @"Converted Messages Count: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			// The first run must stop part way. If it converted 7, the log's starting points are 1
			// and 8 and the second run converts 13.
			Assert.True(converted[0] > 0 && converted[0] < 20, "first run stopped part way: " + converted[0]);
			Assert.Equal(new[] { 1, converted[0] + 1 }, starts);
			Assert.Equal(20, converted[0] + converted[1]);
			string[] subjects = Saved(dest).Select(m => m.Subject).ToArray();
			Assert.Equal(20, subjects.Length);
			Assert.Equal(20, subjects.Distinct().Count());
		}

		[Fact]
		public void UpdatingOneFoldersResumePointKeepsTheEntriesAfterIt()
		{
			// The Log calls run against the info file directly, with no application. Adding INBOX
			// again, with 30, must leave Work's entry of 20 in place and findable.
			Log.CreateInfoFile();
			Log.AddEntryToInfoFile("GMX,me@gmx.com,INBOX", 10);
			Log.AddEntryToInfoFile("GMX,me@gmx.com,Work", 20);
			Log.AddEntryToInfoFile("GMX,me@gmx.com,INBOX", 30);
			int last = 0;
			bool found = false;
			Log.FindEntryInInfoFile("GMX,me@gmx.com,Work", ref last, ref found);
			Assert.True(found);
			Assert.Equal(20, last);

			// a folder whose path starts another's keeps an entry of its own, and removing it leaves the other
			Log.AddEntryToInfoFile("GMX,me@gmx.com,Work/2024", 40);
			Log.AddEntryToInfoFile("GMX,me@gmx.com,Work", 50);
			Log.RemoveEntryFromInfoFile("GMX,me@gmx.com,Work");
			Log.FindEntryInInfoFile("GMX,me@gmx.com,Work/2024", ref last, ref found);
			Assert.Equal(40, last);
		}

		/// <summary>
		/// 30 messages are seeded, so the limit shows as 30 total, 25 converted.
		/// </summary>
		[Fact]
		public void TrialConvertsTwentyFiveItemsAndShowsTheTrialAlert()
		{
			string user = Mailbox.NewUser("trial"), dest = Path.Combine(App.Home, "out");
			Mailbox.Append(user, "INBOX", Enumerable.Range(1, 30).Select(i =>
				Mailbox.Message("Trial " + i.ToString("00"), "body " + i, new DateTime(2020, 2, 1).AddDays(i))).ToArray());

			string output = App.Run(Backup(user, dest, new string[0], "wait StopButton Show Report 60", "show"));

			Assert.Contains("WINDOW: " + Constants.PRODUCTNAMEDEMO, output);
			Assert.Contains("| 30 | 25 | 0 |", output);
			Assert.Contains("ALERT: Trial version | This will convert first 25 items", output);
			Assert.Equal(25, Saved(dest).Length);
		}

		[Fact]
		public void AFailureIsWrittenToTheErrorLogBesideTheSavingLog()
		{
			string user = Mailbox.NewUser("errorlog"), notAFolder = Path.Combine(App.Home, "plain-file");
			File.WriteAllText(notAFolder, "not a folder");
			Mailbox.Append(user, "INBOX", Mailbox.Message("Lost", "body", new DateTime(2020, 4, 1)));

			// The path is set straight into DestPathField. It names a plain file, so creating the
			// run folder under it fails.
			string output = App.Run(App.SignIn(user).Then("pick Tab2Combo EML", "set DestPathField " + notAFolder,
				"click Tab2StartBackup", "wait StopButton Show Report 60"));

			Assert.Contains("ALERT: Aborted | GMX backup is not complete due to some error", output);
			Assert.True(File.Exists(Path.Combine(App.LogFolder, "SavingLog.txt")));
			string errors = File.ReadAllText(Path.Combine(App.LogFolder, Constants.PRODUCTNAMEDIR + "ErrorLog.txt"));
			// The error log records the failing path, with the run folder name appended, and the
			// tag VC.TH02.
			Assert.Contains("Could not find a part of the path '" + notAFolder + "/TalsaTix_", errors);
			Assert.Contains("in VC.TH02", errors);
		}
	}
}
