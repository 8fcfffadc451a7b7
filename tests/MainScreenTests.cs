/*
 * Tests the main program shell and the checkout. The menu tests check tab indices, the admin-only
 * refusals for a non-admin user, and the two ways back to login. The checkout test fills a cart,
 * checks stock limits and totals, and ends the sale. It then reads back the stored sale, its
 * details, the stock and the movements.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using Xunit;

public class MainScreenTests
{
	static void Products()
	{
		// Tea sells at 2.5 with tax 16, Cake has stock 3, Repair is flagged with no stock, and
		// Rice sells at 1.5 wholesale from 5 units.
		GlobalManager.RegisterProductToDataBase("1", "Tea", "1", "2.5", false, "10", tax: "16");
		GlobalManager.RegisterProductToDataBase("2", "Cake", "2", "4", false, "3");
		GlobalManager.RegisterProductToDataBase("3", "Repair", "10", "30", true, "0");
		GlobalManager.RegisterProductToDataBase("4", "Rice", "1", "2", false, "20", wholesaleActive: true, wholesalePrice: "1.5", wholesaleThreshold: "5");
	}

	[Fact]
	public void MainMenuSwitchesTabsShowsTheInfoBarAndLogsOut()
	{
		App.MainScreen();
		var menu = App.Get<MainMenu>("MainMenu");
		var tabs = App.Get<TabContainer>("MainMenu/GlobalMenu");
		Assert.Equal(0, tabs.CurrentTab);
		menu.SelectProductsMenu();
		Assert.Equal(1, tabs.CurrentTab);
		menu.SelectReportsMenu();
		Assert.Equal(5, tabs.CurrentTab);
		menu.ConfigSelectUsers();
		Assert.Equal(2, App.Get<TabContainer>("MainMenu/ConfigMenu").CurrentTab);
		Assert.Null(App.Message());
		App.Frames();
		Assert.Equal("ME Stock: v" + ProjectSettings.GetSetting("application/config/version").AsString(), App.Text("InfoBar/Version"));
		// Only the leading 14 characters, all within the date, are compared, so a minute passing
		// between the two reads does not fail the test.
		Assert.Equal(DateTime.Now.ToString("dd - MMM - yyyy  HH:mm").Substring(0, 14), App.Text("InfoBar/DateTime").Substring(0, 14));
		menu.LogOut();
		App.Frames();
		Assert.Equal("LoginManager", App.Scene);
	}

	[Fact]
	public void MainMenuRefusesAdminSectionsToOthersAndCloseLogsOut()
	{
		// Passing false means login is not skipped, so bob can log in.
		App.Setup(false, ("Bob Clerk", "bob", "b1", false));
		App.Login("bob", "b1");
		var menu = App.Get<MainMenu>("MainMenu");
		// Each admin-only entry refuses a non-admin with ERR_TITLE_9, and the tab stays at 0.
		foreach (Action select in new Action[] { menu.SelectProductsMenu, menu.SelectProvidersMenu, menu.SelectReportsMenu, menu.InventorySelectAdd, menu.PromosSelectNew })
		{
			select();
			Assert.Equal("ERR_TITLE_9", App.Message());
		}
		Assert.Equal(0, App.Get<TabContainer>("MainMenu/GlobalMenu").CurrentTab);
		Assert.False(App.Get<Label>("Content/Head/TitleBar/AdminWarning").Visible);
		// The inventory menu itself opens for a non-admin, at tab 4.
		menu.SelectInventoryMenu();
		Assert.Equal(4, App.Get<TabContainer>("MainMenu/GlobalMenu").CurrentTab);
		// A window close request logs out to the login scene.
		App.Tree.Root.PropagateNotification((int)Node.NotificationWMCloseRequest);
		App.Frames();
		Assert.Equal("LoginManager", App.Scene);
	}

	[Fact]
	public void CheckoutAddsChecksStockAndRecordsTheSale()
	{
		App.MainScreen();
		Products();
		var shop = App.Get<ShopManager>("ShopManager");
		void Add(string id, int quantity)
		{
			App.Type("ShopManager/ProductInput", id);
			App.Set("ShopManager/ProductQuantity", quantity);
			shop.AddProduct();
			App.Frames();
		}
		Add("1", 2);
		Add("1", 3);
		// Adding the same product twice merges into one row: 5 × 2.5 = 12.50. stockLabel counts
		// the units in the cart.
		Assert.Equal(1, shop.listingMenu.GetChildCount());
		Assert.Equal("$12.50", shop.pricingLabel.Text);
		Assert.Equal("5", shop.stockLabel.Text);
		Add("2", 4);
		// Cake has stock 3, which is less than 4, and Tea would reach 5 + 6 = 11, which is more
		// than 10, so both are refused.
		Assert.Equal("ERR_TITLE_14", App.Message());
		Add("1", 6);
		Assert.Equal("ERR_TITLE_14", App.Message());
		// Repair is added with no stock check because it is flagged.
		Add("3", 2);
		Add("99", 1);
		Assert.Equal("ERR_TITLE_2", App.Message());
		Add("4", 5);
		// Rice is priced at wholesale, 5 × 1.5 = 7.5, so the total is 12.5 + 60 + 7.5 = 80.
		Assert.Equal("$80.00", shop.pricingLabel.Text);
		var repair = shop.listingMenu.GetChildren().Cast<ListProductSell>().Single(r => r.GetID() == 3);
		repair.RemoveItem();
		App.Frames();
		Assert.Equal("$20.00", shop.pricingLabel.Text);
		// Without Repair the total is 12.5 + 7.5 = 20, and the units are 5 + 5 = 10.
		Assert.Equal("10", shop.stockLabel.Text);

		shop.StartSearch();
		var search = App.Get<SearchProductSellWindow>("SearchProductSellWindow");
		Assert.True(search.Visible);
		search.SearchProduct("cak");
		var found = (SearchProductSell)App.Get<Node>("SearchProductSellWindow/SearchProductList").GetChild(0);
		found.AddProduct();
		App.Frames();
		Assert.False(search.Visible);
		// Picked from search, Cake joins the cart once at 4, for $24.
		Assert.Equal("$24.00", shop.pricingLabel.Text);

		var end = App.Get<EndSellWindow>("EndSellWindow");
		shop.AskEndSell();
		Assert.True(end.Visible);
		end.cashInput.Value = 20;
		// Cash of 20 is less than 24, so no sale is stored.
		end.TryEndSell();
		Assert.Equal(0, GlobalManager.GetLatestSaleID());
		end.cashInput.Value = 50;
		end.GetCashChange();
		Assert.Equal("$26", App.Text("EndSellWindow/CashChange"));
		end.TryEndSell();
		App.Frames();
		// Profit is (2.5 − 1) × 5 + (1.5 − 1) × 5 + (4 − 2) = 12. Tax is 12.5 × 0.16 = 2, and
		// payment 0 is cash.
		Assert.Equal(new[] { "1", DateTime.Now.ToString("yyyy-MM-dd"), "24", "12", "Ana Admin", "0", "2" }, GlobalManager.GetSale("1"));
		Assert.Equal(new[] { "Tea", "Rice", "Cake" }, GlobalManager.GetSaleDetails("1").Select(d => d[1]));
		// Remaining stock: Tea 5, Cake 2, Repair 0 and Rice 15.
		Assert.Equal(new[] { "5", "2", "0", "15" }, new[] { "1", "2", "3", "4" }.Select(id => GlobalManager.GetProduct(id)[5]));
		var movements = GlobalManager.GetAllInventoryMovements();
		// There is one movement per cart row, each noted MISC_SALE, and Tea's comes first with -5.
		Assert.Equal(3, movements.Length);
		Assert.All(movements, m => Assert.Equal("MISC_SALE", m[6]));
		Assert.Equal("-5", movements[0][5]);
		// Ending the sale empties the cart and hides the end window.
		Assert.Equal("$0.00", shop.pricingLabel.Text);
		Assert.Equal(0, shop.listingMenu.GetChildCount());
		Assert.False(end.Visible);
	}
}
