/*
 * Locks features that are off in demo mode and warns about remaining trial days, and DisableDemo
 * later restores those features. _Ready reads GlobalManager's demo and trial flags once when the
 * node enters the tree. In demo mode it makes the tax and wholesale spin boxes read-only, disables
 * the wholesale checkboxes and product picture buttons, and gives each the same tooltip key.
 * DisableDemo sets all of these controls back to usable with empty tooltips, hides the demo and
 * settings activation UI, and emits a closing notification.
 */
using Godot;

public partial class DemoLimiter : Panel
{
	[Export] Label trialNotice;
    [Export] Panel demoWatermark;
    [Export] SpinBox configDefaultIVA, newProductIVA, editProductIVA, deleteProductIVA;
	[Export] CheckBox newWholesaleActive;
	[Export] SpinBox newWholesaleTrigger, newWholesalePrice, newWholesaleProfits;
	[Export] CheckBox editWholesaleActive;
	[Export] SpinBox editWholesaleTrigger, editWholesalePrice, editWholesaleProfits;
	[Export] Button newProdLoadPic, newProdDelPic, newProdCameraPic;
	[Export] Button updateProdLoadPic, updateProdDelPic, updateProdCameraPic;
	[Export] NotificationsManager notificationsManager;
	[Export] Button settingsActivateButton;
	[Export] TabContainer settingsMenu;
    public override void _Ready()
    {
		// The watermark shows exactly when demo mode is on.
		demoWatermark.Visible = GlobalManager.isDemoMode ? true : false;
		if (GlobalManager.isDemoMode) 
		{
			configDefaultIVA.Editable = false;
			configDefaultIVA.TooltipText = "DEMO_NOT_AVAILABLE";
            newProductIVA.Editable = false;
            newProductIVA.TooltipText = "DEMO_NOT_AVAILABLE";
            editProductIVA.Editable = false;
            editProductIVA.TooltipText = "DEMO_NOT_AVAILABLE";
            // The delete-product tax box only gets the tooltip here, and its editability is left
            // as set in the scene.
            deleteProductIVA.TooltipText = "DEMO_NOT_AVAILABLE";
			newWholesaleActive.Disabled = true;
			newWholesaleTrigger.Editable = false;
			newWholesalePrice.Editable = false;
			newWholesaleProfits.Editable = false;
			editWholesaleActive.Disabled = true;
			editWholesaleTrigger.Editable = false;
			editWholesalePrice.Editable = false;
			editWholesaleProfits.Editable = false;
            newWholesaleActive.TooltipText = "DEMO_NOT_AVAILABLE";
            newWholesaleTrigger.TooltipText = "DEMO_NOT_AVAILABLE";
            newWholesalePrice.TooltipText = "DEMO_NOT_AVAILABLE";
            newWholesaleProfits.TooltipText = "DEMO_NOT_AVAILABLE";
            editWholesaleActive.TooltipText = "DEMO_NOT_AVAILABLE";
            editWholesaleTrigger.TooltipText = "DEMO_NOT_AVAILABLE";
            editWholesalePrice.TooltipText = "DEMO_NOT_AVAILABLE";
            editWholesaleProfits.TooltipText = "DEMO_NOT_AVAILABLE";
			newProdLoadPic.Disabled = true;
			newProdDelPic.Disabled = true;
			newProdCameraPic.Disabled = true;
			updateProdLoadPic.Disabled = true;
			updateProdDelPic.Disabled = true;
			updateProdCameraPic.Disabled = true;
			newProdLoadPic.TooltipText = "DEMO_NOT_AVAILABLE";
            newProdDelPic.TooltipText = "DEMO_NOT_AVAILABLE";
            newProdCameraPic.TooltipText = "DEMO_NOT_AVAILABLE";
            updateProdLoadPic.TooltipText = "DEMO_NOT_AVAILABLE";
            updateProdDelPic.TooltipText = "DEMO_NOT_AVAILABLE";
            updateProdCameraPic.TooltipText = "DEMO_NOT_AVAILABLE";
        }
		
		// The trial notice follows the trial flag on its own, so demo mode and an active trial can
		// both be shown at once.
		trialNotice.Visible = GlobalManager.isTrialActive;
		
		if (GlobalManager.isTrialActive)
		{
			int trialDaysLeft = GlobalManager.GetTrialDaysLeft();
			GD.Print("There are ", trialDaysLeft, " days left for the free tria AAAAAAl");
			
			Notification trialNotification = new Notification();
			
			// Zero days left is treated as the last day of the trial.
			if (trialDaysLeft == 0)
			{
				trialNotification.Title = "DEMO_LAST_DAY";
				trialNotification.Message = "DEMO_DESC_LAST";

				notificationsManager.EmitNotification(trialNotification);
			}
			else if (trialDaysLeft == 1 || trialDaysLeft == 2 || trialDaysLeft == 3 || trialDaysLeft == 5 || trialDaysLeft == 7)
			{
				// The number is joined directly to the translated text, so 5 days gives "5"
				// followed by the DEMO_DAYS_LEFT translation, with no space added by this code.
				trialNotification.Title = trialDaysLeft.ToString() + (string)TranslationServer.Translate("DEMO_DAYS_LEFT");
				trialNotification.Message = "DEMO_DESC_DAYS";

				notificationsManager.EmitNotification(trialNotification);
			}
		}
	}

