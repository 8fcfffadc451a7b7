/*
 * Drives the inventory and reports screens of the main program after a fresh setup as admin.
 * Products, movements and sales are seeded straight through GlobalManager, and then the screen
 * handlers are called the way their buttons call them. Each test reads its results back from two
 * places: the labels and spin boxes the screens fill, and GlobalManager's own queries. A change on
 * either side therefore shows up.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using Xunit;

public class BackOfficeTests
{
	/// <summary>
	/// Reads one label from every row under a list node, in row order, such as the name column of
	/// the inventory list.
	/// </summary>
	static string[] Labels(string list, string label) => App.Get<Node>(list).GetChildren().Select(r => r.GetNode<Label>(label).Text).ToArray();

	[Fact]
	public void InventoryListsAddsWithWeightedCostAdjustsWithNoteAndPagesMovements()
	{
		App.MainScreen();
		// The arguments used here are, in order: id, name, cost, price, a flag and stock. Repair
		// is registered with the flag set and zero stock.
		GlobalManager.RegisterProductToDataBase("1", "Tea", "5", "8", false, "10");
		GlobalManager.RegisterProductToDataBase("2", "Repair", "0", "30", true, "0");
		GlobalManager.RegisterProductToDataBase("3", "Cake", "2.5", "4", false, "4");
		const string I = "InventoryMenu/";
		var inventory = App.Get<InventoryMenu>("InventoryMenu");
		inventory.ListInventory();
		// Only Tea and Cake are listed, because the product registered with the flag set is left
		// out.
		Assert.Equal(new[] { "Tea", "Cake" }, Labels(I + "InventoryListMenu", "Organizer/Name/Value"));
		inventory.ListInventoryAdvanced();
		// Cost of stock is Tea 10 × 5 = 50 plus Cake 4 × 2.5 = 10, which gives $60. The quantity
		// is 10 + 4 = 14.
		Assert.Equal("$60", App.Text(I + "TotalInventoryCost"));
		Assert.Equal("14", App.Text(I + "TotalInventoryQuantity"));

		App.Type(I + "AddInventorySearchInput", "1");
		inventory.SearchProductInventoryAdd();
		Assert.Equal(1, App.Get<TabContainer>(I + "AddInventoryMenu").CurrentTab);
		// An adjust search made between the add search and the add must not change which product
		// the add form holds.
		App.Type(I + "AdjustInventorySearchInput", "3");
		inventory.SearchProductInventoryAdjust();
		App.Set(I + "AddInvInput", 5);
		App.Set(I + "AddInvCost", 8);
		inventory.AddInventoryGetNewCost();
		// Weighted cost: (10 × 5 + 5 × 8) / 15 = 90 / 15 = 6.
		Assert.Equal(6, App.Get<SpinBox>(I + "AddInvCostAdjusted").Value);
		inventory.AddInventory();
		Assert.Equal("MSG_TITLE_7", App.Message());
		// From index 2 the product reads cost 6, price 8, the flag 0 and stock 10 + 5 = 15. After
		// its first column, the movement row holds the product, the user's full name, the date,
		// the stock before, the change and the fixed note.
		Assert.Equal(new[] { "6", "8", "0", "15" }, GlobalManager.GetProduct("1").Skip(2).Take(4));
		Assert.Equal(new[] { "1", "Ana Admin", DateTime.Today.ToString("dd/MM/yy"), "10", "5", "Entrada de inventario" }, GlobalManager.GetAllInventoryMovements()[0].Skip(1));

		App.Type(I + "AdjustInventorySearchInput", "3");
		inventory.SearchProductInventoryAdjust();
		App.Set(I + "AdjustInvInput", -1);
		inventory.AdjustInventoryGetNewStock();
		Assert.Equal(3, App.Get<SpinBox>(I + "AdjustInvNewStock").Value);
		// With no note typed, the window title is empty and stock stays at 4, so an adjustment
		// needs a note.
		inventory.AdjustInventory();
		Assert.Equal("", App.Message());
		Assert.Equal("4", GlobalManager.GetProduct("3")[5]);
		App.Type(I + "AdjustInvNotes", "Broken");
		inventory.AdjustInventory();
		Assert.Equal("MSG_TITLE_7", App.Message());
		Assert.Equal("3", GlobalManager.GetProduct("3")[5]);
		// In the second movement the stock before is 4, the change is -1, and the note is the one
		// typed.
		Assert.Equal(new[] { "4", "-1", "Broken" }, GlobalManager.GetAllInventoryMovements()[1].Skip(4));
		App.Type(I + "AdjustInventorySearchInput", "3");
		inventory.SearchProductInventoryAdjust();
		App.Set(I + "AdjustInvInput", -3);
		// This calls AdjustInventoryGetNewCost rather than the stock helper. The cost of product 3
		// still reads 2.5 and its stock drops from 3 to 0.
		inventory.AdjustInventoryGetNewCost();
		App.Type(I + "AdjustInvNotes", "Sold out");
		inventory.AdjustInventory();
		Assert.Equal(new[] { "2.5", "4", "0", "0" }, GlobalManager.GetProduct("3").Skip(2).Take(4));

		for (int i = 0; i < 10; i++) GlobalManager.RegisterInventoryMovement("1", "15", "1", "Count " + i);
		// Movements are listed ten to a page, newest first, so the last of the ten added here
		// heads the list.
		inventory.ListInventoryMovements();
		Assert.Equal(10, App.Get<Node>(I + "InventoryMovementsMenu").GetChildCount());
		Assert.Equal("Count 9", Labels(I + "InventoryMovementsMenu", "Organizer/Notes/Value")[0]);
		// The next page is appended after the first ten: the three older movements, again newest
		// first.
		inventory.AddInventoryMovements();
		Assert.Equal(new[] { "Sold out", "Broken", "Entrada de inventario" }, Labels(I + "InventoryMovementsMenu", "Organizer/Notes/Value").Skip(10));
	}

	[Fact]
	public void ReportsTotalTheDayAndPeriodsListSalesAndShowDetails()
	{
		App.MainScreen();
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		// The arguments are date, total, profit, payment type and tax. Per the daily totals below,
		// payment 0 is cash, 1 is card and 3 is other.
		GlobalManager.RegisterNewSale(today, "100", "30", "0", "5");
		GlobalManager.RegisterSaleDetails("1", "Tea", "2", "50", "30", "16");
		GlobalManager.RegisterNewSale(today, "50", "10", "1", "2");
		GlobalManager.RegisterNewSale(today, "20", "5", "3", "1");
		// This sale is dated last year, so it is kept out of every period that follows, the day
		// included.
		GlobalManager.RegisterNewSale((DateTime.Today.Year - 1) + "-01-01", "40", "8", "2", "0");
		const string R = "ReportsMenu/";
		var reports = App.Get<ReportsMenu>("ReportsMenu");
		reports.GetDailySales();
		// Only today's three sales count. The total is 100 + 50 + 20 = 170 and the tax is 5 + 2 +
		// 1 = 8. Profits are (30 + 10 + 5) − 8 = 37. Transfer is $0 because only last year's sale
		// used it.
		Assert.Equal(new[] { "$170", "$37", "$8", "$100", "$50", "$0", "$20" },
			new[] { "DailyTotal", "DailyProfits", "DailyTaxes", "DailyCash", "DailyCard", "DailyTransfer", "DailyOther" }.Select(l => App.Text(R + l)));
		var payments = App.Get<Charts.Chart>(R + "DailyPaymentsChart");
		Assert.Equal("$170", payments.center_text);
		Assert.Equal(100f, (float)payments.data["GEN_CASH"]);
		// The payment type chart counts sales rather than money: one sale was paid with other.
		Assert.Equal(1f, (float)App.Get<Charts.Chart>(R + "DailyPaymentsTypeChart").data["GEN_OTHER"]);
		Assert.Equal(new[] { "Ana Admin", "Ana Admin", "Ana Admin" }, Labels(R + "SalesListDailyMenu", "Organizer/Date/Value"));

		var chart = App.Get<Charts.Chart>(R + "SalesChart");
		// The expected point count for each period: for the week, the days since Monday plus one
		// (on a Wednesday, (3 + 6) % 7 + 1 = 3); seven for the last 7 days; the day of the month;
		// and the month number for the year.
		foreach ((Action period, string name, int points) in new (Action, string, int)[]
		{
			(reports.GetCurrentWeekSales, "week", ((int)DateTime.Today.DayOfWeek + 6) % 7 + 1),
			(reports.GetLast7DaysSales, "last 7 days", 7),
			(reports.GetCurrentMonthSales, "month", DateTime.Today.Day),
			(reports.GetCurrentYearSales, "year", DateTime.Today.Month),
		})
		{
			period();
			Assert.Equal(name, chart.period);
			// A period with a single point still gets two, so the first day of a week, month or
			// year is drawn as a line.
			Assert.Equal(Math.Max(points, 2), chart.totals.Count);
			// Today is the last point, and it holds all three of today's sales.
			Assert.Equal(170, chart.totals[points - 1].Y);
			Assert.Equal(37, chart.profits[points - 1].Y);
			Assert.Equal(new[] { "$170", "$37", "$8", "3", "$20" },
				new[] { "GeneralTotal", "GeneralProfits", "GeneralTax", "GeneralSalesAmount", "GeneralOther" }.Select(l => App.Text(R + l)));
			Assert.Equal("$170", App.Get<Charts.Chart>(R + "GeneralPaymentsChart").center_text);
		}

		// No sale 99 exists, so an error shows and the details tab is not opened.
		reports.GetSalesDetails("99");
		Assert.Equal("ERR_TITLE_4", App.Message());
		reports.GetSalesDetails("1");
		Assert.Equal(2, App.Get<TabContainer>(R + "ReportsTab").CurrentTab);
		Assert.Equal(new[] { "Ana Admin", "GEN_CASH" }, new[] { App.Text(R + "SaleCashier"), App.Text(R + "SalePaymentType") });
		Assert.Equal("Tea", App.Get<Node>(R + "SaleDetailsMenu").GetChild(0).GetNode<Label>("Organizer/Name/Value").Text);

		// There are now fourteen sales, thirteen of them dated today.
		for (int i = 0; i < 10; i++) GlobalManager.RegisterNewSale(today, "1", "1", "0", "0");
		reports.ListSales();
		App.Frames();
		Assert.Equal(10, App.Get<Node>(R + "SalesListMenu").GetChildCount());
		reports.AddSales();
		// The second page appends the four oldest IDs, newest first.
		Assert.Equal(new[] { "4", "3", "2", "1" }, Labels(R + "SalesListMenu", "Organizer/ID/Value").Skip(10));
		reports.GetDailySales();
		reports.ListSales();
		reports.AddSales(true);
		App.Frames();
		// The daily list ends up with all thirteen of today's sales and never last year's.
		Assert.Equal(13, App.Get<Node>(R + "SalesListDailyMenu").GetChildCount());
	}
}
