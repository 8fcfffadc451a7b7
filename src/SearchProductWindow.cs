/*
 * Searches providers, departments, promotions or products and lists up to ten SearchProduct rows
 * in listingMenu, each given a back reference to this window. SetDataType stores the search kind
 * and relabels the headers, so it should run before SearchProduct. SelectProduct hands an ID to
 * mainMenu and closes the window.
 */
using Godot;

public partial class SearchProductWindow : Window
{
	[Export] Label title, itemType, price, stock;
	/// <summary>
	/// Compared with SearchBoxManager.SearchType values; any other value is handled as a product
	/// search.
	/// </summary>
	int searchType;
	[Export] public MainMenu mainMenu;
	public string currentID;
	[Export] LineEdit searchInput;
	[Export] Node listingMenu;
	public PackedScene searchProductResult = GD.Load<PackedScene>("res://Prefabs/Search/SearchProduct.tscn");
	public void SetDataType(int dataType = 0)
	{
		searchType = dataType;
		switch (searchType)
		{
			case (int)SearchBoxManager.SearchType.Providers:
				Title = "DESC_SEARCH_PROVIDER";
				title.Text = "DESC_SEARCH_PROVIDER";
				itemType.Text = "GEN_PROVIDER";
				price.Text = "GEN_PHONE";
				stock.Text = "GEN_EMAIL";
				break;
			case (int)SearchBoxManager.SearchType.Departments:
				Title = "DESC_SEARCH_DEPARTMENT";
				title.Text = "DESC_SEARCH_DEPARTMENT";
				itemType.Text = "GEN_DEPARTMENT";
				price.Text = "GEN_PRODUCTS";
				stock.Text = "GEN_IN_STOCK";
				break;
			case (int)SearchBoxManager.SearchType.Promotions:
				Title = "DESC_SEARCH_PROMO";
				title.Text = "DESC_SEARCH_PROMO";
				itemType.Text = "GEN_PROMOS";
				price.Text = "PRM_TYPE";
				stock.Text = "PRM_ACT";
				break;
			default:
				Title = "DESC_SEARCH_PRODUCT";
				title.Text = "DESC_SEARCH_PRODUCT";
				itemType.Text = "GEN_PRODUCT";
				price.Text = "GEN_PRICE";
				stock.Text = "GEN_IN_STOCK";
				break;
		}
	}
	public void SearchProduct(string inputText)
	{
		// The query runs even on empty input, but rows are only built when the text is non-empty,
		// so clearing the box just empties the list.
		string[][] results;
		switch (searchType)
		{
			case (int)SearchBoxManager.SearchType.Providers:
				results = GlobalManager.SearchProviders(inputText);
				break;
			case (int)SearchBoxManager.SearchType.Departments:
				results = GlobalManager.SearchDepartment(inputText);
				break;
			case (int)SearchBoxManager.SearchType.Promotions:
				results = GlobalManager.SearchPromos(inputText);
				break;
			default:
				results = GlobalManager.SearchProducts(inputText);
				break;
		}
		// Old rows go first so the ten-row cap counts only this search's rows.
		ClearSearch();
		if (inputText != string.Empty)
		{
			switch (searchType)
			{
				case (int)SearchBoxManager.SearchType.Providers:
					foreach (string[] values in results)
					{
						// With 15 matches, rows are made for the first 10 and the rest are
						// skipped.
						if (listingMenu.GetChildCount() < 10)
						{
							GD.Print($"Proveedor encontrado: ID = {values[0]}, Nombre = {values[1]}");
							SearchProduct newResult = searchProductResult.Instantiate() as SearchProduct;
							listingMenu.AddChild(newResult);
							newResult.GetDataProvider(values[0], values[1], values[2], values[3]);
							newResult.searchWindow = this;
						}
					}
					break;
				case (int)SearchBoxManager.SearchType.Departments:
					foreach (string[] values in results)
					{
						if (listingMenu.GetChildCount() < 10)
						{
							GD.Print($"Departamento encontrado: ID = {values[0]}, Nombre = {values[1]}");
							SearchProduct newResult = searchProductResult.Instantiate() as SearchProduct;
							listingMenu.AddChild(newResult);
							newResult.GetDataDepartment(values[0], values[1]);
							newResult.searchWindow = this;
						}
					}
					break;
				case (int)SearchBoxManager.SearchType.Promotions:
					foreach (string[] values in results)
					{
						if (listingMenu.GetChildCount() < 10)
						{
							// Promotion rows are ID, type code, name, active flag. Codes "0" to
							// "4" map to PRM_TYPE_1 to PRM_TYPE_5; any other code shows
							// ERR_PROMO_TYPE.
							GD.Print($"Promoción encontrada: ID = {values[0]}, Nombre = {values[2]}");
							SearchProduct newResult = searchProductResult.Instantiate() as SearchProduct;
							listingMenu.AddChild(newResult);
							string promoType = "ERR_PROMO_TYPE";
							switch (values[1])
							{
								case "0":
									promoType = "PRM_TYPE_1";
									break;
								case "1":
									promoType = "PRM_TYPE_2";
									break;
								case "2":
									promoType = "PRM_TYPE_3";
									break;
								case "3":
									promoType = "PRM_TYPE_4";
									break;
								case "4":
									promoType = "PRM_TYPE_5";
									break;
							}
							string promoActive = "GEN_NOT_ACTIVE";
							if (values[3] == "1")
							{
								promoActive = "GEN_ACTIVE";
							}
							// Promotions reuse the provider layout, with the name, the type key
							// and the active key in the provider slots.
							newResult.GetDataProvider(values[0], values[2], promoType, promoActive);
							newResult.searchWindow = this;
						}
					}
					break;
				default:
					foreach (string[] values in results)
					{
						if (listingMenu.GetChildCount() < 10)
						{
							GD.Print($"Producto encontrado: ID = {values[0]}, Nombre = {values[1]}");
							SearchProduct newResult = searchProductResult.Instantiate() as SearchProduct;
							listingMenu.AddChild(newResult);
							// Products pass columns 0, 1, 3 and 5, skipping columns 2 and 4.
							newResult.GetData(values[0], values[1], values[3], values[5]);
							newResult.searchWindow = this;
						}
					}
					break;
			}
		}
	}
	public void ClearSearch()
	{
		foreach (Node item in listingMenu.GetChildren())
		{
			// RemoveChild detaches the row at once, so GetChildCount drops before QueueFree frees
			// it later.
			listingMenu.RemoveChild(item);
			item.QueueFree();
		}
	}
	public void CancelSearch()
	{
		ClearSearch();
		searchInput.Text = "";
		Visible = false;
	}
	public void SelectProduct(string productID)
	{
		// The ID string must parse as a long.
		mainMenu.currentProductID = long.Parse(productID);
		mainMenu.ProductSelected();
		// After a choice the rows and input are cleared and the window is hidden.
		CancelSearch();
	}
}
