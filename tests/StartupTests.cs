using System;
using System.IO;
using Godot;
using Xunit;

public class StartupTests
{
	const string Keys = "ActivationWindow/Content/Divider/";

	[Fact]
	public void FirstStartAndUnreadableBootFileShowActivation()
	{
		App.Start();
		Assert.Equal("scene: Initialize | showing: ActivationWindow", Program.Describe(App.Tree));

		// A boot file encrypted with a different password cannot be read, so the restart falls
		// back to activation just like a first start.
		var other = new ConfigFile();
		other.SetValue("Boot", "cd-key", "000-0000000");
		other.SaveEncryptedPass("user://boot.bin", "another password");
		App.Restart();
		Assert.Contains("showing: ActivationWindow", Program.Describe(App.Tree));
	}

	[Fact]
	public void ActivationWindowRefusesWrongKeyAndStartsTheDemo()
	{
		App.Start();
		var window = App.Get<ActivationWindow>("ActivationWindow");
		// This key fails the check: the InvalidKey dialog appears and the sections tab stays at 0.
		App.Type(Keys + "ContentSections/KeyValidation/KeyInput/FirstKey", "ABC");
		App.Type(Keys + "ContentSections/KeyValidation/KeyInput/SecondKey", "12XY");
		window.AddIndex();
		Assert.True(App.Get<AcceptDialog>("ActivationWindow/InvalidKey").Visible);
		Assert.Equal(0, App.Get<TabContainer>(Keys + "ContentSections").CurrentTab);

		App.Type(Keys + "ContentSections/KeyValidation/KeyInput/FirstKey", "");
		App.Type(Keys + "ContentSections/KeyValidation/KeyInput/SecondKey", "");
		// With both key fields empty, the next button turns into the skip label, and advancing
		// opens the demo window instead of checking a key.
		window.TryingToUseDemo();
		Assert.Equal("ACT_SKIP", App.Get<Button>(Keys + "ButtonsSection/Buttons/NextButton").Text);
		window.AddIndex();
		Assert.True(App.Get<Window>("ActivationWindow/DemoWindow").Visible);

		window.ChangeLanguage(1);
		Assert.Equal("es", TranslationServer.GetLocale());
		window.AskCancelation();
		Assert.True(App.Get<Window>("ActivationWindow/CancelWindow").Visible);

		// UseDemoMode writes boot.bin and starts the trial; after three frames the first-run setup
		// is shown with 30 trial days left.
		window.UseDemoMode();
		App.Frames(3);
		Assert.True(File.Exists(App.UserDir + "boot.bin"));
		Assert.True(GlobalManager.isTrialActive);
		Assert.Contains("showing: OutOfBox", Program.Describe(App.Tree));
		Assert.Equal(30, GlobalManager.GetTrialDaysLeft());

		// A fresh start followed by a confirmed cancel ends the program.
		App.Start();
		App.Get<ActivationWindow>("ActivationWindow").ConfirmCancel();
		Assert.True(App.Tree.HasQuit);
	}

