/*
 * Window that closes a sale: TryEndSell checks payment, then EndSell runs each listed item's
 * inventory and sale-record steps, sums profits and taxes and records one sale. It then zeroes the
 * ShopManager totals and resets itself through CancelSell.
 */
using Godot;
using System;
using System.Linq;

public partial class EndSellWindow : Window
{
	[Export] ShopManager shopManager;
	[Export] public Label totalMoney, totalItems;
	[Export] public TabContainer paymentMethod;
	[Export] public SpinBox cashInput;
	[Export] Label cashChange;
	public void GetCashChange()
	{
		// Change is cash entered minus currentPrice, rounded to two places but not padded, so 20 −
		// 12.5 shows "$7.5"; a shortfall shows a negative amount.
		cashChange.Text = "$" + MathF.Round(((float)cashInput.Value - shopManager.currentPrice), 2);
	}
	public void CancelSell()
	{
		totalMoney.Text = "$0.00";
		totalItems.Text = "0";
		paymentMethod.CurrentTab = 0;
		cashChange.Text = "$0.00";
		cashInput.SetValueNoSignal(0);
		Visible = false;
	}
	public void TryEndSell()
	{
		bool canSell = true;
		// Only the first payment tab is checked: there the entered cash must reach currentPrice.
		// Any other tab always proceeds.
		if (paymentMethod.CurrentTab == 0 && (float)cashInput.Value < shopManager.currentPrice)
		{
			canSell = false;
		}
		if (canSell)
		{
			EndSell();
		}
	}
	public void EndSell()
	{
		float earnings = 0, taxes = 0;
		// Every listingMenu child is cast to ListProductSell; per item, movement, inventory and
		// sale details are registered in this order.
		foreach (ListProductSell item in shopManager.listingMenu.GetChildren().Cast<ListProductSell>())
		{
			item.RegisterInventoryMovement();
			item.UpdateInventory();
			earnings += item.GetProfits();
			taxes += item.GetTaxes();
			item.RegisterSaleDetails();
		}
		// The sale is stored as strings: today's date, total price, summed earnings, the payment
		// tab index and summed taxes.
		GlobalManager.RegisterNewSale(DateTime.Now.ToString("yyyy-MM-dd"),
		                              shopManager.currentPrice.ToString(),
		                              earnings.ToString(),
		                              paymentMethod.CurrentTab.ToString(),
		                              taxes.ToString());
		shopManager.currentPrice = 0;
		shopManager.currentStock = 0;
		shopManager.pricingLabel.Text = "$0.00";
		shopManager.stockLabel.Text = "0";
		CancelSell();
	}
}
