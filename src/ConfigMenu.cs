using Godot;
using System;
using System.Threading.Tasks;

public partial class ConfigMenu : MarginContainer {
	#region NODES EXPORTS
	// Account tab
	[ExportCategory("Account")]
	[Export] private LineEdit settingsCurrentName;
	[Export] private LineEdit settingsCurrentUser;
	[Export] private CheckBox settingsCurrentAdmin;
	[Export] private LineEdit settingsCurrentChangePSW;
	[Export] private LineEdit settingsCurrentRepeatPSW;
	
	// General Tab
	[ExportCategory("General")]
	[Export] private LineEdit shopName;
	[Export] private LineEdit shopPhone;
	[Export] private LineEdit shopAddress;
	[Export] private SpinBox shopTax;
	[Export] private OptionButton languageButton;
	[Export] private CheckBox shopSkipLogin, shopOnlyInv;

	// Users Tab
	[ExportCategory("Users")]
	[Export] private Node usersListMenu;
	/// <summary>
	/// Loaded when the field is set up; ListAllUsers creates one instance of it per user file and
	/// casts each to ListUsers.
	/// </summary>
	public PackedScene userListing = GD.Load<PackedScene>("res://Prefabs/ListUsers.tscn");
	[Export] private LineEdit searchUser;
	/// <summary>
	/// Username that ModifyUser loaded into the edit form. Empty means no user is selected, and
	/// CancelModifyUser resets it to empty.
	/// </summary>
	private string modifyCurrentUser = "";
	[Export] private LineEdit modifyUsername, modifyUserFullName, modifyUserPassword;
	[Export] private CheckBox modifyIsAdmin;
	[Export] private LineEdit newUsername, newUserFullName, newUserPassword;
	[Export] private CheckBox newUserIsAdmin;

	// Notifications Tab
	[ExportCategory("Notifications")]
	[Export] private OptionButton notificationsToWhom;
	[Export] private LineEdit notificationsTitle;
	[Export] private TextEdit notificationsMessage;
	[Export] private CheckBox notificationsOnlyAdmins;

	// Updates Tab
	[ExportCategory("Updates")]
	[Export] private TabContainer updateStatusBar, updateIcon, updateDescription, updateTitle;
	[Export] private Label updateInstalledVersion, updateLatestVersion, updateLastSearched;
	[Export] private CheckBox autoUpdateButton;
	[Export] private Button updateInstallButton;

	// Activation tab
	[ExportCategory("Activation")]
	[Export] private Button activateMenuButton;
	[Export] private Label trialDaysLabel;
	[Export] private ActivationScreen activationScreen;

	// Misc
	[ExportCategory("Misc")]
	[Export] private MainProgram mainProgram;
	#endregion

	public override void _Ready() {
		// The same project setting is parsed as a Version in SearchForUpdates.
		updateInstalledVersion.Text = ProjectSettings.GetSetting("application/config/version").ToString();
		// The cached state is shown first. SearchForUpdates is async void, so _Ready goes on once
		// that method reaches its first await, and the search result overwrites these tabs later.
		GetLastSearchedUpdate();
		if (GlobalManager.autoUpdate) {
			SearchForUpdates(true);
		}

		// Language
		switch (GlobalManager.lang) {
			case "es":
				languageButton.Selected = 1;
				break;
			default:
				languageButton.Selected = 0;
				break;
		}

		// demo
		if(GlobalManager.isDemoMode || GlobalManager.isTrialActive) {
			activateMenuButton.Visible = true;
		} else {
			activateMenuButton.Visible = false;
		}

		// A result of 0 means the last day and a negative value means expired. A positive value
		// such as 5 becomes "5" plus the translated suffix. It is translated here by hand because
		// a key joined to a number would no longer match a translation entry.
		int daysLeft = GlobalManager.GetTrialDaysLeft();

		if (daysLeft == 0)
		{
			trialDaysLabel.Text = "DEMO_LAST_DAY";
		}
		else if (daysLeft < 0)
		{
			trialDaysLabel.Text = "DEMO_EXPIRED";
		}
		else
		{
			trialDaysLabel.Text = $"{daysLeft}{TranslationServer.Translate("DEMO_DAYS_LEFT_ALT")}";
		}
	}

