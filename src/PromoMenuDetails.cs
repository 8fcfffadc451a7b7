/*
 * Edits one promotion record held as an 11-slot string array, using a Godot panel with shared
 * header controls and five per-type control groups. ReadPromoDetails fetches a record through
 * GlobalManager, fills the header and selects the promoSelector tab whose index equals the
 * promotion type (0–4 for "Type 1"–"Type 5"). It fills only that tab's controls. GetPromoDetails
 * reads the current tab's controls back into the same slot order. SetPromoCategory and
 * SetDiscountType relabel, lock or reformat controls when a category or discount type changes.
 * UpdateProductName and UpdateGiftProductName look up names by ID, and ClearFields resets
 * everything to a blank record.
 */
using Godot;
using System;

public partial class PromoMenuDetails : VBoxContainer
{
    [ExportCategory("Misc")]
    [Export] public ReadPermissions readPermissions;
    /// <summary>
    /// Its CurrentTab is the active promotion type index. GetPromoDetails and UpdateProductName
    /// choose which control group to read by this tab, not by promoType.Selected.
    /// </summary>
    [Export] public TabContainer    promoSelector;

    [ExportCategory("Promotion Fields")]
    [ExportGroup("Global Promos")]
    [Export] public SpinBox     promoID;
    /// <summary>
    /// Selected index is written to slot 1 of the record, and ReadPromoDetails also uses it as the
    /// tab index.
    /// </summary>
    [Export] public OptionButton    promoType;
    [Export] public LineEdit        promoName;
    [Export] public CheckBox        promoActive;

    [ExportGroup("Promo Specific")]
    [ExportSubgroup("Buy X get Y (Type 1)")]
    [Export] public OptionButton    pm1CategorySelector;
    [Export] public Label           pm1ProductIDLabel;
    [Export] public SpinBox         pm1ProductID;
    [Export] public Label           pm1ProductNameLabel;
    [Export] public LineEdit        pm1ProductName;
    [Export] public SpinBox         pm1BuyX;
    [Export] public SpinBox         pm1GetX;

    [ExportSubgroup("Buy X For Y (Type 2)")]
    [Export] public OptionButton    pm2CategorySelector;
    [Export] public Label           pm2ProductIDLabel;
    [Export] public SpinBox         pm2ProductID;
    [Export] public Label           pm2ProductNameLabel;
    [Export] public LineEdit        pm2ProductName;
    [Export] public SpinBox         pm2BuyX;
    [Export] public SpinBox         pm2ForX;

    [ExportSubgroup("Fixed Discount (Type 3)")]
    [Export] public OptionButton    pm3CategorySelector;
    [Export] public Label           pm3ProductIDLabel;
    [Export] public SpinBox         pm3ProductID;
    [Export] public Label           pm3ProductNameLabel;
    [Export] public LineEdit        pm3ProductName;
    [Export] public OptionButton    pm3DiscountType;
    [Export] public SpinBox         pm3DiscountAmount;

    [ExportSubgroup("Buy X of P1, Get Y of P2 (Type 4)")]
    [Export] public OptionButton    pm4CategorySelector;
    [Export] public Label           pm4ProductIDLabel;
    [Export] public SpinBox         pm4ProductID;
    [Export] public Label           pm4ProductNameLabel;
    [Export] public LineEdit        pm4ProductName;
    [Export] public SpinBox         pm4BuyAmount;
    [Export] public SpinBox         pm4GiftID;
    [Export] public LineEdit        pm4GiftName;
    [Export] public SpinBox         pm4GiftAmount;

    [ExportSubgroup("Buy $X, Get discount (Type 5)")]
    [Export] public OptionButton    pm5CategorySelector;
    [Export] public Label           pm5ProductIDLabel;
    [Export] public SpinBox         pm5ProductID;
    [Export] public Label           pm5ProductNameLabel;
    [Export] public LineEdit        pm5ProductName;
    [Export] public SpinBox         pm5BuyAmount;
    [Export] public OptionButton    pm5DiscountType;
    [Export] public SpinBox         pm5DiscountAmount;

    public enum ReadPermissions
    {
        CreatePromotion,
        UpdatePromotion,
        ReadOnlyPromotion
    }

