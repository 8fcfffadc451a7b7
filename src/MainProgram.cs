/*
 * Godot control that shows the logged-in user and hides the admin warning for non-admins, and
 * converts between sell price and profit percentage, ignoring tax in demo mode.
 */
using Godot;
using System;

public partial class MainProgram : Godot.Control
{
	private Godot.Label currentUser;
	private Godot.Label adminWarning;
	[Export]
	public PopUpWindowManager eventWindow;
    [Export]
    public ItemDescriptionManager itemDescriptionWindow;

    [Export]
    public Texture2D productDefaultPicture;

    [Export]
	public Texture2D testPersistent;

	public override void _Ready()
	{
		currentUser = GetNode<Label>("Content/Tail/TaskBar/LoggedUser");
		currentUser.Text = GlobalManager.loggedUser;
		adminWarning = GetNode<Label>("Content/Head/TitleBar/AdminWarning");
		if (!GlobalManager.loggedUserIsAdmin)
			adminWarning.Visible = false;
    }

    public float ConvertSellToProfits(float buyPrice, float sellPrice, float taxPrice = 0)
	{
		// Profit is net sell price over buy price, as a percent: buy 100, sell 125, tax 20 gives
		// 125×0.8−100 = 0%.
		return MathF.Round((sellPrice * (1.0f - (GlobalManager.isDemoMode ? 0f : (taxPrice / 100f))) - buyPrice) / buyPrice * 100, 2);
	}

	public float ConvertProfitToSell(float buyPrice, float profitPercentage, float taxPrice = 0)
	{
		// Inverse of ConvertSellToProfits: buy 100, profit 0, tax 20 gives 100/0.8 = 125.
		return MathF.Round(((buyPrice * (1.0f + profitPercentage / 100))) / (1.0f - (GlobalManager.isDemoMode ? 0f : (taxPrice / 100f))), 2);
	}
}
