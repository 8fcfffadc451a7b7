/*
 * Fills a search result row's four labels with product, provider or department data, and hands the
 * shown ID back to the owning search window when the row is selected; searchWindow must be set
 * before SelectProduct runs.
 */
using Godot;
using System;

public partial class SearchProduct : PanelContainer
{
	[Export] Label id;
	[Export] Label name;
	[Export] Label cost;
	[Export] Label stock;
	[Export] Button addButton;
	[Export] Panel warningColour;

	public SearchProductWindow searchWindow;

	// Get data
	public void GetData(String newID, String newName, String newCost, String newStock)
	{
		id.Text = newID;
		name.Text = newName;
		cost.Text = '$' + newCost;
		stock.Text = newStock;
	}

    public void GetDataProvider(String newID, String newName, String newPhone, String newEmail)
    {
        id.Text = newID;
        name.Text = newName;
        // Provider rows reuse the cost and stock labels for phone and email, with no dollar
        // prefix.
        cost.Text = newPhone;
        stock.Text = newEmail;
    }

    public void GetDataDepartment(String newID, String newName)
    {
        id.Text = newID;
        name.Text = newName;
        cost.Text = GlobalManager.GetDepartmentProducts(newID).ToString();
        stock.Text = GlobalManager.GetDepartmentStock(newID).ToString();
    }

    // Select product (Product search)
    public void SelectProduct()
    {
        searchWindow.SelectProduct(id.Text);
    }
}
