/*
 * A Godot panel row for one product in a sale. GetData loads the product record from GlobalManager
 * by ID, chooses the retail or wholesale unit price and fills the labels. Later, UpdateAmount and
 * RemoveItem send price and quantity changes to the ShopManager. The remaining methods read the
 * row's price and quantity to write inventory, profit, tax and sale records through GlobalManager.
 * GetData has to run first, because it sets the price, stock and wholesale state that every other
 * method uses.
 */
using Godot;
using System;

public partial class ListProductSell : PanelContainer
{
    [Export] Label id, name, cost;
    public float costValue;
    [Export] Label quantity;
    public int quantityValue;
    [Export] Label totalCost;
    public float totalCostValue;
    [Export] Label stock;
    int realStock;
    bool isService;
    bool hasWholesale;
    bool wholesaleActive;
    int wholesaleTrigger;
    float wholesaleCost;
    [Export] Panel wholesaleColour;
    public ShopManager shopManager;
    /// <summary>
    /// The record is indexed by position: 1 is the name, 3 the retail price, 4 the service flag, 5
    /// the stock, 13 the wholesale flag, 14 the wholesale price and 15 the trigger quantity.
    /// </summary>
    public void GetData(string newID, int newQuantity)
    {
        string[] product = GlobalManager.GetProduct(newID);
        id.Text = newID;
        name.Text = product[1];

        if(product[13] == "1")
        {
        GD.Print("Product with ID " + newID, " was detected with wholesale");
        GD.Print("WH Cost is ", product[14], "with a trigger of ", product[15], " pieces");
        hasWholesale = true;
        wholesaleCost = float.Parse(product[14]);
        wholesaleTrigger = Int32.Parse(product[15]);
        }

        // Demo mode always uses the retail price. With a trigger of 10, a starting quantity of 12
        // gets the wholesale price and 9 gets retail.
        if(!GlobalManager.isDemoMode && hasWholesale)
        {
            GD.Print("1");
            if(newQuantity >= wholesaleTrigger)
            {
                GD.Print("2");
                GD.Print("Wholesale Activated for product ", product[1]);
                costValue = wholesaleCost;
                wholesaleColour.Visible = true;
                wholesaleActive = true;
            }
            else
            {
                GD.Print("2 Alt");
                costValue = float.Parse(product[3]);
            }
            
        }
        else
        {
            
            GD.Print("3");
            costValue = float.Parse(product[3]);
        }
        GD.Print("Item costs " + costValue.ToString() + " from which it's detected in DB as " + product[3]);
        cost.Text = "$" + costValue.ToString();
        
        quantity.Text = newQuantity.ToString();
        quantityValue = newQuantity;

        totalCost.Text = "$" + GetTotal();

        // Index 5 is parsed even for services, so it must hold an integer string or Parse throws.
        int newStock = Int32.Parse(product[5]) - quantityValue;

        if(product[4] == "0")
        {
            stock.Text = newStock.ToString();
            isService = false;
        }
        else
        {
            stock.Text = "N.A.";
            isService = true;
        }

        realStock = Int32.Parse(product[5]);
        UpdateInventoryDisplay();
    }
    public void UpdateTotal()
    {
        totalCost.Text = "$" + GetTotal();
        
    }
    string GetTotal()
    {
        // This also stores totalCostValue, which RemoveItem and UpdateAmount later send to the
        // ShopManager. For example, 2.5 × 3 gives "7.5", since ToString adds no padding.
        totalCostValue = MathF.Round(costValue * quantityValue, 2);
        
        return totalCostValue.ToString();
        
    }
    public void RemoveItem()
    {
        // Passing true subtracts this row's total and quantity, as the Removed log in UpdateAmount
        // shows.
        shopManager.UpdatePrice(totalCostValue, true);
        shopManager.UpdateProductQuantity(quantityValue, true);
        QueueFree();
    }
    public int GetID()
    {
        return Int32.Parse(id.Text);
    }
    public bool HasEnoughStock(int newAmount = 0)
    {
        if(isService)
        {
            return true;
        }
        // newAmount is the proposed extra quantity. With stock 5, quantity 4 and newAmount 2, the
        // sum 6 exceeds 5, so the check fails.
        if(quantityValue + newAmount <= realStock)
        {
        GD.Print($"Has enough stock. Total: {realStock} Current: {quantityValue + newAmount}");
        return true;
        }else{
        GD.Print($"Does NOT hves enough stock. Total: {realStock} Current: {quantityValue + newAmount}");
        return false;
        }

        
    }
    public void UpdateAmount(int newAmount)
    {
        quantityValue += newAmount;
        quantity.Text = quantityValue.ToString();
        bool wholesaleJustActivated = false;
        // When the trigger is crossed, the old total is removed, recomputed at the wholesale price
        // and added back.
        if(hasWholesale && !GlobalManager.isDemoMode && !wholesaleActive && quantityValue >= wholesaleTrigger)
        {
            costValue = wholesaleCost;
            wholesaleColour.Visible = true;
            wholesaleActive = true;
            cost.Text = "$" + wholesaleCost.ToString();

            shopManager.UpdatePrice(totalCostValue, true);
            GD.Print("Removed " + totalCostValue.ToString());
            GetTotal();
            shopManager.UpdatePrice(totalCostValue);
            GD.Print("Added " + totalCostValue.ToString());
            wholesaleJustActivated = true;
            
        }
        if(!wholesaleJustActivated){
        // Otherwise only the change is sent, so a negative newAmount lowers the price.
        shopManager.UpdatePrice(costValue * newAmount);}

        
        UpdateInventoryDisplay();
    }
    void UpdateInventoryDisplay()
    {
        if(!isService)
        {
        stock.Text = (realStock - quantityValue).ToString();

        }
    }
    public void RegisterInventoryMovement()
    {
        // realStock is the stock before the sale, and the quantity is negated, so 3 is recorded as
        // "-3".
        GlobalManager.RegisterInventoryMovement(id.Text, realStock.ToString(), ((Int32.Parse(quantity.Text))*-1).ToString(), "MISC_SALE");
    }
    public void UpdateInventory()
    {
        if(!isService)
        {
        // Services skip the stock adjustment, but the row is still freed.
        GlobalManager.AdjustInventory(id.Text, -Int32.Parse(quantity.Text));
        }
        QueueFree();
    }
    public float GetProfits()
    {
        string[] product = GlobalManager.GetProduct(id.Text);
        
        // The profit is the sale price minus the index 2 value, times the quantity. For example,
        // (10 − 7) × 3 = 9.
        return MathF.Round((costValue - float.Parse(product[2])) * float.Parse(quantity.Text), 2);
    }
    public float GetTaxes()
    {
        string[] product = GlobalManager.GetProduct(id.Text);
        
        // Index 8 is a percentage. For example, 10 × 0.16 × 2 = 3.2.
        return MathF.Round(costValue * (float.Parse(product[8]) / 100) * float.Parse(quantity.Text), 2);
    }

    public void RegisterSaleDetails()
    {
        string[] product = GlobalManager.GetProduct(id.Text);
        // The sale ID is the latest sale ID plus one.
        GlobalManager.RegisterSaleDetails((GlobalManager.GetLatestSaleID() + 1).ToString() , product[1], quantity.Text, costValue.ToString(), MathF.Round((costValue - float.Parse(product[2])) * quantityValue, 2).ToString(), (product[8]));
    }
    
}
