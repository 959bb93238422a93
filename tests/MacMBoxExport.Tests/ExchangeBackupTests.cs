/*
 * Backs up a seeded mailbox to Office 365 and Exchange Server destinations by feeding the
 * application scripted window commands, then reads the result back over EWS. It also backs up an
 * Office 365 mailbox used as the source. Each test starts in a fresh home, with environment
 * variables naming an EWS root folder and the user the Office 365 sign-in resolves to. Assertions
 * first check the printed output (alerts, field texts, the folder tree). They then find the single
 * TalsaTix_ folder the run made at the destination mailbox root and compare sorted subjects per
 * folder. For a non-GMX source, RunWithSource swaps in a reader that writes the window
 * controller's private selectedSource field between two batches of commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppKit;
using Aspose.Email.Clients.Exchange.WebService;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Office365 / Exchange Server as destination, an Office 365 mailbox as source,
	// on the Exchange stand-in (a mailbox a folder under TALSATIX_EWS_ROOT) and the sign-in stand-in
	public class ExchangeBackupTests
	{
		/// <summary>
		/// The Office 365 account that the sign-in variable names. The Office 365 destination tests
		/// type it into the account field, so Ews(msalUser) opens the mailbox the backup wrote to.
		/// </summary>
		readonly string msalUser;

		public ExchangeBackupTests()
		{
			App.NewHome();
			// Set after NewHome so the EWS root follows this test's new home, and mailboxes from
			// earlier tests are not seen here.
			Environment.SetEnvironmentVariable("TALSATIX_EWS_ROOT", Path.Combine(App.Home, "ews"));
			// A new user per test, so the destination root holds only this run's TalsaTix_ folder,
			// which DestinationRoot requires.
			msalUser = Mailbox.NewUser("o365", "contoso.com");
			Environment.SetEnvironmentVariable("TALSATIX_MSAL_USER", msalUser);
		}

		[Fact]
		public void BackupToOffice365SignsInAndCopiesEveryFolderUnderTheDestinationRoot()
		{
			string user = SeedGmx();
			// The script picks Office365, enters msalUser, starts the backup, and waits (timeout
			// argument 60) for StopButton to read Report before showing the window.
			string output = App.Run(App.SignIn(user).Then("pick Tab2Combo Office365", "set Tab2Box4EmailEdit " + msalUser,
				"click Tab2StartBackup", "wait StopButton Report 60", "show"));
			Assert.Contains("ALERT: Conversion Complete", output);
			AssertBackedUp(msalUser);
		}

		[Fact]
		public void BackupToExchangeServerSignsInWithDomainUserAndPassword()
		{
			string user = SeedGmx();
			// '@' becomes '-' so the name fits after the CORP\ domain prefix. AssertBackedUp later
			// opens the mailbox under the same dashed name.
			string exchangeUser = Mailbox.NewUser("ex", "corp").Replace("@", "-");
			string output = App.Run(App.SignIn(user).Then("pick Tab2Combo Exchange Server",
				"set Tab2Box4EmailEdit CORP\\" + exchangeUser, "set Tab2Box4PassEdit " + App.Password,
				"set Tab2Box4ServerEdit mail.corp.example", "click Tab2StartBackup", "wait StopButton Report 60", "show"));
			Assert.Contains("ALERT: Conversion Complete", output);
			AssertBackedUp(exchangeUser);
		}

		[Fact]
		public void Office365SourceShowsItsFoldersAndBacksThemUpToOffice365()
		{
			string source = Mailbox.NewUser("src", "contoso.com");
			using (IEWSClient ews = Ews(source))
			{
				// Each CreateFolder returns the new folder's URI, which becomes the parent of the
				// next one, giving Projects/2024 under the root.
				string projects = ews.CreateFolder("/", "Projects").Uri;
				string year = ews.CreateFolder(projects, "2024").Uri;
				Append(ews, "/Inbox", "first inbox", "second inbox");
				Append(ews, year, "project plan");
			}
			// the window always picks GMX: once its source list has been clicked, set the source as the code reads it
			var before = new[] { "click SourceList" };
			// After signing in to the source, the script waits for folder analysis to finish and
			// shows the tree. It then backs up to msalUser and shows the window a second time.
			var after = new[] { "set Tab1Email " + source, "set Tab1Pass " + App.Password, "click Tab1LoginButton",
				"wait Tab1ConnectionStatusText Connected 60", "wait Tab2WaitMessage2 complete 60", "show",
				"pick Tab2Combo Office365", "set Tab2Box4EmailEdit " + msalUser, "click Tab2StartBackup",
				"wait StopButton Report 60", "show" };
			string output = RunWithSource("Office 365", before, after);

			// Index 1 is the text of the first show, the tree before the backup. Projects reads 0
			// because its only message sits in its subfolder 2024.
			string tree = output.Split("WINDOW:")[1];
			Assert.Contains("[x] Inbox (2)", tree);
			Assert.Contains("[x] Projects (0)", tree);
			Assert.Contains("[x] 2024 (1)", tree);
			Assert.Contains("ALERT: Conversion Complete", output);
			using (IEWSClient ews = Ews(msalUser))
			{
				string root = DestinationRoot(ews);
				Assert.Equal(new[] { "first inbox", "second inbox" }, Subjects(ews, root + "/Inbox"));
				Assert.Equal(new[] { "project plan" }, Subjects(ews, root + "/Projects/2024"));
			}
		}

		// the client is made, then opening the mailbox fails (no mailbox named): a failed sign-in, on either side
		[Fact]
		public void Office365WithoutAMailboxFailsToConnectAsDestination()
		{
			// No Tab2Box4EmailEdit is set, so no mailbox is named. The script waits up to 20 for
			// the failure text.
			string output = App.Run(App.SignIn(SeedGmx()).Then("pick Tab2Combo Office365", "click Tab2StartBackup",
				"wait Tab2WaitMessage2 Unable 20", "show"));
			Assert.Contains("Tab2WaitMessage2 (NSTextField): Unable to connect.", output);
			Assert.DoesNotContain("ALERT: Conversion", output);
		}

		[Fact]
		public void Office365WithoutAMailboxFailsToConnectAsSource()
		{
			// Here Tab1Email is left unset, so the source sign-in has no mailbox to open.
			string output = RunWithSource("Office 365", new[] { "click SourceList" }, new[] { "set Tab1Pass " + App.Password,
				"click Tab1LoginButton", "wait Tab1ConnectionStatusText Unable 20", "show" });
			Assert.Contains("Tab1ConnectionStatusText (NSTextField): Unable to connect.", output);
		}

		// a GMX mailbox with INBOX (3) and Work/2024 (2)
		static string SeedGmx()
		{
			string user = Mailbox.NewUser("ews");
			// Subjects inbox 1 to inbox 3, dated 1 to 3 January 2024. Work/2024 gets work 1 and
			// work 2, dated in February.
			Mailbox.Append(user, "INBOX", Enumerable.Range(1, 3).Select(i => Mailbox.Message("inbox " + i, "body " + i, new DateTime(2024, 1, i))).ToArray());
			Mailbox.Append(user, "Work/2024", Enumerable.Range(1, 2).Select(i => Mailbox.Message("work " + i, "body " + i, new DateTime(2024, 2, i))).ToArray());
			return user;
		}

		/// <summary>
		/// The GMX folder paths INBOX and Work/2024 must reappear unchanged beneath the run's root
		/// folder.
		/// </summary>
		static void AssertBackedUp(string exchangeUser)
		{
			using (IEWSClient ews = Ews(exchangeUser))
			{
				string root = DestinationRoot(ews);
				Assert.Equal(new[] { "inbox 1", "inbox 2", "inbox 3" }, Subjects(ews, root + "/INBOX"));
				Assert.Equal(new[] { "work 1", "work 2" }, Subjects(ews, root + "/Work/2024"));
			}
		}

		static IEWSClient Ews(string user)
		{
			// Every mailbox is reached through the same EWS endpoint and App.Password; only the
			// user picks which mailbox.
			IEWSClient ews = EWSClient.GetEWSClient("https://outlook.office365.com/EWS/Exchange.asmx", user, App.Password);
			// With slash separators, callers can build paths such as root + "/Work/2024".
			ews.UseSlashAsFolderSeparator = true;
			return ews;
		}

		// the one folder the backup made at the mailbox's root ("TalsaTix_" and the date)
		static string DestinationRoot(IEWSClient ews)
		{
			// Assert.Single fails on zero or several TalsaTix_ folders, so the mailbox must hold
			// exactly one run.
			return Assert.Single(ews.ListSubFolders(ews.GetMailboxInfo().RootUri), f => f.DisplayName.StartsWith("TalsaTix_")).Uri;
		}

		static string[] Subjects(IEWSClient ews, string folderUri)
		{
			// Each message is fetched to read its subject. The subjects are sorted so the
			// comparison does not depend on listing order.
			return ews.ListMessages(folderUri).Select(m => ews.FetchMessage(m.UniqueUri).Subject).OrderBy(s => s).ToArray();
		}

		static void Append(IEWSClient ews, string folderUri, params string[] subjects)
		{
			foreach (string subject in subjects)
				ews.AppendMessage(folderUri, new Aspose.Email.MailMessage(Mailbox.Message(subject, "body of " + subject, new DateTime(2024, 3, 1))));
		}

		// App.Run with the source set between the commands: once `before` has been carried out (the source list
		// picked GMX), the window's ViewController gets `source` before any command of `after` is read
		static string RunWithSource(string source, string[] before, string[] after)
		{
			// Collects everything the application prints; the test reads it once Main returns.
			var output = new StringWriter();
			NSApplication.Input = new SourceSettingReader(before, after, source);
			// The synchronized wrapper serializes writes that may come from more than one thread.
			NSApplication.Output = TextWriter.Synchronized(output);
			// Main reads its commands from NSApplication.Input and runs until the reader yields
			// the appended quit.
			MainClass.Main(new string[0]);
			return output.ToString();
		}

		class SourceSettingReader : TextReader
		{
			/// <summary>
			/// Looked up once; the private field holding the chosen source, read and written by
			/// reflection.
			/// </summary>
			static readonly FieldInfo Field = typeof(ViewController).GetField("selectedSource", BindingFlags.Instance | BindingFlags.NonPublic);
			readonly Queue<string> before, after;
			readonly string source;
			/// <summary>
			/// Ensures the source is written only once, on the first read after the `before` batch
			/// is used up.
			/// </summary>
			bool set;

			public SourceSettingReader(string[] before, string[] after, string source)
			{
				this.before = new Queue<string>(before);
				// The appended quit ends the application after the last real command; after that
				// ReadLine returns null.
				this.after = new Queue<string>(after.Concat(new[] { "quit" }));
				this.source = source;
			}

			public override string ReadLine()
			{
				if (before.Count > 0)
					return before.Dequeue();
				if (after.Count == 0)
					return null;
				// This polls every 20 ms for up to 30 seconds. It waits until the main window's
				// ViewController exists and its field reads GMX, which shows the SourceList click
				// has taken effect. Otherwise it throws a TimeoutException.
				if (!set)
				{
					set = true;
					DateTime end = DateTime.UtcNow.AddSeconds(30);
					ViewController vc;
					while ((vc = NSApplication.SharedApplication.MainWindow?.ContentViewController as ViewController) == null
						|| (string)Field.GetValue(vc) != "GMX")
					{
						if (DateTime.UtcNow > end)
							throw new TimeoutException("the source list was not clicked");
						Thread.Sleep(20);
					}
					// The write is marshalled onto the main thread, the thread the controller runs
					// on, rather than done from the reader's thread.
					vc.InvokeOnMainThread(() => Field.SetValue(vc, source));
				}
				return after.Dequeue();
			}
		}
	}
}
