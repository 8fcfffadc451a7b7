/*
 * Opens the details window from list rows of products, providers and departments, then follows its
 * edit button to the matching form. It also checks how the number-only line edit filters its text.
 */
using Godot;
using Xunit;

public class DetailsTests
{
	[Fact]
	public void ItemDetailsShowEachKindAndJumpToItsEditForm()
	{
		App.MainScreen();
		GlobalManager.RegisterProviderToDataBase("4", "Leaf Co", "555", "leaf@example.com", "Mornings", "Main St", "0012");
		GlobalManager.RegisterDepartmentToDataBase("2", "Drinks");
		GlobalManager.RegisterProductToDataBase("1", "Tea", "10", "15", false, "6", "4", null, "16", category: "2");
		var details = App.Get<ItemDescriptionManager>("ItemDescriptionManager");
		var tabs = App.Get<TabContainer>("MainMenu/GlobalMenu");
		// The product listing needs a limit item before the reset can list products.
		App.Get<OptionButton>("ProductsMenu/ListLimiter").AddItem("10", 10);
		App.Get<ProductsMenu>("ProductsMenu").ResetListingFilters();
		((ListProduct)App.Get<Node>("ProductsMenu/ProductListMenu").GetChild(0)).GetProductDetails();
		Assert.True(details.Visible);
		string Field(string name) => details.GetNode<LineEdit>(name).Text;
		// Profit is 26%: (15 − 15 × 0.16 − 10) / 10.
		Assert.Equal(new[] { "Tea", "Drinks", "26%", "6", "Leaf Co" },
			new[] { Field("ProductNameLabel"), Field("ProductCategoryLabel"), Field("ProductProfitsLabel"), Field("ProductStockLabel"), Field("ProductProviderNameLabel") });
		// Edit hides the window, switches GlobalMenu to tab 1 and fills the update form.
		details.EditCurrentItem();
		Assert.False(details.Visible);
		Assert.Equal(1, tabs.CurrentTab);
		Assert.Equal("Tea", App.Get<LineEdit>("ProductsMenu/UpdateProductName").Text);

		App.Get<ProvidersMenu>("ProvidersMenu").ListAllProviders();
		((ListProvider)App.Get<Node>("ProvidersMenu/ProviderListMenu").GetChild(0)).GetProviderDetails();
		Assert.Equal(new[] { "Leaf Co", "Main St", "0012" }, new[] { Field("ProviderNameLabel"), Field("ProviderAddressLabel"), Field("ProviderBankingLabel") });
		details.EditCurrentItem();
		Assert.Equal(3, tabs.CurrentTab);
		Assert.Equal("Leaf Co", App.Get<LineEdit>("ProvidersMenu/UpdateProviderName").Text);

		App.Get<DepartmentsMenu>("DepartmentsMenu").List();
		((ListDepartment)App.Get<Node>("DepartmentsMenu/DepartmentListMenu").GetChild(0)).GetDetails();
		// The department has one product, with stock 6.
		Assert.Equal(new[] { "Drinks", "1", "6" }, new[] { Field("DepartmentNameLabel"), Field("DepartmentProducts"), Field("DepartmentStock") });
		details.EditCurrentItem();
		// Department edits go to ProductsSectionMenu tab 1.
		Assert.Equal(1, App.Get<TabContainer>("MainMenu/ProductsSectionMenu").CurrentTab);
		Assert.Equal("Drinks", App.Get<LineEdit>("DepartmentsMenu/EditName").Text);
	}

	[Fact]
	public void NumberOnlyFieldKeepsDigitsOnePointAndALeadingMinus()
	{
		App.MainScreen();
		var field = new OnlyNumbersLineEdit();
		App.Tree.CurrentScene.AddChild(field);
		// Emitting text_changed runs the filter. Digits are kept, the second and third points and
		// the letters are dropped, and a minus survives only in first place, giving "-1.234".
		field.EmitSignal("text_changed", "-1.2.3a-4");
		Assert.Equal("-1.234", field.Text);
		// A minus after a digit is dropped, giving "5.".
		field.EmitSignal("text_changed", "5-.");
		Assert.Equal("5.", field.Text);
	}
}
