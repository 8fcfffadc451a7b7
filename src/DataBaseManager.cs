using Godot;
using Microsoft.Data.Sqlite;
using System;
using System.Globalization;

public partial class DataBaseManager : GodotObject
{
	/// <summary>
	/// Each statement uses IF NOT EXISTS, so StartDB can run at every start and leaves existing
	/// tables and rows alone. Products, Departments, Providers and Promos take their ids from the
	/// caller, and Config is keyed by its text key.
	/// </summary>
	private static readonly string[] tables =
	{
		"CREATE TABLE IF NOT EXISTS Products (id INTEGER PRIMARY KEY, name TEXT, buyPrice REAL, sellPrice REAL, productIsService INTEGER, stock INTEGER, supplierID INTEGER, image BLOB, tax REAL, useDecimal INTEGER, stockUnit TEXT, stockDecimal REAL, categoryID INTEGER, wholesaleActive INTEGER, wholesalePrice REAL, wholesaleThreshold INTEGER, wholesaleThresholdDecimal REAL);",
		"CREATE TABLE IF NOT EXISTS Departments (id INTEGER PRIMARY KEY, name TEXT);",
		"CREATE TABLE IF NOT EXISTS Providers (id INTEGER PRIMARY KEY, name TEXT, phone TEXT, email TEXT, notes TEXT, address TEXT, banking TEXT);",
		"CREATE TABLE IF NOT EXISTS Promos (id INTEGER PRIMARY KEY, promoType INTEGER, promoName TEXT, promoActive INTEGER, productID INTEGER, buyAtLeast REAL, getFor REAL, categorySelector INTEGER, discountType INTEGER, discountAmount REAL, giftProductID INTEGER);",
		"CREATE TABLE IF NOT EXISTS Sales (id INTEGER PRIMARY KEY AUTOINCREMENT, date TEXT, total REAL, profits REAL, cashier TEXT, paymentType INTEGER, taxes REAL);",
		"CREATE TABLE IF NOT EXISTS SaleDetails (saleID INTEGER, productName TEXT, quantity REAL, price REAL, profits REAL, taxPercentage REAL);",
		"CREATE TABLE IF NOT EXISTS InventoryMovements (id INTEGER PRIMARY KEY AUTOINCREMENT, productID INTEGER, user TEXT, date TEXT, oldStock INTEGER, quantity REAL, notes TEXT);",
		"CREATE TABLE IF NOT EXISTS Config (key TEXT PRIMARY KEY, value TEXT);"
	};

	public void StartDB()
	{
		foreach (string table in tables)
		{
			Execute(table);
		}
	}

	//Products
	public void RegisterNewProduct(string id, string name, string cost, string sell, bool isService, string stock, string supplier, byte[] imageBuffer, string tax, bool useDecimal, string stockUnit, string stockDecimal, string category, bool wholesaleActive, string wholesalePrice, string wholesaleThreshold, string wholesaleThresholdDecimal)
	{
		// An INSERT without a column list binds by position, so these seventeen values must stay
		// in the column order of the Products CREATE statement. Bool arguments bind as 1 or 0, and
		// imageBuffer binds as a BLOB.
		Execute("INSERT INTO Products VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16);",
			Number(id), name, Number(cost), Number(sell), isService, Number(stock), Number(supplier), imageBuffer, Number(tax), useDecimal, stockUnit, Number(stockDecimal), Number(category), wholesaleActive, Number(wholesalePrice), Number(wholesaleThreshold), Number(wholesaleThresholdDecimal));
	}

	public void UpdateProduct(string ogID, string id, string name, string cost, string sell, bool isService, string stock, string supplier, byte[] imageBuffer, string tax, bool useDecimal, string stockUnit, string stockDecimal, string category, bool wholesaleActive, string wholesalePrice, string wholesaleThreshold, string wholesaleThresholdDecimal)
	{
		// ogID is @p0 and picks the row, while the new values start at @p1, so the id itself can
		// be changed. ogID is bound as text. Because id has INTEGER affinity, SQLite turns a
		// numeric string into a number before comparing, so '12' matches row 12. The other id
		// look-ups in this class work the same way.
		Execute("UPDATE Products SET id = @p1, name = @p2, buyPrice = @p3, sellPrice = @p4, productIsService = @p5, stock = @p6, supplierID = @p7, image = @p8, tax = @p9, useDecimal = @p10, stockUnit = @p11, stockDecimal = @p12, categoryID = @p13, wholesaleActive = @p14, wholesalePrice = @p15, wholesaleThreshold = @p16, wholesaleThresholdDecimal = @p17 WHERE id = @p0;",
			ogID, Number(id), name, Number(cost), Number(sell), isService, Number(stock), Number(supplier), imageBuffer, Number(tax), useDecimal, stockUnit, Number(stockDecimal), Number(category), wholesaleActive, Number(wholesalePrice), Number(wholesaleThreshold), Number(wholesaleThresholdDecimal));
	}

