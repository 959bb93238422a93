/*
 * Backs up a seeded source mailbox (INBOX with 3 messages, Work/2024 with 2) to account
 * destinations and checks what arrived. IMAP-type destinations are listed over IMAP with Tree;
 * Outlook is checked over EWS. A plain IMAP backup nests every folder under a single TalsaTix_
 * root, while Gmail with default folders keeps the same names at the top level. A wrong
 * destination password must end in the authentication alert with no conversion.
 */
using System;
using System.Linq;
using Aspose.Email.Clients.Exchange.WebService;
using MailKit;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Back up to another mail account (IMAP, Gmail, ...; Outlook through EWS) on the local Dovecot
	public class ImapBackupTests
	{
		/// <summary>
		/// Seeded anew by the constructor for each test, with subjects inbox 1 to 3 and work 1 to
		/// 2.
		/// </summary>
		readonly string source;

		public ImapBackupTests()
		{
			App.NewHome();
			source = Mailbox.NewUser("src");
			Mailbox.Append(source, "INBOX", Enumerable.Range(1, 3).Select(i => Mailbox.Message("inbox " + i, "body " + i, new DateTime(2024, 1, i))).ToArray());
			Mailbox.Append(source, "Work/2024", Enumerable.Range(1, 2).Select(i => Mailbox.Message("work " + i, "body " + i, new DateTime(2024, 2, i))).ToArray());
		}

		[Fact]
		public void BackupToImapMakesTheFoldersUnderTheDestinationRootWithTheirMessages()
		{
			string dest = Mailbox.NewUser("dest");
			// Host and port are typed explicitly for the IMAP type. Gmail and Outlook below give
			// only the account and password.
			string output = App.Run(App.SignIn(source).Then("pick Tab2Combo IMAP", "set Tab2Box3EmailEdit " + dest,
				"set Tab2Box3PassEdit " + App.Password, "set Tab2Box3HostEdit 127.0.0.1", "set Tab2Box3PortEdit 993",
				"click Tab2StartBackup", "wait StopButton Report 60"));
			Assert.Contains("ALERT: Conversion Complete", output);
			string[] tree = Tree(dest);
			// The root is the only top-level TalsaTix_ line with no '/'; its name is the text
			// before " (".
			string root = Assert.Single(tree, l => l.StartsWith("TalsaTix_") && !l.Contains('/')).Split(" (")[0];
			Assert.Contains(root + "/INBOX (3): inbox 1, inbox 2, inbox 3", tree);
			Assert.Contains(root + "/Work/2024 (2): work 1, work 2", tree);
			// The destination's own INBOX stays empty, because the copies go under the root.
			Assert.Contains("INBOX (0): ", tree);
		}

		[Fact]
		public void BackupToGmailInDefaultFoldersGoesToItsHostWithTheSameFolderNames()
		{
			string dest = Mailbox.NewUser("dest", "gmail.com");
			// Clicking Tab2DefaultFolder is what makes folders land under their own names instead
			// of a TalsaTix_ root.
			string output = App.Run(App.SignIn(source).Then("pick Tab2Combo Gmail", "click Tab2DefaultFolder",
				"set Tab2Box3EmailEdit " + dest, "set Tab2Box3PassEdit " + App.Password,
				"click Tab2StartBackup", "wait StopButton Report 60"));
			Assert.Contains("ALERT: Conversion Complete", output);
			string[] tree = Tree(dest);
			Assert.Contains("INBOX (3): inbox 1, inbox 2, inbox 3", tree);
			Assert.Contains("Work/2024 (2): work 1, work 2", tree);
			Assert.DoesNotContain(tree, l => l.StartsWith("TalsaTix_"));
		}

		[Fact]
		public void AWrongDestinationPasswordEndsInTheLoginAlertAndUnableToConnect()
		{
			string dest = Mailbox.NewUser("dest");
			string output = App.Run(App.SignIn(source).Then("pick Tab2Combo IMAP", "set Tab2Box3EmailEdit " + dest,
				"set Tab2Box3PassEdit wrong-pass", "set Tab2Box3HostEdit 127.0.0.1",
				"click Tab2StartBackup", "wait Tab2WaitMessage2 Unable 30", "show"));
			Assert.Contains("ALERT: Authentication failed", output);
			Assert.Contains("Tab2WaitMessage2 (NSTextField): Unable to connect.", output);
			Assert.DoesNotContain("Conversion Complete", output);
		}

		// Outlook takes the same account fields but signs in through EWS (Tab2EWS_Login) to the Exchange stand-in
		[Fact]
		public void BackupToOutlookSignsInWithTheAccountFieldsThroughEws()
		{
			string dest = Mailbox.NewUser("dest", "outlook.com");
			string output = App.Run(App.SignIn(source).Then("pick Tab2Combo Outlook", "set Tab2Box3EmailEdit " + dest,
				"set Tab2Box3PassEdit " + App.Password, "click Tab2StartBackup", "wait StopButton Report 60"));
			Assert.Contains("ALERT: Conversion Complete", output);
			using (IEWSClient ews = EWSClient.GetEWSClient("https://outlook.office365.com/EWS/Exchange.asmx", dest, App.Password))
			{
				ews.UseSlashAsFolderSeparator = true;
				// The same single-root check as for Exchange: exactly one TalsaTix_ folder at the
				// mailbox root, then message counts per path.
				string root = Assert.Single(ews.ListSubFolders(ews.GetMailboxInfo().RootUri), f => f.DisplayName.StartsWith("TalsaTix_")).Uri;
				Assert.Equal(3, ews.ListMessages(root + "/INBOX").Count);
				Assert.Equal(2, ews.ListMessages(root + "/Work/2024").Count);
			}
		}

		// every folder of the mailbox as "full name (count): subjects", listed over IMAP
		static string[] Tree(string user)
		{
			using (var client = Mailbox.Connect(user))
			{
				// Lists every folder of the first personal namespace. Each folder is opened
				// read-only, each message is fetched by index for its subject, and the subjects
				// are sorted and joined.
				return client.GetFolders(client.PersonalNamespaces[0]).Select(f =>
				{
					f.Open(FolderAccess.ReadOnly);
					string subjects = string.Join(", ", Enumerable.Range(0, f.Count).Select(i => f.GetMessage(i).Subject).OrderBy(s => s));
					return f.FullName + " (" + f.Count + "): " + subjects;
				}).ToArray();
			}
		}
	}
}
