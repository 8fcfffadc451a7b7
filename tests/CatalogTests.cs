/*
 * Covers the catalog screens: products, departments, providers and the search window. Each test
 * fills the form nodes and calls the handler a button would. It then reads the message window
 * title and checks the rows GlobalManager stores, where a product row is an array of strings read
 * by position. The product test also follows an ID change through update and delete. The listing
 * test shows how the department, name, no-stock and limit filters combine.
 */
using System.IO;
using System.Linq;
using Godot;
using Xunit;

public class CatalogTests
{
	const string P = "ProductsMenu/";

	static ProductsMenu Menu() => App.Get<ProductsMenu>("ProductsMenu");
	static double Value(string path) => App.Get<SpinBox>(path).Value;
	/// <summary>
	/// Collects the text of each list row's Name label, in row order.
	/// </summary>
	static string[] Names(string list) => App.Get<Node>(list).GetChildren().Select(r => r.GetNode<Label>("Name").Text).ToArray();

	[Fact]
	public void ProductsRegisterConvertPricesModifyAndDelete()
	{
		App.MainScreen();
		GlobalManager.RegisterProviderToDataBase("4", "Leaf Co", "555", "leaf@example.com", "", "", "");
		GlobalManager.RegisterDepartmentToDataBase("2", "Drinks");
		var products = Menu();
		products.RegisterProductClearFields();
		// Clearing the fields proposes the next free product ID, which is 1 on an empty catalog.
		Assert.Equal(1, Value(P + "RegisterProductID"));
		App.Type(P + "RegisterProductName", "Tea");
		App.Set(P + "RegisterProductBuyPrice", 10);
		App.Set(P + "RegisterProductTax", 16);
		App.Set(P + "RegisterProductSellPrice", 15);
		// Profit percent = (sell − sell × tax − cost) / cost × 100. Here that is (15 − 2.4 − 10) /
		// 10 = 26.
		products.RegisterProductsGetProfits();
		Assert.Equal(26, Value(P + "RegisterProductProfits"), 2);
		App.Set(P + "RegisterProductProfits", 50);
		// This is the inverse: sell = cost × (1 + profit) / (1 − tax) = 10 × 1.5 / 0.84 ≈ 17.86.
		products.RegisterProductsGetSellPrice();
		Assert.Equal(17.86, Value(P + "RegisterProductSellPrice"), 2);
		App.Set(P + "RegisterProductProviderId", 9);
		// Provider ID 9 is not registered, so the name field reads the not-found notice.
		products.RegisterProductUpdateProviderData();
		Assert.Equal("Provider not found", App.Get<LineEdit>(P + "RegisterProductProviderName").Text);
		App.Set(P + "RegisterProductProviderId", 4);
		products.RegisterProductUpdateProviderData();
		Assert.Equal("555", App.Get<LineEdit>(P + "RegisterProductProviderPhone").Text);
		App.Set(P + "RegisterProductDepartmentID", 7);
		products.RegisterProductUpdateDepartment();
		Assert.Equal("Department not found", App.Get<LineEdit>(P + "RegisterProductDepartment").Text);
		App.Set(P + "RegisterProductDepartmentID", 2);
		products.RegisterProductUpdateDepartment();
		Assert.Equal("Drinks", App.Get<LineEdit>(P + "RegisterProductDepartment").Text);
		App.Set(P + "RegisterProductInventory", 5);
		string png = Path.Combine(App.UserDir, "tea.png");
		// The picture is written into the test run's own user folder and loaded through the file
		// loader, as a picked file would be.
		File.WriteAllBytes(png, DataTests.Png);
		App.Get<ProductPictureFileLoader>("ProductPictureFileLoader").LoadPicture(png);
		products.RegisterProduct();
		Assert.Equal("MSG_TITLE_1", App.Message());
		Assert.Equal(new[] { "1", "Tea", "10" }, GlobalManager.GetProduct("1").Take(3));
		// From index 4 the product reads: the flag 0, stock 5, provider 4, "true" because it has a
		// picture, and tax 16. Index 12 holds the department.
		Assert.Equal(new[] { "0", "5", "4", "true", "16" }, GlobalManager.GetProduct("1").Skip(4).Take(5));
		Assert.Equal("2", GlobalManager.GetProduct("1")[12]);
		Assert.Equal(2, Value(P + "RegisterProductID"));
		// Cake takes the form's remaining values. Its index 7 reads "false", so the picture does
		// not carry over to the next product.
		App.Type(P + "RegisterProductName", "Cake");
		products.RegisterProduct();
		Assert.Equal("false", GlobalManager.GetProduct("2")[7]);
		// ID 1 is taken, so registering it again is refused with ERR_TITLE_1.
		App.Set(P + "RegisterProductID", 1);
		products.RegisterProduct();
		Assert.Equal("ERR_TITLE_1", App.Message());

		App.Type(P + "UpdateProductSearchInput", "1");
		products.SearchProductModify();
		Assert.Equal(1, App.Get<TabContainer>(P + "UpdateProductMenu").CurrentTab);
		Assert.Equal("Leaf Co", App.Get<LineEdit>(P + "UpdateProductProviderName").Text);
		Assert.Equal("Drinks", App.Get<LineEdit>(P + "UpdateProductDepartment").Text);
		// ID 2 belongs to Cake, so moving product 1 there is refused.
		App.Set(P + "UpdateProductID", 2);
		products.UpdateProduct();
		Assert.Equal("ERR_TITLE_1", App.Message());
		App.Set(P + "UpdateProductID", 5);
		App.Type(P + "UpdateProductName", "Green Tea");
		// Updating to ID 5 moves the product: ID 1 no longer exists, and the picture flag comes
		// along.
		products.UpdateProduct();
		Assert.Equal("MSG_TITLE_2", App.Message());
		Assert.False(GlobalManager.DoesProductExist("1"));
		Assert.Equal(new[] { "5", "Green Tea" }, GlobalManager.GetProduct("5").Take(2));
		Assert.Equal("true", GlobalManager.GetProduct("5")[7]);

		App.Type(P + "DeleteSearchInput", "77");
		products.SearchProductDelete();
		Assert.Equal("ERR_TITLE_2", App.Message());
		App.Type(P + "DeleteSearchInput", "5");
		products.SearchProductDelete();
		Assert.Equal(1, App.Get<TabContainer>(P + "DeleteProductMenu").CurrentTab);
		// AskDeleteProduct refuses product 5 with ERR_TITLE_11 and leaves it in place.
		products.AskDeleteProduct();
		Assert.Equal("ERR_TITLE_11", App.Message());
		Assert.True(GlobalManager.DoesProductExist("5"));
		// This is a flagged product with stock 3, and it is deleted below together with Cake.
		GlobalManager.RegisterProductToDataBase("8", "Repair", "0", "30", true, "3");
		foreach (string id in new[] { "2", "8" })
		{
			App.Type(P + "DeleteSearchInput", id);
			products.SearchProductDelete();
			// DeleteProduct, called here without AskDeleteProduct, removes each of them.
			products.DeleteProduct();
			Assert.Equal("MSG_TITLE_3", App.Message());
			Assert.False(GlobalManager.DoesProductExist(id));
		}
	}

