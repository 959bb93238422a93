using System;
using Xunit;

namespace MacMBoxExport.Tests
{
	// jobs 1, 2, 5, 6, 7 of JOBS.md: the window as the program starts it
	public class StartTests
	{
		public StartTests() { App.NewHome(); }

		[Fact]
		public void StartOpensTheTrialWindowAndTheSectionButtonsSwitchTabs()
		{
			string output = App.Run("show", "click StartEmailBk", "show", "click FilterOptions", "show",
				"click EmailBkReports", "show", "click SelectEmailBkSource", "show");
			Assert.Contains("WINDOW: " + Constants.PRODUCTNAMEDEMO, output);
			string[] tabs = output.Split("WINDOW:");
			Assert.Contains("TAB: Select Email Backup Source", tabs[1]);
			Assert.Contains("TAB: Start Email Backup", tabs[2]);
			Assert.Contains("TAB: Filter Options", tabs[3]);
			Assert.Contains("TAB: Email Backup Reports", tabs[4]);
			Assert.Contains("TAB: Select Email Backup Source", tabs[5]);
		}
	}
}
