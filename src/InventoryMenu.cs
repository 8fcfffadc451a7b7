/*
 * Drives an inventory screen with four areas: a plain and an admin product list, an add-stock tab,
 * an adjust-stock tab, and a paged list of stock movements. Product rows come from GlobalManager
 * as string arrays read by position, so every index used here must match that row layout. The add
 * and adjust tabs follow the same order: a search fills the form and stores the current stock and
 * cost in private fields, the spin-box handlers recompute derived values from those fields, and
 * confirming writes a movement record and then the product update before resetting the tab. The
 * movements list fetches records ten at a time and counts how many it shows.
 */
using Godot;
using System;

public partial class InventoryMenu : MarginContainer
{
    /// <summary>
    /// Stock and cost captured when the add tab's search finds a product; AddInventoryGetNewCost
    /// and AddInventory use them as the baseline, and CancelAddInventory zeroes them.
    /// </summary>
    private float currentInventoryCost;
    private int currentInventoryStock;
    /// <summary>
    /// Baseline captured by SearchProductInventoryAdjust for the adjust tab, kept apart from the
    /// add tab's pair.
    /// </summary>
    private float currentAdjustCost;
    private int currentAdjustStock;

    [ExportCategory("List")]
    [Export] private Node inventoryListMenu;
    /// <summary>
    /// Instantiated once per listed product; the scene root must be a ListInventory node or the
    /// cast in ListInventory throws.
    /// </summary>
    [Export] public PackedScene inventoryListing = GD.Load<PackedScene>("res://Prefabs/List/ListInventory.tscn");
    [ExportCategory("List Advanced")]
    [Export] private Node inventoryListAdvancedMenu;
    /// <summary>
    /// Instantiated per row in ListInventoryAdvanced; its root must be a ListInventoryAdvanced node
    /// for the cast there to succeed.
    /// </summary>
    [Export] public PackedScene inventoryAdvancedListing = GD.Load<PackedScene>("res://Prefabs/List/ListInventoryAdmin.tscn");
    [Export] private Label totalInventoryCost;
    [Export] private Label totalInventoryQuantity;
    [ExportCategory("Add")]
    [Export] private TabContainer addInventoryMenu;
    [Export] private LineEdit addInventorySearchInput;
    [Export] private SpinBox addInvID;
    [Export] private LineEdit addInvName;
    [Export] private SpinBox addInvStock;
    [Export] private SpinBox addInvInput;
    [Export] private SpinBox addInvCost;
    [Export] private SpinBox addInvCostAdjusted;
    [Export] private SpinBox addInvSell;
    [Export] private TextureRect addProductPicture;
    [ExportCategory("Adjust")]
    [Export] private TabContainer adjustInventoryMenu;
    [Export] private LineEdit adjustInventorySearchInput;
    [Export] private SpinBox adjustInvID;
    [Export] private LineEdit adjustInvName;
    [Export] private SpinBox adjustInvStock;
    [Export] private SpinBox adjustInvInput;
    [Export] private SpinBox adjustInvNewStock;
    [Export] private SpinBox adjustInvCost;
    [Export] private SpinBox adjustInvCostAdjusted;
    [Export] private SpinBox adjustInvSell;
    [Export] private LineEdit adjustInvNotes;
    [Export] private TextureRect adjustProductPicture;
    [ExportCategory("Movements")]
    [Export] private Node inventoryMovementsMenu;
    /// <summary>
    /// Not exported, so this loaded path is the one always used for movement rows.
    /// </summary>
    public PackedScene inventoryMovementsListing = GD.Load<PackedScene>("res://Prefabs/List/ListInventoryMovements.tscn");
    /// <summary>
    /// Number of movement rows currently shown; AddInventoryMovements uses it as the offset of the
    /// next batch.
    /// </summary>
    private int inventoryMovementsCounter = 0;

    #region Main
    [Export] private MainProgram mainProgram;
    #endregion

    //LIST INVENTORY

    //List the inventory to common user
    public void ListInventory()
    {
        // Old rows are queued for deletion, not removed at once, so they remain children until the
        // frame ends while the new rows are added.
        string[][] products = GlobalManager.GetAllProducts();

        foreach (Node node in inventoryListMenu.GetChildren())
        {
            node.QueueFree();
        }
        foreach (string[] product in products)
        {
            // Only rows whose field 5 is "0" are listed; the listing receives fields 0, 1, 3 and
            // 6.
            if (product[5] == "0")
            {
                var instance = (ListInventory)inventoryListing.Instantiate();
                inventoryListMenu.AddChild(instance);
                GD.Print(product);
                instance.GetData(product[0], product[1], product[3], product[6]);
            }
        }
    }