	[Fact]
	public void ProductListFiltersByDepartmentNameStockAndLimit()
	{
		App.MainScreen();
		GlobalManager.RegisterDepartmentToDataBase("1", "Drinks");
		GlobalManager.RegisterDepartmentToDataBase("2", "Food");
		GlobalManager.RegisterProductToDataBase("1", "Tea", "1", "2", false, "5", category: "1");
		GlobalManager.RegisterProductToDataBase("2", "Coffee", "1", "2", false, "0", category: "1");
		GlobalManager.RegisterProductToDataBase("3", "Bread", "1", "2", false, "0", category: "2");
		GlobalManager.RegisterProductToDataBase("4", "Repair", "1", "2", true, "0", category: "2");
		var limiter = App.Get<OptionButton>(P + "ListLimiter");
		// Each limiter item carries its limit as its item id, so item 0 is a limit of 1.
		foreach (int limit in new[] { 1, 25, 50 }) limiter.AddItem(limit.ToString(), limit);
		var products = Menu();
		var departments = App.Get<OptionButton>(P + "ListFilterDepartments");
		products.ResetListingFilters();
		App.Frames();
		// With no filters, all four products are listed in ID order. The department list puts
		// Drinks at index 1, after index 0, which the later reset to Selected = 0 uses for no
		// department filter.
		Assert.Equal(new[] { "Tea", "Coffee", "Bread", "Repair" }, Names(P + "ProductListMenu"));
		Assert.Equal("Drinks", departments.GetItemText(1));
		departments.Selected = 1;
		products.ListAllProducts();
		App.Frames();
		// Department 1 keeps only Tea and Coffee.
		Assert.Equal(new[] { "Tea", "Coffee" }, Names(P + "ProductListMenu"));
		departments.Selected = 0;
		App.Type(P + "ListSearchProduct", "rea");
		products.ListAllProducts();
		App.Frames();
		// The name search matches "rea" inside Bread, and Repair does not contain it.
		Assert.Equal(new[] { "Bread" }, Names(P + "ProductListMenu"));
		App.Type(P + "ListSearchProduct", "");
		App.Get<CheckBox>(P + "ListNoStockButton").ButtonPressed = true;
		products.ListAllProducts();
		App.Frames();
		// Only zero-stock products are kept: Coffee and Bread. Repair also has zero stock but
		// stays out as a flagged product.
		Assert.Equal(new[] { "Coffee", "Bread" }, Names(P + "ProductListMenu"));
		App.Get<CheckBox>(P + "ListNoStockButton").ButtonPressed = false;
		limiter.Selected = 0;
		products.ListAllProducts();
		App.Frames();
		// A limit of 1 keeps a single row.
		Assert.Single(Names(P + "ProductListMenu"));
	}