	/// <summary>
	/// Only admins may edit the display name. The password fields are cleared so that
	/// SavePersonalSettings reads them as empty, which means the password is kept.
	/// </summary>
	public void LoadPersonalSettings() {
		settingsCurrentName.Text = GlobalManager.loggedUser;
		if(GlobalManager.loggedUserIsAdmin)
		{
			settingsCurrentName.Editable = true;
			settingsCurrentName.TooltipText = "";

			settingsCurrentAdmin.ButtonPressed = true;
		} else {
			// Locked controls
			settingsCurrentName.Editable = false;
			settingsCurrentName.TooltipText = "ERR_DESC_13";

			settingsCurrentAdmin.ButtonPressed = false;
		}
		settingsCurrentUser.Text = GlobalManager.loggedUserID;
		settingsCurrentChangePSW.Text = "";
		settingsCurrentRepeatPSW.Text = "";
	}

	/// <summary>
	/// Starts from the record stored for the logged user and overrides it with the form. Note that
	/// newIsAdmin always keeps the stored value, so the Account tab checkbox never changes admin
	/// rights.
	/// </summary>
	public void SavePersonalSettings() {
		bool allGood = true;
		string[] userFiles = System.IO.Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));
		string configPath = ProjectSettings.GlobalizePath("user://usr/" + GlobalManager.loggedUserID + ".bin");
		ConfigFile loadConfig = new ConfigFile();
		// The decryption pass includes the username, so a file only opens under the name it was
		// saved with. Renaming therefore means deleting the old file and writing a new one.
		loadConfig.LoadEncryptedPass(configPath, "MES-USER" + GlobalManager.loggedUserID);
		string currentUsername = GlobalManager.loggedUserID;
		string currentName = (string)loadConfig.GetValue("UserData", "name");
		string currentPassword = (string)loadConfig.GetValue("UserData", "password");
		bool currentIsAdmin = (bool)loadConfig.GetValue("UserData", "isAdmin");

		string newUsername = currentUsername;
		string newName = currentName;
		string newPassword = currentPassword;
		bool newIsAdmin = currentIsAdmin;

		// The password changes only if the field is non-empty and both entries match. Otherwise a
		// warning is shown and nothing is saved.
		if(settingsCurrentChangePSW.Text != string.Empty) {
			if(settingsCurrentChangePSW.Text == settingsCurrentRepeatPSW.Text) {
				newPassword = settingsCurrentChangePSW.Text;
			} else {
				mainProgram.eventWindow.ShowWarning("ERR_TITLE_5", "ERR_DESC_6");
				allGood = false;
			}
		}

		if(settingsCurrentUser.Text != GlobalManager.loggedUserID) {
			foreach (string user in userFiles) {
				if(System.IO.Path.GetFileNameWithoutExtension(user) == settingsCurrentUser.Text) {
					mainProgram.eventWindow.ShowCritical("ERR_TITLE_5", "ERR_DESC_7");
					allGood = false;
					break;
				}
			}

			// This runs only when the duplicate check passed, so at most one dialog appears.
			if(allGood && !IsUserPathInUsersFolder(settingsCurrentUser.Text)) {
				mainProgram.eventWindow.ShowWarning("ERR_TITLE_5", "ERR_DESC_10");
				allGood = false;
			}

			newUsername = settingsCurrentUser.Text;

			if(allGood) {
				// The old file goes away only after both checks pass. SaveCurrentUser below then
				// writes the record under the new name and key.
				System.IO.File.Delete(configPath);
			}
		}

		if(allGood) {
			// Matches LoadPersonalSettings, where only admins can edit the name. The taskbar label
			// is found by a fixed node path.
			if(GlobalManager.loggedUserIsAdmin) {
				GlobalManager.loggedUser = settingsCurrentName.Text;
				mainProgram.GetNode<Label>("Content/Tail/TaskBar/LoggedUser").Text = settingsCurrentName.Text;
				
				newName = settingsCurrentName.Text;
			}
			// Updated before saving so that later loads of the logged user open the renamed file.
			GlobalManager.loggedUserID = newUsername;
			SaveCurrentUser(newName, newUsername, newPassword, newIsAdmin);
		}
	}

	/// <summary>
	/// Copies GlobalManager into the General tab. Nothing is read back until one of the save
	/// methods runs.
	/// </summary>
	public void GetGeneralSettings() {
		shopName.Text = GlobalManager.shopName;
		shopPhone.Text = GlobalManager.shopPhone;
		shopAddress.Text = GlobalManager.shopAddress;
		shopTax.Value = GlobalManager.defaultTAX;
		shopSkipLogin.ButtonPressed = GlobalManager.skipLogin;
		shopOnlyInv.ButtonPressed = GlobalManager.useOnlyInventory;
	}

	/// <summary>
	/// The shop name is required. The two checkboxes are not read here; GlobalManager's skipLogin
	/// and useOnlyInventory are saved instead, so unsaved checkbox changes are left out.
	/// </summary>
	public void SaveShopData() {
		if(shopName.Text == string.Empty) {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_13", "OOB_ERR_STORE");

			return;
		}
		GlobalManager.shopName = shopName.Text;
		GlobalManager.shopPhone = shopPhone.Text;
		GlobalManager.shopAddress = shopAddress.Text;
		// SpinBox.Value is a double, and the global keeps a float.
		GlobalManager.defaultTAX = (float)shopTax.Value;
		SaveConfig(shopName.Text, shopPhone.Text, shopAddress.Text, GlobalManager.skipLogin, GlobalManager.useOnlyInventory);
	}

	/// <summary>
	/// An index other than 0 or 1 leaves lang as it was but still reapplies the locale. The
	/// language is not saved here; it reaches disk on the next SaveConfig call.
	/// </summary>
	public void ChangeLanguage(int langIndex) {
		switch(langIndex) {
			case 0:
				GlobalManager.lang = "en";
				break;
			case 1:
				GlobalManager.lang = "es";
				break;
		}
		TranslationServer.SetLocale(GlobalManager.lang);
	}

	/// <summary>
	/// Takes the checkboxes, but saves the shop text fields from GlobalManager, so unsaved text
	/// edits in the General tab are left out.
	/// </summary>
	public void SaveShopConfig() {
		GlobalManager.skipLogin = shopSkipLogin.ButtonPressed;
		GlobalManager.useOnlyInventory = shopOnlyInv.ButtonPressed;
		SaveConfig(GlobalManager.shopName, GlobalManager.shopPhone, GlobalManager.shopAddress, shopSkipLogin.ButtonPressed, shopOnlyInv.ButtonPressed);
	}

	/// <summary>
	/// Builds a new ConfigFile with every key and overwrites config.bin instead of merging, so each
	/// caller must pass complete values. Language, tax and both update flags always come from
	/// GlobalManager.
	/// </summary>
	private void SaveConfig(string newShopName, string newShopPhone, string newShopAddress, bool newShopSkipLogin, bool newShopOnlyInv) {
		ConfigFile config = new ConfigFile();
		config.SetValue("ShopInfo", "ShopName", newShopName);
		config.SetValue("ShopInfo", "ShopPhone", newShopPhone);
		config.SetValue("ShopInfo", "ShopAddress", newShopAddress);
		config.SetValue("Global", "language", GlobalManager.lang);
		config.SetValue("Global", "defaultTAX", GlobalManager.defaultTAX);
		config.SetValue("Global", "skipLogin", newShopSkipLogin);
		config.SetValue("Global", "useOnlyInventory", newShopOnlyInv);
		config.SetValue("Update", "autoUpdate", GlobalManager.autoUpdate);
		config.SetValue("Update", "autoUpgrade", GlobalManager.autoUpgrade);
		config.SaveEncryptedPass("user://config.bin", "MES-CONFIG");

		mainProgram.eventWindow.ShowMessage("MSG_TITLE_8", "MSG_DESC_9");
	}

	public void ListAllUsers() {
		string[] userFiles = System.IO.Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));
		// QueueFree delays removal until the end of the frame, so old rows stay under
		// usersListMenu while the new ones are added.
		foreach (Node child in usersListMenu.GetChildren()) {
			child.QueueFree();
		}
		foreach (string user in userFiles) {
			string userUsername = System.IO.Path.GetFileNameWithoutExtension(user);
			ConfigFile loadUser = new ConfigFile();
			// Each file is decrypted with a pass built from its own file name, which
			// SaveCurrentUser uses as the username.
			loadUser.LoadEncryptedPass(user, "MES-USER" + userUsername);
			string userName = (string)loadUser.GetValue("UserData", "name");
			bool userIsAdmin = (bool)loadUser.GetValue("UserData", "isAdmin");

			ListUsers listedUser = (ListUsers)userListing.Instantiate();
			usersListMenu.AddChild(listedUser);
			// Gives the row a reference back to this menu.
			listedUser.usersManager = this;
			listedUser.GetData(userUsername, userName, userIsAdmin);
		}
	}

	public void ModifyUser() {
		// Overload for the search field; the text is used as the username as typed.
		ModifyUser(searchUser.Text);
	}

	public void ModifyUser(string username) {
		if(!IsUserPathInUsersFolder(username)) {
			return;
		}
		// The logged user cannot be edited here and gets a warning instead; their own data goes
		// through the Account tab. The search field is cleared only when a user is loaded.
		if(username != GlobalManager.loggedUserID) {
			searchUser.Text = "";
			
			string configPath = ProjectSettings.GlobalizePath("user://usr/" + username + ".bin");
				ConfigFile loadConfig = new ConfigFile();
			loadConfig.LoadEncryptedPass(configPath, "MES-USER" + username);
			modifyUsername.Text = username;
			modifyUserFullName.Text = (string)loadConfig.GetValue("UserData", "name");
			modifyIsAdmin.ButtonPressed = (bool)loadConfig.GetValue("UserData", "isAdmin");
			modifyCurrentUser = username;
		} else {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_6", "ERR_DESC_8");
		}
	}

	/// <summary>
	/// Works like SavePersonalSettings, but the new password needs no repeat, the full name is
	/// always taken from the form, and the admin flag comes from the checkbox.
	/// </summary>
	public void SaveModifyUser() {
		if(modifyCurrentUser == string.Empty) {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_6", "ERR_DESC_9");
			return;
		}
		bool allGood = true;
		string[] userFiles = System.IO.Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));
		string configPath = ProjectSettings.GlobalizePath("user://usr/" + modifyCurrentUser + ".bin");
		ConfigFile loadConfig = new ConfigFile();
		loadConfig.LoadEncryptedPass(configPath, "MES-USER" + modifyCurrentUser);
		string currentUsername = modifyCurrentUser;
		string currentName = (string)loadConfig.GetValue("UserData", "name");
		string currentPassword = (string)loadConfig.GetValue("UserData", "password");
		bool currentIsAdmin = (bool)loadConfig.GetValue("UserData", "isAdmin");

		string newUsername = currentUsername;
		string newName = currentName;
		string newPassword = currentPassword;
		bool newIsAdmin = currentIsAdmin;

		// An empty field keeps the stored password.
		if(modifyUserPassword.Text != string.Empty) {
			newPassword = modifyUserPassword.Text;
		}

		if(modifyUsername.Text != modifyCurrentUser) {
			foreach (string user in userFiles) {
				if(System.IO.Path.GetFileNameWithoutExtension(user) == modifyUsername.Text) {
					mainProgram.eventWindow.ShowCritical("ERR_TITLE_5", "ERR_DESC_7");
					allGood = false;
					break;
				}
			}
			
			if(allGood && !IsUserPathInUsersFolder(modifyUsername.Text)) {
				mainProgram.eventWindow.ShowWarning("ERR_TITLE_5", "ERR_DESC_10");
				allGood = false;
			}

			newUsername = modifyUsername.Text;

			if(allGood) {
				System.IO.File.Delete(configPath);
			}
		}

		if(allGood) {
			newName = modifyUserFullName.Text;
			// After saving, the form is reset and the list is rebuilt so the rows match the files
			// on disk.
			SaveCurrentUser(newName, newUsername, newPassword, modifyIsAdmin.ButtonPressed);
			CancelModifyUser();
			ListAllUsers();
		}
	}

	/// <summary>
	/// Removes the selected user's file. ModifyUser refuses the logged user, so the active account
	/// is never loaded here.
	/// </summary>
	public void DeleteModifyUser() {
		if(modifyCurrentUser != string.Empty) {
			System.IO.File.Delete(ProjectSettings.GlobalizePath("user://usr/" + modifyCurrentUser + ".bin"));
			mainProgram.eventWindow.ShowMessage("MSG_TITLE_9", "MSG_DESC_10");
			CancelModifyUser();
			ListAllUsers();
		} else {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_7", "ERR_DESC_9");
		}
	}

	public void CancelModifyUser() {
		modifyUsername.Text = "";
		modifyUserFullName.Text = "";
		modifyUserPassword.Text = "";
		modifyIsAdmin.ButtonPressed = false;
		modifyCurrentUser = "";
	}

	/// <summary>
	/// Each check returns at its first failure, so only one warning appears, in this order:
	/// username, then full name, then password. An empty username shows the same description as a
	/// path outside the users folder.
	/// </summary>
	public void SaveNewUser() {
		string[] userFiles = System.IO.Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));

		string newUserID, newName, newPassword;

		if (newUsername.Text != string.Empty) {
			foreach (string user in userFiles) {
				if (System.IO.Path.GetFileNameWithoutExtension(user) == newUsername.Text) {
					mainProgram.eventWindow.ShowCritical("ERR_TITLE_8", "ERR_DESC_7");
					return;
				}
			}
			if (!IsUserPathInUsersFolder(newUsername.Text)) {
				mainProgram.eventWindow.ShowWarning("ERR_TITLE_8", "ERR_DESC_10");
				return;
			}
			newUserID = newUsername.Text;
		} else {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_8", "ERR_DESC_10");
			return;
		}

		if (newUserFullName.Text != string.Empty) {
			newName = newUserFullName.Text;
		} else {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_8", "ERR_DESC_11");
			return;
		}

		if (newUserPassword.Text != string.Empty) {
			newPassword = newUserPassword.Text;
		} else {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_8", "ERR_DESC_12");
			return;
		}
		
		// Writing to an existing name is ruled out above, because SaveCurrentUser would overwrite
		// that file.
		SaveCurrentUser(newName, newUserID, newPassword, newUserIsAdmin.ButtonPressed);
		CancelCreateUser();
		ListAllUsers();
	}

	public void CancelCreateUser() {
		newUsername.Text = "";
		newUserFullName.Text = "";
		newUserPassword.Text = "";
		newUserIsAdmin.ButtonPressed = false;
	}

	/// <summary>
	/// Index 0 is always the "all users" entry, and usernames follow in file order.
	/// SendNotification relies on this layout.
	/// </summary>
	public void LoadUsersNotifications() {
		ClearNotificationsForm();
		notificationsToWhom.Clear();
		notificationsToWhom.AddItem("NOTF_ALL_USERS");

		string[] userFiles = System.IO.Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));
		foreach (string user in userFiles) {
			string userUsername = System.IO.Path.GetFileNameWithoutExtension(user);
			notificationsToWhom.AddItem(userUsername);
		}
	}

	public void SendNotification() {
		if(notificationsTitle.Text == string.Empty) {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_10", "ERR_DESC_16");
			return;
		}
		if(notificationsMessage.Text == string.Empty) {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_10", "ERR_DESC_17");
			return;
		}
		string user;
		// Index 0 sends with an empty User; any other index uses the item text, which is the
		// username.
		if(notificationsToWhom.Selected == 0) {
			user = "";
		} else {
			user = notificationsToWhom.GetItemText(notificationsToWhom.Selected);
		}
		NotificationsManager.AddNotification(new Notification() {
			Title = notificationsTitle.Text,
			Message = notificationsMessage.Text,
			User = user,
			OnlyAdmins = notificationsOnlyAdmins.ButtonPressed
		});
		ClearNotificationsForm();
		mainProgram.eventWindow.ShowMessage("MSG_TITLE_10", "MSG_DESC_11");
	}

	public void ClearNotificationsForm() {
		notificationsToWhom.Selected = 0;
		notificationsTitle.Text = "";
		notificationsMessage.Text = "";
		notificationsOnlyAdmins.ButtonPressed = false;
	}

	/// <summary>
	/// Title and description are reset to their first pages. The icon and status bar then come from
	/// the cached files.
	/// </summary>
	public void GetLastSearchedUpdate() {
		updateTitle.CurrentTab = 0;
		updateDescription.CurrentTab = 0;

		if(!System.IO.File.Exists(ProjectSettings.GlobalizePath("user://update.log"))) {
			updateIcon.CurrentTab = 2;
			updateStatusBar.CurrentTab = 2;
			return;
		} else {
			string lastSearchDate = System.IO.File.ReadAllText(ProjectSettings.GlobalizePath("user://update.log"));
			updateLastSearched.Text = lastSearchDate;
			// The date must be exactly "dd/MM/yy", the format SearchForUpdates writes; ParseExact
			// throws on anything else. Example: a search 45 days ago gives 45 > 30 and shows tab
			// 1, while one exactly 30 days ago shows tab 0.
			DateTime lastSearch = DateTime.ParseExact(lastSearchDate, "dd/MM/yy", null);
			if ((DateTime.Today - lastSearch).Days > 30) {
				updateIcon.CurrentTab = 1;
				updateStatusBar.CurrentTab = 1;
			} else {
				updateIcon.CurrentTab = 0;
				updateStatusBar.CurrentTab = 0;
			}
		}

		// update.ver is written only when a newer version was found and deleted when none was, so
		// its presence means an update is pending. In that case it overrides the date-based state.
		if (!System.IO.File.Exists(ProjectSettings.GlobalizePath("user://update.ver"))) {
			return;
		} else {
			updateLatestVersion.Text = System.IO.File.ReadAllText(ProjectSettings.GlobalizePath("user://update.ver"));
			updateIcon.CurrentTab = 1;
			updateStatusBar.CurrentTab = 1;
		}
	}

	public void ToggleAutoUpdate() {
		GlobalManager.autoUpdate = autoUpdateButton.ButtonPressed;
		SaveConfig(GlobalManager.shopName, GlobalManager.shopPhone, GlobalManager.shopAddress, shopSkipLogin.ButtonPressed, shopOnlyInv.ButtonPressed);
	}

	/// <summary>
	/// Callers cannot await this method. While the search runs, the title shows tab 1 and
	/// installing is disabled.
	/// </summary>
	public async void SearchForUpdates(bool fromAutoUpdate = false) {
		GD.Print("Updating");
		updateTitle.CurrentTab = 1;
		updateInstallButton.Disabled = true;
		string currentVer = ProjectSettings.GetSetting("application/config/version").AsString();
		// Version needs two to four numeric parts, and the constructor throws otherwise.
		Version currentVersion = new Version(currentVer);
		Version newVersion = await GetUpdates();
		
		// "0.0.0" is what GetUpdates returns when no version came back. The last-search date is
		// then left unchanged.
		if(newVersion.ToString() == "0.0.0") {
			updateIcon.CurrentTab = 2;
			updateStatusBar.CurrentTab = 2;
			
			updateTitle.CurrentTab = 4;
			updateDescription.CurrentTab = 3;

			return;
		} else {
			string lastSearchDate = DateTime.Today.ToString("dd/MM/yy");
			updateLastSearched.Text = lastSearchDate;
			System.IO.File.WriteAllText(ProjectSettings.GlobalizePath("user://update.log"), lastSearchDate);
			
			// Example: installed 1.2.0 against latest 1.3.0 gives CompareTo < 0, so an update is
			// available.
			if (currentVersion.CompareTo(newVersion) < 0) {
				updateIcon.CurrentTab = 1;
				updateStatusBar.CurrentTab = 1;
				
				updateTitle.CurrentTab = 3;
				updateDescription.CurrentTab = 2;

				updateLatestVersion.Text = newVersion.ToString();
				updateInstallButton.Disabled = false;

				if (fromAutoUpdate == true) {
					Notification newN = new Notification() {
						Title = "UPD_TITLE_6",
						Message = TranslationServer.Translate("UPD_DESC_5") + newVersion.ToString(),
						User = "",
						OnlyAdmins = true
					};

					// The admin notification is added only if no pending version is recorded yet,
					// so repeated automatic checks do not notify again while update.ver exists.
					if(!System.IO.File.Exists(ProjectSettings.GlobalizePath("user://update.ver"))) {
						NotificationsManager.AddNotification(newN);
					}
				}

				System.IO.File.WriteAllText(ProjectSettings.GlobalizePath("user://update.ver"), newVersion.ToString());
			} else {
				updateIcon.CurrentTab = 0;
				updateStatusBar.CurrentTab = 0;
				
				updateTitle.CurrentTab = 2;
				updateDescription.CurrentTab = 1;

				updateLatestVersion.Text = updateInstalledVersion.Text;
				// File.Delete raises no error when the file is already missing.
				System.IO.File.Delete(ProjectSettings.GlobalizePath("user://update.ver"));
			}
		}
	}

	/// <summary>
	/// Any null or empty result becomes the 0.0.0 value that SearchForUpdates treats as no result.
	/// </summary>
	public async Task<Version> GetUpdates() {
		GD.Print("Getting updates...");
		string latestVersion = await UpdateChecker.GetLatestVersion();
		if (!string.IsNullOrEmpty(latestVersion)) {
			GD.Print("Latest available update: " + latestVersion);
			return new Version(latestVersion);
		} else {
			return new Version("0.0.0");
		}
	}

	public void DownloadUpdate() {
		// Opens the download page with the operating system's default handler.
		OS.ShellOpen("https://vendor-site.example/me-stock/download");
	}

	public void OpenBuyLink() {
		OS.ShellOpen("https://vendor-site.example/me-stock/buy");
	}

	public void OpenActivationWindow() {
		activationScreen.Visible = true;
	}

	private static bool IsUserPathInUsersFolder(string userID) {
		string usersDir = System.IO.Path.TrimEndingDirectorySeparator(System.IO.Path.GetFullPath(ProjectSettings.GlobalizePath("user://usr")));
		string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(usersDir, userID + ".bin"));
		return string.Equals(System.IO.Path.GetDirectoryName(fullPath), usersDir, StringComparison.Ordinal);
	}

	/// <summary>
	/// Writes a complete record to the file named after newUsername and replaces any file already
	/// there. The pass includes the username, matching how every loader in this class opens user
	/// files.
	/// </summary>
	private void SaveCurrentUser(string newName, string newUsername, string newPsw, bool newIsAdmin) {
		ConfigFile config = new ConfigFile();
		config.SetValue("UserData", "name", newName);
		config.SetValue("UserData", "password", newPsw);
		config.SetValue("UserData", "isAdmin", newIsAdmin);
		config.SaveEncryptedPass("user://usr/" + newUsername + ".bin", "MES-USER" + newUsername);

		mainProgram.eventWindow.ShowMessage("MSG_TITLE_8", "MSG_DESC_9");
	}
}
