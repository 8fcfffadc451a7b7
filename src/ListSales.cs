using Godot;
using System;

using System.Globalization;

public partial class ListSales : PanelContainer
{
    public ReportsMenu reportsManager;
    private Button details;
    private Label id, date, sell, profits;
    private Panel warningColour;

    public override void _Ready()
    {
        id = GetNode<Label>("Organizer/ID/Value");
        date = GetNode<Label>("Organizer/Date/Value");
        sell = GetNode<Label>("Organizer/Total/Value");
        profits = GetNode<Label>("Organizer/Profits/Value");
        warningColour = GetNode<Panel>("WarningColour");
    }

    //Se traen los datos de la venta contenidos en un nodo de la lista.
    public void GetData(string newID, string newDate, string newSell, string newProfits)
    {
        id.Text = newID;
        // Input must be exactly yyyy-MM-dd or ParseExact throws; for example 2024-03-05 shows as
        // 05/mar/2024 under es-ES.
        DateTime saleDate = DateTime.ParseExact(newDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        date.Text = saleDate.ToString("dd/MMM/yyyy", new CultureInfo("es-ES"));
        sell.Text = "$" + newSell;
        profits.Text = "$" + newProfits;

        if(float.Parse(newProfits) < 0)
            warningColour.Visible = true;
    }

    //Se traen los datos de la venta diaria contenidos en un nodo de la lista.
    public void GetDataDaily(string newID, string newCashier, string newSell, string newProfits)
    {
        id.Text = newID;
        // The daily view reuses the date label to show the cashier.
        date.Text = newCashier;
        sell.Text = "$" + newSell;
        profits.Text = "$" + newProfits;

        if(float.Parse(newProfits) < 0)
            warningColour.Visible = true;
    }

    //Se envian los datos de la venta al menú de reportes.
    public void GetSaleDetails()
    {
        // Passes the label text, so the ID sent is whatever string GetData was given.
        reportsManager.GetSalesDetails(id.Text);
    }

    //Se obtiene el valor de la venta.
    public float GetSaleAmount()
    {
        // Strips the "$" added by GetData; float.Parse uses the current culture, so the value must
        // match its decimal separator.
        return float.Parse(sell.Text.Replace("$", ""));
    }

    //Se obtiene el valor de las ganancias de la venta.
    public float GetProfits()
    {
        return float.Parse(profits.Text.Replace("$", ""));
    }
}
