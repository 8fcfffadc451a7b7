/*
 * Decides at startup which screen comes next. It reads the encrypted boot file and checks the
 * stored key, then adds the activation window, adds the out-of-box window, or switches to the
 * login or main scene. _Ready only chooses the next step and defers it with CallDeferred.
 * VerifyUsers copies shop and global settings from the config file into GlobalManager's static
 * fields, then scans the user folder for readable admin accounts. Unreadable user files are
 * deleted during that scan, so this startup path changes files on disk.
 */
using Godot;
using System;
using System.IO;
using System.Runtime.Versioning;

public partial class Initialize : Control
{
	public PackedScene activationWindow = GD.Load<PackedScene>("res://Assets/Scenes/Activation.tscn");
	public PackedScene outOfBoxWindow = GD.Load<PackedScene>("res://Assets/Scenes/OutOfBox.tscn");
	private bool isActivated;
	private string cdKey;

    public override void _Ready()
	{
		// A missing boot file and a boot file that fails to decrypt both lead to activation.
		if (!File.Exists(ProjectSettings.GlobalizePath("user://boot.bin")))
		{
			CallDeferred(nameof(GoToActivation));
			return;
		}
		else
		{
			ConfigFile config = new ConfigFile();
			Error bootLoadResult = config.LoadEncryptedPass("user://boot.bin", "MES-Boot");

			if (bootLoadResult != Error.Ok)
			{
				CallDeferred(nameof(GoToActivation));
				return;
			}

			cdKey = config.GetValue("Boot", "cd-key", new Variant()).ToString();
		}
		// This literal skips VerifyKey. Is30DaysValid only chooses between the trial flag and the
		// demo flag, and startup goes on to the user checks either way.
		if (cdKey == "000-0000000")
		{
			if (GlobalManager.Is30DaysValid())
			{
				GlobalManager.isTrialActive = true;
			}
			else
			{
				GlobalManager.isDemoMode = true;
			}
			CallDeferred(nameof(VerifyUsers));
			return;
		}
		else
		{
			// A key that does not split into exactly two parts, such as "123-45-6" giving three,
			// leaves isActivated false and leads to activation.
			var parts = cdKey.Split('-');
			if (parts.Length == 2)
			{
				bool result = GlobalManager.VerifyKey(parts[0], parts[1]);
				isActivated = result;
			}
		}
        if(isActivated)
        {
			CallDeferred(nameof(VerifyUsers));
		}
        else
        {
			CallDeferred(nameof(GoToActivation));
        }
		
	}

	public void GoToActivation()
	{
		// The activation and setup windows are added as children of this node instead of replacing
		// the scene.
		ActivationWindow activationInstance = (ActivationWindow)activationWindow.Instantiate();
		AddChild(activationInstance);

	}