	[Fact]
	public void FirstRunSetupChecksEachStepAndWritesTheFiles()
	{
		OutOfBox setup = App.Demo();
		// With no shop name, the second AddIndex is refused with the store error and the index
		// stays at 1.
		setup.AddIndex();
		setup.AddIndex();
		Assert.Equal("OOB_ERR_STORE", App.Get<AcceptDialog>("OutOfBox/ErrorWindow").DialogText);
		Assert.Equal(1, setup.currentIndex);
		App.Type("OutOfBox/Content/Divisor/MainBody/ShopInfo/VBoxContainer/ShopName", "Corner Shop");
		setup.AddIndex();
		setup.AddIndex();
		// The dialog text is cleared so that the next error is known to come from the user step,
		// which is refused with no users added and stays at index 3.
		App.Get<AcceptDialog>("OutOfBox/ErrorWindow").DialogText = "";
		setup.AddIndex();
		Assert.Equal("OOB_ERR_USR", App.Get<AcceptDialog>("OutOfBox/ErrorWindow").DialogText);
		Assert.Equal(3, setup.currentIndex);

		// Enabling multiple users disables skip-login, and AddUser inserts a RegisterUserInput
		// before the AddUser node, which stays last.
		setup.ToggleMultipleUsers(true);
		Assert.True(App.Get<CheckBox>("OutOfBox/Content/Divisor/MainBody/BasicSetup/VBoxContainer/SkipLogin").Disabled);
		setup.AddUser();
		Node users = App.Get<Node>("OutOfBox/Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterUsers/Users");
		Assert.IsType<RegisterUserInput>(users.GetChild(0));
		Assert.Equal("AddUser", users.GetChild(users.GetChildCount() - 1).Name);

		// Setup is completed with a non-admin user bob. Decrypting the files shows the shop name,
		// skipLogin false, autoUpdate true, bob's password and non-admin flag, and an admin
		// account file.
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		var config = new ConfigFile();
		Assert.Equal(Error.Ok, config.LoadEncryptedPass("user://config.bin", "MES-CONFIG"));
		Assert.Equal("Corner Shop", (string)config.GetValue("ShopInfo", "ShopName"));
		Assert.False((bool)config.GetValue("Global", "skipLogin"));
		Assert.True((bool)config.GetValue("Update", "autoUpdate"));
		var bob = new ConfigFile();
		Assert.Equal(Error.Ok, bob.LoadEncryptedPass("user://usr/bob.bin", "MES-USERbob"));
		Assert.Equal("b1", (string)bob.GetValue("UserData", "password"));
		Assert.False((bool)bob.GetValue("UserData", "isAdmin"));
		var admin = new ConfigFile();
		Assert.Equal(Error.Ok, admin.LoadEncryptedPass("user://usr/admin.bin", "MES-USERadmin"));
		Assert.True((bool)admin.GetValue("UserData", "isAdmin"));
	}

	[Fact]
	public void LoginOpensMainOnlyWithTheRightPassword()
	{
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		App.Restart();
		Assert.Equal("LoginManager", App.Scene);
		var login = App.Get<LoginManager>(".");
		App.Type("Content/Container/UserInput", "bob");
		// A wrong password gives LOGIN_ERR_PSW and an unknown user gives LOGIN_ERR_NO_USER; in
		// both cases the login scene is still current after a frame.
		App.Type("Content/Container/PasswordInput", "wrong");
		login.Login();
		Assert.Equal("LOGIN_ERR_TITLE", App.Message());
		Assert.Equal("LOGIN_ERR_PSW", App.Said());
		App.Type("Content/Container/UserInput", "nobody");
		login.Login();
		Assert.Equal("LOGIN_ERR_NO_USER", App.Said());
		App.Frames();
		Assert.Equal("LoginManager", App.Scene);

		// The right credentials set the logged-in name, ID and admin flag, and the task bar shows
		// the name.
		App.Login("bob", "b1");
		Assert.Equal("Bob Clerk", GlobalManager.loggedUser);
		Assert.Equal("bob", GlobalManager.loggedUserID);
		Assert.False(GlobalManager.loggedUserIsAdmin);
		Assert.Equal("Bob Clerk", App.Text("Content/Tail/TaskBar/LoggedUser"));

		App.Restart();
		App.Get<LoginManager>(".").ConfirmQuit();
		Assert.True(App.Tree.HasQuit);
	}

	[Fact]
	public void SkipLoginWithOneUserOpensMain()
	{
		// With skip-login on and only the admin account, startup goes straight to the main program
		// as admin.
		App.Setup(skipLogin: true);
		App.Restart();
		Assert.Equal("MainProgram", App.Scene);
		Assert.Equal("Ana Admin", GlobalManager.loggedUser);
		Assert.Equal("admin", GlobalManager.loggedUserID);
	}

