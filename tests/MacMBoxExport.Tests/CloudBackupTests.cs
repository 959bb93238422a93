using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MimeKit;
using Xunit;

namespace MacMBoxExport.Tests
{
	// Back up to Dropbox and Google Drive (the stand-ins keep each account under the cloud root)
	public class CloudBackupTests
	{
		readonly string user = Mailbox.NewUser("cloud");

		public CloudBackupTests()
		{
			App.NewHome();
			Mailbox.Append(user, "INBOX", Mailbox.Message("Cloud one", "first", DateTime.Now.AddDays(-2)),
				Mailbox.Message("Cloud two", "second", DateTime.Now.AddDays(-1)));
		}

		static string CloudRoot(string service)
		{
			string root = Environment.GetEnvironmentVariable("TALSATIX_CLOUD_ROOT");
			return Path.Combine(string.IsNullOrEmpty(root) ? Path.Combine(App.Home, "TalsaTixCloud") : root, service);
		}

		// the subjects of the messages uploaded into the run's folder (named in the completion alert) of the one account
		static string[] Uploaded(string service, string output)
		{
			// Take the last match, so a second run in the same output reads its own folder, not
			// the earlier one.
			string run = Regex.Matches(output, @"destination folder (TalsaTix_[^\r\n]+)").Last().Groups[1].Value;
			// The service must hold exactly one account folder.
			string account = Assert.Single(Directory.GetDirectories(CloudRoot(service)));
			return Directory.GetFiles(Path.Combine(account, run, "INBOX"), "*.eml")
				.Select(f => MimeMessage.Load(f).Subject).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void DropboxAuthorizesUploadsEveryMessageAndKeepsTheTokenForTheNextStart()
		{
			// answer 1001 queues AppKit's second-button reply for the next alert shown.
			string output = App.Run(App.SignIn(user).Then("pick Tab2Combo Dropbox", "click DestPopupAuth",
				"answer 1001", "click Tab2StartBackup", "wait StopButton Show 60", "show"));
			Assert.Equal(new[] { "Cloud one", "Cloud two" }, Uploaded("Dropbox", output));
			Assert.Contains("/INBOX | 2 | 2 | 0 | Completed", output);

			// the second start loads the saved token: authorized without clicking, same account
			output = App.Run(App.SignIn(user).Then("pick Tab2Combo Dropbox", "show",
				"answer 1001", "click Tab2StartBackup", "wait StopButton Show 60", "show"));
			Assert.Contains("DestPopupAuth (NSButton, disabled): Authorize Dropbox", output);
			Assert.DoesNotContain("Authorization required", output);
			Assert.Contains("/INBOX | 2 | 2 | 0 | Completed", output);
			// Both runs share App.Home and upload to the one account: two messages each, four .eml
			// in all.
			Assert.Equal(4, Directory.GetFiles(Assert.Single(Directory.GetDirectories(CloudRoot("Dropbox"))), "*.eml", SearchOption.AllDirectories).Length);
		}

		[Fact]
		public void GoogleDriveAsksForAProfileAuthorizesATypedOneKeepsItInTheListAndUploadsToIt()
		{
			// The first two DestPopupAuth clicks come with no profile typed, and each raises the
			// Enter profile alert counted below.
			string output = App.Run(App.SignIn(user).Then("pick Tab2Combo GoogleDrive", "click DestPopupAuth", "click DestPopupAuth",
				"set AuthCombo p1@gmail.com", "click DestPopupAuth", "show",
				"click AuthReset", "pick AuthCombo p1@gmail.com", "click DestPopupAuth",
				"answer 1001", "click Tab2StartBackup", "wait StopButton Show 60", "show"));
			Assert.Equal(2, Regex.Matches(output, "ALERT: Enter profile \\| Please enter google drive profile email id.").Count);
			Assert.Contains("DestPopupAuth (NSButton, disabled): Authorize GoogleDrive", output);
			Assert.DoesNotContain("NO ITEM", output);
			// picking the listed profile signs in with its kept token: still one account, holding the backup
			Assert.Equal(new[] { "Cloud one", "Cloud two" }, Uploaded("GoogleDrive", output));
			Assert.Contains("/INBOX | 2 | 2 | 0 | Completed", output);
			string tokens = Path.Combine(App.Home, Constants.PRODUCTNAMEDIR, Constants.TokFile);
			// The token file's name starts with the profile, then three underscores.
			Assert.StartsWith("p1@gmail.com___", Path.GetFileName(Assert.Single(Directory.GetFiles(tokens))));

			// the next start finds only the profile's token: no new sign-in
			App.Run("show");
			Assert.Single(Directory.GetDirectories(CloudRoot("GoogleDrive")));
			Assert.StartsWith("p1@gmail.com___", Path.GetFileName(Assert.Single(Directory.GetFiles(tokens))));
		}
	}
}