	[Fact]
	public void SearchWindowListsTenAndFillsTheFieldThatOpenedIt()
	{
		App.MainScreen();
		// Items 1 and 2 go to department 1 with stock 3 each, for the department row checked
		// below.
		for (int i = 1; i <= 12; i++) GlobalManager.RegisterProductToDataBase(i.ToString(), "Item " + i, "1", "2", false, "3", category: i <= 2 ? "1" : "0");
		GlobalManager.RegisterProviderToDataBase("1", "Leaf Co", "555", "leaf@example.com", "", "", "");
		GlobalManager.RegisterDepartmentToDataBase("1", "Drinks");
		GlobalManager.RegisterPromoToDataBase("1", "2", "Promo off", true, "1", discountAmount: "5");
		var window = App.Get<SearchProductWindow>("SearchProductWindow");
		Node results = App.Get<Node>("SearchProductWindow/ListingMenu");
		string searched = null;
		// Records the search box text at the moment its button is pressed, to see what a selected
		// row hands over.
		App.Get<Button>("SearchBoxManager/SearchButton").Pressed += () => searched = App.Get<LineEdit>("SearchBoxManager/SearchBoxInput").Text;
		App.Get<SearchBoxManager>("SearchBoxManager").OpenSearchWindow();
		Assert.True(window.Visible);
		Assert.Equal("DESC_SEARCH_PRODUCT", window.Title);
		window.SearchProduct("Item");
		// Twelve items match, but the list holds ten.
		Assert.Equal(10, results.GetChildCount());
		((SearchProduct)results.GetChild(2)).SelectProduct();
		Assert.Equal("3", searched);
		Assert.False(window.Visible);

		// Switches the window's data type and returns the first row. The same Name, Cost and Stock
		// labels hold different fields for each type.
		SearchProduct First(int type, string text)
		{
			window.SetDataType(type);
			window.SearchProduct(text);
			return (SearchProduct)results.GetChild(0);
		}
		// Type 1 is providers, and the Cost label shows the phone.
		Assert.Equal("555", First(1, "leaf").GetNode<Label>("Cost").Text);
		SearchProduct department = First(2, "dri");
		// Type 2 is departments. Cost is the product count, 2, and Stock is the summed stock, 3 +
		// 3 = 6.
		Assert.Equal(new[] { "2", "6" }, new[] { department.GetNode<Label>("Cost").Text, department.GetNode<Label>("Stock").Text });
		SearchProduct promo = First(3, "promo");
		// Type 3 is promos. Cost shows the promo type and Stock shows whether the promo is active.
		Assert.Equal(new[] { "Promo off", "PRM_TYPE_3", "GEN_ACTIVE" }, new[] { "Name", "Cost", "Stock" }.Select(l => promo.GetNode<Label>(l).Text));

		// Opens the search for the register form's department field, so the selection below fills
		// that field.
		Menu().RegisterSearchDepartment();
		First(2, "dri").SelectProduct();
		Assert.Equal(1, Value(P + "RegisterProductDepartmentID"));
	}

