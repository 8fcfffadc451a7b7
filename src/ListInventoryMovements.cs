/*
 * Fills one row of an inventory-movement list. _Ready caches the value labels under Organizer and
 * the warning panel, and GetData then writes one movement's fields into them, so GetData must run
 * only after the node is ready. The product ID is resolved to a name through GlobalManager, and
 * the date is reformatted for display.
 */
using Godot;
using System;
using System.Globalization;

public partial class ListInventoryMovements : PanelContainer
{
	Label id, product, user, date, quantity, adjustement, notes;
	Panel warningColour;

	public override void _Ready()
	{
		id = GetNode<Label>("Organizer/ID/Value");
		product = GetNode<Label>("Organizer/Product/Value");
		user = GetNode<Label>("Organizer/User/Value");
		date = GetNode<Label>("Organizer/Date/Value");
		quantity = GetNode<Label>("Organizer/PreviousQuantity/Value");
		adjustement = GetNode<Label>("Organizer/Adjustment/Value");
		notes = GetNode<Label>("Organizer/Notes/Value");
		warningColour = GetNode<Panel>("WarningColour");
	}

	public void GetData(string newID, string newProduct, string newUser, string newDate, string newStock, string newAdjustement, string newNotes)
	{
		id.Text = newID;
		if (GlobalManager.DoesProductExist(newProduct))
		{
			string[] listProduct = GlobalManager.GetProduct(newProduct);
			// Element 1 of the product record is shown as the product's name.
			product.Text = listProduct[1];
		}
		else
		{
			warningColour.Visible = true;
			product.Text = "Producto no encontrado. ID: " + newProduct;
		}
		user.Text = newUser;
		// ParseExact throws on any text not shaped as dd/MM/yy; "05/03/24" becomes 5 March 2024,
		// since two-digit years map into the current century range.
		DateOnly parsedDate = DateOnly.ParseExact(newDate, "dd/MM/yy", CultureInfo.InvariantCulture);
		date.Text = parsedDate.ToString("dd/MMM/yyyy", new CultureInfo("es-ES"));
		quantity.Text = newStock;
		adjustement.Text = newAdjustement;
		notes.Text = newNotes;
	}
}
