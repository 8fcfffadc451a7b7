/*
 * Fills one product row. GetData formats values into the exported labels, resolves the department
 * name and raises the warning panel for a missing department, zero stock or non-positive cost.
 * GetProductDetails reads the ID back from its label to open the description popup, so GetData
 * must have set a numeric ID first.
 */
using Godot;
using System;

public partial class ListProduct : PanelContainer
{
	[Export] Label id, name, cost, sell, tax, stock, department;
	[Export] Panel warningColour;

	public ItemDescriptionManager itemDescriptionManager;

	public void GetData(string newID, string newName, string newCost, string newSell, string newTax, string newService, string newStock, string newDepartment)
	{
		id.Text = newID;
		name.Text = newName;
		cost.Text = "$" + newCost;
		sell.Text = "$" + newSell;
		// In demo mode the tax column shows 0% whatever rate is passed.
		tax.Text = GlobalManager.isDemoMode ? "0%" : newTax + "%";
		stock.Text = newStock;
		// For services, the stock count is replaced by a translated label.
		if (newService == "1")
		{
			stock.Text = TranslationServer.Translate("GEN_SERVICE");
		}
		if (newDepartment == "0" || newDepartment == string.Empty)
		{
			department.Text = "-";
		}
		else if (GlobalManager.DoesDepartmentExist(newDepartment))
		{
			string[] listDepartment = GlobalManager.GetDepartment(newDepartment);
			department.Text = listDepartment[1];
		}
		else
		{
			warningColour.Visible = true;
			department.Text = TranslationServer.Translate("ERR_TITLE_12") + " ID: " + newDepartment;
		}
		// Compares the displayed text, so a service row never gets the zero-stock warning here.
		if(stock.Text == "0")
			warningColour.Visible = true;
		if (float.Parse(newCost) <= 0)
			warningColour.Visible = true;
    }

	string GetProfits(string inCost, string inSell)
	{
		float cost = float.Parse(inCost);
		float sell = float.Parse(inSell);
		// Markup over cost as a percentage: cost 80 and sell 100 give (100-80)/80*100 = 25.
		return MathF.Round((sell - cost) / cost * 100, 2).ToString();
	}

	public void GetProductDetails()
	{
		itemDescriptionManager.GetProductData(int.Parse(id.Text));
		itemDescriptionManager.PopupCentered();
	}
}