	/// <summary>
	/// Undoes the demo restrictions whenever it is called, without checking or changing the
	/// GlobalManager flags, and sends a notification on every call.
	/// </summary>
	public void DisableDemo()
    {
        demoWatermark.Visible = false;
		trialNotice.Visible = false;
		
		configDefaultIVA.Editable = true;
        // An empty string clears the tooltip that demo mode set.
        configDefaultIVA.TooltipText = "";
        newProductIVA.Editable = true;
        newProductIVA.TooltipText = "";
        editProductIVA.Editable = true;
        editProductIVA.TooltipText = "";
        deleteProductIVA.TooltipText = "";
		// Hides the activation button and switches the settings menu to the tab at index 1.
		settingsActivateButton.Visible = false;
		settingsMenu.CurrentTab = 1;
		newWholesaleActive.Disabled = false;
        newWholesaleTrigger.Editable = true;
        newWholesalePrice.Editable = true;
        newWholesaleProfits.Editable = true;
        editWholesaleActive.Disabled = false;
        editWholesaleTrigger.Editable = true;
        editWholesalePrice.Editable = true;
        editWholesaleProfits.Editable = true;
        newWholesaleActive.TooltipText = "";
        newWholesaleTrigger.TooltipText = "";
        newWholesalePrice.TooltipText = "";
        newWholesaleProfits.TooltipText = "";
        editWholesaleActive.TooltipText = "";
        editWholesaleTrigger.TooltipText = "";
        editWholesalePrice.TooltipText = "";
        editWholesaleProfits.TooltipText = "";
        newProdLoadPic.Disabled = false;
        newProdDelPic.Disabled = false;
        newProdCameraPic.Disabled = false;
        updateProdLoadPic.Disabled = false;
        updateProdDelPic.Disabled = false;
        updateProdCameraPic.Disabled = false;
        newProdLoadPic.TooltipText = "";
        newProdDelPic.TooltipText = "";
        newProdCameraPic.TooltipText = "";
        updateProdLoadPic.TooltipText = "";
        updateProdDelPic.TooltipText = "";
        updateProdCameraPic.TooltipText = "";

		// The notification title and message are translation keys, like the ones used for the
		// trial warnings.
		Notification endTrialNotification = new Notification();
		endTrialNotification.Title = "DEMO_END";
		endTrialNotification.Message = "DEMO_END_DESC";
		notificationsManager.EmitNotification(endTrialNotification);
    }
}
