/*
 * Shows one detailed inventory row with cost, sell price, profit margin and stock. The node
 * lookups in _Ready must run before GetData, which fills the labels and flags zero stock.
 */
using Godot;
using System;

public partial class ListInventoryAdvanced : PanelContainer
{
	private Label id;
	private Label name;
	private Label cost;
	private Label sell;
	private Label profits;
	private Label stock;
	private Panel warningColour;
	
	public override void _Ready()
	{
		id = GetNode<Label>("Organizer/ID/Value");
		name = GetNode<Label>("Organizer/Name/Value");
		cost = GetNode<Label>("Organizer/Cost/Value");
		sell = GetNode<Label>("Organizer/Sell/Value");
		profits = GetNode<Label>("Organizer/Profits/Value");
		stock = GetNode<Label>("Organizer/Stock/Value");
		warningColour = GetNode<Panel>("WarningColour");
	}
	
	public void GetData(string newID, string newName, string newCost, string newSell, string newStock)
	{
		id.Text = newID;
		name.Text = newName;
		cost.Text = "$" + newCost;
		sell.Text = "$" + newSell;
		// Both price strings must parse as floats, or GetProfits throws before the stock label is
		// set.
		profits.Text = GetProfits(newCost, newSell) + "%";
		stock.Text = newStock;
		
		// The check compares text, so "00" or " 0" would not turn the warning on.
		if(stock.Text == "0")
			warningColour.Visible = true;
    }

    /// <summary>
    /// Margin over cost as a percentage: cost 4, sell 5 gives (5-4)/4*100 = 25. Parse uses current
    /// culture, and a zero cost gives 0 rather than dividing by zero.
    /// </summary>
    private string GetProfits(string inCost, string inSell)
    {
        float costValue = float.Parse(inCost);
        if (costValue == 0) return "0";
        // The result is rounded to two decimals: cost 3 and sell 4 give 33.33.
        return MathF.Round(((float.Parse(inSell) - costValue) / costValue) * 100, 2).ToString();
    }
}