	public void DeleteProduct(string id)
	{
		Execute("DELETE FROM Products WHERE id = @p0;", id);
	}

	public bool DoesProductExist(string id)
	{
		return Exists("Products", id);
	}

	public int GetLatestProductID()
	{
		return LatestID("Products");
	}

	/// <summary>
	/// Columns come back in this SELECT's order, so callers read by position, from 0 for id through
	/// 16 for wholesaleThresholdDecimal. The id must exist, because Record reads the first row and
	/// an empty result has none.
	/// </summary>
	public string[] GetProduct(string id)
	{
		// Index 7 tells whether a picture is stored, not the picture itself.
		return Record("SELECT id, name, buyPrice, sellPrice, productIsService, stock, supplierID, CASE WHEN length(image) > 0 THEN 'true' ELSE 'false' END AS image, tax, useDecimal, stockUnit, stockDecimal, categoryID, wholesaleActive, wholesalePrice, wholesaleThreshold, wholesaleThresholdDecimal FROM Products WHERE id = @p0;", id);
	}

	public byte[] GetProductImage(string id)
	{
		// Reads the picture bytes that GetProduct only flags. Row 0 is read, so the id must exist.
		return (byte[])Rows("SELECT image FROM Products WHERE id = @p0;", id)[0].AsGodotDictionary()["image"];
	}

	public Godot.Collections.Array GetAllProducts()
	{
		// SELECT * includes each product's image BLOB, as a byte array in its row.
		return Rows("SELECT * FROM Products;");
	}

	public Godot.Collections.Array SearchProduct(string searchTerm)
	{
		// Matches names containing the term, or an exact id. For example, 'ab' becomes '%ab%' and
		// finds 'Cabbage', and '12' also finds the product whose id is 12. SQLite's LIKE ignores
		// case for ASCII letters, and a % or _ in the term acts as a wildcard.
		return Rows("SELECT * FROM Products WHERE name LIKE @p0 OR id = @p1;", "%" + searchTerm + "%", searchTerm);
	}

	public void UpdateInventoryStock(string id, int amount)
	{
		// The addition happens in SQL on the stored value, so a negative amount lowers the stock
		// and no earlier read is needed.
		Execute("UPDATE Products SET stock = stock + @p1 WHERE id = @p0;", id, amount);
	}

	//Departments
	public void RegisterNewDepartment(string id, string name)
	{
		// INSERT OR REPLACE overwrites a department whose id already exists. The plain INSERT used
		// for products, providers and promos throws on a duplicate id instead.
		Execute("INSERT OR REPLACE INTO Departments VALUES (@p0, @p1);", Number(id), name);
	}

	public void UpdateDepartment(string ogID, string id, string name)
	{
		Execute("UPDATE Departments SET id = @p1, name = @p2 WHERE id = @p0;", ogID, Number(id), name);
	}

	public void DeleteDepartment(string id)
	{
		Execute("DELETE FROM Departments WHERE id = @p0;", id);
	}

	public bool DoesDepartmentExist(string id)
	{
		return Exists("Departments", id);
	}

	public int GetLatestDepartmentID()
	{
		return LatestID("Departments");
	}

	public string[] GetDepartment(string id)
	{
		return Record("SELECT * FROM Departments WHERE id = @p0;", id);
	}

	public Godot.Collections.Array GetAllDepartments()
	{
		return Rows("SELECT * FROM Departments;");
	}

	public Godot.Collections.Array SearchDepartments(string searchTerm)
	{
		return Rows("SELECT * FROM Departments WHERE name LIKE @p0 OR id = @p1;", "%" + searchTerm + "%", searchTerm);
	}

	public int GetDepartmentProducts(string id)
	{
		// COUNT(*) gives one row even when no product has this categoryID, so row 0 always exists
		// and holds 0 in that case.
		return (int)Rows("SELECT COUNT(*) AS amount FROM Products WHERE categoryID = @p0;", id)[0].AsGodotDictionary()["amount"];
	}

