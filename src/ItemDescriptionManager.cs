/*
 * Shows the details of one product, provider or department in this window, each on its own tab of
 * menuSelector. Each Get...Data method stores the ID in currentID, switches to its tab (0, 1 or 2)
 * and fills the fields from a string array that GlobalManager returns, read by column index.
 * EditCurrentItem then passes that ID and the open tab to mainMenu and hides the window, so one of
 * the Get methods should run first.
 */
using Godot;
using System;

public partial class ItemDescriptionManager : Window
{
	[Export] private TabContainer menuSelector;
	[Export] private MainMenu mainMenu;


	[ExportCategory("Products Section")]
	[Export] private LineEdit productIDLabel;
	[Export] private LineEdit productNameLabel;
	[Export] private LineEdit productCategoryLabel;
	[Export] private LineEdit productCostLabel;
	[Export] private LineEdit productSellLabel;
	[Export] private LineEdit productTaxLabel;
	[Export] private LineEdit productProfitsLabel;
	[Export] private CheckBox productWholesaleActiveLabel;
	[Export] private LineEdit productWholesalePriceLabel;
	[Export] private LineEdit productWholesaleThresholdLabel;
	[Export] private LineEdit productWholesaleProfitsLabel;
	[Export] private CheckBox productIsServiceLabel;
	[Export] private LineEdit productStockLabel;
	[Export] private LineEdit productProviderNameLabel;
	[Export] private LineEdit productProviderPhoneLabel;
	[Export] private LineEdit productProviderEmailLabel;

	[ExportCategory("Providers Section")]
	[Export] private LineEdit providerIDLabel;
	[Export] private LineEdit providerNameLabel;
	[Export] private LineEdit providerPhoneLabel;
	[Export] private LineEdit providerAddressLabel;
	[Export] private LineEdit providerEmailLabel;
	[Export] private LineEdit providerBankingLabel;
	[Export] private TextEdit providerNotesLabel;

	[ExportCategory("Departments Section")]
	[Export] private LineEdit departmentIDLabel;
	[Export] private LineEdit departmentNameLabel;
	[Export] private LineEdit departmentProducts;
	[Export] private LineEdit departmentStock;

	/// <summary>
	/// Last ID loaded by any Get...Data method; it stays 0 until one of them runs.
	/// </summary>
	private long currentID = 0;

	public override void _Ready() {}

	public void GetProductData(long productID) 
	{
		currentID = productID;
		menuSelector.CurrentTab = 0;

		string[] Product = GlobalManager.GetProduct(productID.ToString());

		productIDLabel.Text = productID.ToString();
		productNameLabel.Text = Product[1];
		// Product[12] holds a department ID, which is shown as its name.
		productCategoryLabel.Text = GetDepartmentName(Product[12]);
		productCostLabel.Text = "$" + Product[2];
		productSellLabel.Text = "$" + Product[3];
		productTaxLabel.Text = Product[8] + "%";
		// Margin over cost after tax, in percent. In demo mode the tax is taken as 0.
		productProfitsLabel.Text = ProductsGetProfits(
			ParseFloat(Product[2]),
			ParseFloat(Product[3]),
			GlobalManager.isDemoMode ? 0 : ParseFloat(Product[8])
		).ToString() + "%";

		productWholesaleActiveLabel.ButtonPressed = (Product[13] == "1");
		productWholesalePriceLabel.Text = "$" + Product[14];
		productWholesaleThresholdLabel.Text = Product[15];
		// Same formula, but with the wholesale price in Product[14] as the selling price.
		productWholesaleProfitsLabel.Text = ProductsGetProfits(
			ParseFloat(Product[2]),
			ParseFloat(Product[14]),
			GlobalManager.isDemoMode ? 0 : ParseFloat(Product[8])
		).ToString() + "%";

		productStockLabel.Text = Product[5];

		bool isService = false;
        // A "1" in Product[4] marks a service, and its stock field is replaced with "N.A.".
        if (Product[4] == "1") {
			isService = true;
        	productStockLabel.Text = "N.A.";
        }

		productIsServiceLabel.ButtonPressed = isService;
		ProductGetProvider(Product[6]);
		
    }

