/*
 * Shows one sellable product in the sell search list with a quantity picker, then copies the
 * chosen ID and quantity into the shop manager's inputs, adds it and closes the search. _Ready
 * must run before GetData, since it looks up the nodes.
 */
using Godot;
using System;

public partial class SearchProductSell : PanelContainer
{
	Label id;
	Label name;
	Label cost;
    SpinBox quantity;
	Label stock;
	Button addButton;
    Panel warningColour;

	public ShopManager shopManager;

	public override void _Ready()
	{
        id = GetNode<Label>("Organizer/ID/Value");
        name = GetNode<Label>("Organizer/Name/Value");
        cost = GetNode<Label>("Organizer/Cost/Value");
        quantity = GetNode<SpinBox>("Organizer/Quantity/Value");
        stock = GetNode<Label>("Organizer/Inventory/Value");
        addButton = GetNode<Button>("Organizer/Add");
        warningColour = GetNode<Panel>("WarningColour");
    }

	// Get data
	public void GetData(String newID, String newName, String newCost, String newStock)
	{
		id.Text = newID;
        name.Text = newName;
        cost.Text = '$' + newCost;
		quantity.Value = 1;
		// int.Parse throws if the stock string is not a whole number.
		quantity.MaxValue = int.Parse(newStock);

		// When field 4 of the product record is "0", quantity is capped at stock; otherwise stock
		// shows N.A. and the spin box may exceed its maximum.
		if (GlobalManager.GetProduct(newID)[4] == "0")
		{
            stock.Text = newStock;

            if (int.Parse(newStock) == 0)
            {
                quantity.MinValue = 0;
				quantity.MaxValue = 0;
				quantity.Value = 0;
                warningColour.Visible = true;
                addButton.Disabled = true;
            }
        }
		else
		{
            stock.Text = "N.A.";
			quantity.AllowGreater = true;
        }
    }

	public void AddProduct()
	{
		shopManager.productInput.Text = id.Text;
		shopManager.productQuantity.Value = quantity.Value;
		shopManager.AddProduct();
		shopManager.searchWindow.CancelSearch();
	}
}
