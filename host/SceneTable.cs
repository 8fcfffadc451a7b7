// The host's scene table: each scene path the scripts load, with the script on its root. Main.tscn
// also holds the main screen's other script nodes, and gives the report charts their node type.
using System;
using Godot;

/// <summary>
/// Fills PackedScene.Table, keyed by scene path, with a SceneSpec whose Root names the script type
/// on that scene's root node, so that loading a path yields a node of that type. Register has to
/// run before any scene is loaded, and Boot calls it first. Most scenes need only a root.
/// Main.tscn's spec also lists its child script nodes as (type, name) pairs and, through
/// FieldTypes, says which ReportsMenu fields get the chart node type.
/// </summary>
public static class SceneTable
{
	public static void Register()
	{
		Scene("res://Assets/Scenes/Initialize.tscn", typeof(Initialize));
		Scene("res://Assets/Scenes/Activation.tscn", typeof(ActivationWindow));
		Scene("res://Assets/Scenes/OutOfBox.tscn", typeof(OutOfBox));
		Scene("res://Assets/Scenes/Login.tscn", typeof(LoginManager));
		Scene("res://Prefabs/RegisterUserInputOOB.tscn", typeof(RegisterUserInput));
		Scene("res://Prefabs/SellProduct.tscn", typeof(ListProductSell));
		Scene("res://Prefabs/Search/SearchProductSell.tscn", typeof(SearchProductSell));
		Scene("res://Prefabs/Search/SearchProduct.tscn", typeof(SearchProduct));
		Scene("res://Prefabs/List/ListProduct.tscn", typeof(ListProduct));
		Scene("res://Prefabs/List/ListDepartment.tscn", typeof(ListDepartment));
		Scene("res://Prefabs/ListProvider.tscn", typeof(ListProvider));
		Scene("res://Prefabs/List/ListInventory.tscn", typeof(ListInventory));
		Scene("res://Prefabs/List/ListInventoryAdmin.tscn", typeof(ListInventoryAdvanced));
		Scene("res://Prefabs/List/ListInventoryMovements.tscn", typeof(ListInventoryMovements));
		Scene("res://Prefabs/ListSales.tscn", typeof(ListSales));
		Scene("res://Prefabs/ListSaleDetails.tscn", typeof(ListSaleDetails));
		Scene("res://Prefabs/ListUsers.tscn", typeof(ListUsers));
		Scene("res://Prefabs/Notifications/Notification.tscn", typeof(NotificationBubble));

		// Each type here becomes a Main.tscn node named after the type, except the one renamed
		// below. Renaming a class therefore renames its node and breaks any look-up by the old
		// name.
		Type[] mainNodes =
		{
			typeof(MainMenu), typeof(ShopManager), typeof(EndSellWindow), typeof(SearchProductSellWindow),
			typeof(SearchProductWindow), typeof(ProductsMenu), typeof(ProductPictureFileLoader), typeof(DepartmentsMenu),
			typeof(ProvidersMenu), typeof(PromosMenu), typeof(InventoryMenu), typeof(ReportsMenu), typeof(ConfigMenu),
			typeof(ItemDescriptionManager), typeof(PopUpWindowManager), typeof(NotificationsManager), typeof(DemoLimiter),
			typeof(ActivationScreen), typeof(AboutWindow), typeof(InfoBar), typeof(SearchBoxManager)
		};
		var main = new SceneSpec
		{
			Root = typeof(MainProgram),
			// AboutWindow looks the event window up as its sibling "EventWindow".
			Nodes = Array.ConvertAll(mainNodes, t => (t, t == typeof(PopUpWindowManager) ? "EventWindow" : t.Name)),
		};
		// Each key is the class name, a dot and the field name, so each of these five ReportsMenu
		// fields gets Charts.Chart as its node type.
		foreach (string chart in new[] { "dailyPaymentsChart", "dailyPaymentsTypeChart", "salesChart", "generalPaymentsChart", "generalPaymentsTypeChart" })
			main.FieldTypes["ReportsMenu." + chart] = typeof(Charts.Chart);
		PackedScene.Table["res://Assets/Scenes/Main.tscn"] = main;
	}

	/// <summary>
	/// The table is assigned by key, so a path registered twice keeps the last spec.
	/// </summary>
	private static void Scene(string path, Type root) => PackedScene.Table[path] = new SceneSpec { Root = root };
}
