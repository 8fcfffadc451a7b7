/*
 * Runs a Godot product screen with three forms (register, update, delete) and a filtered product
 * list, all backed by static GlobalManager database calls. The update and delete forms look up a
 * product by the text in their search box. They fill their controls from the returned string row
 * by column index and switch their TabContainer to tab 1; their cancel methods switch back to tab
 * 0 and clear the fields. Buy price, sell price, profit and tax boxes are kept in step through
 * MainProgram's conversion methods, and they are written with SetValueNoSignal so that filling one
 * box emits no value_changed signal. Department and provider lookups are shared by the forms, and
 * one search popup is reused by pointing MainMenu at whichever spin box should receive the chosen
 * ID.
 */
using Godot;
using System;

public partial class ProductsMenu : Node
{
    // Product Register Fields
    [ExportCategory("RegisterProducts")]
    [ExportGroup("Basic Information")]
    [Export] SpinBox registerProductID;
    [Export] LineEdit registerProductName;
    [Export] SpinBox registerProductDepartmentID;
    [Export] LineEdit registerProductDepartment;
    /// <summary>
    /// Public, like updateProductPicture, so that code outside this class can set the chosen
    /// picture; RegisterProduct reads whatever texture is here when it builds the image buffer.
    /// </summary>
    [Export] public TextureRect registerProductPicture;

    [ExportGroup("Prices & Cost")]
    [Export] SpinBox registerProductBuyPrice;
    [Export] SpinBox registerProductSellPrice;
    [Export] SpinBox registerProductTax;
    [Export] SpinBox registerProductProfits;

    [ExportGroup("Wholesale Information")]
    [Export] CheckBox registerProductWholesaleActive;
    [Export] SpinBox registerProductWholesaleThreshold;
    [Export] SpinBox registerProductWholesalePrice;
    [Export] SpinBox registerProductWholesaleProfits;

    [ExportGroup("Inventory")]
    [Export] CheckBox registerProductIsService;
    [Export] SpinBox registerProductInventory;

    [ExportGroup("Provider Information")]
    [Export] SpinBox registerProductProviderId;
    [Export] LineEdit registerProductProviderName;
    [Export] LineEdit registerProductProviderPhone;
    [Export] LineEdit registerProductProviderEmail;

    // Product Update Fields
    [ExportCategory("UpdateProduct")]
    long updateProductOriginalID = 0;
    /// <summary>
    /// Its CurrentTab selects the search page (0) or the edit page (1); SearchProductModify and
    /// CancelUpdateProduct switch between them.
    /// </summary>
    [Export] TabContainer updateProductMenu;
    [Export] public LineEdit updateProductSearchInput;

    [ExportGroup("Basic Information")]
    [Export] SpinBox updateProductID;
    [Export] LineEdit updateProductName;
    [Export] SpinBox updateProductDepartmentID;
    [Export] LineEdit updateProductDepartment;
    [Export] public TextureRect updateProductPicture;

    [ExportGroup("Prices & Cost")]
    [Export] SpinBox updateProductBuyPrice;
    [Export] SpinBox updateProductSellPrice;
    [Export] SpinBox updateProductTax;
    [Export] SpinBox updateProductProfits;

    [ExportGroup("Wholesale Information")]
    [Export] CheckBox updateProductWholesaleActive;
    [Export] SpinBox updateProductWholesaleThreshold;
    [Export] SpinBox updateProductWholesalePrice;
    [Export] SpinBox updateProductWholesaleProfits;

    [ExportGroup("Inventory")]
    [Export] CheckBox updateProductIsService;
    [Export] SpinBox updateProductInventory;

    [ExportGroup("Provider Information")]
    [Export] SpinBox updateProductProviderId;
    [Export] LineEdit updateProductProviderName;
    [Export] LineEdit updateProductProviderPhone;
    [Export] LineEdit updateProductProviderEmail;

    // Product Delete Fields
    [ExportCategory("DeleteProduct")]
    [Export] TabContainer deleteProductMenu;
    [Export] LineEdit deleteSearchInput;

    [ExportGroup("Basic Information")]
    [Export] SpinBox deleteProductID;
    [Export] LineEdit deleteProductName;
    [Export] LineEdit deleteProductDepartment;
    [Export] TextureRect deleteProductPicture;

