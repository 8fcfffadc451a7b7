/*
 * Drives three promotion workflows: create, edit and delete. Each has its own PromoMenuDetails
 * form and the database access goes through GlobalManager. The edit and delete menus are
 * TabContainers where tab 0 is the search and tab 1 shows the found promotion. A form hands its
 * values over as an eleven-string array read by fixed index. UpdatePromo relies on SearchModify
 * having run first, because that is where editOriginalID is recorded.
 */
using Godot;

public partial class PromosMenu : MarginContainer
{
    #region Other
    [ExportCategory("New Promotion")]
    [Export] private PromoMenuDetails newPromoDetails;

    [ExportCategory("Edit Promotion")]
    private long editOriginalID;
    [Export] private TabContainer updateMenu;
    [Export] public LineEdit editSearchInput;
    [Export] private PromoMenuDetails updatePromoDetails;

    [ExportCategory("Edit Promotion")]
    [Export] private TabContainer deleteMenu;
    [Export] public LineEdit deleteSearchInput;
    [Export] private PromoMenuDetails deletePromoDetails;

    [ExportCategory("Misc")]
    [Export] private MainProgram mainProgram;
    #endregion

    public void RegisterPromo()
    {
        if (GlobalManager.isDemoMode == false)
        {
            // A duplicate ID or an ID of 0 ends the call with no message.
            if (GlobalManager.DoesPromoExist(newPromoDetails.promoID.Value.ToString()) == true || newPromoDetails.promoID.Value == 0) { return; }
            // Index order: 0 ID, 1 promo type, 2 name, 3 active flag, 4 target ID, 5 quantity
            // required, 6 get-for, 7 target type, 8 discount type, 9 discount value, 10 reward
            // target ID. The Parse calls below throw FormatException on text that is not numeric.
            string[] fields = newPromoDetails.GetPromoDetails();
            long promoID = long.Parse(fields[0]);
            short promoType = short.Parse(fields[1]);
            string? promoName = fields[2];
            bool isPromoActive = false;
            // Only the exact string "1" marks the promo active; any other text leaves it inactive.
            if (fields[3] == "1") { isPromoActive = true; }
            long targetID = long.Parse(fields[4]);
            int quantityRequired = int.Parse(fields[5]);
            int getFor = int.Parse(fields[6]);
            short targetType = short.Parse(fields[7]);
            short discountType = short.Parse(fields[8]);
            float discountValue = float.Parse(fields[9]);
            long rewardTargetID = long.Parse(fields[10]);

            // Target type 1 checks the target against departments; every other value checks it
            // against products.
            if (targetType == 1)
            {
                if (GlobalManager.DoesDepartmentExist(targetID.ToString()) == false || targetID == 0)
                {
                    mainProgram.eventWindow.ShowWarning("ERR_TITLE_12", "ERR_DESC_20");
                    return;
                }
            }
            else
            {
                if (GlobalManager.DoesProductExist(targetID.ToString()) == false || targetID == 0)
                {
                    mainProgram.eventWindow.ShowWarning("ERR_TITLE_2", "ERR_DESC_2");
                    return;
                }
            }

            // Check Valid Values
            switch (promoType)
            {
                case 0:
                    {   // Buy 1, Get 1
                        if (quantityRequired == 0) { mainProgram.eventWindow.ShowCritical("", ""); return; }
                        // The required quantity must be below the get-for amount, so a quantity of 5
                        // needs a get-for amount of at least 6.
                        if (quantityRequired >= getFor) { mainProgram.eventWindow.ShowCritical("", ""); return; }
                        break;
                    }
                case 1:
                    {   // Buy 1, Get 2
                        if (quantityRequired == 0) { mainProgram.eventWindow.ShowCritical("", ""); return; }
                        // Same rule as type 0: quantity 2 with get-for 3 passes, while 3 with 3 is
                        // rejected.
                        if (quantityRequired >= getFor) { mainProgram.eventWindow.ShowCritical("", ""); return; }
                        break;
                    }
                case 2:
                    {   // Price Reduction
                        // A discount of 0 or below is refused; this type does not look at quantity
                        // or get-for.
                        if (discountValue <= 0.00f) { mainProgram.eventWindow.ShowWarning("", ""); return; }
                        break;
                    }
                case 3:
                    {   // Free Item
                        if (GlobalManager.DoesProductExist(rewardTargetID.ToString()) == false || rewardTargetID == 0)
                        {
                            mainProgram.eventWindow.ShowWarning("ERR_TITLE_2", "ERR_DESC_2");
                            return;
                        }
                        // A free item needs a gift amount (getFor) above zero as well as an
                        // existing reward product.
                        if (getFor <= 0) { mainProgram.eventWindow.ShowCritical("", ""); return; }
                        break;
                    }
                case 4:
                    {   // Bundle Promo
                        if (quantityRequired <= 0) { mainProgram.eventWindow.ShowWarning("", ""); return; }
                        if (discountValue <= 0.00f) { mainProgram.eventWindow.ShowWarning("", ""); return; }
                        break;
                    }
                // Any promo type outside 0 to 4 is refused.
                default:
                    {
                        mainProgram.eventWindow.ShowWarning("", "");
                        return;
                    }
            }
            // Add Promo to Database
            GlobalManager.RegisterPromoToDataBase(fields[0], fields[1], fields[2], isPromoActive, fields[4], fields[5], fields[6], fields[7], fields[8], fields[9], fields[10]);

            // Reached only when every check for the chosen type has passed.
            mainProgram.eventWindow.ShowMessage("MSG_TITLE_2", "MSG_DESC_2");
            ClearNewPromo();
        }
    }

