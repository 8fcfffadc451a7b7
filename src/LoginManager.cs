/*
 * Checks typed credentials against the encrypted per-user files in the user folder and opens the
 * main scene on a match. The typed user name must equal a file's base name, which also forms that
 * file's passphrase, and the stored password is compared as plain text. On a failure, the wrong
 * field is selected and focused, and a critical popup shows with translation keys.
 */
using Godot;
using System.IO;

public partial class LoginManager : Control
{
	private LineEdit userInp;
	private LineEdit passInp;
	private ConfirmationDialog exitWindow;
	private PopUpWindowManager eventWindow;

    public override void _Ready()
	{
		userInp = GetNode<LineEdit>("Content/Container/UserInput");
		passInp = GetNode<LineEdit>("Content/Container/PasswordInput");
		exitWindow = GetNode<ConfirmationDialog>("ExitWindow");
		eventWindow = GetNode<PopUpWindowManager>("EventWindow");
	}

	/// <summary>
	/// The string parameter is not read; its default allows calls with no argument.
	/// </summary>
	public void Login(string empty = "")
	{
		string[] usrFiles = Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));

		bool userFound = false;

		foreach (string file in usrFiles)
		{
			string fileName = Path.GetFileNameWithoutExtension(file);
			if (userInp.Text == fileName)
			{
				userFound = true;

				var config = new ConfigFile();
				Error configLoadResult = config.LoadEncryptedPass(file, "MES-USER" + fileName);

				string userPassword = (string)config.GetValue("UserData", "password");
				if (passInp.Text == userPassword)
				{
					// Login successful
					GlobalManager.loggedUser = (string)config.GetValue("UserData", "name");
					GlobalManager.loggedUserIsAdmin = (bool)config.GetValue("UserData", "isAdmin");
					GlobalManager.loggedUserID = fileName;
					GetTree().ChangeSceneToFile("res://Assets/Scenes/Main.tscn");
				}
				else
				{
					// Password incorrect
					passInp.SelectAll();
					passInp.GrabFocus();
					eventWindow.ShowCritical("LOGIN_ERR_TITLE", "LOGIN_ERR_PSW");
				}
			}
		}

		// userFound is set only when a file name matches. A wrong password for an existing user
		// therefore shows its own error and not this one.
		if (!userFound)
		{
			// User not found
			userInp.SelectAll();
			userInp.GrabFocus();
			eventWindow.ShowCritical("LOGIN_ERR_TITLE", "LOGIN_ERR_NO_USER");
		}
	}

	public void GrabPasswordFocus(string empty = "")
	{
		passInp.GrabFocus();
	}

	public void AskToQuit()
	{
		exitWindow.Visible = true;
	}

	public void ConfirmQuit()
	{
		GetTree().Quit();
	}
}
