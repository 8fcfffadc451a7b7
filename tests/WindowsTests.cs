/*
 * Covers the config-menu parts that reach beyond a single form: update checks against a local
 * UpdateServer, notifications between users, the activation screen and the about window. Update
 * outcomes are read from the UpdateTitle tab after waiting frames until it leaves tab 1, which the
 * waits treat as the checking state. Notifications are sent through the config menu and read back
 * both as bubbles under NotificationsManager and from NotificationsManager.LoadNotifications.
 */
using System.IO;
using System.Linq;
using Godot;
using Xunit;

public class WindowsTests
{
	const string C = "ConfigMenu/";

	[Fact]
	public void UpdateCheckShowsNewerSameAndNoConnection()
	{
		App.MainScreen();
		var title = App.Get<TabContainer>(C + "UpdateTitle");
		// The check that runs when the screen opens finishes on tab 2.
		App.FramesUntil(() => File.Exists(App.UserDir + "update.log") && title.CurrentTab != 1);
		Assert.Equal(2, title.CurrentTab);
		var config = App.Get<ConfigMenu>("ConfigMenu");
		// The local server reports 9.9.9, and versionUrl is pointed at it.
		using var server = new UpdateServer.UpdateServer("9.9.9");
		UpdateChecker.versionUrl = server.VersionUrl;
		// Two checks run in turn, yet only one stored notification results: an admin-only
		// UPD_TITLE_6.
		for (int i = 0; i < 2; i++)
		{
			config.SearchForUpdates(true);
			App.FramesUntil(() => title.CurrentTab != 1);
		}
		Assert.Equal(3, title.CurrentTab);
		Assert.Equal(1, App.Get<TabContainer>(C + "UpdateStatusBar").CurrentTab);
		Assert.Equal("9.9.9", App.Text(C + "UpdateLatestVersion"));
		Assert.Equal("9.9.9", File.ReadAllText(App.UserDir + "update.ver"));
		Assert.False(App.Get<Button>(C + "UpdateInstallButton").Disabled);
		Notification notice = NotificationsManager.LoadNotifications().Single();
		Assert.Equal(("UPD_TITLE_6", true), (notice.Title, notice.OnlyAdmins));

		// When the server reports the running version, the result is tab 2 and update.ver is
		// removed.
		server.LatestVersion = ProjectSettings.GetSetting("application/config/version").AsString();
		config.SearchForUpdates();
		App.FramesUntil(() => title.CurrentTab != 1);
		Assert.Equal(2, title.CurrentTab);
		Assert.False(File.Exists(App.UserDir + "update.ver"));

		// With the server gone, the check ends on tab 4 with description tab 3.
		server.Dispose();
		config.SearchForUpdates();
		App.FramesUntil(() => title.CurrentTab != 1);
		Assert.Equal(4, title.CurrentTab);
		Assert.Equal(3, App.Get<TabContainer>(C + "UpdateDescription").CurrentTab);

		// Console output is captured while both links are opened and restored before the asserts
		// read it.
		var output = new StringWriter();
		var console = System.Console.Out;
		System.Console.SetOut(output);
		config.OpenBuyLink();
		config.DownloadUpdate();
		System.Console.SetOut(console);
		Assert.Contains("https://vendor-site.example/me-stock/buy", output.ToString());
		Assert.Contains("https://vendor-site.example/me-stock/download", output.ToString());
	}