    public void ClearNewPromo()
    {
        newPromoDetails.ClearFields();
        // Prefills the next ID as the latest plus one, so a latest ID of 41 gives 42.
        newPromoDetails.promoID.Value = GlobalManager.GetLatestPromoID() + 1;
    }

    public void SearchModify()
    {
        if (GlobalManager.DoesPromoExist(editSearchInput.Text) == true)
        {
            string[] fields = GlobalManager.GetPromo(editSearchInput.Text);
            // Stores the ID parsed from the database record, not the typed search text.
            editOriginalID = long.Parse(fields[0]);
            // Tab 1 shows the loaded form once it has been filled.
            updatePromoDetails.ReadPromoDetails(editSearchInput.Text);
            updateMenu.CurrentTab = 1;
        }
        else
        {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_15", "ERR_DESC_22");
        }
    }

    public void UpdatePromo()
    {
        // If no search has succeeded, editOriginalID is still 0 and the existence check decides
        // whether anything is written.
        if (GlobalManager.isDemoMode == false && GlobalManager.DoesPromoExist(editOriginalID.ToString()) == true)
        {
            string[] fields = updatePromoDetails.GetPromoDetails();
            // A changed ID that is already in use ends the call silently, as registering does.
            if (editOriginalID != long.Parse(fields[0]) && GlobalManager.DoesPromoExist(fields[0]) == true) { return; }
            // The original ID goes first, so the record is found by its old key and can take the
            // new ID from fields[0]. The active flag is turned into a bool the same way as in
            // RegisterPromo.
            GlobalManager.UpdatePromoToDataBase(editOriginalID.ToString(), fields[0], fields[1], fields[2], fields[3] == "1", fields[4], fields[5], fields[6], fields[7], fields[8], fields[9], fields[10]);
            // Resets to the search tab and empties both the input and the form before the success
            // message shows.
            CancelUpdatePromo();
            mainProgram.eventWindow.ShowMessage("MSG_TITLE_2", "MSG_DESC_2");
        }
    }

    public void CancelUpdatePromo()
    {
        updateMenu.CurrentTab = 0;
        editSearchInput.Text = "";
        updatePromoDetails.ClearFields();
    }

    public void SearchDelete()
    {
        if (GlobalManager.DoesPromoExist(deleteSearchInput.Text) == true)
        {
            // Fills the form from the search text, and AskDelete later reads the ID back out of
            // that form.
            deletePromoDetails.ReadPromoDetails(deleteSearchInput.Text);
            deleteMenu.CurrentTab = 1;
        }
        else
        {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_15", "ERR_DESC_22");
        }
    }

    public void AskDelete()
    {
        // The ID is re-checked from the loaded form, so a promo removed since the search is
        // skipped without a message.
        if (GlobalManager.DoesPromoExist(deletePromoDetails.promoID.Value.ToString()) == true)
        {
            GlobalManager.DeletePromoFromDataBase(deletePromoDetails.promoID.Value.ToString());
            CancelDelete();
        }
    }

    public void CancelDelete()
    {
        // Returns to the search tab and clears the input and form, ready for the next lookup.
        deleteMenu.CurrentTab = 0;
        deleteSearchInput.Text = "";
        deletePromoDetails.ClearFields();
    }
}
