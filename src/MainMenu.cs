/*
 * Switches the visible pages of a set of nested tab containers in response to UI actions. Most
 * admin pages are gated on GlobalManager.loggedUserIsAdmin, and a non-admin gets an error popup
 * instead. On startup it opens either the checkout tab or, when GlobalManager.useOnlyInventory is
 * set, a trimmed inventory-only layout. It also sends a product picked in the search window back
 * into the input that opened it, and jumps from a movement entry to the matching edit form. Tab
 * indices are hard-coded, so they must match the child order of each container in the scene.
 */
using Godot;

public partial class MainMenu : Node
{
    [Export] private MainProgram programManager;
    [Export] private TabContainer globalMenu;

    [Export] private TabContainer productsSectionMenu;
    [Export] private TabContainer productsMenu;
    [Export] private ProductsMenu productsManager;
    [Export] private TabContainer promosMenu;
    [Export] private TabContainer departmentsMenu;
    [Export] private DepartmentsMenu departmentsManager;
    [Export] private TabContainer providersMenu;
    [Export] private ProvidersMenu providersManager;
    [Export] private TabContainer inventoryMenu;
    [Export] private TabContainer reportsMenu;
    [Export] private TabContainer configMenu;

    [Export] private Node buttonLists;
    [Export] private Button checkoutButton;
    [Export] private Button reportsButton;
    [Export] private Button inventoryButton;

    [Export] private SearchProductWindow productSearchWindow;
    [Export] private PopUpWindowManager errorWindow;

    /// <summary>
    /// Chooses where ProductSelected writes the picked id: true writes the LineEdit's text, false
    /// sets the SpinBox value. Other code sets these public fields before ProductSelected is
    /// called.
    /// </summary>
    public bool searchWindowUsingLineEdit = true;
    [Export] public LineEdit searchWindowLineInput;
    [Export] public SpinBox searchWindowSpinBoxInput;
    [Export] public Button currentSearchButton;
    /// <summary>
    /// When true, ProductSelected presses currentSearchButton after filling the input, so the
    /// search runs without a separate click.
    /// </summary>
    public bool needsSearchButton = false;
    /// <summary>
    /// The id that ProductSelected copies into the chosen input. It must be set before that call.
    /// </summary>
    public long currentProductID;

    public override void _Ready()
    {
        // Inventory-only mode hides the checkout and reports buttons and opens the inventory page
        // instead of checkout.
        if(GlobalManager.useOnlyInventory)
        {
            checkoutButton.Visible = false;
            reportsButton.Visible = false;
            SelectInventoryMenu();
            // Reorders buttonLists so the inventory button becomes its second child.
            buttonLists.MoveChild(inventoryButton, 1);
            InventorySelectListing();
            // Overrides the tab 0 set just above, so inventory tab 5 is the one left showing. That
            // tab has no selector method in this class.
            inventoryMenu.CurrentTab = 5;
        }
        else
        {
            SelectCheckOutMenu();
        }
    }