	[Fact]
	public void NotificationsShowToTheirUserOneAtATime()
	{
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		App.Login();
		var config = App.Get<ConfigMenu>("ConfigMenu");
		config.LoadUsersNotifications();
		var whom = App.Get<OptionButton>(C + "NotificationsToWhom");
		// Index 0 is the all-users entry; sending with no title, and then with a title but no
		// message, both give ERR_TITLE_10.
		Assert.Equal("NOTF_ALL_USERS", whom.GetItemText(0));
		config.SendNotification();
		Assert.Equal("ERR_TITLE_10", App.Message());
		App.Type(C + "NotificationsTitle", "Stock day");
		config.SendNotification();
		Assert.Equal("ERR_TITLE_10", App.Message());
		// Sends four notifications: one for bob, one for admins only, one for everyone, and one
		// for admin.
		foreach ((string title, string user, bool admins) in new[] { ("For bob", "bob", false), ("Admins only", "", true), ("Everyone", "", false), ("For admin", "admin", false) })
		{
			App.Type(C + "NotificationsTitle", title);
			App.Get<TextEdit>(C + "NotificationsMessage").Text = "Please read";
			whom.Selected = user == "" ? 0 : Enumerable.Range(0, whom.ItemCount).First(i => whom.GetItemText(i) == user);
			App.Get<CheckBox>(C + "NotificationsOnlyAdmins").ButtonPressed = admins;
			config.SendNotification();
			Assert.Equal("MSG_TITLE_10", App.Message());
		}

		App.Login("bob", "b1");
		// Returns the title of the single bubble not queued for deletion, or null when none is
		// left.
		string Shown() => App.Get<Node>("NotificationsManager").GetChildren().Cast<NotificationBubble>().Where(b => !b.IsQueuedForDeletion())
			.Select(b => b.GetNode<Label>("Background/MarginContainer/PanelContainer/VBoxContainer/HBoxContainer/ScrollContainer/Title").Text).SingleOrDefault();
		// Bob sees his own notification and then "Everyone", one at a time; closing a bubble and
		// advancing a frame brings up the next.
		Assert.Equal("For bob", Shown());
		App.Get<Node>("NotificationsManager").GetChildren().Cast<NotificationBubble>().Single().CloseNotification();
		App.Frames();
		Assert.Equal("Everyone", Shown());
		App.Get<Node>("NotificationsManager").GetChildren().Cast<NotificationBubble>().Single().CloseNotification();
		App.Frames();
		Assert.Null(Shown());
		// Only the two notifications bob was not shown stay stored, and admin's login shows the
		// admins-only one first.
		Assert.Equal(new[] { "Admins only", "For admin" }, NotificationsManager.LoadNotifications().Select(n => n.Title));
		App.Login();
		Assert.Equal("Admins only", Shown());
	}

	[Fact]
	public void ActivationScreenRefusesAWrongKeyAndBackCloses()
	{
		App.MainScreen();
		Assert.True(App.Get<Button>(C + "ActivateMenuButton").Visible);
		// A trial account sees the activate button and a label reading 30 followed by the
		// translated text.
		Assert.Equal("30" + TranslationServer.Translate("DEMO_DAYS_LEFT_ALT"), App.Text(C + "TrialDaysLabel"));
		var screen = App.Get<ActivationScreen>("ActivationScreen");
		App.Get<ConfigMenu>("ConfigMenu").OpenActivationWindow();
		Assert.True(screen.Visible);
		App.Type("ActivationScreen/FirstDigitsInput", "MES");
		App.Type("ActivationScreen/SecondDigitsInput", "12XY34");
		// A refused key shows ACTV_ERR_KEY, keeps the content on tab 0 and leaves the trial
		// active.
		screen.AddIndex();
		Assert.Equal("ACTV_ERR_KEY", App.Message());
		Assert.Equal(0, App.Get<TabContainer>("ActivationScreen/Content").CurrentTab);
		Assert.True(GlobalManager.isTrialActive);
		// Going back from the first page hides the screen and clears the key input.
		screen.ReduceIndex();
		Assert.False(screen.Visible);
		Assert.Equal("", App.Get<LineEdit>("ActivationScreen/FirstDigitsInput").Text);
	}

	[Fact]
	public void AboutWindowShowsTheTrialLicenceToAdminsOnly()
	{
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		App.Login();
		var about = App.Get<AboutWindow>("AboutWindow");
		about.RequestWindow();
		Assert.True(about.Visible);
		const string A = "AboutWindow/Content/Content/Information/";
		// An admin sees the project version, the trial licence texts, and a licenses tab that
		// mentions SQLite.
		Assert.Equal(ProjectSettings.GetSetting("application/config/version").AsString(), App.Text(A + "Product/Info/Version/ProductVersion"));
		Assert.Equal(new[] { "Unregistered", "Demo Mode", "Get your license at licensing.example/store" },
			new[] { "LicenseName", "LicenseOrganization", "PID" }.Select(l => App.Text(A + "TabContainer/About/" + l)));
		Assert.Contains("SQLite", App.Get<RichTextLabel>(A + "TabContainer/Licenses/Content").Text);

		// For bob the window stays hidden and ERR_TITLE_9 is shown.
		App.Login("bob", "b1");
		App.Get<AboutWindow>("AboutWindow").RequestWindow();
		Assert.False(App.Get<AboutWindow>("AboutWindow").Visible);
		Assert.Equal("ERR_TITLE_9", App.Message());
	}
}