    /// <summary>
    /// In update mode the type selector is locked, so an existing promotion keeps its type; the
    /// tooltip is a translation key. The other modes do nothing here, so a selector disabled
    /// earlier is not re-enabled.
    /// </summary>
    public void SetPromoPermitions()
    {
        if (readPermissions == ReadPermissions.UpdatePromotion)
        {
            promoType.Disabled = true;
            promoType.TooltipText = "PRM_MODIFY_DISC";
        }
    }

    /// <summary>
    /// Returns every control to tab 0, zero values and empty text. Labels and placeholders are left
    /// as SetPromoCategory last set them.
    /// </summary>
    public void ClearFields()
    {
        promoSelector.CurrentTab = 0;

        promoID.Value       = 0;
        promoType.Selected  = 0;
        promoName.Text      = string.Empty;
        promoActive.ButtonPressed = false;

        pm1CategorySelector.Selected    = 0;
        pm1ProductID.Value              = 0;
        pm1ProductName.Text             = string.Empty;
        pm1BuyX.Value                   = 0;
        pm1GetX.Value                   = 0;

        pm2CategorySelector.Selected    = 0;
        pm2ProductID.Value              = 0;
        pm2ProductName.Text             = string.Empty;
        pm2BuyX.Value                   = 0;
        pm2ForX.Value                   = 0;

        pm3CategorySelector.Selected    = 0;
        pm3ProductID.Value              = 0;
        // Restored because category 2 in SetPromoCategory locks this ID box.
        pm3ProductID.Editable           = true;
        pm3ProductName.Text             = string.Empty;
        pm3DiscountType.Selected        = 0;
        pm3DiscountAmount.Value         = 0;
        // "$" prefix with no suffix matches discount type 0, undoing a "%" format SetDiscountType
        // may have applied.
        pm3DiscountAmount.Prefix        = "$";
        pm3DiscountAmount.Suffix        = "";

        pm4CategorySelector.Selected    = 0;
        pm4ProductID.Value              = 0;
        pm4ProductName.Text             = string.Empty;
        pm4BuyAmount.Value              = 0;
        pm4GiftID.Value                 = 0;
        pm4GiftName.Text                = string.Empty;
        pm4GiftAmount.Value             = 0;

        pm5CategorySelector.Selected    = 0;
        pm5ProductID.Value              = 0;
        pm5ProductID.Editable           = true;
        pm5ProductName.Text             = string.Empty;
        pm5BuyAmount.Value              = 0;
        pm5DiscountType.Selected        = 0;
        pm5DiscountAmount.Value         = 0;
        pm5DiscountAmount.Prefix        = "$";
        pm5DiscountAmount.Suffix        = "";
    }

    /// <summary>
    /// Record slots: 0 id, 1 type, 2 name, 3 active flag, 4 product or department id, 5 buyX, 6
    /// getX, 7 buyFrom category, 8 discount type, 9 discount amount, 10 gift id. A non-numeric slot
    /// makes Parse throw, and an array shorter than 11 throws on indexing. Tabs other than the
    /// record's type keep whatever they held before. Name fields are not filled here.
    /// </summary>
    public void ReadPromoDetails(string newPromoID)
    {
        string          tempPromoName;
        bool            tempPromoActive = false;

        string[] data = GlobalManager.GetPromo(newPromoID);

        // The ID comes from the argument; data[0] is never read.
        long    tempPromoID = Int64.Parse(newPromoID);
        int     tempPromoType = Int32.Parse(data[1]);
        tempPromoName = data[2];

        // Only the exact string "1" marks the promotion active; any other value leaves it false.
        if (data[3] == "1")
        {
            tempPromoActive = true;
        }
        
        long    tempProductID = Int64.Parse(data[4]);
        // float.Parse without a culture argument uses the current culture, matching the
        // culture-dependent formatting GetPromoDetails uses when saving.
        float   tempBuyX = float.Parse(data[5]);
        float   tempGetX = float.Parse(data[6]);

        int     tempBuyFrom = Int32.Parse(data[7]);
        int     tempDiscountType = Int32.Parse(data[8]);
        float   tempDiscountAmount = float.Parse(data[9]);

        long    tempGiftID = Int64.Parse(data[10]);

        promoID.Value       = tempPromoID;
        // One index drives both controls. For example, a stored type "2" selects the third option
        // and shows the Fixed Discount (Type 3) tab.
        promoType.Selected  = tempPromoType;
        promoName.Text      = tempPromoName;
        promoActive.ButtonPressed = tempPromoActive;

        // Actual promo fields
        promoSelector.CurrentTab = tempPromoType;

        // A type outside 0–4 still sets the header and tab but fills no type-specific field.
        switch (tempPromoType)
        {
            case 0:
                pm1CategorySelector.Selected    = tempBuyFrom;
                pm1ProductID.Value              = tempProductID;
                pm1BuyX.Value                   = tempBuyX;
                pm1GetX.Value                   = tempGetX;
                break;
            
            case 1:
                pm2CategorySelector.Selected    = tempBuyFrom;
                pm2ProductID.Value              = tempProductID;
                pm2BuyX.Value                   = tempBuyX;
                pm2ForX.Value                   = tempGetX;
                break;
            
            case 2:
                pm3CategorySelector.Selected    = tempBuyFrom;
                pm3ProductID.Value              = tempProductID;
                pm3DiscountType.Selected        = tempDiscountType;
                pm3DiscountAmount.Value         = tempDiscountAmount;
                break;
            
            case 3:
                pm4CategorySelector.Selected    = tempBuyFrom;
                pm4ProductID.Value              = tempProductID;
                // Type index 3 reuses the generic slots: buyX holds the amount to buy and getX
                // holds the gift amount, with the gift product in slot 10.
                pm4BuyAmount.Value              = tempBuyX;
                pm4GiftID.Value                 = tempGiftID;
                pm4GiftAmount.Value             = tempGetX;
                break;

            case 4:
                pm5CategorySelector.Selected    = tempBuyFrom;
                pm5ProductID.Value              = tempProductID;
                pm5BuyAmount.Value              = tempBuyX;
                pm5DiscountType.Selected        = tempDiscountType;
                pm5DiscountAmount.Value         = tempDiscountAmount;
                break;
        }
    }

