/*
 * Shows one sale line in a list row: _Ready finds four value labels and a warning panel, which
 * GetData then fills, putting a dollar sign before the money values.
 */
using Godot;

public partial class ListSaleDetails : PanelContainer
{
    private Label name, quantity, price, profits;
    private Panel warningColour;

    public override void _Ready()
    {
        name = GetNode<Label>("Organizer/Name/Value");
        quantity = GetNode<Label>("Organizer/Quantity/Value");
        price = GetNode<Label>("Organizer/Price/Value");
        profits = GetNode<Label>("Organizer/Profits/Value");
        warningColour = GetNode<Panel>("WarningColour");
    }

    //Se traen los datos de la compra contenidos en un nodo de la lista.
    public void GetData(string newName, string newQuantity, string newPrice, string newProfits)
    {
        name.Text = newName;
        quantity.Text = newQuantity;
        price.Text = "$" + newPrice;
        profits.Text = "$" + newProfits;

        // Parses the raw argument, not the label text with the dollar sign. For example, "-3.5"
        // shows the warning panel, and input that is not a number makes float.Parse throw.
        if(float.Parse(newProfits) < 0)
            warningColour.Visible = true;
    }
}