    [ExportGroup("Prices & Cost")]
    [Export] SpinBox deleteProductBuyPrice;
    [Export] SpinBox deleteProductSellPrice;
    [Export] SpinBox deleteProductTax;
    [Export] SpinBox deleteProductProfits;

    [ExportGroup("Wholesale Information")]
    [Export] CheckBox deleteProductWholesaleActive;
    [Export] SpinBox deleteProductWholesaleThreshold;
    [Export] SpinBox deleteProductWholesalePrice;
    [Export] SpinBox deleteProductWholesaleProfits;

    [ExportGroup("Inventory")]
    [Export] CheckBox deleteProductIsService;
    [Export] SpinBox deleteProductInventory;

    [ExportGroup("Provider Information")]
    [Export] LineEdit deleteProductProviderName;
    [Export] LineEdit deleteProductProviderPhone;
    [Export] LineEdit deleteProductProviderEmail;

    // List Products
    [ExportCategory("Listing")]
    [Export] OptionButton listFilterDepartments;
    [Export] LineEdit listSearchProduct;
    [Export] OptionButton listLimiter;
    [Export] CheckBox listNoStockButton; // We use this in order to filter out which products to list

    // Miscelaneous

    [ExportCategory("Misc")]
    [Export] MainProgram mainProgram;
    [Export] MainMenu mainMenu;
    [Export] Node productListMenu;
    [Export] SearchProductWindow searchProductWindow;
    [Export] ProductPictureFileLoader loadPictureWindow;
    /// <summary>
    /// Loaded when the field is initialised; ListAllProducts casts each instance to ListProduct, so
    /// the scene's root node must be of that type.
    /// </summary>
    public PackedScene productListing = (PackedScene)GD.Load("res://Prefabs/List/ListProduct.tscn");

    public void RegisterProductClearFields()
    {
        // Clears all registration inputs.
        registerProductID.Value = (GlobalManager.GetLatestProductID() + 1);
        registerProductName.Text = "";
        registerProductDepartmentID.Value = 0;
        registerProductDepartment.Text = "";

        // Any argument other than 1 selects the register picture, so 0 resets it to the default
        // picture.
        ClearPicture(0);

        registerProductBuyPrice.SetValueNoSignal(0);
        registerProductSellPrice.SetValueNoSignal(0);

        // Demo mode starts tax at 0; otherwise the default rate is rounded to two decimals, for
        // example 16.004 becomes 16.
        registerProductTax.SetValueNoSignal(GlobalManager.isDemoMode  ? 0f :MathF.Round(GlobalManager.defaultTAX,2));
        registerProductProfits.SetValueNoSignal(0);
        registerProductWholesaleActive.ButtonPressed = false;
        registerProductWholesalePrice.SetValueNoSignal(0);
        registerProductWholesaleProfits.SetValueNoSignal(0);
        registerProductWholesaleThreshold.Value = 0;
        registerProductIsService.ButtonPressed = false;
        registerProductInventory.Value = 0;
        registerProductProviderId.Value = 0;
        registerProductProviderName.Text = "";
        registerProductProviderPhone.Text = "";
        registerProductProviderEmail.Text = "";
    }

    /// <summary>
    /// The provider ID comes from the spin box's double value as text, so 5.0 is looked up as "5".
    /// Columns 1 to 3 of the provider row are name, phone and email.
    /// </summary>
    public void RegisterProductUpdateProviderData()
    {
        // Updates the text fields for the provider's information when the provider ID changes.

        if (GlobalManager.DoesProviderExist(registerProductProviderId.Value.ToString()))
        {
            var providerData = GlobalManager.GetProvider(registerProductProviderId.Value.ToString());
            registerProductProviderName.Text = providerData[1];
            registerProductProviderPhone.Text = providerData[2];
            registerProductProviderEmail.Text = providerData[3];

        }
        else  // Don't have provider info
        {
            registerProductProviderName.Text = "";
            registerProductProviderPhone.Text = "";
            registerProductProviderEmail.Text = "";

            if (registerProductProviderId.Value != 0)  // Not selected provider ("Other")
            {
                registerProductProviderName.Text = TranslationServer.Translate("ERR_TITLE_3");
            }
        }
    }
    
