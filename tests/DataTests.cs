/*
 * Checks GlobalManager's storage directly on an empty user folder, with no screen involved. It
 * covers the position of each product field, department counts and stock, paging of sales newest
 * first, the date ranges of the period queries, and the trial rows. Png is a short byte array
 * stored as a picture, which must come back byte for byte.
 */
using System;
using System.Linq;
using Godot;
using Xunit;

public class DataTests
{
	public static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 1, 2, 3 };

	[Fact]
	public void ProductKeepsEachFieldWhereItsCallersReadIt()
	{
		App.Start();
		// The positional call fills all seventeen product fields. The second product passes null
		// as its picture.
		GlobalManager.RegisterProductToDataBase("7", "Green Tea", "2.5", "4", false, "12", "3", Png, "16", false, "0", "", "2", true, "3.5", "10", "10");
		GlobalManager.RegisterProductToDataBase("9", "Repair", "0", "30", true, "0", "0", null, "0");
		string[] tea = GlobalManager.GetProduct("7");
		Assert.Equal(17, tea.Length);
		// Index 7 is "true" because a picture was given. Product 9 below, registered with null,
		// reads "false".
		Assert.Equal(new[] { "7", "Green Tea", "2.5", "4", "0", "12", "3", "true", "16" }, tea.Take(9));
		Assert.Equal(new[] { "2", "1", "3.5", "10" }, tea.Skip(12).Take(4));
		Assert.Equal(Png, GlobalManager.GetProductImage("7").GetImage().SavePngToBuffer());
		Assert.Equal("false", GlobalManager.GetProduct("9")[7]);
		// Index 4 stores the boolean argument as "1" or "0".
		Assert.Equal("1", GlobalManager.GetProduct("9")[4]);
		// GetAllProducts returns a shorter row in a different order: id, name, cost, price, tax,
		// flag, stock and department.
		Assert.Equal(new[] { "7", "Green Tea", "2.5", "4", "16", "0", "12", "2" }, GlobalManager.GetAllProducts()[0]);
		Assert.Equal("Green Tea", GlobalManager.SearchProducts("tea").Single()[1]);
		// SearchProducts matches on ID as well as on name.
		Assert.Equal("Repair", GlobalManager.SearchProducts("9").Single()[1]);
		// The latest ID is the highest one, 9.
		Assert.Equal(9, GlobalManager.GetLatestProductID());

		GlobalManager.AdjustInventory("7", -2);
		// Adjusting by -2 takes stock 12 down to 10.
		Assert.Equal("10", GlobalManager.GetProduct("7")[5]);
		GlobalManager.UpdateProductToDataBase("7", "8", "Black Tea", "2.5", "4", false, "10", "3", Png, "16");
		// Updating with the new ID 8 moves the row, so 7 is gone.
		Assert.False(GlobalManager.DoesProductExist("7"));
		Assert.Equal("Black Tea", GlobalManager.GetProduct("8")[1]);
		GlobalManager.DeleteProductFromDataBase("8");
		Assert.False(GlobalManager.DoesProductExist("8"));
	}

	[Fact]
	public void DepartmentCountsItsProductsAndSumsTheirStock()
	{
		App.Start();
		GlobalManager.RegisterDepartmentToDataBase("1", "Drinks");
		GlobalManager.RegisterDepartmentToDataBase("2", "Empty");
		GlobalManager.RegisterProductToDataBase("1", "Tea", "1", "2", false, "5", category: "1");
		GlobalManager.RegisterProductToDataBase("2", "Coffee", "1", "2", false, "7", category: "1");
		// Department 1 has two products with stock 5 + 7 = 12. The empty department sums to 0.
		Assert.Equal(2, GlobalManager.GetDepartmentProducts("1"));
		Assert.Equal(12, GlobalManager.GetDepartmentStock("1"));
		Assert.Equal(0, GlobalManager.GetDepartmentStock("2"));
		Assert.Equal(2, GlobalManager.GetLatestDepartmentID());
		Assert.Equal("Drinks", GlobalManager.SearchDepartment("dri").Single()[1]);
	}

	[Fact]
	public void SalesBatchesPageNewestFirstAndKeepTodayWhenAsked()
	{
		App.Start();
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
		// Odd IDs are dated yesterday and even IDs today.
		for (int i = 1; i <= 12; i++)
			GlobalManager.RegisterNewSale(i % 2 == 0 ? today : yesterday, i.ToString(), "1", "0", "0");
		Assert.Equal(12, GlobalManager.GetLatestSaleID());
		string[][] first = GlobalManager.GetSalesBatch(10, 0);
		// The first batch of ten, at offset 0, holds IDs 12 down to 3.
		Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => i.ToString()), first.Select(s => s[0]));
		// Offset 10 returns the last two.
		Assert.Equal(new[] { "2", "1" }, GlobalManager.GetSalesBatch(10, 10).Select(s => s[0]));
		// The today flag keeps only the even IDs, still newest first.
		Assert.Equal(new[] { "12", "10", "8", "6", "4", "2" }, GlobalManager.GetSalesBatch(10, 0, true).Select(s => s[0]));
		Assert.Equal(6, GlobalManager.GetDailySales().Length);
	}

	[Fact]
	public void PeriodQueriesKeepTheirDatesAndDropTheOthers()
	{
		App.Start();
		DateTime today = DateTime.Today;
		// Days since Monday are (DayOfWeek + 6) % 7; for Sunday, (0 + 6) % 7 = 6.
		DateTime monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
		DateTime first = new DateTime(today.Year, today.Month, 1);
		DateTime january = new DateTime(today.Year, 1, 1);
		// Each boundary date is paired with the day just outside it. Distinct is applied because
		// today may also be the Monday or the first of the month.
		DateTime[] dates = { today, today.AddDays(-6), today.AddDays(-7), monday, monday.AddDays(-1), monday.AddDays(6), first, first.AddDays(-1), january, january.AddDays(-1) };
		foreach (DateTime date in dates.Distinct())
			GlobalManager.RegisterNewSale(date.ToString("yyyy-MM-dd"), "1", "1", "0", "0");

		// Compares the sorted dates from column 1 with the dates the range should keep.
		void Check(string[][] sales, Func<DateTime, bool> inside) => Assert.Equal(
			dates.Distinct().Where(inside).Select(d => d.ToString("yyyy-MM-dd")).OrderBy(d => d),
			sales.Select(s => s[1]).OrderBy(d => d));
		Check(GlobalManager.GetCurrentWeekSales(), d => d >= monday && d <= monday.AddDays(6));
		Check(GlobalManager.GetLast7DaysSales(), d => d >= today.AddDays(-6) && d <= today);
		Check(GlobalManager.GetCurrentMonthSales(), d => d.Year == today.Year && d.Month == today.Month);
		Check(GlobalManager.GetCurrentYearSales(), d => d.Year == today.Year);
	}

	[Fact]
	public void TrialRowsReadBackThroughGlobalManagersOwnQueries()
	{
		App.Start();
		Assert.False(GlobalManager.Is30DaysValid());
		GlobalManager.Start30DaysTrial();
		Assert.True(GlobalManager.Is30DaysValid());
		// A SQL NULL comes back as the string "<null>".
		Assert.Equal("<null>", GlobalManager.DBQuery("SELECT NULL AS missing;")[0][0]);
		// Rewrites the trial start to an old date, passing the stored hash, so the trial counts as
		// expired.
		GlobalManager.dbManager.Call("Start30DaysTrial", "2020-01-01", GlobalManager.DBQuery("SELECT value FROM Config WHERE key = \"demoHash\";")[0][0]);
		Assert.False(GlobalManager.Is30DaysValid());
	}
}