	private void VerifyUsers()
	{
		ConfigFile bootConfig = new ConfigFile();
		bootConfig.LoadEncryptedPass("user://boot.bin", "MES-Boot");
		ConfigFile config = new ConfigFile();
		Error configLoadResult = config.LoadEncryptedPass("user://config.bin", "MES-CONFIG");
		if (configLoadResult != Error.Ok)
		{
			GD.Print("No config found.");
			CallDeferred(nameof(GoToOutOfBoxExperience));
			return;
		}
		else
		{
			GlobalManager.registeredOwner = bootConfig.GetValue("Boot", "owner", new Variant()).ToString();
			GlobalManager.registeredOrganization = bootConfig.GetValue("Boot", "organization", new Variant()).ToString();
			GlobalManager.productKey = cdKey;
		}
		if(!Directory.Exists(ProjectSettings.GlobalizePath("user://usr")))
		{
			Directory.CreateDirectory(ProjectSettings.GlobalizePath("user://usr"));
			GoToOutOfBoxExperience();
			return;
		}
		string[] userFiles = Directory.GetFiles(ProjectSettings.GlobalizePath("user://usr"));
		if(userFiles.Length <= 0)
		{
			GoToOutOfBoxExperience();
			return;
		}
		else
		{
			GlobalManager.shopName = (string)config.GetValue("ShopInfo", "ShopName");
			GlobalManager.shopPhone = (string)config.GetValue("ShopInfo", "ShopPhone");
			GlobalManager.shopAddress = (string)config.GetValue("ShopInfo", "ShopAddress");
			// When their keys are absent, language falls back to "en", tax to 0, autoUpdate to
			// true and autoUpgrade to false.
			if (config.HasSectionKey("Global", "language"))
			{
				GlobalManager.lang = (string)config.GetValue("Global", "language");
			}
			else
			{
				GlobalManager.lang = "en";
			}

			if (config.HasSectionKey("Global", "defaultTAX"))
			{
				GlobalManager.defaultTAX = (float)config.GetValue("Global", "defaultTAX");
			}
			else
			{
				GlobalManager.defaultTAX = 0f;
			}

			TranslationServer.SetLocale(GlobalManager.lang);
			GlobalManager.skipLogin = (bool)config.GetValue("Global", "skipLogin");
			GlobalManager.useOnlyInventory = (bool)config.GetValue("Global", "useOnlyInventory");
			if (config.HasSectionKey("Update", "autoUpdate"))
			{
				GlobalManager.autoUpdate = (bool)config.GetValue("Update", "autoUpdate");
			}
			else
			{
				GlobalManager.autoUpdate = true;
			}
			if (config.HasSectionKey("Update", "autoUpgrade"))
			{
				GlobalManager.autoUpgrade = (bool)config.GetValue("Update", "autoUpgrade");
			}
			else
			{
				GlobalManager.autoUpgrade = false;
			}
		}
		int adminCount = 0;
		var validUsers = new System.Collections.Generic.List<(string path, bool isAdmin)>();
		foreach (var file in userFiles)
		{
			// A file named only ".bin" has no base name to form its passphrase, so it is deleted
			// and skipped.
			if (Path.GetFileName(file) == ".bin")
			{
				File.Delete(file);
				continue;
			}
			string fileName = Path.GetFileNameWithoutExtension(file);
			ConfigFile userConfig = new ConfigFile();
			// Each user file's passphrase is the fixed prefix plus the file's own base name. A
			// renamed file therefore fails to load and is deleted below.
			Error userLoadResult = userConfig.LoadEncryptedPass(file, "MES-USER" + fileName);
			if (userLoadResult != Error.Ok)
			{
				File.Delete(file); // corrupt or unreadable file
				continue;
			}
			bool isAdmin = (bool)userConfig.GetValue("UserData", "isAdmin");
			if (isAdmin) adminCount++;
			validUsers.Add((file, isAdmin));
		}
		// Without at least one readable admin account, setup runs again, even if non-admin files
		// remain.
		if (adminCount == 0)
		{
			//User files corrupted
			GoToOutOfBoxExperience();
			return;
		}
		// Auto-login is considered only when exactly one user is valid; any other count goes to
		// the login scene.
		if(validUsers.Count ==1)
		{
			if (GlobalManager.skipLogin)
			{
				string userFile = validUsers[0].path;
				ConfigFile config2 = new ConfigFile();
				string fileName = Path.GetFileNameWithoutExtension(userFile);
				Error userLoadResult = config2.LoadEncryptedPass(userFile, "MES-USER" + fileName);

				if (userLoadResult != Error.Ok)
				{
					File.Delete(userFile);
					GoToOutOfBoxExperience();
					return;
				}

				GlobalManager.loggedUser = (string)config2.GetValue("UserData", "name");
				// With one valid user and at least one admin counted, that user must be the admin,
				// so the flag is set without reading it.
				GlobalManager.loggedUserIsAdmin = true;
				GlobalManager.loggedUserID = fileName;
				GetTree().ChangeSceneToFile("res://Assets/Scenes/Main.tscn");
			}
			else
			{
				GetTree().ChangeSceneToFile("res://Assets/Scenes/Login.tscn");
			}
			

		}
		else
		{
			if (GlobalManager.isDemoMode)
			{
				GetTree().ChangeSceneToFile("res://Assets/Scenes/Login.tscn");
			}
			else
			{
				GetTree().ChangeSceneToFile("res://Assets/Scenes/Login.tscn");
			}
			

		}
	}

	private void GoToOutOfBoxExperience()
	{
		OutOfBox outOfBoxWindowInstance = (OutOfBox)outOfBoxWindow.Instantiate();
		AddChild(outOfBoxWindowInstance);
		GD.Print("OOB EXP");
	}
}