	public int GetDepartmentStock(string id)
	{
		// SUM over no rows is NULL, and IFNULL turns it into 0 so the cast always gets a number.
		// Only the integer stock column is summed, not stockDecimal.
		return (int)Rows("SELECT IFNULL(SUM(stock), 0) AS amount FROM Products WHERE categoryID = @p0;", id)[0].AsGodotDictionary()["amount"];
	}

	//Providers
	public void RegisterNewProvider(string id, string name, string phone, string email, string notes, string address, string banking)
	{
		Execute("INSERT INTO Providers VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6);", Number(id), name, phone, email, notes, address, banking);
	}

	public void UpdateProvider(string ogID, string id, string name, string phone, string email, string notes, string address, string banking)
	{
		Execute("UPDATE Providers SET id = @p1, name = @p2, phone = @p3, email = @p4, notes = @p5, address = @p6, banking = @p7 WHERE id = @p0;", ogID, Number(id), name, phone, email, notes, address, banking);
	}

	public void DeleteProvider(string id)
	{
		Execute("DELETE FROM Providers WHERE id = @p0;", id);
	}

	public bool DoesProviderExist(string id)
	{
		return Exists("Providers", id);
	}

	public string[] GetProvider(string id)
	{
		return Record("SELECT * FROM Providers WHERE id = @p0;", id);
	}

	public Godot.Collections.Array GetAllProviders()
	{
		return Rows("SELECT * FROM Providers;");
	}

	public Godot.Collections.Array SearchProvider(string searchTerm)
	{
		return Rows("SELECT * FROM Providers WHERE name LIKE @p0 OR id = @p1;", "%" + searchTerm + "%", searchTerm);
	}

	//Promos
	public void RegisterNewPromo(string id, string promoType, string promoName, bool isActive, string productID, string buyAtLeast, string getFor, string categorySelector, string discountType, string discountAmount, string giftProductID)
	{
		Execute("INSERT INTO Promos VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10);",
			Number(id), Number(promoType), promoName, isActive, Number(productID), Number(buyAtLeast), Number(getFor), Number(categorySelector), Number(discountType), Number(discountAmount), Number(giftProductID));
	}

	public void UpdatePromo(string ogID, string id, string promoType, string promoName, bool isActive, string productID, string buyAtLeast, string getFor, string categorySelector, string discountType, string discountAmount, string giftProductID)
	{
		Execute("UPDATE Promos SET id = @p1, promoType = @p2, promoName = @p3, promoActive = @p4, productID = @p5, buyAtLeast = @p6, getFor = @p7, categorySelector = @p8, discountType = @p9, discountAmount = @p10, giftProductID = @p11 WHERE id = @p0;",
			ogID, Number(id), Number(promoType), promoName, isActive, Number(productID), Number(buyAtLeast), Number(getFor), Number(categorySelector), Number(discountType), Number(discountAmount), Number(giftProductID));
	}

	public void DeletePromo(string id)
	{
		Execute("DELETE FROM Promos WHERE id = @p0;", id);
	}

	public bool DoesPromoExist(string id)
	{
		return Exists("Promos", id);
	}

	public int GetLatestPromoID()
	{
		return LatestID("Promos");
	}

	public string[] GetPromo(string id)
	{
		return Record("SELECT * FROM Promos WHERE id = @p0;", id);
	}

	public Godot.Collections.Array GetAllPromos()
	{
		return Rows("SELECT * FROM Promos;");
	}

	public Godot.Collections.Array SearchPromos(string searchTerm)
	{
		return Rows("SELECT * FROM Promos WHERE promoName LIKE @p0 OR id = @p1;", "%" + searchTerm + "%", searchTerm);
	}

	//Sales
	public void RegisterNewSale(string date, string total, string profits, string cashier, string paymentType, string taxes)
	{
		// The id is worked out inside the INSERT as the highest id plus one, or 1 for an empty
		// table. GetLatestSaleID called right after therefore gives the new sale's id, which is
		// the value SaleDetails rows take as saleID.
		Execute("INSERT INTO Sales VALUES ((SELECT IFNULL(MAX(id), 0) + 1 FROM Sales), @p0, @p1, @p2, @p3, @p4, @p5);", date, Number(total), Number(profits), cashier, Number(paymentType), Number(taxes));
	}

