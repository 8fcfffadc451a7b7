/*
 * Exercises the configuration menu: editing one's own account, managing other users, and the shop,
 * language and start options. Stored accounts are checked by opening each encrypted per-user file
 * through User, so assertions cover what was written and not only what the screen shows. App.Setup
 * and App.Login prepare the state; the default admin account (shown as "Ana Admin") is joined by a
 * second user, bob.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// Path prefix for controls that live under the ConfigMenu node.
	/// </summary>
	const string C = "ConfigMenu/";

	/// <summary>
	/// Opens usr/&lt;name&gt;.bin with a password built from a fixed prefix plus the user name, and
	/// fails the test if the file does not load.
	/// </summary>
	static ConfigFile User(string name)
	{
		var user = new ConfigFile();
		Assert.Equal(Error.Ok, user.LoadEncryptedPass("user://usr/" + name + ".bin", "MES-USER" + name));
		return user;
	}

	[Fact]
	public void OwnAccountChangesNameUserAndPassword()
	{
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		App.Login();
		var config = App.Get<ConfigMenu>("ConfigMenu");
		config.LoadPersonalSettings();
		Assert.Equal("Ana Admin", App.Get<LineEdit>(C + "SettingsCurrentName").Text);
		// Different new and repeated passwords are refused with ERR_TITLE_5 and ERR_DESC_6.
		App.Type(C + "SettingsCurrentChangePSW", "new");
		App.Type(C + "SettingsCurrentRepeatPSW", "other");
		config.SavePersonalSettings();
		Assert.Equal("ERR_TITLE_5", App.Message());
		Assert.Equal("ERR_DESC_6", App.Said());
		App.Type(C + "SettingsCurrentRepeatPSW", "new");
		// Taking the existing login "bob" is refused with ERR_DESC_7, and the admin account file
		// stays in place.
		App.Type(C + "SettingsCurrentUser", "bob");
		config.SavePersonalSettings();
		Assert.Equal("ERR_DESC_7", App.Said());
		Assert.True(File.Exists(App.UserDir + "usr/admin.bin"));
		// Switching the login to "ana" renames the account file: admin.bin is gone, ana.bin holds
		// the new password, and the task bar shows the new name.
		App.Type(C + "SettingsCurrentUser", "ana");
		App.Type(C + "SettingsCurrentName", "Ana Boss");
		config.SavePersonalSettings();
		Assert.Equal("MSG_TITLE_8", App.Message());
		Assert.Equal("Ana Boss", App.Text("Content/Tail/TaskBar/LoggedUser"));
		Assert.False(File.Exists(App.UserDir + "usr/admin.bin"));
		Assert.Equal("new", (string)User("ana").GetValue("UserData", "password"));
		// Once reloaded, a save that changes only the name keeps the file under "ana", and the new
		// credentials still log in.
		config.LoadPersonalSettings();
		App.Type(C + "SettingsCurrentName", "Ana Chief");
		config.SavePersonalSettings();
		Assert.False(File.Exists(App.UserDir + "usr/admin.bin"));
		App.Login("ana", "new");
		Assert.Equal("Ana Chief", GlobalManager.loggedUser);
	}

	[Fact]
	public void UsersAreListedCreatedModifiedAndDeleted()
	{
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		App.Login();
		var config = App.Get<ConfigMenu>("ConfigMenu");
		config.ListAllUsers();
		App.Frames();
		Assert.Equal(new[] { "admin", "bob" }, App.Get<Node>(C + "UsersListMenu").GetChildren().Select(r => r.GetNode<Label>("Organizer/Username/Value").Text).OrderBy(u => u));
		// Each tuple is a new-user entry that must be refused with the given description: empty
		// username, empty name, empty password, an existing user, and a name containing path
		// separators; all share ERR_TITLE_8.
		foreach ((string user, string name, string password, string refusal) in new[]
		{
			("", "Carl", "c", "ERR_DESC_10"), ("carl", "", "c", "ERR_DESC_11"), ("carl", "Carl", "", "ERR_DESC_12"),
			("bob", "Carl", "c", "ERR_DESC_7"), ("../carl", "Carl", "c", "ERR_DESC_10"),
		})
		{
			App.Type(C + "NewUsername", user);
			App.Type(C + "NewUserFullName", name);
			App.Type(C + "NewUserPassword", password);
			config.SaveNewUser();
			Assert.Equal("ERR_TITLE_8", App.Message());
			Assert.Equal(refusal, App.Said());
		}
		// Only the username and password are retyped, so "Carl" is still in the name field from
		// the last loop entry, and that is the name stored.
		App.Type(C + "NewUsername", "carl");
		App.Type(C + "NewUserPassword", "c");
		config.SaveNewUser();
		App.Frames();
		Assert.Equal("Carl", (string)User("carl").GetValue("UserData", "name"));
		Assert.Equal(3, App.Get<Node>(C + "UsersListMenu").GetChildCount());

		// The admin account cannot be opened for editing (ERR_TITLE_6), and the following delete
		// attempt is refused with ERR_TITLE_7.
		config.ModifyUser("admin");
		Assert.Equal("ERR_TITLE_6", App.Message());
		config.DeleteModifyUser();
		Assert.Equal("ERR_TITLE_7", App.Message());
		// Calling GetSaleDetails on bob's list row loads him into the modify fields.
		App.Get<Node>(C + "UsersListMenu").GetChildren().Cast<ListUsers>().Single(r => r.GetNode<Label>("Organizer/Username/Value").Text == "bob").GetSaleDetails();
		Assert.Equal("Bob Clerk", App.Get<LineEdit>(C + "ModifyUserFullName").Text);
		App.Type(C + "ModifyUserFullName", "Robert");
		App.Get<CheckBox>(C + "ModifyIsAdmin").ButtonPressed = true;
		config.SaveModifyUser();
		Assert.Equal("Robert", (string)User("bob").GetValue("UserData", "name"));
		Assert.True((bool)User("bob").GetValue("UserData", "isAdmin"));
		// The save changed only the name and the admin flag, so the stored password is still b1.
		Assert.Equal("b1", (string)User("bob").GetValue("UserData", "password"));
		config.ModifyUser("carl");
		config.DeleteModifyUser();
		Assert.Equal("MSG_TITLE_9", App.Message());
		Assert.False(File.Exists(App.UserDir + "usr/carl.bin"));
	}

	[Fact]
	public void ShopInfoLanguageAndStartOptionsSurviveARestart()
	{
		App.MainScreen();
		var config = App.Get<ConfigMenu>("ConfigMenu");
		config.GetGeneralSettings();
		Assert.Equal("Corner Shop", App.Get<LineEdit>(C + "ShopName").Text);
		// An empty shop name is refused with ERR_TITLE_13.
		App.Type(C + "ShopName", "");
		config.SaveShopData();
		Assert.Equal("ERR_TITLE_13", App.Message());
		App.Type(C + "ShopName", "New Shop");
		App.Set(C + "ShopTax", 8);
		config.SaveShopData();
		Assert.Equal("MSG_TITLE_8", App.Message());
		// Language index 1 switches translations to Spanish at once.
		config.ChangeLanguage(1);
		Assert.Equal("Efectivo", (string)TranslationServer.Translate("GEN_CASH"));
		App.Get<CheckBox>(C + "ShopOnlyInv").ButtonPressed = true;
		config.SaveShopConfig();

		// Logging in again rebuilds the main screen from the saved settings. The shop name, tax
		// and language are kept, and with the only-inventory option on, the menus open on tabs 4
		// and 5 and the checkout button is hidden.
		App.Login();
		Assert.Equal("New Shop", GlobalManager.shopName);
		Assert.Equal(8f, GlobalManager.defaultTAX);
		Assert.Equal("Efectivo", (string)TranslationServer.Translate("GEN_CASH"));
		Assert.Equal(1, App.Get<OptionButton>(C + "LanguageButton").Selected);
		Assert.Equal(4, App.Get<TabContainer>("MainMenu/GlobalMenu").CurrentTab);
		Assert.Equal(5, App.Get<TabContainer>("MainMenu/InventoryMenu").CurrentTab);
		Assert.False(App.Get<Button>("MainMenu/CheckoutButton").Visible);
		App.Get<ProductsMenu>("ProductsMenu").RegisterProductClearFields();
		// The saved tax of 8 becomes the default in a cleared product form.
		Assert.Equal(8, App.Get<SpinBox>("ProductsMenu/RegisterProductTax").Value);
	}
}