    public void RegisterProductUpdateDepartment()
    {
        // GetDepartmentName gives an empty name for ID 0 and a translated text for an unknown
        // non-zero ID.
        registerProductDepartment.Text = GetDepartmentName(registerProductDepartmentID.Value.ToString());
    }

    public void RegisterProduct()
    {
        // The proposed ID must be unused; if it is taken, nothing is written and the fields are
        // kept so that the user can change the ID.
        if (!GlobalManager.DoesProductExist(registerProductID.Value.ToString()))
        {

            byte[] buffer;
                // An ImageTexture is saved as PNG bytes; any other texture type gives an empty
                // array.
                if (registerProductPicture.Texture is ImageTexture texture)
                {
                    buffer = texture.GetImage().SavePngToBuffer();
                 }
                 else{
                    buffer = [];
                 }
            
            // This check runs after the branch above, so the default picture becomes null even if
            // it is itself an ImageTexture. The stored product then has no image of its own.
            if(registerProductPicture.Texture == mainProgram.productDefaultPicture){
                buffer = null;
            }

            // Every numeric value is passed as the text of its spin box value, for example a buy
            // price of 12.5 goes in as "12.5".
            GlobalManager.RegisterProductToDataBase(registerProductID.Value.ToString(), registerProductName.Text, registerProductBuyPrice.Value.ToString(), registerProductSellPrice.Value.ToString(), registerProductIsService.ButtonPressed, registerProductInventory.Value.ToString(), registerProductProviderId.Value.ToString(), buffer, registerProductTax.Value.ToString(), false, "", registerProductInventory.Value.ToString(), registerProductDepartmentID.Value.ToString(), registerProductWholesaleActive.ButtonPressed, registerProductWholesalePrice.Value.ToString(), registerProductWholesaleThreshold.Value.ToString(), registerProductWholesaleThreshold.Value.ToString());
            mainProgram.eventWindow.ShowMessage("MSG_TITLE_1", "MSG_DESC_1");
            // Clearing after a successful save also advances the proposed ID, because the latest
            // stored ID has just grown.
            RegisterProductClearFields();
        }
        else
        {
            mainProgram.eventWindow.ShowCritical("ERR_TITLE_1", "ERR_DESC_1");
        }
    }

    /// <summary>
    /// Profit is derived from buy price, sell price and tax. The flag chooses the retail pair or
    /// the wholesale pair, and both pairs share the same buy price and tax boxes.
    /// </summary>
    public void RegisterProductsGetProfits(bool isWholesale=false){
    // We use sell and profits because sell and profit on this contexts depends on the tax rate
        if(!isWholesale){
            registerProductProfits.SetValueNoSignal(mainProgram.ConvertSellToProfits((float)registerProductBuyPrice.Value, (float)registerProductSellPrice.Value, (float)registerProductTax.Value));
        }
        else{
            registerProductWholesaleProfits.SetValueNoSignal(mainProgram.ConvertSellToProfits((float)registerProductBuyPrice.Value, (float)registerProductWholesalePrice.Value, (float)registerProductTax.Value));
        }
    }

    /// <summary>
    /// The inverse of RegisterProductsGetProfits: it rebuilds the sell price from buy price, profit
    /// and tax and writes it without a signal, so the profit box is not recomputed in turn.
    /// </summary>
    public void RegisterProductsGetSellPrice(bool isWholesale=false){
        if(!isWholesale){
            registerProductSellPrice.SetValueNoSignal(mainProgram.ConvertProfitToSell((float)registerProductBuyPrice.Value, (float)registerProductProfits.Value, (float)registerProductTax.Value));
        }
        else{
            registerProductWholesalePrice.SetValueNoSignal(mainProgram.ConvertProfitToSell((float)registerProductBuyPrice.Value, (float)registerProductWholesaleProfits.Value, (float)registerProductTax.Value));
        }
    }

    /// <summary>
    /// A tax change recomputes both profits from the current sell prices and leaves the sell prices
    /// as they are.
    /// </summary>
    public void RegisterProductsUpdateTax(){
        RegisterProductsGetProfits();
        RegisterProductsGetProfits(true);

    }