	public void RegisterSaleDetails(string saleID, string productName, string quantity, string price, string profits, string taxPercentage)
	{
		// SaleDetails has no key of its own, so each call adds one more row tied to its sale by
		// saleID.
		Execute("INSERT INTO SaleDetails VALUES (@p0, @p1, @p2, @p3, @p4, @p5);", Number(saleID), productName, Number(quantity), Number(price), Number(profits), Number(taxPercentage));
	}

	public int GetLatestSaleID()
	{
		return LatestID("Sales");
	}

	public bool DoesSaleExist(string saleID)
	{
		return Exists("Sales", saleID);
	}

	public string[] GetSale(string saleID)
	{
		return Record("SELECT * FROM Sales WHERE id = @p0;", saleID);
	}

	public Godot.Collections.Array GetSaleDetails(string saleID)
	{
		Godot.Collections.Array details = new Godot.Collections.Array();
		// Each row dictionary becomes a plain array of its values in column order: saleID,
		// productName, quantity, price, profits, taxPercentage. This order holds because the
		// dictionary keeps columns in insertion order.
		foreach (Variant row in Rows("SELECT * FROM SaleDetails WHERE saleID = @p0;", saleID))
		{
			Godot.Collections.Array values = new Godot.Collections.Array();
			foreach (var column in row.AsGodotDictionary())
			{
				values.Add(column.Value);
			}
			details.Add(values);
		}
		return details;
	}

	public Godot.Collections.Array GetDailySales()
	{
		return SalesBetween(DateTime.Today, DateTime.Today);
	}

	public Godot.Collections.Array GetAllSales()
	{
		return Rows("SELECT * FROM Sales;");
	}

	public Godot.Collections.Array GetSalesBatch(int limit, int offset, bool fromToday)
	{
		// fromToday binds as 1 or 0 in @p2. With 0 the first test is true and every sale
		// qualifies; with 1 only sales whose date text equals today's qualify. Results come newest
		// id first, so limit 10 with offset 20 gives the 21st to 30th newest sales.
		return Rows("SELECT * FROM Sales WHERE (@p2 = 0 OR date = @p3) ORDER BY id DESC LIMIT @p0 OFFSET @p1;", limit, offset, fromToday, Day(DateTime.Today));
	}

	public Godot.Collections.Array GetCurrentWeekSales()
	{
		// DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of days since Monday: Monday
		// 1 gives 0, Wednesday 3 gives 2 and Sunday 0 gives 6. The range then runs from Monday to
		// Sunday.
		DateTime monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
		return SalesBetween(monday, monday.AddDays(6));
	}

	public Godot.Collections.Array GetLast7DaysSales()
	{
		return SalesBetween(DateTime.Today.AddDays(-6), DateTime.Today);
	}

	public Godot.Collections.Array GetCurrentMonthSales()
	{
		DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
		// The first of next month minus one day is this month's last day, for example the 29th for
		// February in a leap year.
		return SalesBetween(first, first.AddMonths(1).AddDays(-1));
	}

	public Godot.Collections.Array GetCurrentYearSales()
	{
		return SalesBetween(new DateTime(DateTime.Today.Year, 1, 1), new DateTime(DateTime.Today.Year, 12, 31));
	}

	//Inventory movements
	public void RegisterInventoryMovement(string productID, string user, string date, string oldStock, string quantity, string notes)
	{
		// The column list leaves out id, which AUTOINCREMENT fills.
		Execute("INSERT INTO InventoryMovements (productID, user, date, oldStock, quantity, notes) VALUES (@p0, @p1, @p2, @p3, @p4, @p5);", Number(productID), user, date, Number(oldStock), Number(quantity), notes);
	}

	public string[] GetInventoryMovement(string id)
	{
		return Record("SELECT * FROM InventoryMovements WHERE id = @p0;", id);
	}

	public Godot.Collections.Array GetAllInventoryMovements()
	{
		return Rows("SELECT * FROM InventoryMovements;");
	}

	public Godot.Collections.Array GetInventoryMovementsBatch(int limit, int offset)
	{
		return Rows("SELECT * FROM InventoryMovements ORDER BY id DESC LIMIT @p0 OFFSET @p1;", limit, offset);
	}

	//Trial and raw SQL
	public void Start30DaysTrial(string date, string hash)
	{
		// Config holds one row per key, so starting the trial again replaces the stored date and
		// hash.
		Execute("INSERT OR REPLACE INTO Config VALUES ('demoDate', @p0);", date);
		Execute("INSERT OR REPLACE INTO Config VALUES ('demoHash', @p0);", hash);
	}