	[Fact]
	public void UnreadableOrAdminlessUserFilesGoBackToSetup()
	{
		App.Setup();
		// A file in usr that does not load as a user file is deleted at startup, and login is
		// still offered.
		File.WriteAllText(App.UserDir + "usr/ghost.bin", "not a user file");
		App.Restart();
		Assert.False(File.Exists(App.UserDir + "usr/ghost.bin"));
		Assert.Equal("LoginManager", App.Scene);

		// Rewriting the admin file with isAdmin false leaves no administrator, so the restart
		// returns to first-run setup.
		var clerk = new ConfigFile();
		clerk.SetValue("UserData", "name", "Ana Admin");
		clerk.SetValue("UserData", "password", "pw");
		clerk.SetValue("UserData", "isAdmin", false);
		clerk.SaveEncryptedPass("user://usr/admin.bin", "MES-USERadmin");
		App.Restart();
		Assert.Contains("showing: OutOfBox", Program.Describe(App.Tree));
	}

	[Fact]
	public void ExpiredOrAlteredTrialBootsInDemoModeWithLimits()
	{
		App.Setup();
		// A trial started 40 days ago with a matching hash is past its 30 days. Login therefore
		// runs in demo mode: limited controls become read-only with a tooltip, the watermark
		// shows, and the trial notice is hidden.
		string old = DateTime.Today.AddDays(-40).ToString("yyyy-MM-dd");
		GlobalManager.dbManager.Call("Start30DaysTrial", old, GlobalManager.HashDate(true, old));
		App.Login();
		Assert.True(GlobalManager.isDemoMode);
		Assert.False(GlobalManager.isTrialActive);
		var tax = App.Get<SpinBox>("DemoLimiter/ConfigDefaultIVA");
		Assert.False(tax.Editable);
		Assert.Equal("DEMO_NOT_AVAILABLE", tax.TooltipText);
		Assert.False(App.Get<SpinBox>("DemoLimiter/NewWholesalePrice").Editable);
		Assert.True(App.Get<Panel>("DemoLimiter/DemoWatermark").Visible);
		Assert.False(App.Get<Label>("DemoLimiter/TrialNotice").Visible);

		// Today's date paired with the hash of the older date does not match, which also leads to
		// demo mode.
		string altered = DateTime.Today.ToString("yyyy-MM-dd");
		GlobalManager.dbManager.Call("Start30DaysTrial", altered, GlobalManager.HashDate(true, old));
		App.Login();
		Assert.True(GlobalManager.isDemoMode);
	}

	[Fact]
	public void TrialShowsItsNoticeAndRemindersOnTheCountdownDays()
	{
		App.Setup();
		// Started 23 days ago, so 30 − 23 = 7 days remain. The trial is active, the notice shows,
		// the controls stay editable, and a bubble titled "7" plus the translated days-left text
		// appears.
		string date = DateTime.Today.AddDays(-23).ToString("yyyy-MM-dd");
		GlobalManager.dbManager.Call("Start30DaysTrial", date, GlobalManager.HashDate(true, date));
		App.Login();
		Assert.True(GlobalManager.isTrialActive);
		Assert.False(GlobalManager.isDemoMode);
		Assert.True(App.Get<Label>("DemoLimiter/TrialNotice").Visible);
		Assert.True(App.Get<SpinBox>("DemoLimiter/ConfigDefaultIVA").Editable);
		var bubble = (NotificationBubble)App.Get<Node>("NotificationsManager").GetChild(0);
		Assert.Equal("7" + TranslationServer.Translate("DEMO_DAYS_LEFT"),
			bubble.GetNode<Label>("Background/MarginContainer/PanelContainer/VBoxContainer/HBoxContainer/ScrollContainer/Title").Text);

		// At 24 days ago, with 6 days left, no reminder bubble is added.
		date = DateTime.Today.AddDays(-24).ToString("yyyy-MM-dd");
		GlobalManager.dbManager.Call("Start30DaysTrial", date, GlobalManager.HashDate(true, date));
		App.Login();
		Assert.Equal(0, App.Get<Node>("NotificationsManager").GetChildCount());
	}
}