    public void RegisterSearchDepartment(){
        // Points the shared search popup at this spin box, so that the picked department id is
        // written into it.
        mainMenu.searchWindowUsingLineEdit=false;
        mainMenu.searchWindowSpinBoxInput=registerProductDepartmentID;
        mainMenu.needsSearchButton=false;

        searchProductWindow.SetDataType((int)SearchBoxManager.SearchType.Departments);
        searchProductWindow.Popup();
    }

    /// <summary>
    /// Works like RegisterSearchDepartment, but the popup lists providers and writes the picked ID
    /// into the provider spin box.
    /// </summary>
    public void RegisterSearchProvider(){
        mainMenu.searchWindowUsingLineEdit=false;
        mainMenu.searchWindowSpinBoxInput=registerProductProviderId;
        mainMenu.needsSearchButton=false;

        searchProductWindow.SetDataType((int)SearchBoxManager.SearchType.Providers);
        searchProductWindow.Popup();
    }

    /// <summary>
    /// The search text is used as the product ID. It is checked for existence first, so it must be
    /// numeric before long.Parse runs on it below.
    /// </summary>
    public void SearchProductModify()
    {
        if (GlobalManager.DoesProductExist(updateProductSearchInput.Text))
        {
            string[] productData = GlobalManager.GetProduct(updateProductSearchInput.Text);
            // Keeps the ID the row was loaded under. UpdateProduct compares it with the editable
            // ID box to detect a changed ID and to find the row to overwrite.
            updateProductOriginalID = long.Parse(updateProductSearchInput.Text);

            updateProductID.Value = long.Parse(productData[0]);
            updateProductName.Text = productData[1];
            // Column 12 is empty when the product has no department; that case maps to 0, which
            // GetDepartmentName turns into an empty name.
            updateProductDepartmentID.Value = productData[12] == string.Empty ? 0 : long.Parse(productData[12]);
            updateProductDepartment.Text = GetDepartmentName(productData[12]);

            //Load Picture
            GD.Print("TEXTURE DATA IS: ", productData[7]);
             // Column 7 holds a boolean as text, such as "True" or "False"; bool.Parse throws on
             // any other text. When it is false, the default picture is shown.
             if (bool.Parse(productData[7])){
                updateProductPicture.Texture = GlobalManager.GetProductImage(updateProductOriginalID.ToString());
             }
             else {                
                updateProductPicture.Texture = mainProgram.productDefaultPicture;
             }
            //Load Price Data
            updateProductBuyPrice.SetValueNoSignal(float.Parse(productData[2]));
            updateProductSellPrice.SetValueNoSignal(float.Parse(productData[3]));
            updateProductTax.SetValueNoSignal(float.Parse(productData[8]));
            UpdateProductsGetProfits(false);

            bool isWholesaleActive = false;
            // Only the text "1" turns wholesale on; any other value, including "0" or an empty
            // string, leaves it off.
            if (productData[13] == "1")
            {
                isWholesaleActive = true;
            }

            updateProductWholesaleActive.ButtonPressed = isWholesaleActive;
            GD.Print("THRESHOLD IS ", productData[15]);
            // The threshold is read from column 15 and the wholesale price from column 14; the
            // wholesale price is set before UpdateProductsGetProfits(true) derives the wholesale
            // profit from it.
            updateProductWholesaleThreshold.Value = float.Parse(productData[15]);
            updateProductWholesalePrice.SetValueNoSignal(float.Parse(productData[14]));
            UpdateProductsGetProfits(true);

            bool isService=false;
            // Column 4 marks a service when it equals "1".
            if (productData[4] == "1")
            {
                isService=true;
            }

            updateProductIsService.ButtonPressed = isService;
            updateProductInventory.Value = long.Parse(productData[5]);

            updateProductProviderId.Value = long.Parse(productData[6]);

            // The provider ID must already be in its spin box, because
            // UpdateProductUpdateProviderData reads the name, phone and email through it.
            UpdateProductUpdateProviderData();  // To Update Provider Data
            // Shows the edit page only after every field is filled.
            updateProductMenu.CurrentTab = 1;
        }
        else
        {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_2", "ERR_DESC_2");
        }
    }