    /// <summary>
    /// Produces the array in the same slot order ReadPromoDetails parses, with "0" in every slot
    /// the active tab does not use. The type slot comes from promoType.Selected while the fields
    /// come from promoSelector.CurrentTab, so the two can disagree if only one of them was changed.
    /// </summary>
    public string[] GetPromoDetails()
    {
        // SpinBox.Value is a double; concatenation with "" formats whole numbers without decimals,
        // so ID 42 becomes "42".
        string promoID  = this.promoID.Value + "";

        string promoType = this.promoType.Selected + "";
        string promoName = this.promoName.Text;
        string promoActive = this.promoActive.ButtonPressed ? "1" : "0";

        //Define base strings that are used by a majority
        string productID   = "0";
        string buyX = "0";
        string getX = "0";

        string buyFrom = "0";
        string discountType = "0";
        string discountAmount = "0";

        string giftID = "0";

        // Only the visible tab's controls are read; values typed into other tabs are dropped.
        switch (this.promoSelector.CurrentTab)
        {
            case 0:
                buyFrom = pm1CategorySelector.Selected + "";
                productID = this.pm1ProductID.Value + "";
                buyX = pm1BuyX.Value + "";
                getX = pm1GetX.Value + "";
                break;
            
            case 1:
                buyFrom = pm2CategorySelector.Selected + "";
                productID = this.pm2ProductID.Value + "";
                buyX = pm2BuyX.Value + "";
                getX = pm2ForX.Value + "";
                break;

            case 2:
                buyFrom = pm3CategorySelector.Selected + "";
                productID = this.pm3ProductID.Value + "";
                discountType = pm3DiscountType.Selected + "";
                discountAmount = this.pm3DiscountAmount.Value + "";
                break;

            // Matches the read mapping: buy amount to slot 5, gift amount to slot 6, gift ID to
            // slot 10.
            case 3:
                buyFrom = pm4CategorySelector.Selected + "";
                productID = this.pm4ProductID.Value + "";
                buyX = this.pm4BuyAmount.Value + "";
                giftID = this.pm4GiftID.Value + "";
                getX = this.pm4GiftAmount.Value + "";
                break;

            case 4:
                buyFrom = pm5CategorySelector.Selected + "";
                productID = this.pm5ProductID.Value + "";
                buyX = pm5BuyAmount.Value + "";
                discountType = pm5DiscountType.Selected + "";
                discountAmount = this.pm5DiscountAmount.Value + "";
                break;
        }

        string[] data = {
            promoID,
            promoType,
            promoName,
            promoActive,
            productID,
            buyX,
            getX,
            buyFrom,
            discountType,
            discountAmount,
            giftID
        };

        return data;
    }

