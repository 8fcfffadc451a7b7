/*
 * Builds the reports screen from sale rows that GlobalManager returns as string arrays. In each
 * row, column 0 is the id, 1 a parsed date, 2 the amount, 3 the profit, 5 the payment code and 6
 * the tax; column 4 is shown as the cashier. GetDailySales fills the daily labels and charts, then
 * rebuilds the daily list. The week, last-7-days, month and year methods all write to the same
 * general labels and charts, so whichever ran last is what is shown. ListSales and AddSales page
 * through sales ten at a time, keeping a per-list counter as the offset. GetSalesDetails fills the
 * details tab for one sale id.
 */
using Godot;
using System;

public partial class ReportsMenu : MarginContainer
{
	[ExportCategory("Daily")]
	[Export] private Label dailyTotal;
	[Export] private Label dailyProfits;
	[Export] private Label dailyTaxes;
	[Export] private Label dailyCash;
	[Export] private Label dailyCard;
	[Export] private Label dailyTransfer;
	[Export] private Label dailyOther;
	[Export] private Node dailyPaymentsChart;
	[Export] private Node dailyPaymentsTypeChart;
	[Export] private Node salesListDailyMenu;
	/// <summary>
	/// Number of rows currently in the daily list. ListSales resets it, every added row increments
	/// it, and AddSales uses it as the fetch offset.
	/// </summary>
	private int dailySalesCounter;

	[ExportCategory("General")]
	[Export] private Node salesChart;
	[Export] private Label generalTotal;
	[Export] private Label generalProfits;
	[Export] private Label generalTax;
	[Export] private Label generalSalesAmount;
	[Export] private Label generalCash;
	[Export] private Label generalCard;
	[Export] private Label generalTransfer;
	[Export] private Label generalOther;
	[Export] private Node generalPaymentsChart;
	[Export] private Node generalPaymentsTypeChart;

	[ExportCategory("Listing")]
	public PackedScene salesListing = GD.Load<PackedScene>("res://Prefabs/ListSales.tscn");
	[Export] private Node salesListMenu;

	[Export] private Node saleDetailsMenu;
	public PackedScene saleDetailsListing = GD.Load<PackedScene>("res://Prefabs/ListSaleDetails.tscn");
	[Export] private LineEdit searchSaleDetails;
	[Export] private Label saleDetailsID;
	[Export] private Label saleCashier;
	[Export] private Label salePaymentType;
	/// <summary>
	/// Same paging counter as dailySalesCounter, but for the general list in salesListMenu.
	/// </summary>
	private int salesCounter;

	[ExportCategory("Misc")]
	[Export] private MainProgram mainProgram;
	/// <summary>
	/// GetSalesDetails relies on tab index 1 and tab index 2 of this container.
	/// </summary>
	[Export] private TabContainer reportsTab;


	public void GetDailySales()
	{
		string[][] sales = GlobalManager.GetDailySales();
		float total = 0;
		float profits = 0;
		float taxes = 0;
		float cash = 0;
		float card = 0;
		float transfer = 0;
		float other = 0;
		int cashCounter = 0;
		int cardCounter = 0;
		int transferCounter = 0;
		int otherCounter = 0;

		// Every row adds to total, profits and taxes. This switch has no default, so a payment
		// code outside "0" to "3" is counted in the total but in no payment bucket or count.
		foreach (string[] sale in sales)
		{
			total += float.Parse(sale[2]);
			profits += float.Parse(sale[3]);
			taxes += float.Parse(sale[6]);
			
			switch (sale[5])
			{
				case "0":
					cash += float.Parse(sale[2]);
					cashCounter += 1;
					break;
				case "1":
					card += float.Parse(sale[2]);
					cardCounter += 1;
					break;
				case "2":
					transfer += float.Parse(sale[2]);
					transferCounter += 1;
					break;
				case "3":
					other += float.Parse(sale[2]);
					otherCounter += 1;
					break;
			}
		}

		dailyTotal.Text = "$" + MathF.Round(total, 2).ToString();
		// In demo mode profit is shown as stored. Otherwise taxes are subtracted: for example,
		// profits 50 and taxes 8 display as $42.
		dailyProfits.Text = "$" + (GlobalManager.isDemoMode ? MathF.Round(profits, 2) : MathF.Round(profits - taxes, 2)).ToString();
		dailyTaxes.Text = GlobalManager.isDemoMode ? "$0.00" : "$" + MathF.Round(taxes, 2).ToString();
		dailyCash.Text = "$" + MathF.Round(cash, 2).ToString();
		dailyCard.Text = "$" + MathF.Round(card, 2).ToString();
		dailyTransfer.Text = "$" + MathF.Round(transfer, 2).ToString();
		dailyOther.Text = "$" + MathF.Round(other, 2).ToString();

		// The amounts are rounded to two places for the chart. The count dictionary below uses the
		// same keys, so the two charts line up by payment type.
		Godot.Collections.Dictionary<string, float> payments = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", MathF.Round(cash,2) },
			{ "GEN_CARD", MathF.Round(card,2) },
			{ "GEN_TRANSFER", MathF.Round(transfer,2) },
			{ "GEN_OTHER", MathF.Round(other,2) }
		};

