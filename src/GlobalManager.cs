/*
 * GlobalManager is a Godot node that holds process-wide static state and acts as a static front
 * end to the database. That state covers registration, trial flags, the logged-in user, shop
 * settings and feature toggles. _Ready creates a DataBaseManager, and until then every database
 * method here has no dbManager to call. Most methods forward to dbManager.Call by method name and
 * turn the returned Godot arrays of dictionaries into string[][] rows with a fixed column order.
 * The licensing path checks key sections in VerifyKey and builds a display ID from productKey,
 * owner and organization through HashKey. The trial path stores a date and a SHA-256 of that date
 * in Config, then re-checks the pair on later runs.
 */
using Godot;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public partial class GlobalManager : Node
{
	//Registry Related
	public static string productKey;
	/// <summary>
	/// GetPID takes the first character of this value, so it must be non-empty by then or
	/// Substring(0,1) throws.
	/// </summary>
	public static string registeredOwner = "";
	/// <summary>
	/// GetPIDOrganization reads only the first two characters, and an empty value yields "XL".
	/// </summary>
	public static string registeredOrganization = "";
	/// <summary>
	/// Written only by the final check in VerifyKey; earlier rejections return without changing it.
	/// </summary>
	public static bool isActivated = false;
	public static bool isDemoMode = false;
	public static bool isTrialActive = false;
	/// <summary>
	/// Appended to the date before hashing in HashDate, so changing it makes every stored demoHash
	/// stop matching and Is30DaysValid fails for existing trials.
	/// </summary>
	private static string demoSecret = "DEMO_SECRET_PLACEHOLDER";

	public static string lang = "en";

	public static string loggedUser;
	public static string loggedUserID;
	public static bool loggedUserIsAdmin;
	public static string shopName;
	public static string shopPhone;
	public static string shopAddress;
	public static float defaultTAX;

	/// <summary>
	/// Typed as GodotObject, so each use is a string-named Call whose name and argument order must
	/// match the DataBaseManager method, and whose Variant result is cast directly to the expected
	/// type.
	/// </summary>
	public static GodotObject dbManager;

	public static bool skipLogin = false;
	public static bool useOnlyInventory = false;
	public static bool autoUpdate = false;
	public static bool autoUpgrade = false;
	/// <summary>
	/// Runs when the node enters the scene tree; StartDB is called right after construction so
	/// later static calls find a started database.
	/// </summary>
	public override void _Ready()
	{
		dbManager = new DataBaseManager();
		dbManager.Call("StartDB");
	}

	//DO NOT SHOW! WILL LEAK HOW TO REGISTER
	public static bool VerifyKey(string firstSection, string secondSection)
	{
		// A key passes only if the first section is exactly three characters and not in the
		// exception list, and the second section has the required mix. Its converted digits must
		// also clear the first-digit, last-digit and sum checks in that order. Any other
		// first-section length returns false at once.
		bool hashOk = false;
		if (firstSection.Length == 3)
		{
			// Matched exactly and case-sensitively by Contains.
			string[] exceptionList = { "000", "111", "222", "333", "444", "555", "666", "777", "888", "999", "123", "ABC", "MES", "M75" };
			if (exceptionList.Contains(firstSection))
				return false;
			if (IsValidSecondSection(secondSection))
			{
				// Letters become digits 1 to 9 before summing, so every character of the section
				// counts toward digitSum.
				secondSection = ConvertToDigits(secondSection);
				int digitSum = secondSection.Sum(c => c - '0');
				// Both checks read the converted string, so a letter in the first or last position
				// is judged by its mapped digit.
				char reservedDigit = secondSection[secondSection.Length - 1];
				char factoryDigit = secondSection[0];
				// A last digit of 0, 2 or 8 is rejected.
				switch (reservedDigit)
				{
					case '0': case '2':	case '8':
						return false;
				}
				hashOk = true;
				// A first digit of 0, 1 or 8 is rejected; for example a leading 'A' or 'J' maps to
				// '1' and fails here.
				switch (factoryDigit)
				{
					case '0':
						return false;
					case '1':
						return false;
					case '8':
						return false;
				}
				hashOk = true;
				// Assigns and returns in one step, so a key that fails only the sum test sets
				// isActivated to false. The sum must be a multiple of 8.
				return isActivated = digitSum % 8 == 0 && hashOk;
			}
		}
		return false;
	}

	/// <summary>
	/// Requires at least two digits, at least two letters and an uppercase 'X', since
	/// Contains(char) is an ordinal match. "X7A3" qualifies with two digits and two letters.
	/// </summary>
	static bool IsValidSecondSection(string input)
	{
		int digitCount = input.Count(char.IsDigit);
		int letterCount = input.Count(char.IsLetter);
		bool containsX = input.Contains('X');
		return digitCount >= 2 && letterCount >= 2 && containsX;
	}

	/// <summary>
	/// Maps each letter to its alphabet position folded into 1 to 9. For example A→'1', I→'9',
	/// J→'1', and X at position 24 gives (23 % 9) + 1 = 6. Digits and other characters pass through
	/// unchanged.
	/// </summary>
	static string ConvertToDigits(string input)
	{
		return new string(input.Select(c =>
		{
			if (char.IsLetter(c))
			{
				int letterPosition = char.ToLower(c) - 'a' + 1;
				return (char)('0' + ((letterPosition - 1) % 9 + 1));
			}
			return c;
		}).ToArray());
	}

	/// <summary>
	/// Assembles "M35", a two-character organization code, the hashed second key section, the
	/// owner's uppercase initial and the hashed first key section, joined with dashes. productKey
	/// must be set and contain at least one '-' or the section helpers throw.
	/// </summary>
	public static string GetPID(bool forceGet = false)
	{
		string PIDInitial = "M35";
		string PIDOrganization = GetPIDOrganization();
		string PIDSecondSection = HashKeySecondSection();
		string PIDUserCharacter = registeredOwner.Substring(0,1).ToUpper();
		string PIDFirstSection = HashKeyFirstSection();
		// The full PID is logged before the mode checks, so it appears in output even when the
		// caller receives the message string.
		GD.Print("PID: " + PIDInitial + PIDOrganization + "-" + PIDSecondSection + "-" + PIDUserCharacter + PIDFirstSection);
		//FORCE OUTPUT THE PID
		if (forceGet) return PIDInitial + PIDOrganization + "-" + PIDSecondSection + "-" + PIDUserCharacter + PIDFirstSection;
		// In demo or trial mode the caller gets a fixed message instead of a PID.
		if (isDemoMode || isTrialActive)
		{
			return "Get your license at licensing.example/store";
		}
		else
		{
			return PIDInitial + PIDOrganization + "-" + PIDSecondSection + "-" + PIDUserCharacter + PIDFirstSection;
		}
	}
	/// <summary>
	/// Picks a two-character code: "shop" becomes "SH", a single "s" becomes "sX" because this
	/// branch does not uppercase, and an empty value becomes "XL".
	/// </summary>
	private static string GetPIDOrganization()
	{
		string org;
		if (registeredOrganization.Length >= 2)
		{
			org = registeredOrganization.Substring(0, 2).ToUpper();
		}
		else if (registeredOrganization.Length == 1)
		{
			org = registeredOrganization + "X";
		}
		else
		{
			org = "XL"; 
		}

		return org;
	}

	/// <summary>
	/// Hashes the text before the first '-' of productKey.
	/// </summary>
	private static string HashKeyFirstSection()
	{
		return HashKey(productKey.Split('-')[0]);
	}
	/// <summary>
	/// Hashes the text between the first and second '-'; needs at least one dash in productKey.
	/// </summary>
	private static string HashKeySecondSection()
	{
		return HashKey(productKey.Split('-')[1]);
	}

	/// <summary>
	/// Replaces each character found in baseString with the one two places later, wrapping so the
	/// last two entries map to the first two. Characters not in the table, such as lowercase
	/// letters, are kept. The result is then rotated right by two.
	/// </summary>
	public static string HashKey(string input)
	{
		string baseString = "ZHOACU6N1RTY8M2XI34JDKQ9PE5LWVB7GS0F";
		char[] rotatedChars = new char[input.Length];

		for (int i = 0; i < input.Length; i++)
		{
			int originalIndex = baseString.IndexOf(input[i]);

			if (originalIndex != -1)
			{
				int newIndex = (originalIndex + 2) % baseString.Length;
				rotatedChars[i] = baseString[newIndex];
			}
			else
			{
				rotatedChars[i] = input[i];
			}
		}
		string output = new string(rotatedChars);
		// Moves the last two characters to the front, so "ABCDE" becomes "DEABC". Input shorter
		// than two characters makes Substring throw.
		output = output.Substring(output.Length - 2) + output.Substring(0, output.Length - 2);

		return output;
	}

	//DEMO RELATED!
	public static void Start30DaysTrial()
	{
		// Starts a trial only when either Config row is missing or holds the text "<null>", so an
		// existing trial is never restarted by calling this again.
		string[][] demoResults = DBQuery("SELECT value FROM Config WHERE key = \"demoDate\";");
		string[][] hashResults = DBQuery("SELECT value FROM Config WHERE key = \"demoHash\";");
		if (demoResults.Length == 0 || demoResults[0][0] == "<null>" || hashResults.Length == 0 || hashResults[0][0] == "<null>")
		{
			// Uses the same yyyy-MM-dd format that HashDate produces, so Is30DaysValid can
			// recompute the stored hash from the stored date.
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			string HashPID = HashDate();
			dbManager.Call("Start30DaysTrial", today, HashPID);
		}
	}

	/// <summary>
	/// Returns 64 lowercase hex characters of SHA-256 over the UTF-8 bytes of date plus secret.
	/// With useCustomDate the given string replaces today's date unchanged, so it must match the
	/// stored text exactly.
	/// </summary>
	public static string HashDate(bool useCustomDate = false, string customDate = "")
	{
		string currentDate = DateTime.Now.ToString("yyyy-MM-dd");
		if (useCustomDate) currentDate = customDate;
		string pidWithSalt = currentDate + demoSecret;

		byte[] hashBytes = SHA256.HashData(Encoding.UTF8.GetBytes(pidWithSalt));
		return Convert.ToHexString(hashBytes).ToLower();
	}

	/// <summary>
	/// Rejects when either row is missing or the recomputed hash of the stored date differs from
	/// the stored hash. Otherwise it accepts until more than 30 whole days have passed; for
	/// example, 30 days and 23 hours elapsed still gives Days == 30 and stays valid.
	/// </summary>
	public static bool Is30DaysValid()
	{
		string[][] demoResults = DBQuery("SELECT value FROM Config WHERE key = \"demoDate\";");
		string[][] hashResults = DBQuery("SELECT value FROM Config WHERE key = \"demoHash\";");
		if (demoResults.Length == 0 || demoResults[0][0] == "<null>")
		{
			GD.PrintErr("Demo registry was deleted by an intruder. 30 days trial is invalid.");
			return false;
		}
		if (hashResults.Length == 0 || hashResults[0][0] == "<null>")
		{
			GD.PrintErr("Demo registry was deleted by an intruder. 30 days trial is invalid.");
			return false;
		}
		// Ensures the date and the hash were written together, since editing only the date changes
		// the recomputed hash.
		if (HashDate(true, demoResults[0][0]) != hashResults[0][0])
		{
			GD.PrintErr("Demo date was altered by an intruder. 30 days trial is invalid.");
			return false;
		}
		// The stored date has no time part, so elapsed time is counted from midnight of the start
		// day.
		DateTime savedDateTime = DateTime.Parse(demoResults[0][0]);

		if ((DateTime.Now - savedDateTime).Days > 30) return false;
		return true;
	}
	/// <summary>
	/// Expects the demoDate row to exist, since it indexes results[0] without a check, so call it
	/// only after a trial was stored. Expiry is the start date plus 31 days and TimeSpan.Days
	/// truncates. On the start day at 10:00 this gives 30 days 14 hours, which is 30.
	/// </summary>
	public static int GetTrialDaysLeft()
	{
		string[][] results = DBQuery("SELECT value FROM Config WHERE key = \"demoDate\";");
		DateTime savedDateTime = DateTime.Parse(results[0][0]);
		DateTime expDateTime = savedDateTime.AddDays(31);
		return (expDateTime - DateTime.Now).Days;
	}

	public static string GetShopName()
	{
		return shopName;
	}

	/// <summary>
	/// The call passes stockUnit ahead of stockDecimal, the reverse of this method's parameter
	/// order, so RegisterNewProduct's own parameter order decides how these two land.
	/// </summary>
	public static void RegisterProductToDataBase(string id, string name, string cost, string sell, bool isService, string stock = "0", string supplier = "0", byte[] imageBuffer = null, string tax = "0", bool useDecimal = false, string stockDecimal = "0", string stockUnit = "", string category = "", bool wholesaleActive = false, string wholesalePrice = "0", string wholesaleThreshold = "0", string wholesaleThresholdDecimal = "0.0")
	{
		dbManager.Call("RegisterNewProduct", id, name, cost, sell, isService, stock, supplier, imageBuffer, tax, useDecimal, stockUnit, stockDecimal, category, wholesaleActive, wholesalePrice, wholesaleThreshold, wholesaleThresholdDecimal);
	}
	/// <summary>
	/// ogID is passed first, ahead of the new id, and carries the same stockUnit/stockDecimal
	/// ordering as RegisterProductToDataBase.
	/// </summary>
	public static void UpdateProductToDataBase(string ogID, string id, string name, string cost, string sell, bool isService, string stock = "0", string supplier = "0", byte[] imageBuffer = null, string tax = "0", bool useDecimal = false, string stockDecimal = "0", string stockUnit = "", string category = "", bool wholesaleActive = false, string wholesalePrice = "0", string wholesaleThreshold = "0", string wholesaleThresholdDecimal = "0.0")
	{
		dbManager.Call("UpdateProduct", ogID, id, name, cost, sell, isService, stock, supplier, imageBuffer, tax, useDecimal, stockUnit, stockDecimal, category, wholesaleActive, wholesalePrice, wholesaleThreshold, wholesaleThresholdDecimal);
	}
	public static void DeleteProductFromDataBase(string id)
	{
		dbManager.Call("DeleteProduct", id);
	}
	public static bool DoesProductExist(string id)
	{
		// The Variant result is cast straight to bool, so the manager method must return a
		// boolean.
		return (bool)dbManager.Call("DoesProductExist", id);
	}

	public static int GetLatestProductID()
	{
		return (int)dbManager.Call("GetLatestProductID");
	}

	public static string[] GetProduct(string id)
	{
		return (string[])dbManager.Call("GetProduct", id);
	}

	/// <summary>
	/// The buffer is decoded only as PNG, and the texture is built from whatever LoadPngFromBuffer
	/// produced.
	/// </summary>
	public static Texture2D GetProductImage(string id)
	{
		byte[] imageBuffer = (byte[])dbManager.Call("GetProductImage", id);
		Image image = new Image();
		image.LoadPngFromBuffer(imageBuffer);
		return ImageTexture.CreateFromImage(image);
	}

	/// <summary>
	/// Columns by position are id, name, buyPrice, sellPrice, tax, productIsService, stock,
	/// categoryID. Every returned dictionary needs all eight keys or the indexer fails.
	/// </summary>
	public static string[][] GetAllProducts()
	{
		Godot.Collections.Array products = (Godot.Collections.Array)dbManager.Call("GetAllProducts");
		string[][] result = new string[products.Count][];

		for (int i = 0; i < products.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)products[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["name"].ToString(),
		dict["buyPrice"].ToString(),
		dict["sellPrice"].ToString(),
		dict["tax"].ToString(),
		dict["productIsService"].ToString(),
		dict["stock"].ToString(),
		dict["categoryID"].ToString()
			};
		}

		return result;
	}

	/// <summary>
	/// Uses a different layout from GetAllProducts, with no tax or category and supplierID last, so
	/// index 4 is productIsService here but tax there.
	/// </summary>
	public static string[][] SearchProducts(string searchTerm)
	{
		Godot.Collections.Array products = (Godot.Collections.Array)dbManager.Call("SearchProduct", searchTerm);
		string[][] result = new string[products.Count][];

		for (int i = 0; i < products.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)products[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["name"].ToString(),
		dict["buyPrice"].ToString(),
		dict["sellPrice"].ToString(),
		dict["productIsService"].ToString(),
		dict["stock"].ToString(),
		dict["supplierID"].ToString()
		 };
		}

		return result;
	}
	public static void RegisterDepartmentToDataBase(string id, string name)
	{
		dbManager.Call("RegisterNewDepartment", id, name);
	}
	public static void UpdateDepartmentToDataBase(string ogID, string id, string name)
	{
		dbManager.Call("UpdateDepartment", ogID, id, name);
	}
	public static void DeleteDepartmentFromDataBase(string id)
	{
		dbManager.Call("DeleteDepartment", id);
	}
	public static bool DoesDepartmentExist(string id)
	{
		return (bool)dbManager.Call("DoesDepartmentExist", id);
	}

	public static int GetLatestDepartmentID()
	{
		return (int)dbManager.Call("GetLatestDepartmentID");
	}

	public static string[] GetDepartment(string id)
	{
		return (string[])dbManager.Call("GetDepartment", id);
	}

	/// <summary>
	/// Each row is id then name.
	/// </summary>
	public static string[][] GetAllDepartments()
	{
		Godot.Collections.Array departments = (Godot.Collections.Array)dbManager.Call("GetAllDepartments");
		string[][] result = new string[departments.Count][];

		for (int i = 0; i < departments.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)departments[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["name"].ToString()
			};
		}

		return result;
	}

	/// <summary>
	/// Forwards to the plural "SearchDepartments" method name and uses the same two-column layout
	/// as GetAllDepartments.
	/// </summary>
	public static string[][] SearchDepartment(string searchTerm)
	{
		Godot.Collections.Array departments = (Godot.Collections.Array)dbManager.Call("SearchDepartments", searchTerm);
		string[][] result = new string[departments.Count][];

		for (int i = 0; i < departments.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)departments[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["name"].ToString()
		 };
		}

		return result;
	}

	//Promos
	public static void RegisterPromoToDataBase(string id, string promoType, string promoName, bool isActive, string productID, string buyAtLeast = "0", string getFor = "0", string categorySelector = "0", string discountType = "0", string discountAmount = "0", string giftProductID = "0")
	{
		// Optional promo fields default to the string "0" when not given.
		dbManager.Call("RegisterNewPromo", id, promoType, promoName, isActive, productID, buyAtLeast, getFor, categorySelector, discountType, discountAmount, giftProductID);
	}
	public static void UpdatePromoToDataBase(string ogID, string id, string promoType, string promoName, bool isActive, string productID, string buyAtLeast = "0", string getFor = "0", string categorySelector = "0", string discountType = "0", string discountAmount = "0", string giftProductID = "0")
	{
		dbManager.Call("UpdatePromo", ogID, id, promoType, promoName, isActive, productID, buyAtLeast, getFor, categorySelector, discountType, discountAmount, giftProductID);
	}
	public static void DeletePromoFromDataBase(string id)
	{
		dbManager.Call("DeletePromo", id);
	}
	public static bool DoesPromoExist(string id)
	{
		return (bool)dbManager.Call("DoesPromoExist", id);
	}

	public static int GetLatestPromoID()
	{
		return (int)dbManager.Call("GetLatestPromoID");
	}

	public static string[] GetPromo(string id)
	{
		return (string[])dbManager.Call("GetPromo", id);
	}

	/// <summary>
	/// Columns are id, promoType, promoName, promoActive; SearchPromos returns the same layout.
	/// </summary>
	public static string[][] GetAllPromos()
	{
		Godot.Collections.Array promos = (Godot.Collections.Array)dbManager.Call("GetAllPromos");
		string[][] result = new string[promos.Count][];

		for (int i = 0; i < promos.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)promos[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["promoType"].ToString(),
		dict["promoName"].ToString(),
		dict["promoActive"].ToString()
			};
		}

		return result;
	}

	public static string[][] SearchPromos(string searchTerm)
	{
		Godot.Collections.Array promos = (Godot.Collections.Array)dbManager.Call("SearchPromos", searchTerm);
		string[][] result = new string[promos.Count][];

		for (int i = 0; i < promos.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)promos[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["promoType"].ToString(),
		dict["promoName"].ToString(),
		dict["promoActive"].ToString()
			};
		}

		return result;
	}


	/// <summary>
	/// Returns five columns; address and banking are written by the register and update methods but
	/// not included in these lists.
	/// </summary>
	public static string[][] SearchProviders(string searchTerm)
	{
		Godot.Collections.Array providers = (Godot.Collections.Array)dbManager.Call("SearchProvider", searchTerm);
		string[][] result = new string[providers.Count][];

		for (int i = 0; i < providers.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)providers[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["name"].ToString(),
		dict["phone"].ToString(),
		dict["email"].ToString(),
		dict["notes"].ToString()
		 };
		}

		return result;
	}

	/// <summary>
	/// The int amount is passed unchanged to UpdateInventoryStock, which alone decides how stock
	/// changes.
	/// </summary>
	public static void AdjustInventory(string id, int amount)
	{
		dbManager.Call("UpdateInventoryStock", id, amount);
	}

	//PROVIDER RELATED
	public static bool DoesProviderExist(string id)
	{
		return (bool)dbManager.Call("DoesProviderExist", id);
	}
	public static void RegisterProviderToDataBase(string id, string name, string phone, string email, string notes, string address, string banking)
	{
		dbManager.Call("RegisterNewProvider", id, name, phone, email, notes, address, banking);
	}
	public static void UpdateProviderToDataBase(string ogID, string id, string name, string phone, string email, string notes, string address, string banking)
	{
		dbManager.Call("UpdateProvider", ogID, id, name, phone, email, notes, address, banking);
	}
	public static void DeleteProviderFromDataBase(string id)
	{
		dbManager.Call("DeleteProvider", id);
	}

	public static string[] GetProvider(string id)
	{
		return (string[])dbManager.Call("GetProvider", id);
	}

	public static string[][] GetAllProviders()
	{
		Godot.Collections.Array providers = (Godot.Collections.Array)dbManager.Call("GetAllProviders");
		string[][] result = new string[providers.Count][];

		for (int i = 0; i < providers.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)providers[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["name"].ToString(),
		dict["phone"].ToString(),
		dict["email"].ToString(),
		dict["notes"].ToString()
			};
		}

		return result;
	}

	//SALES RELATED
	public static void RegisterNewSale(string date, string total, string profits, string paymentMethod, string taxes)
	{
		// Inserts loggedUser as the cashier between profits and paymentMethod, so the user must be
		// logged in before a sale is recorded.
		dbManager.Call("RegisterNewSale", date, total, profits, loggedUser, paymentMethod, taxes);
	}
	public static void RegisterSaleDetails(string saleID, string productName, string quantity, string price, string profits, string taxPercentage)
	{
		dbManager.Call("RegisterSaleDetails", saleID, productName, quantity, price, profits, taxPercentage);
	}
	public static int GetLatestSaleID()
	{
		return (int)dbManager.Call("GetLatestSaleID");
	}

	/// <summary>
	/// Seven columns, adding paymentType and taxes to the five that GetAllSales and GetSalesBatch
	/// return.
	/// </summary>
	public static string[][] GetDailySales()
	{
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetDailySales");
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["date"].ToString(),
		dict["total"].ToString(),
		dict["profits"].ToString(),
		dict["cashier"].ToString(),
		dict["paymentType"].ToString(),
		dict["taxes"].ToString()
			};
		}

		return result;
	}

	public static string[][] GetAllSales()
	{
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetAllSales");
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["date"].ToString(),
		dict["total"].ToString(),
		dict["profits"].ToString(),
		dict["cashier"].ToString()
			};
		}

		return result;
	}

	/// <summary>
	/// limit and offset go straight to the manager, so paging is window by window; fromToday is
	/// also passed through.
	/// </summary>
	public static string[][] GetSalesBatch(int limit = 20, int offset = 0, bool fromToday = false)
	{
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetSalesBatch", limit, offset, fromToday);
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] =
			[
				dict["id"].ToString(),
				dict["date"].ToString(),
				dict["total"].ToString(),
				dict["profits"].ToString(),
				dict["cashier"].ToString()
			];
		}
		return result;
	}

	public static bool DoesSaleExist(string saleID)
	{
		return (bool)dbManager.Call("DoesSaleExist", saleID);
	}
	public static string[] GetSale(string saleID)
	{
		return (string[])dbManager.Call("GetSale", saleID);
	}
	/// <summary>
	/// Rows here are arrays, not dictionaries, and are read by position 0 to 4, so each row needs
	/// at least five items.
	/// </summary>
	public static string[][] GetSaleDetails(string saleID)
	{
		Godot.Collections.Array salesDetails = (Godot.Collections.Array)dbManager.Call("GetSaleDetails", saleID);
		string[][] result = new string[salesDetails.Count][];

		for (int i = 0; i < salesDetails.Count; i++)
		{
			var value = (Godot.Collections.Array)salesDetails[i];
			result[i] = new string[]
			{
		value[0].ToString(),
		value[1].ToString(),
		value[2].ToString(),
		value[3].ToString(),
		value[4].ToString()
			};
		}
		return result;
	}
	//INVENTORY MOVEMENTS!
	public static void RegisterInventoryMovement(string productID, string oldStock, string quantity, string notes)
	{
		// Stamps the movement with loggedUser and today's date as dd/MM/yy, a different format
		// from the yyyy-MM-dd used for trial dates.
		dbManager.Call("RegisterInventoryMovement", productID, GlobalManager.loggedUser, DateTime.Today.ToString("dd/MM/yy"), oldStock, quantity, notes);
	}
	public static string[] GetInventoryMovement(string id)
	{
		return (string[])dbManager.Call("GetInventoryMovement", id);
	}
	public static string[][] GetAllInventoryMovements()
	{
		Godot.Collections.Array movements = (Godot.Collections.Array)dbManager.Call("GetAllInventoryMovements");
		string[][] result = new string[movements.Count][];

		for (int i = 0; i < movements.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)movements[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["productID"].ToString(),
		dict["user"].ToString(),
		dict["date"].ToString(),
		dict["oldStock"].ToString(),
		dict["quantity"].ToString(),
		dict["notes"].ToString()
			};
		}

		return result;
	}

	public static string[][] GetInventoryMovementsBatch(int limit = 20, int offset = 0)
	{
		// Same seven-column layout as GetAllInventoryMovements, fetched one window at a time.
		Godot.Collections.Array movements = (Godot.Collections.Array)dbManager.Call("GetInventoryMovementsBatch", limit, offset);
		string[][] result = new string[movements.Count][];

		for (int i = 0; i < movements.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)movements[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["productID"].ToString(),
		dict["user"].ToString(),
		dict["date"].ToString(),
		dict["oldStock"].ToString(),
		dict["quantity"].ToString(),
		dict["notes"].ToString()
			};
		}
		return result;
	}

	//Sales Data for Charts
	public static string[][] GetCurrentWeekSales()
	{
		// Each chart period method returns the seven-column layout of GetDailySales; only the
		// manager method called differs.
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetCurrentWeekSales");
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["date"].ToString(),
		dict["total"].ToString(),
		dict["profits"].ToString(),
		dict["cashier"].ToString(),
		dict["paymentType"].ToString(),
		dict["taxes"].ToString()
			};
		}

		return result;
	}
	public static string[][] GetLast7DaysSales()
	{
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetLast7DaysSales");
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["date"].ToString(),
		dict["total"].ToString(),
		dict["profits"].ToString(),
		dict["cashier"].ToString(),
		dict["paymentType"].ToString(),
		dict["taxes"].ToString()
			};
		}

		return result;
	}
	public static string[][] GetCurrentMonthSales()
	{
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetCurrentMonthSales");
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["date"].ToString(),
		dict["total"].ToString(),
		dict["profits"].ToString(),
		dict["cashier"].ToString(),
		dict["paymentType"].ToString(),
		dict["taxes"].ToString()
			};
		}

		return result;
	}
	public static string[][] GetCurrentYearSales()
	{
		Godot.Collections.Array sales = (Godot.Collections.Array)dbManager.Call("GetCurrentYearSales");
		string[][] result = new string[sales.Count][];

		for (int i = 0; i < sales.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)sales[i];
			result[i] = new string[]
			{
		dict["id"].ToString(),
		dict["date"].ToString(),
		dict["total"].ToString(),
		dict["profits"].ToString(),
		dict["cashier"].ToString(),
		dict["paymentType"].ToString(),
		dict["taxes"].ToString()
			};
		}

		return result;
	}


	public static int GetDepartmentProducts(string id)
	{
		// The result is cast to int, so the manager must return an integer.
		return (int)dbManager.Call("GetDepartmentProducts", id);
	}
	public static int GetDepartmentStock(string id)
	{
		return (int)dbManager.Call("GetDepartmentStock", id);
	}

	/// <summary>
	/// Sends the query text unchanged and turns each result dictionary into a row ordered by its
	/// key enumeration, dropping column names. Callers such as the trial methods therefore select
	/// one column and read [0][0]. With no rows the result is an empty array.
	/// </summary>
	public static string[][] DBQuery(string query)
	{
		Godot.Collections.Array result = (Godot.Collections.Array)dbManager.Call("Query", query);
		string[][] returnArray = new string[result.Count][];
		for (int i = 0; i < result.Count; i++)
		{
			var dict = (Godot.Collections.Dictionary)result[i];
			string[] rowArray = new string[dict.Count];

			int index = 0;
			foreach (var key in dict.Keys)
			{
				rowArray[index++] = dict[key].ToString();
			}

			returnArray[i] = rowArray;
		}
		return returnArray;
	}
}
