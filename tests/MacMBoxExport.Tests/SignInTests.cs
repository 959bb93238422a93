using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Signing in to the GMX mailbox, its folder tree, the tree's check boxes
	public class SignInTests
	{
		/// <summary>
		/// A field initializer runs before the constructor body, so this user is made before
		/// NewHome.
		/// </summary>
		readonly string user = Mailbox.NewUser("signin");

		public SignInTests() { App.NewHome(); }

		void SeedInboxAndWork2024()
		{
			DateTime day = DateTime.Now.AddDays(-3);
			Mailbox.Append(user, "INBOX", Mailbox.Message("In one", "1", day), Mailbox.Message("In two", "2", day),
				Mailbox.Message("In three", "3", day));
			Mailbox.Append(user, "Work/2024", Mailbox.Message("Work one", "1", day), Mailbox.Message("Work two", "2", day));
		}

		// the tree's rows of the last `show`, from its row numbers: "[x] Work (0)" at its level
		static string Tree(string output)
		{
			// Only the last show counts, since the output holds every show.
			string shown = output.Substring(output.LastIndexOf("Tab2OutlineView (NSOutlineView):", StringComparison.Ordinal));
			// Rows are indented four spaces before their number. The captured text keeps each
			// folder's own indent of two spaces per level.
			return string.Join("\n", Regex.Matches(shown, @"^    \d+: (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
		}

		static int Row(string output, string folder)
		{
			return int.Parse(Regex.Match(output, @"(\d+): +\[.\] " + folder + @" \(").Groups[1].Value);
		}

		[Fact]
		public void SignInShowsTheFolderTreeWithMessageCounts()
		{
			SeedInboxAndWork2024();
			string output = App.Run(App.SignIn(user).Then("show"));
			Assert.DoesNotContain("TIMEOUT", output);
			Assert.Contains("TAB: Start Email Backup", output);
			Assert.Contains("Tab2WaitMessage2 (NSTextField): Folder analysis is complete.", output);
			string tree = Tree(output);
			Assert.StartsWith("[x] " + user + "\n", tree);
			Assert.Contains("\n  [x] INBOX (3)", tree);
			Assert.Contains("\n  [x] Work (0)\n    [x] 2024 (2)", tree);
			// The four rows are the account, INBOX, Work and 2024.
			Assert.Equal(4, tree.Split('\n').Length);
		}

		[Fact]
		public void WrongPasswordEndsInTheLoginAlertAndUnableToConnect()
		{
			string output = App.Run("click SourceList", "set Tab1Email " + user, "set Tab1Pass Wrong-Pass",
				"click Tab1LoginButton", "wait Tab1ConnectionStatusText Unable 60", "wait Tab1LoginButton (NSButton): Login 10", "show");
			Assert.DoesNotContain("TIMEOUT", output);
			Assert.Contains("Tab1ConnectionStatusText (NSTextField): Unable to connect.", output);
			Assert.Contains("TAB: Select Email Backup Source", output);
			Assert.Contains("Tab1LoginButton (NSButton): Login", output);
			Assert.Contains("ALERT: Authentication failed", output);
			// MailBee's login failed first, then the Aspose sign-in
			string errors = File.ReadAllText(Path.Combine(App.LogFolder, Constants.PRODUCTNAMEDIR + "ErrorLog.txt"));
			Assert.Contains("in VC.T1NT_L01", errors);
		}

		[Fact]
		public void ACheckBoxTicksAndUnticksItsFolderWithItsChildrenAndTheBackupTakesTheTickedOnes()
		{
			SeedInboxAndWork2024();
			// This first run only finds the row numbers. The second run relies on the same order.
			string first = App.Run(App.SignIn(user).Then("show"));
			string root = "row Tab2OutlineView 0", work = "row Tab2OutlineView " + Row(first, "Work"),
				year = "row Tab2OutlineView " + Row(first, "2024");
			string dest = Path.Combine(App.Home, "backup");
			Directory.CreateDirectory(dest);

			// Each part holds one show plus the output of the commands up to the next show, so
			// shows[1] also carries the alert from the start click.
			string[] shows = App.Run(App.SignIn(user).Then(
				root, "show", "click Tab2StartBackup",
				year, "show",
				work, "show",
				work, "show",
				year, "pick Tab2Combo EML", "choose " + dest, "click Tab2Box1DestPathBrowseBT",
				"click Tab2StartBackup", "wait StopButton Show 60", "show")).Split("WINDOW:");

			// the account's box unticks every folder; nothing ticked, nothing to back up
			Assert.DoesNotContain("[x]", Tree(shows[1]));
			Assert.Contains("ALERT: No folder selected", shows[1]);
			// a subfolder ticks alone: its parent keeps its own state (the click handler sets no mixed parent)
			Assert.Contains("  [ ] Work (0)\n    [x] 2024 (2)", Tree(shows[2]));
			Assert.StartsWith("[ ] ", Tree(shows[2]));
			// the parent ticks with its child, then unticks with it
			Assert.Contains("  [x] Work (0)\n    [x] 2024 (2)", Tree(shows[3]));
			Assert.Contains("  [ ] INBOX (3)", Tree(shows[3]));
			Assert.Contains("  [ ] Work (0)\n    [ ] 2024 (2)", Tree(shows[4]));
			// 2024 ticked under an unticked Work: the backup takes 2024 alone
			Assert.Contains(user + "/Work/2024 | 2 | 2 | 0 | Completed", shows[5]);
			Assert.DoesNotContain("/Work |", shows[5]);
			Assert.DoesNotContain("/INBOX |", shows[5]);
		}
	}
}