		Godot.Collections.Dictionary<string, float> paymentCounts = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", cashCounter },
			{ "GEN_CARD", cardCounter },
			{ "GEN_TRANSFER", transferCounter },
			{ "GEN_OTHER", otherCounter }
		};

		// The centre text uses the unrounded total, while the label above uses the rounded value.
		dailyPaymentsChart.Set("center_text", "$" + total.ToString());
		dailyPaymentsChart.Call("set_new_data", payments);
		dailyPaymentsTypeChart.Call("set_new_data", paymentCounts);

		// Refreshes the daily list from offset 0, which resets dailySalesCounter.
		ListSales(true);
	}

	/// <summary>
	/// Rebuilds either the daily list or the general list from the first batch of 10 sales. It
	/// resets that list's counter, which AddSales uses as its paging offset.
	/// </summary>
	public void ListSales(bool fromDaily = false)
	{
		string[][] sales;
		Node listing = salesListMenu;

		if (fromDaily)
		{
			dailySalesCounter = 0;
			sales = GlobalManager.GetSalesBatch(10, 0, true);
			listing = salesListDailyMenu;
		}
		else
		{
			salesCounter = 0;
			sales = GlobalManager.GetSalesBatch(10, 0, false);
			listing = salesListMenu;
		}
		// Clears the old rows but keeps the child named LoadMore, and remembers it so it can be
		// moved back to the end.
		Godot.Collections.Array<Node> nodes = listing.GetChildren();
		Node saveNode = null;
		foreach (Node n in nodes)
		{
			if (n.Name != "LoadMore")
			{
				// QueueFree frees the old rows at the end of the frame. The child list was taken
				// before any new rows are added, so the new rows are never freed by this loop.
				n.QueueFree();
			}
			else
			{
				saveNode = n;
			}
		}

		foreach (string[] sale in sales)
		{
			// The daily list passes column 4 where the general list passes column 1.
			ListSales newListing = (ListSales)salesListing.Instantiate();
			listing.AddChild(newListing);
			newListing.reportsManager = this;
			if (fromDaily)
			{
				newListing.GetDataDaily(sale[0], sale[4], sale[2], sale[3]);
				dailySalesCounter += 1;
			}
			else
			{
				newListing.GetData(sale[0], sale[1], sale[2], sale[3]);
				salesCounter += 1;
			}
			// Moves LoadMore after the row just added, so it stays the last child.
			listing.MoveChild(saveNode, listing.GetChildCount());
		}
	}

	/// <summary>
	/// Appends the next batch of up to ten rows below the existing ones. The offset is the list's
	/// counter. For example, after ListSales has shown 10 rows, this fetches GetSalesBatch(10, 10,
	/// ...) and the counter becomes 20. An empty batch adds nothing and leaves the counter
	/// unchanged.
	/// </summary>
	public void AddSales(bool fromDaily = false)
	{
		int saleCounter = fromDaily ? dailySalesCounter : salesCounter;
		string[][] newSales;
		Node listing = salesListMenu;

		if (fromDaily)
		{
			newSales = GlobalManager.GetSalesBatch(10, saleCounter, true);
			listing = salesListDailyMenu;
		}
		else
		{
			newSales = GlobalManager.GetSalesBatch(10, saleCounter, false);
			listing = salesListMenu;
		}
		// Only finds LoadMore here; existing rows are kept, unlike in ListSales.
		Godot.Collections.Array<Node> nodes = listing.GetChildren();
		Node saveNode = null;
		foreach (Node n in nodes)
		{
			if (n.Name == "LoadMore")
			{
				saveNode = n;
			}
		}

		foreach (string[] sale in newSales)
		{
			ListSales newListing = (ListSales)salesListing.Instantiate();
			listing.AddChild(newListing);
			newListing.reportsManager = this;
			if (fromDaily)
			{
				newListing.GetDataDaily(sale[0], sale[4], sale[2], sale[3]);
				dailySalesCounter += 1;
			}
			else
			{
				newListing.GetData(sale[0], sale[1], sale[2], sale[3]);
				salesCounter += 1;
			}
			listing.MoveChild(saveNode, listing.GetChildCount());
		}
	}

	/// <summary>
	/// Handler for the search button; it passes the typed text on as the sale id.
	/// </summary>
	public void GetSalesDetailButton()
	{
		GetSalesDetails(searchSaleDetails.Text);
	}

	public void GetSalesDetails(string saleID)
	{
		// An unknown id leaves the details tab as it is and shows a warning instead.
		if (GlobalManager.DoesSaleExist(saleID))
		{
			string[][] details = GlobalManager.GetSaleDetails(saleID);

			// Clears the previous rows and labels first. This also empties the search box, which
			// is harmless because saleID has already been passed in as a parameter.
			ClearSaleDetails();

			// When tab 1 is not the current tab, the general list is rebuilt from offset 0 before
			// switching to the details tab (2).
			if (reportsTab.CurrentTab != 1)
			{
				ListSales();
			}
			reportsTab.CurrentTab = 2;

			foreach (string[] detail in details)
			{
				ListSaleDetails newDetail = (ListSaleDetails)saleDetailsListing.Instantiate();
				saleDetailsMenu.AddChild(newDetail);
				// Detail columns 1 to 4 are passed to the row; column 0 is not used.
				newDetail.GetData(detail[1], detail[2], detail[3], detail[4]);
			}

			string[] sale = GlobalManager.GetSale(saleID);
			saleDetailsID.Text = sale[0];
			saleCashier.Text = sale[4];
			int paymentType = int.Parse(sale[5]);
			// Unlike GetDailySales, the default case here catches code 3 and every other value as
			// GEN_OTHER. int.Parse throws if sale[5] is not numeric.
			switch (paymentType)
			{
				case 0:
					salePaymentType.Text = "GEN_CASH";
					break;
				case 1:
					salePaymentType.Text = "GEN_CARD";
					break;
				case 2:
					salePaymentType.Text = "GEN_TRANSFER";
					break;
				default:
					salePaymentType.Text = "GEN_OTHER";
					break;
			}
		}
		else
		{
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_4", "ERR_DESC_5");
		}
	}

	public void ClearSaleDetails()
	{
		// The children are captured before the labels are cleared, and are then queued for
		// freeing.
		Godot.Collections.Array<Node> children = saleDetailsMenu.GetChildren();
		saleDetailsID.Text = "";
		searchSaleDetails.Text = "";
		saleCashier.Text = "";
		salePaymentType.Text = "";

		foreach (Node child in children)
		{
			child.QueueFree();
		}
	}

	/// <summary>
	/// Buckets the current week's sales by weekday, then plots only the days up to today.
	/// </summary>
	public void GetCurrentWeekSales()
	{
		string[][] sales = GlobalManager.GetCurrentWeekSales();

		float[] weeklyTotals = new float[7];
		float[] weeklyProfits = new float[7];

		float total = 0;
		float profits = 0;
		float taxes = 0;
		int saleCounter = 0;

		float cash = 0;
		float card = 0;
		float transfer = 0;
		float other = 0;

		int cashCounter = 0;
		int cardCounter = 0;
		int transferCounter = 0;
		int otherCounter = 0;

		foreach (string[] sale in sales)
		{
			saleCounter += 1;
			
			DateTime date = DateTime.Parse(sale[1]);
			// DayOfWeek puts Sunday at 0. Mapping it to 7 gives Monday=1 through Sunday=7, so
			// dayOfWeek - 1 indexes 0 to 6.
			int dayOfWeek = (int)date.DayOfWeek;
			if (dayOfWeek == 0) dayOfWeek = 7;
			
			float saleAmount = float.Parse(sale[2]);
			float profitAmount = float.Parse(sale[3]);
			float taxAmount = float.Parse(sale[6]);

			weeklyTotals[dayOfWeek - 1] += saleAmount;
			weeklyProfits[dayOfWeek - 1] += GlobalManager.isDemoMode ? profitAmount : profitAmount - taxAmount;

			total += saleAmount;
			profits += profitAmount;
			taxes += taxAmount;

			switch (sale[5])
			{
				case "0":
					cash += saleAmount;
					cashCounter += 1;
					break;
				case "1":
					card += saleAmount;
					cardCounter += 1;
					break;
				case "2":
					transfer += saleAmount;
					transferCounter += 1;
					break;
				// Here, unlike the daily view, any code other than "0", "1" or "2" counts as
				// other.
				default:
					other += saleAmount;
					otherCounter += 1;
					break;
			}
		}

		Godot.Collections.Array<Vector2> coordsTotal = new Godot.Collections.Array<Vector2>();
		Godot.Collections.Array<Vector2> coordsProfit = new Godot.Collections.Array<Vector2>();

		// Stops at today's weekday. For example, on a Wednesday todayIndex is 3, so the points are
		// x=1, 2 and 3, and later days of the week are never plotted.
		for (int i = 0; i < 7; i++)
		{
			DateTime today = DateTime.Now;
			int todayIndex = (int)today.DayOfWeek;
			if (todayIndex == 0) todayIndex = 7;
			if (i >= todayIndex) break;

			coordsTotal.Add(new Vector2(i + 1, weeklyTotals[i]));
			coordsProfit.Add(new Vector2(i + 1, weeklyProfits[i]));
		}

		// On Monday only one point exists. A copy 0.02 to its right is added so the chart always
		// receives at least two points.
		if (coordsTotal.Count == 1)
		{
			Vector2 pad = new Vector2(coordsTotal[0].X + 0.02f, coordsTotal[0].Y);
			Vector2 pad2 = new Vector2(coordsProfit[0].X + 0.02f, coordsProfit[0].Y);
			coordsTotal.Add(pad);
			coordsProfit.Add(pad2);
		}

		// The chart method name is passed as a string and resolved at runtime, together with the
		// two coordinate arrays.
		salesChart.Call("get_weekly_sales", coordsTotal, coordsProfit);
		generalTotal.Text = "$" + MathF.Round(total, 2).ToString();
		// Same profit-versus-tax rule as the daily labels.
		generalProfits.Text = "$" + (GlobalManager.isDemoMode ? MathF.Round(profits, 2) : MathF.Round(profits - taxes, 2));
		generalTax.Text = GlobalManager.isDemoMode ? "$0.00" : "$" + MathF.Round(taxes, 2).ToString();
		generalSalesAmount.Text = saleCounter.ToString();
		generalCash.Text = "$" + MathF.Round(cash, 2).ToString();
		generalCard.Text = "$" + MathF.Round(card, 2).ToString();
		generalTransfer.Text = "$" + MathF.Round(transfer, 2).ToString();
		generalOther.Text = "$" + MathF.Round(other, 2).ToString();

		Godot.Collections.Dictionary<string, float> payments = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", MathF.Round(cash,2) },
			{ "GEN_CARD", MathF.Round(card,2) },
			{ "GEN_TRANSFER", MathF.Round(transfer,2) },
			{ "GEN_OTHER", MathF.Round(other,2) }
		};

		Godot.Collections.Dictionary<string, float> paymentCounts = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", cashCounter },
			{ "GEN_CARD", cardCounter },
			{ "GEN_TRANSFER", transferCounter },
			{ "GEN_OTHER", otherCounter }
		};

		generalPaymentsChart.Set("center_text", "$" + total.ToString());
		generalPaymentsChart.Call("set_new_data", payments);
		generalPaymentsTypeChart.Call("set_new_data", paymentCounts);
	}

	/// <summary>
	/// Unlike the calendar-week view, this covers a rolling window that ends today and always plots
	/// seven points.
	/// </summary>
	public void GetLast7DaysSales()
	{
		string[][] sales = GlobalManager.GetLast7DaysSales();

		float[] weeklyTotals = new float[7];
		float[] weeklyProfits = new float[7];

		float total = 0;
		float profits = 0;
		float taxes = 0;
		int saleCounter = 0;

		float cash = 0;
		float card = 0;
		float transfer = 0;
		float other = 0;

		int cashCounter = 0;
		int cardCounter = 0;
		int transferCounter = 0;
		int otherCounter = 0;

		// Both dates are truncated to midnight, so the time of day cannot shift a sale into the
		// wrong day.
		DateTime today = DateTime.Now.Date;

		foreach (string[] sale in sales)
		{
			saleCounter += 1;

			DateTime saleDate = DateTime.Parse(sale[1]).Date;
			// Rows outside 0 to 6 days ago still raise saleCounter, but add nothing to the sums or
			// the buckets.
			int daysAgo = (int)(today - saleDate).TotalDays;

			if (daysAgo >= 0 && daysAgo <= 6)
			{
				// Today goes to the rightmost bucket. For example, a sale from 2 days ago goes to
				// index 4, which is plotted at x=5, and one from 6 days ago goes to index 0.
				int index = 6 - daysAgo;

				float saleAmount = float.Parse(sale[2]);
				float profitAmount = float.Parse(sale[3]);
				float taxAmount = float.Parse(sale[6]);

				weeklyTotals[index] += saleAmount;
				weeklyProfits[index] += GlobalManager.isDemoMode ? profitAmount : profitAmount - taxAmount;

				total += saleAmount;
				profits += profitAmount;
				taxes += taxAmount;

				switch (sale[5])
				{
					case "0": cash += saleAmount; cashCounter++; break;
					case "1": card += saleAmount; cardCounter++; break;
					case "2": transfer += saleAmount; transferCounter++; break;
					default:  other += saleAmount; otherCounter++; break;
				}
			}
		}

		Godot.Collections.Array<Vector2> coordsTotal = new Godot.Collections.Array<Vector2>();
		Godot.Collections.Array<Vector2> coordsProfit = new Godot.Collections.Array<Vector2>();

		// All seven points are always added, so no single-point padding is needed here.
		for (int i = 0; i < 7; i++)
		{
			coordsTotal.Add(new Vector2(i + 1, weeklyTotals[i]));
			coordsProfit.Add(new Vector2(i + 1, weeklyProfits[i]));
		}

		salesChart.Call("get_last_7_days_sales", coordsTotal, coordsProfit);
		generalTotal.Text = "$" + MathF.Round(total, 2).ToString();
		generalProfits.Text = "$" + (GlobalManager.isDemoMode ? MathF.Round(profits, 2) : MathF.Round(profits - taxes, 2));
		generalTax.Text = GlobalManager.isDemoMode ? "$0.00" : "$" + MathF.Round(taxes, 2).ToString();
		generalSalesAmount.Text = saleCounter.ToString();
		generalCash.Text = "$" + MathF.Round(cash, 2).ToString();
		generalCard.Text = "$" + MathF.Round(card, 2).ToString();
		generalTransfer.Text = "$" + MathF.Round(transfer, 2).ToString();
		generalOther.Text = "$" + MathF.Round(other, 2).ToString();

		Godot.Collections.Dictionary<string, float> payments = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", MathF.Round(cash,2) },
			{ "GEN_CARD", MathF.Round(card,2) },
			{ "GEN_TRANSFER", MathF.Round(transfer,2) },
			{ "GEN_OTHER", MathF.Round(other,2) }
		};

		Godot.Collections.Dictionary<string, float> paymentCounts = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", cashCounter },
			{ "GEN_CARD", cardCounter },
			{ "GEN_TRANSFER", transferCounter },
			{ "GEN_OTHER", otherCounter }
		};

		generalPaymentsChart.Set("center_text", "$" + total.ToString());
		generalPaymentsChart.Call("set_new_data", payments);
		generalPaymentsTypeChart.Call("set_new_data", paymentCounts);
	}

	public void GetCurrentMonthSales()
	{
		string[][] sales = GlobalManager.GetCurrentMonthSales();
		DateTime now = DateTime.Now;
		// There is one bucket per day of the current month, so day - 1 indexes them.
		int daysInMonth = DateTime.DaysInMonth(now.Year, now.Month);

		float[] monthlyTotals = new float[daysInMonth];
		float[] monthlyProfits = new float[daysInMonth];

		float total = 0;
		float profits = 0;
		float taxes = 0;
		int saleCounter = 0;

		float cash = 0;
		float card = 0;
		float transfer = 0;
		float other = 0;

		int cashCounter = 0;
		int cardCounter = 0;
		int transferCounter = 0;
		int otherCounter = 0;

		foreach (string[] sale in sales)
		{
			saleCounter++;

			DateTime date = DateTime.Parse(sale[1]);
			int day = date.Day;

			float saleAmount = float.Parse(sale[2]);
			float profitAmount = float.Parse(sale[3]);
			float taxAmount = float.Parse(sale[6]);

			monthlyTotals[day - 1] += saleAmount;
			monthlyProfits[day - 1] += GlobalManager.isDemoMode ? profitAmount : profitAmount - taxAmount;

			total += saleAmount;
			profits += profitAmount;
			taxes += taxAmount;

			switch (sale[5])
			{
				case "0": cash += saleAmount; cashCounter++; break;
				case "1": card += saleAmount; cardCounter++; break;
				case "2": transfer += saleAmount; transferCounter++; break;
				default:  other += saleAmount; otherCounter++; break;
			}
		}

		Godot.Collections.Array<Vector2> coordsTotal = new Godot.Collections.Array<Vector2>();
		Godot.Collections.Array<Vector2> coordsProfit = new Godot.Collections.Array<Vector2>();

		// Plots days 1 through today. For example, on the 15th there are 15 points, and later days
		// are left out.
		for (int i = 0; i < daysInMonth; i++)
		{
			DateTime today = DateTime.Now;
			if (i >= today.Day) break;

			coordsTotal.Add(new Vector2(i + 1, monthlyTotals[i]));
			coordsProfit.Add(new Vector2(i + 1, monthlyProfits[i]));
		}

		// On the 1st only one point exists, so it is padded the same way as the weekly chart.
		if (coordsTotal.Count == 1)
		{
			Vector2 pad = new Vector2(coordsTotal[0].X + 0.02f, coordsTotal[0].Y);
			Vector2 pad2 = new Vector2(coordsProfit[0].X + 0.02f, coordsProfit[0].Y);
			coordsTotal.Add(pad);
			coordsProfit.Add(pad2);
		}

		// The month length is passed so the chart knows the full x range even though only past
		// days are plotted.
		salesChart.Call("get_monthly_sales", coordsTotal, coordsProfit, daysInMonth);
		generalTotal.Text = "$" + MathF.Round(total, 2).ToString();
		generalProfits.Text = "$" + (GlobalManager.isDemoMode ? MathF.Round(profits, 2) : MathF.Round(profits - taxes, 2));
		generalTax.Text = GlobalManager.isDemoMode ? "$0.00" : "$" + MathF.Round(taxes, 2).ToString();
		generalSalesAmount.Text = saleCounter.ToString();
		generalCash.Text = "$" + MathF.Round(cash, 2).ToString();
		generalCard.Text = "$" + MathF.Round(card, 2).ToString();
		generalTransfer.Text = "$" + MathF.Round(transfer, 2).ToString();
		generalOther.Text = "$" + MathF.Round(other, 2).ToString();

		Godot.Collections.Dictionary<string, float> payments = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", MathF.Round(cash,2) },
			{ "GEN_CARD", MathF.Round(card,2) },
			{ "GEN_TRANSFER", MathF.Round(transfer,2) },
			{ "GEN_OTHER", MathF.Round(other,2) }
		};

		Godot.Collections.Dictionary<string, float> paymentCounts = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", cashCounter },
			{ "GEN_CARD", cardCounter },
			{ "GEN_TRANSFER", transferCounter },
			{ "GEN_OTHER", otherCounter }
		};

		generalPaymentsChart.Set("center_text", "$" + total.ToString());
		generalPaymentsChart.Call("set_new_data", payments);
		generalPaymentsTypeChart.Call("set_new_data", paymentCounts);
	}

	/// <summary>
	/// Buckets the year's sales by calendar month and plots January through the current month.
	/// </summary>
	public void GetCurrentYearSales()
	{
		string[][] sales = GlobalManager.GetCurrentYearSales();
		DateTime now = DateTime.Now;
		// The buckets are indexed by month - 1 (0 to 11). Their length is the current month's day
		// count, which is at least 28, so every month index fits.
		int daysInMonth = DateTime.DaysInMonth(now.Year, now.Month);

		float[] monthlyTotals = new float[daysInMonth];
		float[] monthlyProfits = new float[daysInMonth];

		float total = 0;
		float profits = 0;
		float taxes = 0;
		int saleCounter = 0;

		float cash = 0;
		float card = 0;
		float transfer = 0;
		float other = 0;

		int cashCounter = 0;
		int cardCounter = 0;
		int transferCounter = 0;
		int otherCounter = 0;

		foreach (string[] sale in sales)
		{
			saleCounter++;

			DateTime date = DateTime.Parse(sale[1]);
			int month = date.Month;

			float saleAmount = float.Parse(sale[2]);
			float profitAmount = float.Parse(sale[3]);
			float taxAmount = float.Parse(sale[6]);

			monthlyTotals[month - 1] += saleAmount;
			monthlyProfits[month - 1] += GlobalManager.isDemoMode ? profitAmount : profitAmount - taxAmount;

			total += saleAmount;
			profits += profitAmount;
			taxes += taxAmount;

			switch (sale[5])
			{
				case "0": cash += saleAmount; cashCounter++; break;
				case "1": card += saleAmount; cardCounter++; break;
				case "2": transfer += saleAmount; transferCounter++; break;
				default:  other += saleAmount; otherCounter++; break;
			}
		}

		Godot.Collections.Array<Vector2> coordsTotal = new Godot.Collections.Array<Vector2>();
		Godot.Collections.Array<Vector2> coordsProfit = new Godot.Collections.Array<Vector2>();

		// Stops at the current month. For example, in April the points are x=1 to 4. In January
		// only one point exists and the padding below applies.
		for (int i = 0; i < 12; i++)
		{
			DateTime today = DateTime.Now;
			if (i >= today.Month) break;

			coordsTotal.Add(new Vector2(i + 1, monthlyTotals[i]));
			coordsProfit.Add(new Vector2(i + 1, monthlyProfits[i]));
		}

		if (coordsTotal.Count == 1)
		{
			Vector2 pad = new Vector2(coordsTotal[0].X + 0.02f, coordsTotal[0].Y);
			Vector2 pad2 = new Vector2(coordsProfit[0].X + 0.02f, coordsProfit[0].Y);
			coordsTotal.Add(pad);
			coordsProfit.Add(pad2);
		}

		// Unlike the monthly chart, no length argument is passed here.
		salesChart.Call("get_yearly_sales", coordsTotal, coordsProfit);
		generalTotal.Text = "$" + MathF.Round(total, 2).ToString();
		generalProfits.Text = "$" + (GlobalManager.isDemoMode ? MathF.Round(profits, 2) : MathF.Round(profits - taxes, 2));
		generalTax.Text = GlobalManager.isDemoMode ? "$0.00" : "$" + MathF.Round(taxes, 2).ToString();
		generalSalesAmount.Text = saleCounter.ToString();
		generalCash.Text = "$" + MathF.Round(cash, 2).ToString();
		generalCard.Text = "$" + MathF.Round(card, 2).ToString();
		generalTransfer.Text = "$" + MathF.Round(transfer, 2).ToString();
		generalOther.Text = "$" + MathF.Round(other, 2).ToString();

		Godot.Collections.Dictionary<string, float> payments = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", MathF.Round(cash,2) },
			{ "GEN_CARD", MathF.Round(card,2) },
			{ "GEN_TRANSFER", MathF.Round(transfer,2) },
			{ "GEN_OTHER", MathF.Round(other,2) }
		};

		Godot.Collections.Dictionary<string, float> paymentCounts = new Godot.Collections.Dictionary<string, float>
		{
			{ "GEN_CASH", cashCounter },
			{ "GEN_CARD", cardCounter },
			{ "GEN_TRANSFER", transferCounter },
			{ "GEN_OTHER", otherCounter }
		};

		generalPaymentsChart.Set("center_text", "$" + total.ToString());
		generalPaymentsChart.Call("set_new_data", payments);
		generalPaymentsTypeChart.Call("set_new_data", paymentCounts);
	}
}