    /// <summary>
    /// Same rules as RegisterProductUpdateProviderData, applied to the update form's provider
    /// controls.
    /// </summary>
    public void UpdateProductUpdateProviderData()
    {
        // Updates the text fields for the provider's information when the Provider ID changes.
        if (GlobalManager.DoesProviderExist(updateProductProviderId.Value.ToString()))
        {
            var providerData = GlobalManager.GetProvider(updateProductProviderId.Value.ToString());
            updateProductProviderName.Text = providerData[1];
            updateProductProviderPhone.Text = providerData[2];
            updateProductProviderEmail.Text = providerData[3];

        }
        else  // Don't have provider info
        {
            updateProductProviderName.Text = "";
            updateProductProviderPhone.Text = "";
            updateProductProviderEmail.Text = "";

            if (updateProductProviderId.Value != 0)  // Not selected provider ("Other")
            {
                updateProductProviderName.Text = TranslationServer.Translate("ERR_TITLE_3");
            }
        }
    }

    /// <summary>
    /// Shared by all three forms; it returns column 1 of the department row when the ID exists.
    /// </summary>
    private string GetDepartmentName(string id){
        if (GlobalManager.DoesDepartmentExist(id))
        {
            return GlobalManager.GetDepartment(id)[1];

        }
        else
        {
            // An unknown non-zero ID shows a translated "not found" text, while 0 or an empty ID
            // means none is chosen and gives an empty name. long.Parse throws on non-numeric text.
            if(id!=string.Empty && long.Parse(id)!=0)
                return TranslationServer.Translate("ERR_TITLE_12");
            else
                return "";
        }
    }


    public void UpdateProductUpdateDepartment()
    {
        // Called with the spin box value as text, so a department ID of 3.0 is looked up as "3".
        updateProductDepartment.Text=GetDepartmentName(updateProductDepartmentID.Value.ToString());
    }

    /// <summary>
    /// Same formula as RegisterProductsGetProfits, applied to the update form's boxes.
    /// </summary>
    public void UpdateProductsGetProfits(bool isWholesale=false){
    // We use sell and profits because sell and profit on this contexts depends on the tax rate
        if(!isWholesale){
            updateProductProfits.SetValueNoSignal(mainProgram.ConvertSellToProfits((float)updateProductBuyPrice.Value, (float)updateProductSellPrice.Value, (float)updateProductTax.Value));
        }
        else{
            updateProductWholesaleProfits.SetValueNoSignal(mainProgram.ConvertSellToProfits((float)updateProductBuyPrice.Value, (float)updateProductWholesalePrice.Value, (float)updateProductTax.Value));
        }
    }

    /// <summary>
    /// The inverse of UpdateProductsGetProfits: it rebuilds the sell price from buy price, profit
    /// and tax.
    /// </summary>
    public void UpdateProductsGetSellPrice(bool isWholesale=false){
        if(!isWholesale){
                    updateProductSellPrice.SetValueNoSignal(mainProgram.ConvertProfitToSell((float)updateProductBuyPrice.Value, (float)updateProductProfits.Value, (float)updateProductTax.Value));
        }
        else{
            updateProductWholesalePrice.SetValueNoSignal(mainProgram.ConvertProfitToSell((float)updateProductBuyPrice.Value, (float)updateProductWholesaleProfits.Value, (float)updateProductTax.Value));
        }
    }