    //Global Menu Section
    public override void _Notification(int what)
    {
        // Closing the window runs the same path as the logout button.
        if (what == NotificationWMCloseRequest)
        {
            LogOut();
        }
    }
    /// <summary>
    /// globalMenu indices used here are 0 checkout, 1 products, 3 providers, 4 inventory, 5 reports
    /// and 6 config. No method selects index 2.
    /// </summary>
    public void SelectCheckOutMenu()
    {
        globalMenu.CurrentTab = 0;
    }
    /// <summary>
    /// Admin gate pattern used throughout: admins switch tabs, anyone else stays put and sees
    /// NoAdminError.
    /// </summary>
    public void SelectProductsMenu()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            globalMenu.CurrentTab = 1;
        }
        else
        {
            NoAdminError();
        }
    }
    public void SelectProvidersMenu()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            globalMenu.CurrentTab = 3;
        }
        else
        {
            NoAdminError();
        }
    }
    /// <summary>
    /// Inventory and config are open to every user at this level. Their individual sub-tabs do the
    /// gating instead.
    /// </summary>
    public void SelectInventoryMenu()
    {
        globalMenu.CurrentTab = 4;
    }
    public void SelectReportsMenu()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            globalMenu.CurrentTab = 5;
        }
        else
        {
            NoAdminError();
        }
    }
    public void SelectConfigMenu()
    {
        globalMenu.CurrentTab = 6;
    }
    /// <summary>
    /// Replaces the whole current scene with the login scene, which frees this menu along with it.
    /// </summary>
    public void LogOut()
    {
        GetTree().ChangeSceneToFile("res://Assets/Scenes/Login.tscn");
    }

    //Products
    public void ProductsSelectNew()
    {
        productsMenu.CurrentTab = 0;
    }
    public void ProductsSelectModify()
    {
        productsMenu.CurrentTab = 1;
    }
    public void ProductsSelectDelete()
    {
        productsMenu.CurrentTab = 2;
    }
    public void ProductsSelectList()
    {
        productsMenu.CurrentTab = 3;
    }

    //Promos
    public void PromosSelectNew()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            promosMenu.CurrentTab = 0;
        }
        else
        {
            NoAdminError();
        }
    }
    public void PromosSelectModify()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            promosMenu.CurrentTab = 1;
        }
        else
        {
            NoAdminError();
        }
    }
    public void PromosSelectDelete()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            promosMenu.CurrentTab = 2;
        }
        else
        {
            NoAdminError();
        }
    }
    public void PromosSelectList()
    {
        promosMenu.CurrentTab = 3;
    }

    //Providers
    public void ProvidersSelectNew()
    {
        providersMenu.CurrentTab = 0;
    }
    public void ProvidersSelectModify()
    {
        providersMenu.CurrentTab = 1;
    }
    public void ProvidersSelectDelete()
    {
        providersMenu.CurrentTab = 2;
    }
    public void ProvidersSelectList()
    {
        providersMenu.CurrentTab = 3;
    }

    //Inventory
    public void InventorySelectListing()
    {
        // Listing (tab 0) is the only inventory sub-tab a non-admin can open.
        inventoryMenu.CurrentTab = 0;
    }
    public void InventorySelectListingAdvanced()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            inventoryMenu.CurrentTab = 1;
        }
        else
        {
            NoAdminError();
        }
    }
    public void InventorySelectAdd()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            inventoryMenu.CurrentTab = 2;
        }
        else
        {
            NoAdminError();
        }
    }
    public void InventorySelectAdjust()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            inventoryMenu.CurrentTab = 3;
        }
        else
        {
            NoAdminError();
        }
    }
    public void InventorySelectMovements()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            inventoryMenu.CurrentTab = 4;
        }
        else
        {
            NoAdminError();
        }
    }

    //Config
    public void ConfigSelectAccount()
    {
        // Account (tab 0) is the only config sub-tab a non-admin can open.
        configMenu.CurrentTab = 0;
    }
    public void ConfigSelectGeneral()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            configMenu.CurrentTab = 1;
        }
        else
        {
            NoAdminError();
        }
    }
    public void ConfigSelectUsers()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            configMenu.CurrentTab = 2;
        }
        else
        {
            NoAdminError();
        }
    }
    public void ConfigSelectNotifications()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            configMenu.CurrentTab = 3;
        }
        else
        {
            NoAdminError();
        }
    }
    public void ConfigSelectUpdates()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            configMenu.CurrentTab = 4;
        }
        else
        {
            NoAdminError();
        }
    }
    public void ConfigSelectActivation()
    {
        if (GlobalManager.loggedUserIsAdmin)
        {
            configMenu.CurrentTab = 5;
        }
        else
        {
            NoAdminError();
        }
    }

    //Errors
    private void NoAdminError()
    {
        // Passes two fixed key strings to the shared popup rather than literal message text.
        errorWindow.ShowError("ERR_TITLE_9","ERR_DESC_14");
    }

    //searchProduct Window Actions
    public void ProductSelected()
    {
        // Writes the id into whichever control opened the search window. For example, id 42
        // becomes the text "42" in the LineEdit, or the value 42 in the SpinBox.
        if (searchWindowUsingLineEdit)
        {
            searchWindowLineInput.Text = currentProductID.ToString();
        }
        else
        {
            searchWindowSpinBoxInput.Value = currentProductID;
        }

        if (needsSearchButton)
        {
            // Emitting "pressed" runs every handler connected to the button, just as a click
            // would.
            currentSearchButton.EmitSignal("pressed");
        }
    }

    //Movements Right mouse click
    public void EditCurrentItem(long itemID, short itemType)
    {
        // Non-admins are ignored silently here: unlike the other gated methods, this shows no
        // error popup.
        if (GlobalManager.loggedUserIsAdmin)
        {
            // 1 opens the provider form and 2 the department form. Any other value, such as 0 or
            // 3, falls to the product form.
            switch (itemType)
            {
                //Provider
                case 1:
                    // Each case sets the outer tab first and then the inner tabs, so the edit form
                    // is visible.
                    globalMenu.CurrentTab = 3;
                    providersMenu.CurrentTab = 1;
                    // The id is written into the manager's search input before its search method
                    // is called.
                    providersManager.updateProviderSearchInput.Text = itemID.ToString();
                    providersManager.SearchProviderModify();
                    break;
                //Department
                case 2:
                    globalMenu.CurrentTab = 1;
                    departmentsMenu.CurrentTab = 1;
                    // Departments live on tab 1 of productsSectionMenu, inside global tab 1, so
                    // all three containers must be switched.
                    productsSectionMenu.CurrentTab = 1;
                    departmentsManager.editSearchInput.Text = itemID.ToString();
                    departmentsManager.SearchModify();
                    break;
                //Default == Product
                default:
                    globalMenu.CurrentTab = 1;
                    productsMenu.CurrentTab = 1;
                    // Section tab 0 is the products side, the counterpart of the departments tab
                    // set in the case above.
                    productsSectionMenu.CurrentTab = 0;
                    productsManager.updateProductSearchInput.Text = itemID.ToString();
                    productsManager.SearchProductModify();
                    break;
            }
        }
    }
}
