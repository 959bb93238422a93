/*
 * Drives the app with scripted commands through App.Run and checks the text it prints. A "show"
 * prints a snapshot that begins with "WINDOW:", so tests split the output on that marker and read
 * each snapshot by index. Index 0 holds only what was printed before the first snapshot. xUnit
 * builds a new instance for each test, so the constructor gives every test a fresh App.NewHome.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MacMBoxExport.Tests
{
	// The window as the program starts it
	public class StartTests
	{
		public StartTests() { App.NewHome(); }

		[Fact]
		public void StartOpensTheTrialWindowAndTheSectionButtonsSwitchTabs()
		{
			string output = App.Run("show", "click StartEmailBk", "show", "click FilterOptions", "show",
				"click EmailBkReports", "show", "click SelectEmailBkSource", "show");
			Assert.Contains("WINDOW: " + Constants.PRODUCTNAMEDEMO, output);
			// tabs[1] is the snapshot taken at start. Each later index follows one click.
			string[] tabs = output.Split("WINDOW:");
			Assert.Contains("TAB: Select Email Backup Source", tabs[1]);
			Assert.Contains("TAB: Start Email Backup", tabs[2]);
			Assert.Contains("TAB: Filter Options", tabs[3]);
			Assert.Contains("TAB: Email Backup Reports", tabs[4]);
			Assert.Contains("TAB: Select Email Backup Source", tabs[5]);
		}

		[Fact]
		public void SourceListPicksGmxWithItsHelpTexts()
		{
			string output = App.Run("click SourceList", "show");
			Assert.Contains("Tab1Help1 (NSButton): [ Visit settings and troubleshooting tutorial ]", output);
			Assert.DoesNotContain("Tab1HostBox", output);
		}

		[Fact]
		public void ExportTypeShowsTheDestinationFieldsItNeeds()
		{
			string output = App.Run("click StartEmailBk", "pick Tab2Combo IMAP", "show", "pick Tab2Combo PST", "show",
				"pick Tab2Combo Thunderbird");
			// shows[2] holds the PST snapshot and also whatever the Thunderbird pick printed after
			// it, which is why the alert is checked there.
			string[] shows = output.Split("WINDOW:");
			Assert.Contains("Tab2Box3HostEdit", shows[1]);
			Assert.DoesNotContain("DestPathField", shows[1]);
			Assert.Contains("DestPathField (NSTextField): " + Path.Combine(App.Home, "Desktop"), shows[2]);
			Assert.DoesNotContain("Tab2Box3HostEdit", shows[2]);
			Assert.Contains("ALERT: " + Constants.TAB3_TB_HELP_TEXT, shows[2]);

			// Once a profile folder exists under the home, the Thunderbird pick no longer alerts.
			// It fills the destination with that profile's "Mail/Local Folders" path.
			string profile = Path.Combine(App.Home, "Library", "Thunderbird", "Profiles", "abc.default");
			Directory.CreateDirectory(profile);
			output = App.Run("click StartEmailBk", "pick Tab2Combo Thunderbird", "show");
			Assert.DoesNotContain("ALERT:", output);
			Assert.Contains("DestPathField (NSTextField): " + profile + "/Mail/Local Folders", output);
		}

		[Fact]
		public void BrowseSetsTheChosenDestination()
		{
			// The "choose" path is given before the browse click, so it is ready when the browse
			// button runs.
			string output = App.Run("click StartEmailBk", "choose /tmp", "click Tab2Box1DestPathBrowseBT", "show");
			Assert.Contains("DestPathField (NSTextField): /tmp", output);
		}

		[Fact]
		public void EndDatePopupsFollowTheMonthAndLeapYearRules()
		{
			string output = App.Run("click FilterOptions", "pick EYear 2023", "pick EMonth Feb", "pick EDate 29", "show",
				"pick EYear 2024", "pick EDate 30", "pick EDate 29", "show", "pick EMonth Mar", "pick EDate 31", "show");
			// Traced: 2023 has no Feb 29, so the popup shows 28. Leap year 2024 has no 30 but has
			// 29. March accepts 31.
			var marks = output.Split('\n').Where(l => l.StartsWith("NO ITEM") || l.StartsWith("EDate ")).ToArray();
			Assert.Equal(new[] { "NO ITEM: EDate 29", "EDate (NSPopUpButton): 28", "NO ITEM: EDate 30",
				"EDate (NSPopUpButton): 29", "EDate (NSPopUpButton): 31" }, marks);
		}
	}
}