    public void UpdateProduct()
    {
        // The original ID is checked again, so an edit whose source row is no longer in the
        // database is refused.
        if (GlobalManager.DoesProductExist(updateProductOriginalID.ToString()))
        {
            // Example: a product loaded as 42 and edited to 43 is refused if 43 already exists,
            // and nothing is written. If it stays 42, this check is skipped.
            if (updateProductOriginalID != updateProductID.Value)  // Changed ID
            {
                GD.Print("Changed Product ID.");

                if (GlobalManager.DoesProductExist(updateProductID.Value.ToString()))  // New id already exists
                {
                    // Error, ID already exists.
                    mainProgram.eventWindow.ShowCritical("ERR_TITLE_1", "ERR_DESC_1");
                    return;
                }
            }
            byte[] buffer;
                // The picture is turned into a buffer by the same rules as in RegisterProduct: PNG
                // bytes for an ImageTexture, an empty array for other texture types, and null for
                // the default picture.
                if (updateProductPicture.Texture is ImageTexture texture)
                {
                    buffer = texture.GetImage().SavePngToBuffer();
                 }
                 else{
                    buffer = [];
                 }
            
            if(updateProductPicture.Texture == mainProgram.productDefaultPicture){
                buffer = null;
            }
            
            // Both the original ID and the edited ID are passed, so the call is given both the row
            // loaded in SearchProductModify and the ID it should end up with.
            GlobalManager.UpdateProductToDataBase(updateProductOriginalID.ToString(), updateProductID.Value.ToString(), updateProductName.Text, updateProductBuyPrice.Value.ToString(), updateProductSellPrice.Value.ToString(), updateProductIsService.ButtonPressed, updateProductInventory.Value.ToString(), updateProductProviderId.Value.ToString(), buffer, updateProductTax.Value.ToString(), false, "", updateProductInventory.Value.ToString(), updateProductDepartmentID.Value.ToString(), updateProductWholesaleActive.ButtonPressed, updateProductWholesalePrice.Value.ToString(), updateProductWholesaleThreshold.Value.ToString(), updateProductWholesaleThreshold.Value.ToString());
            // Resets the form and returns to the search tab before the success message is shown.
            CancelUpdateProduct();
            mainProgram.eventWindow.ShowMessage("MSG_TITLE_2", "MSG_DESC_2");
            return;
        }
        else
        {
            mainProgram.eventWindow.ShowCritical("ERR_TITLE_2", "ERR_DESC_2");
        }
    }

    /// <summary>
    /// The picture and updateProductOriginalID are not reset here; the next successful search
    /// overwrites both.
    /// </summary>
    public void UpdateProductClearFields()
    {
        updateProductID.Value = 0;
        updateProductName.Text = "";
        updateProductDepartmentID.Value = 0;
        updateProductDepartment.Text = "";
        
        updateProductBuyPrice.SetValueNoSignal(0);
        updateProductSellPrice.SetValueNoSignal(0);

        updateProductTax.SetValueNoSignal(0);
        updateProductProfits.SetValueNoSignal(0);
        updateProductWholesaleActive.ButtonPressed = false;
        updateProductWholesalePrice.SetValueNoSignal(0);
        updateProductWholesaleProfits.SetValueNoSignal(0);
        updateProductWholesaleThreshold.Value = 0;
        updateProductIsService.ButtonPressed = false;
        updateProductInventory.Value = 0;
        updateProductProviderId.Value = 0;
        updateProductProviderName.Text = "";
        updateProductProviderPhone.Text = "";
        updateProductProviderEmail.Text = "";
    }

    public void CancelUpdateProduct()
    {
        updateProductMenu.CurrentTab = 0;
        updateProductSearchInput.Text = "";
        UpdateProductClearFields();
    }

    /// <summary>
    /// UpdateProductsUpdateTax keeps both sell prices fixed and recalculates each profit under the
    /// new tax.
    /// </summary>
    public void UpdateProductsUpdateTax(){
        // We Update but only for profits because tax dictates the sell price.
        UpdateProductsGetProfits();
        UpdateProductsGetProfits(true);
    }

    /// <summary>
    /// Same popup setup as RegisterSearchDepartment, but the chosen department ID goes into the
    /// update form's spin box.
    /// </summary>
    public void UpdateSearchDepartment(){
        mainMenu.searchWindowUsingLineEdit=false;
        mainMenu.searchWindowSpinBoxInput=updateProductDepartmentID;
        mainMenu.needsSearchButton=false;

        searchProductWindow.SetDataType((int)SearchBoxManager.SearchType.Departments);
        searchProductWindow.Popup();
    }

    public void UpdateSearchProvider(){
        mainMenu.searchWindowUsingLineEdit=false;
        mainMenu.searchWindowSpinBoxInput=updateProductProviderId;
        mainMenu.needsSearchButton=false;

        searchProductWindow.SetDataType((int)SearchBoxManager.SearchType.Providers);
        searchProductWindow.Popup();
    }