	private float ParseFloat(string value, float defaultValue = 0f)
    {
        // Empty text and the literal "<null>" give the default. Any other non-numeric text makes
        // float.Parse throw.
        if (string.IsNullOrEmpty(value) || value == "<null>") return defaultValue;
        return float.Parse(value);
    }

    public void ProductGetProvider(string providerID)
    {

		if (GlobalManager.DoesProviderExist(providerID)) 
		{
			string[] Provider = GlobalManager.GetProvider(providerID);
			productProviderNameLabel.Text = Provider[1];
        	productProviderPhoneLabel.Text = Provider[2];
        	productProviderEmailLabel.Text = Provider[3];
		}
		else 
		{
        	productProviderNameLabel.Text = "";
        	productProviderPhoneLabel.Text = "";
        	productProviderEmailLabel.Text = "";

			// A provider ID of "0" leaves the provider fields blank. Any other unknown ID shows a
			// translated error in the name field.
			if (providerID != "0")
			{
				productProviderNameLabel.Text = TranslationServer.Translate("ERR_TITLE_3");
			}
		}
    }

	static float ProductsGetProfits(float buyPrice, float sellPrice, float tax)
	{
		// A zero cost returns 0 instead of dividing by zero. Example: cost 10, sell 15, tax 20
		// gives 15 × 0.8 = 12, then (12 − 10) / 10 × 100 = 20.
		if (buyPrice == 0) return 0;
		return MathF.Round((sellPrice * (1f - tax / 100f) - buyPrice) / (buyPrice) * 100f, 2);
	}

	public void GetProviderData(long providerID)
	{
		currentID = providerID;
		menuSelector.CurrentTab = 1;

		// Provider columns are not in field order: index 4 is notes, 5 is address and 6 is
		// banking.
		string[] Provider = GlobalManager.GetProvider(providerID.ToString());

        providerIDLabel.Text = providerID.ToString();
        providerNameLabel.Text = Provider[1];
        providerPhoneLabel.Text = Provider[2];
        providerAddressLabel.Text = Provider[5];
        providerEmailLabel.Text = Provider[3];
        providerBankingLabel.Text = Provider[6];
        providerNotesLabel.Text = Provider[4];
    }

	/// <summary>
	/// Turns a department ID into its name. It is used both for a product's category and for the
	/// department tab.
	/// </summary>
	private string GetDepartmentName(string id)
	{
		if (GlobalManager.DoesDepartmentExist(id))
		{
			return GlobalManager.GetDepartment(id)[1];
			
		}
		// An unknown ID of 0, or an empty one, gives an empty name. A non-numeric ID makes
		// long.Parse throw.
		if (id != string.Empty && long.Parse(id) != 0)
			return TranslationServer.Translate("ERR_TITLE_12");
		return "";
	}

	public void GetDepartmentData(long departmentID)
	{
		currentID = departmentID;
		menuSelector.CurrentTab = 2;

		departmentIDLabel.Text = departmentID.ToString();
		departmentNameLabel.Text = GetDepartmentName(departmentID.ToString());
		// The product count and total stock come from GlobalManager and are shown as plain
		// numbers.
		departmentProducts.Text = GlobalManager.GetDepartmentProducts(departmentID.ToString()).ToString();
		departmentStock.Text = GlobalManager.GetDepartmentStock(departmentID.ToString()).ToString();
	}

	public void EditCurrentItem()
	{
		// The tab index tells mainMenu the item type: 0 is a product, 1 a provider and 2 a
		// department.
		mainMenu.EditCurrentItem(currentID, (short)menuSelector.CurrentTab);
		Visible = false;
	}
}