    /// <summary>
    /// promoType is the tab index; only indices 2 and 4 have a discount amount, and other indices
    /// change nothing. Discount type 1 shows the amount as a percentage, and any other value shows
    /// dollars. For example, (1, 2) displays pm3's 10 as "10%" and (0, 4) displays pm5's 10 as
    /// "$10". Only the display affixes change, not the value.
    /// </summary>
    public void SetDiscountType(int discountType, int promoType)
    {
        switch (promoType)
        {
            case 2:
                switch (discountType)
                {
                    // Prefix is cleared as well as the suffix set, so a percentage never shows a
                    // leftover "$".
                    case 1:
                        pm3DiscountAmount.Prefix = "";
                        pm3DiscountAmount.Suffix = "%";
                        break;
                    
                    default:
                        pm3DiscountAmount.Prefix = "$";
                        pm3DiscountAmount.Suffix = "";
                        break;
                }
                break;
        
            case 4:
                switch (discountType)
                {
                    case 1:
                        pm5DiscountAmount.Prefix = "";
                        pm5DiscountAmount.Suffix = "%";
                        break;
                    
                    default:
                        pm5DiscountAmount.Prefix = "$";
                        pm5DiscountAmount.Suffix = "";
                        break;
                }
                break;
        }

    }

    /// <summary>
    /// Adjusts one type group's ID and name controls to the chosen category. buyFrom 0 labels them
    /// for a product and 1 for a department, using translation keys. Category 2 exists only for
    /// indices 2 and 4. It locks the ID at 0 and empties the name, leaving the labels as they were.
    /// For indices 0, 1 and 3, any buyFrom other than 0 or 1 changes nothing.
    /// </summary>
    public void SetPromoCategory(int buyFrom, int promoType)
    {
        switch(promoType)
        {
            case 0:
                switch (buyFrom)
                {
                    case 0: //Buying products
                        pm1ProductIDLabel.Text          = "PRD_ID";
                        pm1ProductNameLabel.Text        = "PRD_NAME";
                        pm1ProductName.PlaceholderText  = "PLH_PRD";
                        break;
                    
                    case 1: //Buying from dept
                        pm1ProductIDLabel.Text          = "DPT_ID";
                        pm1ProductNameLabel.Text        = "DPT_NAME";
                        pm1ProductName.PlaceholderText  = "PLH_DPT";
                        break;
                }
                break;

            case 1:
                switch (buyFrom)
                {
                    case 0: //Buying products
                        pm2ProductIDLabel.Text          = "PRD_ID";
                        pm2ProductNameLabel.Text        = "PRD_NAME";
                        pm2ProductName.PlaceholderText  = "PLH_PRD";
                        break;
                    
                    case 1: //Buying from dept
                        pm2ProductIDLabel.Text          = "DPT_ID";
                        pm2ProductNameLabel.Text        = "DPT_NAME";
                        pm2ProductName.PlaceholderText  = "PLH_DPT";
                        break;
                }
                break;

            case 2:
                switch (buyFrom)
                {
                    case 0: //Buying products
                        pm3ProductIDLabel.Text          = "PRD_ID";
                        pm3ProductNameLabel.Text        = "PRD_NAME";
                        pm3ProductName.PlaceholderText  = "PLH_PRD";
                        // Editable is set back to true because category 2 may have locked this box
                        // earlier.
                        pm3ProductID.Editable           = true;
                        break;
                    
                    case 1: //Buying from dept
                        pm3ProductIDLabel.Text          = "DPT_ID";
                        pm3ProductNameLabel.Text        = "DPT_NAME";
                        pm3ProductName.PlaceholderText  = "PLH_DPT";
                        pm3ProductID.Editable           = true;
                        break;
                    
                    case 2:
                        // SetValueNoSignal zeroes the ID without emitting value_changed, so
                        // listeners on that signal do not run for this reset.
                        pm3ProductID.Editable           = false;
                        pm3ProductID.SetValueNoSignal(0);
                        pm3ProductName.Text             = "";
                        break;
                }
                break;

            case 3:
                switch (buyFrom)
                {
                    case 0: //Buying products
                        pm4ProductIDLabel.Text          = "PRD_ID";
                        pm4ProductNameLabel.Text        = "PRD_NAME";
                        pm4ProductName.PlaceholderText  = "PLH_PRD";
                        break;
                    
                    case 1: //Buying from dept
                        pm4ProductIDLabel.Text          = "DPT_ID";
                        pm4ProductNameLabel.Text        = "DPT_NAME";
                        pm4ProductName.PlaceholderText  = "PLH_DPT";
                        break;
                }
                break;

            case 4:
                switch (buyFrom)
                {
                    case 0: //Buying products
                        pm5ProductIDLabel.Text          = "PRD_ID";
                        pm5ProductNameLabel.Text        = "PRD_NAME";
                        pm5ProductName.PlaceholderText  = "PLH_PRD";
                        pm5ProductID.Editable           = true;
                        break;
                    
                    case 1: //Buying from dept
                        pm5ProductIDLabel.Text          = "DPT_ID";
                        pm5ProductNameLabel.Text        = "DPT_NAME";
                        pm5ProductName.PlaceholderText  = "PLH_DPT";
                        pm5ProductID.Editable           = true;
                        break;
                    
                    case 2:
                        pm5ProductID.Editable           = false;
                        pm5ProductID.SetValueNoSignal(0);
                        pm5ProductName.Text             = "";
                        break;
                }
                break;
        } 
    }