    /// <summary>
    /// Fills a read-only view of the product. Unlike the update form, no original ID is stored;
    /// DeleteProduct later uses the value in deleteProductID.
    /// </summary>
    public void SearchProductDelete()
    {
        if (GlobalManager.DoesProductExist(deleteSearchInput.Text))
        {
            string[] productData = GlobalManager.GetProduct(deleteSearchInput.Text);

            deleteProductID.Value = long.Parse(productData[0]);
            deleteProductName.Text = productData[1];
            deleteProductDepartment.Text = GetDepartmentName(productData[12]);
            // An unknown provider falls back to four empty strings, so indexes 1 to 3 below read
            // "" instead of going out of range.
            string[] providerData = GlobalManager.DoesProviderExist(productData[6]) ? GlobalManager.GetProvider(productData[6]) : new string[] { "", "", "", "" };
            deleteProductProviderName.Text = providerData[1];
            deleteProductProviderPhone.Text = providerData[2];
            deleteProductProviderEmail.Text = providerData[3];

            // The image is fetched by deleteProductID, which at this point holds the ID from
            // column 0.
            if (bool.Parse(productData[7])){
                 deleteProductPicture.Texture = GlobalManager.GetProductImage(deleteProductID.Value.ToString());
             }
             else{
                deleteProductPicture.Texture = mainProgram.productDefaultPicture;
             }

            deleteProductBuyPrice.SetValueNoSignal(float.Parse(productData[2]));
            deleteProductSellPrice.SetValueNoSignal(float.Parse(productData[3]));

            deleteProductTax.SetValueNoSignal(float.Parse(productData[8]));
            // Profit is derived only after buy price, sell price and tax are in place; the
            // wholesale profit below likewise waits for the wholesale price.
            DeleteProductsGetProfits(false);
            bool isWholesaleActive = false;
            if (productData[13] == "1")
            {
                isWholesaleActive = true;
            }
            
            deleteProductWholesaleActive.ButtonPressed = isWholesaleActive;
            deleteProductWholesaleThreshold.Value = float.Parse(productData[15]);
            deleteProductWholesalePrice.SetValueNoSignal(float.Parse(productData[14]));
            DeleteProductsGetProfits(true);
            bool isService=false;
            if (productData[4] == "1")
            {
                isService=true;
            }

            deleteProductIsService.ButtonPressed = isService;
            deleteProductInventory.Value = long.Parse(productData[5]);

            deleteProductMenu.CurrentTab = 1;
        }
        else
        {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_2", "ERR_DESC_2");
        }

    }

    public void AskDeleteProduct(){
        DeleteProduct();
    }
    public void DeleteProduct()
    {
        // A non-service product with stock above 0 is refused. Example: a service, or a product
        // with inventory 0, is deleted; a product with inventory 3 shows an error.
        if(!deleteProductIsService.ButtonPressed && deleteProductInventory.Value>0){
            mainProgram.eventWindow.ShowCritical("ERR_TITLE_11","ERR_DESC_18");
            return;
        }

        GlobalManager.DeleteProductFromDataBase(deleteProductID.Value.ToString());
        // Resets the delete form before the success message is shown.
        CancelDeleteProduct();
        mainProgram.eventWindow.ShowMessage("MSG_TITLE_3", "MSG_DESC_3");
    }

    public void DeleteProductClearFields()
    {
        deleteProductID.Value = 0;
        deleteProductName.Text = "";
        deleteProductDepartment.Text = "";
        deleteProductBuyPrice.SetValueNoSignal(0);
        deleteProductSellPrice.SetValueNoSignal(0);

        deleteProductTax.SetValueNoSignal(0);
        deleteProductProfits.SetValueNoSignal(0);
        deleteProductWholesaleActive.ButtonPressed = false;
        deleteProductWholesalePrice.SetValueNoSignal(0);
        deleteProductWholesaleProfits.SetValueNoSignal(0);
        deleteProductWholesaleThreshold.Value = 0;
        deleteProductIsService.ButtonPressed = false;
        deleteProductInventory.Value = 0;
        deleteProductProviderName.Text = "";
        deleteProductProviderPhone.Text = "";
        deleteProductProviderEmail.Text = "";
    }
    /// <summary>
    /// Switches back to the search tab, then empties both the fields and the search box.
    /// </summary>
    public void CancelDeleteProduct()
    {
        deleteProductMenu.CurrentTab = 0;
        DeleteProductClearFields();
        deleteSearchInput.Text = "";
    }

