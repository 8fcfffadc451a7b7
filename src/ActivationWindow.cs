/*
 * Runs a three-page activation wizard: key entry at index 0, name entry at index 1 and an end
 * screen at index 2. currentIndex tracks the page, and AdjustContent keeps the buttons and content
 * tabs in line with it. AddIndex checks each page before moving on and copies the key, owner and
 * organization into GlobalManager. EndActivation writes those values to an encrypted config file
 * and reloads the scene. UseDemoMode skips the pages, fills fixed values and ends activation at
 * once.
 */
using Godot;

public partial class ActivationWindow : Node
{
	private string currentLang;
	private string firstDigit;
	private string secondDigit;

	private string ownerName;
	private string ownerOrganization;

	private string fullKey;

	private int currentIndex;

	private TabContainer content;

	//References to nodes
	private LineEdit firstDigitsInput;
	private LineEdit secondDigitsInput;
	private LineEdit nameInput;
	private LineEdit organizationInput;
	private Label productIDLabel;

	//Navigation buttons
	private Button nextButton;
	private Button backButton;
	private TabContainer buttonNavigation;

	//References to other windows
	private Godot.Window demoWindow;
	private Godot.Window cancelWindow;
	private AcceptDialog errorWindow;
	private AcceptDialog errorNameWindow;

	public override void _Ready()
	{
		//Nodes
		content = GetNode<TabContainer>("Content/Divider/ContentSections");
		firstDigitsInput = GetNode<LineEdit>("Content/Divider/ContentSections/KeyValidation/KeyInput/FirstKey");
		secondDigitsInput = GetNode<LineEdit>("Content/Divider/ContentSections/KeyValidation/KeyInput/SecondKey");
		nameInput = GetNode<LineEdit>("Content/Divider/ContentSections/NameRegistration/Name/NameInput");
		organizationInput = GetNode<LineEdit>("Content/Divider/ContentSections/NameRegistration/Company/CompanyInput");
		productIDLabel = GetNode<Label>("Content/Divider/ContentSections/EndScreen/PID");

		nextButton = GetNode<Button>("Content/Divider/ButtonsSection/Buttons/NextButton");
		backButton = GetNode<Button>("Content/Divider/ButtonsSection/Buttons/BackButton");
		buttonNavigation = GetNode<TabContainer>("Content/Divider/ButtonsSection");

		demoWindow = GetNode<Godot.Window>("DemoWindow");
		cancelWindow = GetNode<Godot.Window>("CancelWindow");
		errorWindow = GetNode<AcceptDialog>("InvalidKey");
		errorNameWindow = GetNode<AcceptDialog>("InvalidName");

		var osLanguage = OS.GetLocale();
		GD.Print("OS Language detected: " + osLanguage);

		currentLang = TranslationServer.GetLocale();

		// Any non-empty OS locale starting with "es", such as "es_MX", selects Spanish. Every
		// other locale selects English, and so does a null or empty one.
		if (osLanguage != null && osLanguage != string.Empty)
		{
			if (osLanguage.StartsWith("es"))
				currentLang = "es";
			else
				currentLang = "en";
		}
		else
		{
			currentLang = "en";
		}

		TranslationServer.SetLocale(currentLang);
		GD.Print("Setting program language to: " + currentLang);
	}
	public void AddIndex()
	{
		if (currentIndex == 0)
		{
			// If both key fields are empty, the demo dialog opens and the index does not advance.
			// If only one field is filled, the input goes to key verification instead.
			if (firstDigitsInput.Text == string.Empty && secondDigitsInput.Text == string.Empty)
			{
				fullKey = "000-0000000";
				demoWindow.PopupCentered();
			}
			else
			{
				if (GlobalManager.VerifyKey(firstDigitsInput.Text, secondDigitsInput.Text))
				{
					fullKey = firstDigitsInput.Text + "-" + secondDigitsInput.Text;

					currentIndex++;
					AdjustContent();
				}
				else
				{
					errorWindow.Popup();
				}
			}
		}
		else if (currentIndex == 1)
		{
			if (nameInput.Text != string.Empty)
			{
				// The index is raised before AdjustContent runs, so the end screen is shown. Only
				// the name is required, and the organization may be left empty.
				currentIndex++;

				//Get the name
				ownerName = nameInput.Text;
				ownerOrganization = organizationInput.Text;
				GlobalManager.registeredOwner = ownerName;
				GlobalManager.registeredOrganization = ownerOrganization;

				// fullKey was set when the key was verified on page 0, so GetPID is computed after
				// the key is stored.
				GlobalManager.productKey = fullKey;

				productIDLabel.Text = GlobalManager.GetPID();
				AdjustContent();
			}
			else
			{
				errorNameWindow.Popup();
			}
		}
	}

	public void ReduceIndex()
	{
		// No bound is checked here. At index 0, AdjustContent disables the back button.
		currentIndex--;

		AdjustContent();
	}

	private void AdjustContent()
	{
		switch (currentIndex)
		{
			case 0: //Goes back to the first key page
				backButton.Disabled = true;
				break;
			case 1: //Name page
				backButton.Disabled = false;
				// Resets the label that TryingToUseDemo may have set to "ACT_SKIP" while both key
				// fields were empty.
				nextButton.Text = "ACT_NEXT";
				break;
			case 2: //End screen
				// The button section moves one tab forward rather than being set to a fixed tab.
				buttonNavigation.CurrentTab++;
				break;
		}

		// The content tabs are ordered to match currentIndex: 0 is the key page, 1 the name page
		// and 2 the end screen.
		content.CurrentTab = currentIndex;
	}

	public void EndActivation()
	{
		// The boot file is saved before the scene reload restarts everything.
		WriteBootFile();

		//Reload the scene to properly boot the software.
		GetTree().ReloadCurrentScene();
	}

	private void WriteBootFile()
	{
		ConfigFile bootFile = new();

		bootFile.SetValue("Boot", "cd-key", fullKey);

		bootFile.SetValue("Boot", "owner", ownerName);
		bootFile.SetValue("Boot", "organization", ownerOrganization);

		bootFile.SetValue("Boot", "hash", GlobalManager.HashDate());

		// Saves under the user data directory with password encryption, so reading the file back
		// needs the same password.
		bootFile.SaveEncryptedPass("user://boot.bin", "MES-Boot");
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
		GetTree().Quit();
	}

	public void ChangeLanguage(int langIndex)
	{
		// Index 0 selects English and index 1 Spanish. Any other index keeps currentLang and
		// reapplies it.
		switch (langIndex)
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

	public void TryingToUseDemo()
	{
		// Shows "ACT_SKIP" exactly when AddIndex would take its demo branch.
		if (firstDigitsInput.Text == string.Empty && secondDigitsInput.Text == string.Empty)
		{
			nextButton.Text = "ACT_SKIP";
		}
		else
		{
			nextButton.Text = "ACT_NEXT";
		}
	}

	public void UseDemoMode()
	{
		// Demo mode and the trial are set in GlobalManager, and then the normal end path writes
		// these fixed values to the boot file.
		GlobalManager.isDemoMode = true;

		fullKey = "000-0000000";
		ownerName = "Unregistered";
		ownerOrganization = "Demo Mode";

		GlobalManager.Start30DaysTrial();
		EndActivation();
	}
}