    /// <summary>
    /// Picks the active group by tab, then fills its name field from the entered ID. The lookup
    /// depends on that group's category: 0 searches products, 1 searches departments, each taking
    /// the name from slot 1 of the returned array. For category 2, or any other selection, the name
    /// is left untouched.
    /// </summary>
    public void UpdateProductName() 
    { 
        OptionButton categorySelect;
        SpinBox     productID;
        LineEdit    productName;

        switch (promoSelector.CurrentTab)
        {
            case 0:
                productName     = pm1ProductName;
                productID       = pm1ProductID;
                categorySelect  = pm1CategorySelector;
                break;
            
            case 1:
                productName     = pm2ProductName;
                productID       = pm2ProductID;
                categorySelect  = pm2CategorySelector;
                break;

            case 2:
                productName     = pm3ProductName;
                productID       = pm3ProductID;
                categorySelect  = pm3CategorySelector;
                break;

            case 3:
                productName     = pm4ProductName;
                productID       = pm4ProductID;
                categorySelect  = pm4CategorySelector;
                break;

            case 4:
                productName     = pm5ProductName;
                productID       = pm5ProductID;
                categorySelect  = pm5CategorySelector;
                break;

            // Any tab index outside 0–4 falls back to the first group, so the three locals are
            // always assigned.
            default:
                productName     = pm1ProductName;
                productID       = pm1ProductID;
                categorySelect  = pm1CategorySelector;
                break;
        }

        // If the user doesn't put a productID or if deletes it, doesn't query the productName and deletes 
        // the entry to make it impossible to save entries without a defined Product/Department Name
        if (productID.Value == 0)
        {
            // ID 0 means nothing is entered, so the name is emptied and no lookup is made.
            productName.Text = "";
            return;
        }

        switch (categorySelect.Selected)
        {
            case 0: //Buying products
                if (GlobalManager.DoesProductExist(productID.Value + ""))
                {
                    string[] data = GlobalManager.GetProduct(productID.Value + "");
                    
                    productName.Text = data[1];
                }
                else
                {
                    // When the ID is not found, the translated error text is shown in the name
                    // field itself, not in a separate label.
                    productName.Text = TranslationServer.Translate("ERR_TITLE_2");
                }
                break;
            
            case 1: //Buying from dept
                if (GlobalManager.DoesDepartmentExist(productID.Value + ""))
                {
                    string[] data = GlobalManager.GetDepartment(productID.Value + "");

                    productName.Text = data[1];
                }
                else
                {
                    productName.Text = TranslationServer.Translate("ERR_TITLE_12");
                }
                break;
        }

    }

    /// <summary>
    /// Same lookup pattern for the type-index-3 gift product. The gift is always looked up as a
    /// product regardless of pm4's category, and ID 0 empties the gift name without querying.
    /// </summary>
    public void UpdateGiftProductName()
    {
        if (pm4GiftID.Value == 0)
        {
            pm4GiftName.Text = "";
            return;
        }

        // Check if product exist
        if (GlobalManager.DoesProductExist(pm4GiftID.Value + ""))
        {
            string[] data = GlobalManager.GetProduct(pm4GiftID.Value + "");
            pm4GiftName.Text = data[1];
        }
        else
        {
            pm4GiftName.Text = TranslationServer.Translate("ERR_TITLE_2");
        }
    }
}
