/*
 * Shows one inventory row: _Ready looks up the labels by node path, then GetData fills them and
 * flags the row when stock is zero.
 */
using Godot;

public partial class ListInventory : PanelContainer
{
	private Label id;
	private Label name;
	private Label sell;
	private Label stock;
	private Panel warningColour;
	
	public override void _Ready()
	{
		id = GetNode<Label>("Organizer/ID/Value");
		name = GetNode<Label>("Organizer/Name/Value");
		sell = GetNode<Label>("Organizer/Sell/Value");
		stock = GetNode<Label>("Organizer/Stock/Value");
		warningColour = GetNode<Panel>("WarningColour");
	}
	
	public void GetData(string newID, string newName, string newSell, string newStock)
	{
		id.Text = newID;
		name.Text = newName;
		sell.Text = "$" + newSell;
		stock.Text = newStock;

		// The check compares text, so only the exact string "0" turns the warning on.
		if(stock.Text == "0")
			warningColour.Visible = true;
    }
}