	[Fact]
	public void DepartmentsRegisterModifyListAndDelete()
	{
		App.MainScreen();
		const string D = "DepartmentsMenu/";
		var departments = App.Get<DepartmentsMenu>("DepartmentsMenu");
		departments.RegisterClearFields();
		// Clearing proposes the next free department ID, which is 1 when none exist.
		Assert.Equal(1, Value(D + "RegisterID"));
		App.Type(D + "RegisterName", "Drinks");
		departments.Register();
		Assert.Equal("MSG_TITLE_11", App.Message());
		App.Set(D + "RegisterID", 1);
		departments.Register();
		Assert.Equal("ERR_TITLE_1", App.Message());
		App.Type(D + "EditSearchInput", "9");
		departments.SearchModify();
		Assert.Equal("ERR_TITLE_12", App.Message());
		App.Type(D + "EditSearchInput", "1");
		departments.SearchModify();
		Assert.Equal("Drinks", App.Get<LineEdit>(D + "EditName").Text);
		// Updating with a new ID moves the department to 3 and drops ID 1.
		App.Set(D + "EditID", 3);
		App.Type(D + "EditName", "Beverages");
		departments.Update();
		Assert.Equal("MSG_TITLE_12", App.Message());
		Assert.Equal(new[] { "3", "Beverages" }, GlobalManager.GetDepartment("3"));
		Assert.False(GlobalManager.DoesDepartmentExist("1"));
		departments.List();
		var card = (ListDepartment)App.Get<Node>(D + "DepartmentListMenu").GetChild(0);
		Assert.Equal("0", card.GetNode<Label>("Products").Text);
		// The card shows 0 products and makes its warning panel visible.
		Assert.True(card.GetNode<Panel>("WarningColour").Visible);
		App.Type(D + "DeleteSearchInput", "3");
		departments.SearchDelete();
		Assert.Equal("Beverages", App.Get<LineEdit>(D + "DeleteName").Text);
		// Beverages has no products, so AskDelete removes it at once and shows MSG_TITLE_13.
		departments.AskDelete();
		Assert.Equal("MSG_TITLE_13", App.Message());
		Assert.False(GlobalManager.DoesDepartmentExist("3"));
	}

	[Fact]
	public void ProvidersRegisterModifyListAndDelete()
	{
		App.MainScreen();
		const string V = "ProvidersMenu/";
		var providers = App.Get<ProvidersMenu>("ProvidersMenu");
		App.Set(V + "RegisterProviderID", 4);
		App.Type(V + "RegisterProviderName", "Leaf Co");
		App.Type(V + "RegisterProviderPhone", "555");
		App.Type(V + "RegisterProviderAddress", "1 Main St");
		providers.RegisterProvider();
		Assert.Equal("MSG_TITLE_4", App.Message());
		App.Set(V + "RegisterProviderID", 4);
		providers.RegisterProvider();
		Assert.Equal("ERR_TITLE_1", App.Message());
		App.Type(V + "UpdateProviderSearchInput", "4");
		providers.SearchProviderModify();
		Assert.Equal("Leaf Co", App.Get<LineEdit>(V + "UpdateProviderName").Text);
		App.Type(V + "UpdateProviderPhone", "556");
		providers.UpdateProvider();
		Assert.Equal("MSG_TITLE_5", App.Message());
		// From index 2 the provider reads the new phone, two fields the form left empty, and then
		// the address.
		Assert.Equal(new[] { "556", "", "", "1 Main St" }, GlobalManager.GetProvider("4").Skip(2).Take(4));
		providers.ListAllProviders();
		Assert.Equal("Leaf Co", App.Get<Node>(V + "ProviderListMenu").GetChild(0).GetNode<Label>("Organizer/Name/Value").Text);
		App.Type(V + "DeleteProviderSearchInput", "8");
		// Provider 8 is not registered, so the delete search fails with ERR_TITLE_3.
		providers.SearchProviderDelete();
		Assert.Equal("ERR_TITLE_3", App.Message());
		App.Type(V + "DeleteProviderSearchInput", "4");
		providers.SearchProviderDelete();
		Assert.Equal("Leaf Co", App.Get<LineEdit>(V + "DeleteProviderName").Text);
		providers.DeleteProvider();
		Assert.Equal("MSG_TITLE_6", App.Message());
		Assert.False(GlobalManager.DoesProviderExist("4"));
	}
}