	public Godot.Collections.Array Query(string query)
	{
		// Runs the given SQL unchanged and with no parameters. A statement that returns no rows
		// yields an empty array.
		return Rows(query);
	}

	private Godot.Collections.Array SalesBetween(DateTime from, DateTime to)
	{
		// Both bounds are whole days in Day's format and are compared as text. yyyy-MM-dd sorts
		// like the dates themselves, and BETWEEN includes both ends, so a stored date falls in
		// only if its text sorts between the two bounds.
		return Rows("SELECT * FROM Sales WHERE date BETWEEN @p0 AND @p1;", Day(from), Day(to));
	}

	private static bool Exists(string table, string id)
	{
		// The table name is joined into the SQL text because parameters can stand only for values.
		// The callers in this class pass fixed table names.
		return Rows("SELECT id FROM " + table + " WHERE id = @p0;", id).Count > 0;
	}

	private static int LatestID(string table)
	{
		// IFNULL makes an empty table report 0, so one more than the result gives 1 for the first
		// record.
		return (int)Rows("SELECT IFNULL(MAX(id), 0) AS latest FROM " + table + ";")[0].AsGodotDictionary()["latest"];
	}

	private static string Day(DateTime date)
	{
		// Invariant culture keeps ASCII digits and '-' separators whatever the machine's settings,
		// which the text comparisons on date rely on.
		return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	// IDs, prices and amounts arrive as the text of the screens' fields; they are stored as numbers.
	private static object Number(string text)
	{
		// The checks run in order. Empty or null gives 0. An integer parsed in invariant culture
		// gives a long, so '42' is stored as INTEGER 42. Anything else that parses as a real in
		// the machine's current culture gives a double, so '3.5' under a culture with '.' as its
		// separator stores 3.5. Text that fits neither is bound as it is.
		if (string.IsNullOrEmpty(text)) return 0;
		if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole)) return whole;
		if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double real)) return real;
		return text;
	}

	private static SqliteConnection Open()
	{
		SqliteConnection connection = new SqliteConnection("Data Source=" + ProjectSettings.GlobalizePath("user://database.db") + ";Pooling=False");
		connection.Open();
		return connection;
	}

	private static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
	{
		SqliteCommand command = connection.CreateCommand();
		command.CommandText = sql;
		for (int i = 0; i < values.Length; i++)
		{
			// DBNull binds SQL NULL for a null value, where a plain null would leave the parameter
			// without a value. The SQLite type follows the CLR type: long becomes INTEGER, double
			// REAL, string TEXT, byte[] BLOB, and bool 0 or 1.
			command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
		}
		return command;
	}

	private static void Execute(string sql, params object[] values)
	{
		using SqliteConnection connection = Open();
		Command(connection, sql, values).ExecuteNonQuery();
	}

	// Rows as dictionaries of column name to value, in column order; NULL becomes nil.
	private static Godot.Collections.Array Rows(string sql, params object[] values)
	{
		Godot.Collections.Array rows = new Godot.Collections.Array();
		using SqliteConnection connection = Open();
		using SqliteDataReader reader = Command(connection, sql, values).ExecuteReader();
		while (reader.Read())
		{
			Godot.Collections.Dictionary row = new Godot.Collections.Dictionary();
			for (int i = 0; i < reader.FieldCount; i++)
			{
				// Keys are the names the SELECT gives, so aliases such as amount or latest become
				// the keys the callers read.
				row[reader.GetName(i)] = ToVariant(reader.GetValue(i));
			}
			rows.Add(row);
		}
		return rows;
	}

	private static string[] Record(string sql, params object[] values)
	{
		// Only the first row is used, and an empty result makes this index fail. The values turn
		// into strings in column order.
		Godot.Collections.Dictionary row = Rows(sql, values)[0].AsGodotDictionary();
		string[] record = new string[row.Count];
		int index = 0;
		foreach (var column in row)
		{
			record[index++] = column.Value.ToString();
		}
		return record;
	}

	private static Variant ToVariant(object value)
	{
		// GetValue yields long, double, string or byte[] for INTEGER, REAL, TEXT and BLOB, and
		// DBNull for NULL, which the default case turns into a nil Variant.
		switch (value)
		{
			case long number: return number;
			case double real: return real;
			case string text: return text;
			case byte[] bytes: return bytes;
			default: return new Variant();
		}
	}
}