    //List inventory with advanced datas to admins
    public void ListInventoryAdvanced()
    {
        // Totals cover only the rows that pass the same field 5 filter as the plain list.
        float totalCost = 0;
        int totalQuantity = 0;

        string[][] products = GlobalManager.GetAllProducts();

        foreach (Node node in inventoryListAdvancedMenu.GetChildren())
        {
            node.QueueFree();
        }
        foreach (string[] product in products)
        {
            if (product[5] == "0")
            {
                var instance = (ListInventoryAdvanced)inventoryAdvancedListing.Instantiate();
                inventoryListAdvancedMenu.AddChild(instance);
                instance.GetData(product[0], product[1], product[2], product[3], product[6]);

                // Field 2 times field 6 per listed row, summed: rows 2.50 x 4 and 1.25 x 8 give a
                // cost of 20 and a quantity of 12. A non-numeric field makes Parse throw and
                // leaves both labels unchanged.
                float cost = float.Parse(product[2]) * float.Parse(product[6]);
                totalCost = totalCost + cost;
                totalQuantity = totalQuantity + int.Parse(product[6]);
            }
        }
        // Rounded to two places and then printed with the default ToString, so 20 shows as "$20"
        // with no forced decimals.
        totalInventoryCost.Text = "$" + MathF.Round(totalCost, 2).ToString();
        totalInventoryQuantity.Text = totalQuantity.ToString();
    }


    //INVENTORY CURRENT STOCK

    //Search product in inventory to add
    public void SearchProductInventoryAdd()
    {
        // The same search text is used for the existence check, the row lookup and the image
        // lookup.
        if (GlobalManager.DoesProductExist(addInventorySearchInput.Text))
        {
            string[] product = GlobalManager.GetProduct(addInventorySearchInput.Text);
            addInvID.Value = long.Parse(product[0]);
            addInvName.Text = product[1];
            // SetValueNoSignal fills these boxes without emitting value_changed, and the same
            // parsed numbers become the baseline that the cost handler averages against.
            addInvStock.SetValueNoSignal(int.Parse(product[5]));
            currentInventoryStock = int.Parse(product[5]);
            addInvCost.SetValueNoSignal(float.Parse(product[2]));
            currentInventoryCost = float.Parse(product[2]);
            // Assigning Value instead of the no-signal setter emits value_changed, so any handler
            // connected to these boxes runs here.
            addInvCostAdjusted.Value = addInvCost.Value;
            addInvSell.Value = float.Parse(product[3]);
            // Tab 1 shows the filled form; tab 0 is the search view that confirming and cancelling
            // return to.
            addInventoryMenu.CurrentTab = 1;

            // Field 7 must parse as a boolean; it picks between the stored product image and the
            // default picture.
            if (bool.Parse(product[7]))
            {
                addProductPicture.Texture = GlobalManager.GetProductImage(addInventorySearchInput.Text);
            }
            else
            {
                addProductPicture.Texture = mainProgram.productDefaultPicture;
            }
        }
        else
        {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_2", "ERR_DESC_2");
        }
    }

    //Add inventory
    public void AddInventory()
    {
        // The ID box holds a double, so a whole-number ID such as 12 becomes the key "12" for the
        // lookup.
        string[] product = GlobalManager.GetProduct(addInvID.Value.ToString());
        // The movement is recorded before the product update, using field 5 of the re-fetched row
        // and the amount entered.
        GlobalManager.RegisterInventoryMovement(product[0], product[5], addInvInput.Value.ToString(), "Entrada de inventario");
        // New stock is the captured baseline plus the entered amount, e.g. 10 + 5 = 15, and the
        // cost written is the averaged value from the adjusted-cost box.
        GlobalManager.UpdateProductToDataBase(product[0], product[0], product[1], addInvCostAdjusted.Value.ToString(), addInvSell.Value.ToString(), false,
                    (currentInventoryStock + (int)addInvInput.Value).ToString(), product[6], null, "0", false, "0", "", "", false, "0", "0", "0.0");
        addInventoryMenu.CurrentTab = 0;
        CancelAddInventory();
        mainProgram.eventWindow.ShowMessage("MSG_TITLE_7", "MSG_DESC_7");
    }

