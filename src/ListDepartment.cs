/*
 * Shows one department row with its ID, name and product count, and opens a popup with that
 * department's details on request.
 */
using Godot;

public partial class ListDepartment : PanelContainer
{
	[Export] private Label id;
	[Export] private Label name;
	[Export] private Label products;
	[Export] private Panel warningColour;
	
	public ItemDescriptionManager itemDescriptionManager;

	public void GetData(string newID, string newName)
	{
		id.Text = newID;
		name.Text = newName;

		products.Text = GlobalManager.GetDepartmentProducts(newID).ToString();
		if(products.Text == "0")
			warningColour.Visible = true;
	}
	
	public void GetDetails()
	{
		// The ID label must hold integer text, or int.Parse throws before the popup opens.
		itemDescriptionManager.GetDepartmentData(int.Parse(id.Text));
		itemDescriptionManager.PopupCentered();
	}
}
