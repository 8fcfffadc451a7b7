/*
 * Runs the cart of a sale. Each entered product ID and quantity becomes a row under listingMenu.
 * Running totals of price and units are kept in currentPrice and currentStock and mirrored to
 * labels. AddProduct either merges into an existing row with the same ID or instantiates a new
 * row, checking stock on both paths. AskEndSell passes the totals to the end-of-sale window.
 */
using Godot;
using System;

public partial class ShopManager : VBoxContainer
{
    /// <summary>
    /// Loaded once when the manager is created; one instance is made for each new cart line.
    /// </summary>
    public PackedScene productListingItem = ResourceLoader.Load<PackedScene>("res://Prefabs/SellProduct.tscn");

    #region Vars
    /// <summary>
    /// Cart price total, rounded to two decimals by every UpdatePrice call.
    /// </summary>
    public float currentPrice = 0;
    /// <summary>
    /// Number of units in the cart, changed only through UpdateProductQuantity.
    /// </summary>
    public int currentStock = 0;

    [Export]     public Label pricingLabel;
    [Export] public Label stockLabel;
    [Export] public Node listingMenu;

    [Export] public LineEdit productInput;
    [Export] public SpinBox productQuantity;

    [Export] private EndSellWindow endSellWindow;

    [Export] public SearchProductSellWindow searchWindow;
    [Export] private MainProgram programManager;

    #endregion

    public void AddProduct()
    {
        if (GlobalManager.DoesProductExist(productInput.Text))
        {
            var alreadyExists = false;
            // Every child of listingMenu is treated as a ListProductSell row.
            foreach (ListProductSell itemDisplay in listingMenu.GetChildren())
            {
                // Matching is numeric, so input "007" matches a row whose ID is 7.
                if (long.Parse(productInput.Text) == itemDisplay.GetID())
                {
                    if (itemDisplay.HasEnoughStock((int)productQuantity.Value))
                    {
                        itemDisplay.UpdateAmount((int)productQuantity.Value);
                        alreadyExists = true;
                        // Sumamos a la cantidad anterior y lo ponemos a la nueva.
                        UpdateProductQuantity((int)productQuantity.Value);
                        itemDisplay.UpdateTotal();
                    }
                    else
                    {
                        programManager.eventWindow.ShowCritical("ERR_TITLE_14", "ERR_DESC_21");
                        // Returning here leaves the typed ID and quantity in their fields.
                        return;
                        // No hay suficiente stock para agregar más
                    }
                }
            }
            if (!alreadyExists)
            {
                ListProductSell item = (ListProductSell)productListingItem.Instantiate();
                // The row joins the tree before its data is loaded, and QueueFree removes it again
                // if the stock check fails.
                listingMenu.AddChild(item);

                item.GetData(productInput.Text, (int)productQuantity.Value);

                if (item.HasEnoughStock())
                {
                    UpdatePrice(item.totalCostValue);
                    UpdateProductQuantity((int)productQuantity.Value);
                    // The back-reference is set only once the row is kept.
                    item.shopManager = this;
                }
                else
                {
                    programManager.eventWindow.ShowCritical("ERR_TITLE_14", "ERR_DESC_21");
                    item.QueueFree();
                    return;
                    // No hay suficiente stock para agregar más
                }
            }
            // Inputs reset only after a successful add, quantity back to 1.
            productInput.Text = "";
            productQuantity.Value = 1;
        }
        else
        {
            // Unknown ID: the translated message gets the typed text appended, and the inputs are
            // kept.
            programManager.eventWindow.ShowWarning("ERR_TITLE_2", (string)TranslationServer.Translate("ERR_DESC_2") + " " + productInput.Text);
        }
    }
    public void StartSearch()
    {
        searchWindow.StartSearch();
    }
    /// <summary>
    /// Subtraction negates the amount before adding. Example: currentPrice 5.00 with
    /// UpdatePrice(1.25, true) gives 3.75 and the label "$3.75". Rounding on each step keeps float
    /// drift from piling up.
    /// </summary>
    public void UpdatePrice(float newAmount, bool isSubstracting = false, bool forceUpdate = false)
    {
        if (isSubstracting)
        {
            newAmount *= -1;
        }

        currentPrice = MathF.Round(currentPrice + newAmount, 2);
        pricingLabel.Text = "$" + currentPrice.ToString("F2");
    }

    /// <summary>
    /// Same negate-then-add rule as UpdatePrice: 4 units with (1, true) leaves 3.
    /// </summary>
    public void UpdateProductQuantity(int newAmount, bool isSubstracting = false)
    {
        if (isSubstracting)
        {
            newAmount *= -1;
        }
        currentStock += newAmount;
        stockLabel.Text = currentStock.ToString();
    }

    public void AskEndSell()
    {
        // An empty cart opens nothing.
        if (listingMenu.GetChildCount() == 0) { return; }
        // Default float formatting here, unlike pricingLabel's "F2", so 3.5 shows as "$3.5".
        endSellWindow.totalMoney.Text = "$" + currentPrice.ToString();
        endSellWindow.totalItems.Text = currentStock.ToString();
        // The payment method is reset to the first tab on every open.
        endSellWindow.paymentMethod.CurrentTab = 0;
        endSellWindow.Popup();
    }
}
