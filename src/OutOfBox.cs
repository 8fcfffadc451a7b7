/*
 * Runs a first-launch setup wizard whose Back and Next buttons move an index through five tabs,
 * checking required fields before certain steps. The index picks the title, button states and
 * visible tab. Stepping past the last tab writes the shop settings and every user account to
 * encrypted files and then quits. The checkbox choices made along the way are kept in fields and
 * read when the tabs are shown or the data is saved.
 */
using Godot;
using System.IO;

public partial class OutOfBox : Window
{
	// Flow && UI controls
	public int currentIndex = 0;
	private Label titleLabel;
	private Button backButton;
	private Button nextButton;
	private TabContainer windowContent;
	private Window cancelWindow;
	private AcceptDialog errorWindow;


	private LineEdit shopNameInput;
	private LineEdit shopPhoneInput;
	private LineEdit shopAddressInput;

	private string currentLang;
	private CheckBox useMultipleUsersButton;
	private CheckBox skipLoginButton;
	private CheckBox useOnlyInventoryButton;

	/// <summary>
	/// Set by ToggleMultipleUsers and read on step 3 to show or hide the button that adds more user
	/// rows.
	/// </summary>
	private bool allowMultipleUsers = true;
	private bool useOnlyInventory = false;

	// Admin register stuff
	private RegisterUserInput adminRegistration;
	private LineEdit adminName;
	private LineEdit adminUser;
	private LineEdit adminPsw;
	private Button addUsersButton;
	public PackedScene userRegistrationInput = GD.Load<PackedScene>("res://Prefabs/RegisterUserInputOOB.tscn");
	private Node userList;
	


	public override void _Ready()
	{
		titleLabel = GetNode<Label>("Content/Divisor/Title/TitleText");
		backButton = GetNode<Button>("Content/Divisor/NavigationButtons/Back");
		nextButton = GetNode<Button>("Content/Divisor/NavigationButtons/Next");
		windowContent = GetNode<TabContainer>("Content/Divisor/MainBody");
		cancelWindow = GetNode<Window>("CancelWindow");
		errorWindow = GetNode<AcceptDialog>("ErrorWindow");

		shopNameInput = GetNode<LineEdit>("Content/Divisor/MainBody/ShopInfo/VBoxContainer/ShopName");
		shopPhoneInput = GetNode<LineEdit>("Content/Divisor/MainBody/ShopInfo/VBoxContainer/ShopPhone");
		shopAddressInput = GetNode<LineEdit>("Content/Divisor/MainBody/ShopInfo/VBoxContainer/ShopAddress");
		useOnlyInventoryButton = GetNode<CheckBox>("Content/Divisor/MainBody/BasicSetup/VBoxContainer/InventoryOnly");
		skipLoginButton = GetNode<CheckBox>("Content/Divisor/MainBody/BasicSetup/VBoxContainer/SkipLogin");
		useMultipleUsersButton = GetNode<CheckBox>("Content/Divisor/MainBody/BasicSetup/VBoxContainer/MultipleUsersBox");
		addUsersButton = GetNode<Button>("Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterUsers/Users/AddUser/AddButton");
		userList = GetNode<Node>("Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterUsers/Users");
		adminRegistration = GetNode<RegisterUserInput>("Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterAdmin");
		adminName = GetNode<LineEdit>("Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterAdmin/Name");
		adminUser = GetNode<LineEdit>("Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterAdmin/User");
		adminPsw = GetNode<LineEdit>("Content/Divisor/MainBody/RegisterUsers/Divisor/RegisterAdmin/Password");

		var osLanguage = OS.GetLocale();
		GD.Print("OS Language detected: " + osLanguage);
		currentLang = TranslationServer.GetLocale();
		// Only the first two letters of the OS locale matter: "es_MX" gives "es", while "fr_FR" or
		// an empty locale falls back to "en".
		if(!(osLanguage == null || osLanguage == string.Empty))
		{
			var fineLang = osLanguage.Substring(0, 2);
			if(fineLang == "es")
			{
				currentLang = "es";
			}
			else
			{
				currentLang = "en";
			}
		}
		else
		{
			currentLang = "en";
		}

		TranslationServer.SetLocale(currentLang);
		GD.Print("Setting program language to: " +  currentLang);
	}