    public void CancelAddInventory()
    {
        // Resets the baseline first, then returns to the search tab and clears the search text and
        // the form.
        currentInventoryCost = 0;
        currentInventoryStock = 0;
        addInventoryMenu.CurrentTab = 0;
        addInventorySearchInput.Text = "";
        InventoryAddClearFields();
    }

    public void InventoryAddClearFields()
    {
        // Boxes set through Value emit value_changed; the two cost boxes are cleared without
        // signals.
        addInvID.Value = 0;
        addInvName.Text = "";
        addInvStock.Value = 0;
        addInvInput.Value = 0;
        addInvCost.SetValueNoSignal(0);
        addInvCostAdjusted.SetValueNoSignal(0);
        addInvSell.Value = 0;
    }

    //Get new stock cost
    public void AddInventoryGetNewCost()
    {
        // Weighted average of old and incoming stock, rounded to two places: 10 units at 4.00 plus
        // 5 at 7.00 gives (40 + 35) / 15 = 5.00. With no input the cost box value is copied
        // unchanged.
        if (addInvInput.Value != 0)
        {
            addInvCostAdjusted.SetValueNoSignal
                (MathF.Round(
                    ((currentInventoryCost * currentInventoryStock) + (float)addInvCost.Value * (float)addInvInput.Value)
                    /
                    (currentInventoryStock + (int)addInvInput.Value)
                , 2));
        }
        else
        {
            addInvCostAdjusted.SetValueNoSignal(addInvCost.Value);
        }
    }


    //ADJUST INVENTORY

    //Search product in inventory to adjust
    public void SearchProductInventoryAdjust()
    {
        if (GlobalManager.DoesProductExist(adjustInventorySearchInput.Text))
        {
            string[] product = GlobalManager.GetProduct(adjustInventorySearchInput.Text);
            // Mirrors the add search, but fills the adjust tab and its own baseline fields.
            adjustInvID.Value = long.Parse(product[0]);
            adjustInvName.Text = product[1];
            adjustInvStock.SetValueNoSignal(int.Parse(product[5]));
            currentAdjustStock = int.Parse(product[5]);
            adjustInvCost.SetValueNoSignal(float.Parse(product[2]));
            currentAdjustCost = float.Parse(product[2]);
            adjustInvCostAdjusted.Value = adjustInvCost.Value;
            adjustInvSell.Value = float.Parse(product[3]);
            adjustInventoryMenu.CurrentTab = 1;

            if (bool.Parse(product[7]))
            {
                adjustProductPicture.Texture = GlobalManager.GetProductImage(adjustInventorySearchInput.Text);
            }
            else
            {
                adjustProductPicture.Texture = mainProgram.productDefaultPicture;
            }
        }
        else
        {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_2", "ERR_DESC_2");
        }
    }

    //Adjust inventory
    public void AdjustInventory()
    {
        // The notes text becomes the movement description, so an empty note stops before anything
        // is written.
        if (adjustInvNotes.Text == string.Empty)
        {
            mainProgram.eventWindow.ShowWarning("", "");
            return;
        }
        string[] product = GlobalManager.GetProduct(adjustInvID.Value.ToString());
        GlobalManager.RegisterInventoryMovement(product[0], product[5], adjustInvInput.Value.ToString(), adjustInvNotes.Text);

        // New stock uses the signed entered amount, so a negative input lowers it: 10 + (-4) = 6.
        GlobalManager.UpdateProductToDataBase(product[0], product[0], product[1], adjustInvCostAdjusted.Value.ToString(), adjustInvSell.Value.ToString(), false,
            (currentAdjustStock + (int)adjustInvInput.Value).ToString(), product[6], null, "0", false, "0", "", "", false, "0", "0", "0.0");
        adjustInventoryMenu.CurrentTab = 0;
        CancelAdjustInventory();
        mainProgram.eventWindow.ShowMessage("MSG_TITLE_7", "MSG_DESC_8");
    }

    public void CancelAdjustInventory()
    {
        // Same reset for the adjust tab, which keeps its own captured stock and cost apart from
        // the add tab's.
        currentAdjustCost = 0;
        currentAdjustStock = 0;
        adjustInventoryMenu.CurrentTab = 0;
        adjustInventorySearchInput.Text = "";
        InventoryAdjustClearFields();
    }

    public void InventoryAdjustClearFields()
    {
        // Mixes Value assignments, which emit value_changed, with no-signal writes for the input,
        // new-stock and cost boxes.
        adjustInvID.Value = 0;
        adjustInvName.Text = "";
        adjustInvStock.Value = 0;
        adjustInvInput.SetValueNoSignal(0);
        adjustInvNewStock.SetValueNoSignal(0);
        adjustInvCost.SetValueNoSignal(0);
        adjustInvCostAdjusted.Value = 0;
        adjustInvSell.Value = 0;
    }