    /// <summary>
    /// Same profit formula as the other two forms, used here only to show the values.
    /// </summary>
    public void DeleteProductsGetProfits(bool isWholesale=false){
    // We use sell and profits because sell and profit on this contexts depends on the tax rate
        if(!isWholesale){
            deleteProductProfits.SetValueNoSignal(mainProgram.ConvertSellToProfits((float)deleteProductBuyPrice.Value, (float)deleteProductSellPrice.Value, (float)deleteProductTax.Value));
        }
        else{
            deleteProductWholesaleProfits.SetValueNoSignal(mainProgram.ConvertSellToProfits((float)deleteProductBuyPrice.Value, (float)deleteProductWholesalePrice.Value, (float)deleteProductTax.Value));
        }
    }

    /// <summary>
    /// Rebuilds the department filter each time, with item ID 0 for "all" and each department added
    /// under its own numeric ID, so a selected item's ID can go straight into the query.
    /// </summary>
    public void ResetListingFilters()
    {
        listFilterDepartments.Clear();
        listFilterDepartments.AddItem("GEN_ALL_PRODUCTS", 0);

        foreach (string[] department in GlobalManager.GetAllDepartments())
        {
            string depName=department[1];
            int depID=int.Parse(department[0]);
            listFilterDepartments.AddItem(depName, depID);
        }

        listSearchProduct.Clear();
        // Selects the third entry; ListAllProducts uses that entry's item ID as the row LIMIT.
        listLimiter.Selected = 2;

        foreach (Node n in productListMenu.GetChildren())
        {
            // Clears the products
            n.QueueFree();
        }

        // ListAllProducts frees the listed children again before it adds new rows.
        ListAllProducts();
    }

    public void ListAllProducts()
    {
        // The selected item's ID is the department ID, because ResetListingFilters added each item
        // under that ID.
        int categoryID = listFilterDepartments.GetItemId(listFilterDepartments.Selected);
        // With -1, the clause "{categoryID} = -1" is true for every row. Example: department 3
        // gives "categoryID = 3 OR 3 = -1", which keeps only department 3.
        if (categoryID == 0) { categoryID = -1; } // -1 when getting all "departments"

        // Doubling single quotes keeps the text inside the SQL string literal, for example "Joe's"
        // becomes "Joe''s".
        string searchText = (listSearchProduct.Text ?? "").Replace("'", "''");

        string[][] filteredProducts =
        GlobalManager.DBQuery(
            $@"SELECT * FROM Products 
        WHERE (categoryID = {categoryID} OR {categoryID} = -1) 
        AND (stock = 0 OR {(listNoStockButton.ButtonPressed ? 1 : 0)} = 0) 
        AND name like '%{searchText}%'
        LIMIT {listLimiter.GetItemId(listLimiter.Selected)};"
        );


        // QueueFree deletes the old listings only at the end of the frame, so they stay children
        // while the new rows are added below.
        foreach (Node n in productListMenu.GetChildren())
        {
            // Clears the products
            n.QueueFree();
        }

        foreach (string[] productData in filteredProducts)
        {
            // When the checkbox is pressed, rows whose column 4 is "1" are also skipped; in the
            // forms above, that column marks a service.
            if (!(productData[4] == "1" && listNoStockButton.ButtonPressed))
            {
                ListProduct newListing = (ListProduct)productListing.Instantiate();
                // The listing is added to the tree and given the description window before GetData
                // fills it. The columns passed are ID, name, buy price, sell price, tax, column 4,
                // inventory and department ID.
                productListMenu.AddChild(newListing);
                newListing.itemDescriptionManager = mainProgram.itemDescriptionWindow;
                newListing.GetData(productData[0], productData[1], productData[2], productData[3], productData[8], productData[4], productData[5], productData[12]);
            }
        }
    }
    /// <summary>
    /// Value 1 targets the update picture and any other value targets the register picture. Setting
    /// the default texture makes RegisterProduct and UpdateProduct store a null image buffer.
    /// </summary>
    public void ClearPicture(int pictureType){
        GD.Print("Clearing picture");
        TextureRect t;
                if (pictureType == 1)
                {
                    t = updateProductPicture;
                }
                else
                {
                    t = registerProductPicture;
                }

                t.Texture=mainProgram.productDefaultPicture;

    }
}