	public void AddIndex()
	{

		// Validation runs for the step being left, so the shop name is checked when leaving step 1
		// and the admin fields when leaving step 3; a failure shows the error dialog and keeps the
		// index.
		if(currentIndex == 1)
		{
			if(shopNameInput.Text == string.Empty)
			{
				// Dialog and label texts are translation keys that Godot resolves through the
				// locale set in _Ready or ChangeLanguage.
				errorWindow.DialogText = "OOB_ERR_STORE";
				errorWindow.PopupCentered();
				return;
			}
		}
		else if(currentIndex == 3)
		{
			if(adminName.Text == string.Empty || adminUser.Text == string.Empty || adminPsw.Text == string.Empty)
			{
				errorWindow.DialogText = "OOB_ERR_USR";
				errorWindow.PopupCentered();
				return;
			}
		}

		currentIndex++;
		AdjustContent();
	}
	public void ReduceIndex()
	{
		currentIndex--;
		AdjustContent();
	}
	private void AdjustContent()
	{
		switch(currentIndex)
		{
			case 0:
				titleLabel.Text = "OOB_TITLE_1";
				backButton.Disabled = true;
				break;
			case 1:
				titleLabel.Text = "OOB_TITLE_2";
				backButton.Disabled = false;
				break;
			case 2:
				titleLabel.Text = "OOB_TITLE_3";
				break;
			case 3:
				titleLabel.Text = "OOB_TITLE_4";
				// Resets the label when coming back from step 4, which had changed it to the
				// finish text.
				nextButton.Text = "ACT_NEXT";
				addUsersButton.Visible = allowMultipleUsers;
				break;
			case 4:
				titleLabel.Text = "OOB_TITLE_5";
				nextButton.Text = "ACT_FINISH";
				break;
			case 5:
				// Returns before windowContent.CurrentTab is set, so no tab index 5 is ever
				// selected.
				var config = new ConfigFile();
				GlobalManager.shopName = shopNameInput.Text;
				GlobalManager.shopPhone = shopPhoneInput.Text;
				GlobalManager.shopAddress = shopAddressInput.Text;
				GlobalManager.lang = currentLang;
				GlobalManager.skipLogin = skipLoginButton.ButtonPressed;
				GlobalManager.useOnlyInventory = useOnlyInventoryButton.ButtonPressed;

				config.SetValue("ShopInfo", "ShopName", GlobalManager.shopName);
				config.SetValue("ShopInfo", "ShopPhone", GlobalManager.shopPhone);
				config.SetValue("ShopInfo", "ShopAddress", GlobalManager.shopAddress);
				config.SetValue("Global", "language",GlobalManager.lang);
				config.SetValue("Global", "defaultTAX", GlobalManager.defaultTAX);
				config.SetValue("Global", "skipLogin", GlobalManager.skipLogin);
				config.SetValue("Global", "useOnlyInventory", GlobalManager.useOnlyInventory);
				config.SetValue("Update", "autoUpdate", true);
				config.SetValue("Update", "autoUpgrade", false);
				// Creates the user folder first, because each user file is saved inside it.
				config.SaveEncryptedPass("user://config.bin", "MES-CONFIG");

				Directory.CreateDirectory(ProjectSettings.GlobalizePath("user://usr"));
				SaveAllUsers();
				
				// The admin file is written after SaveAllUsers, so an extra user with the same
				// user name is replaced by the admin entry.
				var adminConfig = new ConfigFile();
				adminConfig.SetValue("UserData", "name", adminName.Text);
				adminConfig.SetValue("UserData", "password", adminPsw.Text);
				adminConfig.SetValue("UserData", "isAdmin", true);
				// Each user file is named after its user name, and the same name forms part of its
				// encryption pass.
				adminConfig.SaveEncryptedPass("user://usr/"  + adminUser.Text + ".bin", "MES-USER" + adminUser.Text);

				GetTree().Quit();
				return;
		}

		windowContent.CurrentTab = currentIndex;
	}
	public void SaveAllUsers()
	{
		var userCount = userList.GetChildCount();
		GD.Print(userList.GetChildCount().ToString());
		// The last child of userList is always the AddUser row, so a count of 1 means no extra
		// users were added, and the loop stops before that last child.
		if(userCount == 1)
		{
			return;
		}

		for(int i = 0; i < userCount - 1; i++)
		{
			// Every child except the last is assumed to be a RegisterUserInput created by AddUser.
			var userInput = (RegisterUserInput)userList.GetChild(i);
			var fullName = userInput.fullName.Text;
			var userName = userInput.userName.Text;
			var password = userInput.password.Text;
			var isAdmin = userInput.isAdmin.ButtonPressed;
			var userConfig = new ConfigFile();
			userConfig.SetValue("UserData", "name", fullName);
			userConfig.SetValue("UserData", "password", password);
			userConfig.SetValue("UserData", "isAdmin", isAdmin);
			userConfig.SaveEncryptedPass("user://usr/"  + userName + ".bin", "MES-USER" + userName);
		}
	}

	public void AddUser()
	{
		var instance = (RegisterUserInput)userRegistrationInput.Instantiate();
		userList.AddChild(instance);
		// Keeps the AddUser row last. For example, [A, AddUser] becomes [A, AddUser, new] after
		// AddChild, and moving the new row to index 1 gives [A, new, AddUser].
		userList.MoveChild(instance, userList.GetChildCount() - 2);
		GD.Print(userList.GetChildCount().ToString());
	}

	public void ToggleMultipleUsers(bool isToggled)
	{
		allowMultipleUsers = isToggled;
		// Turning on multiple users disables the skip-login box and clears it, so a login is
		// required whenever several accounts exist.
		skipLoginButton.Disabled = isToggled;
		if(isToggled)
		{
			skipLoginButton.ButtonPressed = false;
		}
	}

	public void AskCancelation()
	{
		cancelWindow.Visible = true;
	}
	public void CancelQuit()
	{
		cancelWindow.Visible = false;
	}
	public void ConfirmCancel()
	{
		// Quits without writing any config or user files.
		GetTree().Quit();
	}

	public void ChangeLanguage(int langIndex)
	{
		// Any index other than 0 or 1 leaves currentLang unchanged, but the locale is still
		// applied again.
		switch(langIndex)
		{
			case 0:
				currentLang = "en";
				break;
			case 1:
				currentLang = "es";
				break;
		}

		TranslationServer.SetLocale(currentLang);
	}
}