    //Get new stock
    public void AdjustInventoryGetNewStock()
    {
        // Recomputes the target stock from the signed adjustment, clamped at zero: stock 3 with an
        // input of -5 shows 0.
        int total = (int)adjustInvInput.Value + (int)adjustInvStock.Value;
        if (total < 0)
            adjustInvNewStock.SetValueNoSignal(0);
        else
            adjustInvNewStock.SetValueNoSignal(total);
    }

    //Get new stock adjustments
    public void AdjustInventoryGetAdjustments()
    {
        // Inverse of AdjustInventoryGetNewStock: a target of 6 from a stock of 10 sets the
        // adjustment to -4, written without emitting value_changed so no handler reacts to this
        // update.
        adjustInvInput.SetValueNoSignal(adjustInvNewStock.Value - adjustInvStock.Value);
    }

    //Get new stock cost
    public void AdjustInventoryGetNewCost()
    {
        if (adjustInvInput.Value != 0 && currentAdjustStock + adjustInvInput.Value != 0)
        {
            // Same weighted average, but here the input can be negative. For example, 10 units at
            // 5.00 with -4 entered at 5.00 gives (50 - 20) / 6 = 5.00. A zero input, or one that
            // empties the stock, keeps the entered cost.
            adjustInvCostAdjusted.SetValueNoSignal
                (MathF.Round(
                    ((currentAdjustCost * currentAdjustStock) + (float)adjustInvCost.Value * (float)adjustInvInput.Value)
                    /
                    (currentAdjustStock + (float)adjustInvInput.Value)
                , 2));
        }
        else
        {
            adjustInvCostAdjusted.SetValueNoSignal(adjustInvCost.Value);
        }
    }

    //INVENTORY MOVEMENTS

    public void ListInventoryMovements()
    {
        // First page is ten records from offset 0, and the counter restarts so the next page
        // continues after what this call shows.
        string[][] inventoryMovements = GlobalManager.GetInventoryMovementsBatch(10, 0);

        inventoryMovementsCounter = 0;
        var children = inventoryMovementsMenu.GetChildren();
        Node loadMore = null;

        // Every child except the one named LoadMore is queued for deletion; that node is kept and
        // reused below the rows.
        foreach (Node node in children)
        {
            if (node.Name != "LoadMore")
                node.QueueFree();
            else
                loadMore = node;
        }
        foreach (string[] inventoryMovement in inventoryMovements)
        {
            var instance = (ListInventoryMovements)inventoryMovementsListing.Instantiate();
            inventoryMovementsMenu.AddChild(instance);
            instance.GetData(inventoryMovement[0], inventoryMovement[1],
                inventoryMovement[2], inventoryMovement[3], inventoryMovement[4], inventoryMovement[5], inventoryMovement[6]);
            inventoryMovementsCounter++;
            // After each row is added, LoadMore is moved to the last position so it stays below
            // the rows.
            inventoryMovementsMenu.MoveChild(loadMore, inventoryMovementsMenu.GetChildCount());
        }
    }

    public void AddInventoryMovements()
    {
        // The offset equals the rows already shown, so with 10 shown the next request starts at
        // record 10.
        int offset = inventoryMovementsCounter;
        string[][] inventoryMovements = GlobalManager.GetInventoryMovementsBatch(10, offset);

        var children = inventoryMovementsMenu.GetChildren();
        Node loadMore = null;

        // Nothing is removed here; existing rows stay and only the LoadMore node is located.
        foreach (Node node in children)
        {
            if (node.Name == "LoadMore")
            {
                loadMore = node;
            }
        }
        foreach (string[] inventoryMovement in inventoryMovements)
        {
            var instance = (ListInventoryMovements)inventoryMovementsListing.Instantiate();
            inventoryMovementsMenu.AddChild(instance);
            instance.GetData(inventoryMovement[0], inventoryMovement[1],
                inventoryMovement[2], inventoryMovement[3], inventoryMovement[4], inventoryMovement[5], inventoryMovement[6]);
            // Each appended row advances the counter, so repeated calls keep paging forward.
            inventoryMovementsCounter++;
            inventoryMovementsMenu.MoveChild(loadMore, inventoryMovementsMenu.GetChildCount());
        }

    }
}
