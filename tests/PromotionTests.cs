/*
 * Drives the promotions screen through its form objects and checks what registering, searching,
 * updating and deleting leave in GlobalManager's database. Each test builds the main screen with
 * App.MainScreen and seeds products or promos. It then sets fields on a PromoMenuDetails form,
 * calls a PromosMenu action and reads the outcome as the message title App.Message reports. The
 * register test reuses one form for every step, so each step sets only the fields it changes and
 * inherits the rest from earlier steps.
 */
using System.Linq;
using Godot;
using Xunit;

public class PromotionTests
{
	[Fact]
	public void PromotionsRegisterEachTypeWithItsChecks()
	{
		App.MainScreen();
		GlobalManager.RegisterProductToDataBase("1", "Tea", "1", "2", false, "5");
		GlobalManager.RegisterProductToDataBase("2", "Cake", "1", "2", false, "5");
		GlobalManager.RegisterDepartmentToDataBase("1", "Drinks");
		var promos = App.Get<PromosMenu>("PromosMenu");
		// The first PromoMenuDetails child in the scene serves as the new-promo form.
		var form = App.Tree.CurrentScene.GetChildren().OfType<PromoMenuDetails>().First();
		promos.ClearNewPromo();
		Assert.Equal(1, form.promoID.Value);
		// Selects the promotion kind on both the tab and the type selector, applies the field
		// changes, submits, and returns what App.Message reports; null and "" are checked as
		// separate outcomes below.
		string Register(int type, System.Action fill)
		{
			form.promoSelector.CurrentTab = type;
			form.promoType.Selected = type;
			fill();
			promos.RegisterPromo();
			return App.Message();
		}

		Assert.Equal("", Register(0, () => { form.promoName.Text = "Three for two"; form.pm1ProductID.Value = 1; form.pm1BuyX.Value = 3; form.pm1GetX.Value = 3; }));
		// Only BuyX changes here, from 3 to 2, while GetX stays at 3 from the previous step; this
		// combination is saved.
		Assert.Equal("MSG_TITLE_2", Register(0, () => form.pm1BuyX.Value = 2));
		// The stored record carries the id, the type, the name, a "0", then product 1, buy 2 and
		// get 3 from the form; after the save the form's ID advances to 2.
		Assert.Equal(new[] { "1", "0", "Three for two", "0", "1", "2", "3", "0", "0", "0", "0" }, GlobalManager.GetPromo("1"));
		Assert.Equal(2, form.promoID.Value);
		// Putting the form back on ID 1, which is already taken, gives null instead of a title.
		Assert.Null(Register(0, () => { form.promoID.Value = 1; form.pm1ProductID.Value = 1; form.pm1BuyX.Value = 1; form.pm1GetX.Value = 2; }));
		// Product 9 was never registered, so the submission ends with ERR_TITLE_2.
		Assert.Equal("ERR_TITLE_2", Register(0, () => { form.promoID.Value = 2; form.pm1ProductID.Value = 9; }));
		Assert.Equal("ERR_TITLE_12", Register(0, () => { form.pm1CategorySelector.Selected = 1; form.pm1ProductID.Value = 5; }));
		form.promoSelector.CurrentTab = 2;
		form.SetPromoCategory(2, 2);
		// The category is set before clearing, and after ClearNewPromo the type-3 product field is
		// still editable.
		promos.ClearNewPromo();
		Assert.True(form.pm3ProductID.Editable);
		Assert.Equal("", Register(2, () => { form.pm3ProductID.Value = 2; form.pm3DiscountAmount.Value = 0; }));
		Assert.Equal("MSG_TITLE_2", Register(2, () => form.pm3DiscountAmount.Value = 10));
		Assert.Equal("ERR_TITLE_2", Register(3, () => { form.promoID.Value = 3; form.pm4ProductID.Value = 1; form.pm4BuyAmount.Value = 2; form.pm4GiftID.Value = 9; }));
		Assert.Equal("", Register(3, () => { form.pm4GiftID.Value = 2; form.pm4GiftAmount.Value = 0; }));
		Assert.Equal("MSG_TITLE_2", Register(3, () => { form.promoID.Value = 3; form.pm4ProductID.Value = 1; form.pm4BuyAmount.Value = 2; form.pm4GiftID.Value = 2; form.pm4GiftAmount.Value = 1; }));
		Assert.Equal("", Register(4, () => { form.pm5ProductID.Value = 1; form.pm5BuyAmount.Value = 0; form.pm5DiscountAmount.Value = 5; }));
		Assert.Equal("", Register(4, () => { form.pm5BuyAmount.Value = 50; form.pm5DiscountAmount.Value = 0; }));
		Assert.Equal("MSG_TITLE_2", Register(4, () => form.pm5DiscountAmount.Value = 5));

		// In demo mode a complete type-0 submission gives null, and promo 9 is not created.
		GlobalManager.isDemoMode = true;
		Assert.Null(Register(0, () => { form.promoID.Value = 9; form.pm1ProductID.Value = 1; form.pm1BuyX.Value = 1; form.pm1GetX.Value = 2; }));
		Assert.False(GlobalManager.DoesPromoExist("9"));
	}

	[Fact]
	public void PromotionsSearchModifySaveAndDelete()
	{
		App.MainScreen();
		GlobalManager.RegisterProductToDataBase("1", "Tea", "1", "2", false, "5");
		// Arguments are id, type, name, a flag, product, buy and get; the type-2 promo instead
		// passes its discount by name.
		GlobalManager.RegisterPromoToDataBase("1", "0", "Three for two", true, "1", "2", "3");
		GlobalManager.RegisterPromoToDataBase("2", "2", "Cake off", true, "1", discountAmount: "10");
		var promos = App.Get<PromosMenu>("PromosMenu");
		var forms = App.Tree.CurrentScene.GetChildren().OfType<PromoMenuDetails>().ToArray();
		Assert.Equal(3, forms.Length);
		// GetAllPromos returns four fields per promo, with the true flag listed as "1".
		Assert.Equal(new[] { new[] { "1", "0", "Three for two", "1" }, new[] { "2", "2", "Cake off", "1" } }, GlobalManager.GetAllPromos());

		promos.editSearchInput.Text = "99";
		promos.SearchModify();
		Assert.Equal("ERR_TITLE_15", App.Message());
		promos.editSearchInput.Text = "1";
		promos.SearchModify();
		Assert.Equal(1, App.Get<TabContainer>("PromosMenu/UpdateMenu").CurrentTab);
		Assert.Equal("Three for two", forms[1].promoName.Text);
		// Moving promo 1 onto ID 2, which belongs to another promo, shows no message and leaves
		// promo 1 unchanged.
		forms[1].promoID.Value = 2;
		promos.UpdatePromo();
		Assert.Null(App.Message());
		Assert.Equal("Three for two", GlobalManager.GetPromo("1")[2]);
		// ID 5 is free, so the update moves the record: ID 1 disappears, ID 5 holds the new name
		// and GetX 4, and the modify tabs go back to 0.
		forms[1].promoID.Value = 5;
		forms[1].promoName.Text = "Four for three";
		forms[1].pm1GetX.Value = 4;
		promos.UpdatePromo();
		Assert.Equal("MSG_TITLE_2", App.Message());
		Assert.False(GlobalManager.DoesPromoExist("1"));
		Assert.Equal(new[] { "5", "0", "Four for three", "1", "1", "2", "4" }, GlobalManager.GetPromo("5").Take(7));
		Assert.Equal(0, App.Get<TabContainer>("PromosMenu/UpdateMenu").CurrentTab);

		promos.deleteSearchInput.Text = "7";
		promos.SearchDelete();
		Assert.Equal("ERR_TITLE_15", App.Message());
		promos.deleteSearchInput.Text = "2";
		promos.SearchDelete();
		Assert.Equal("Cake off", forms[2].promoName.Text);
		Assert.Equal(10, forms[2].pm3DiscountAmount.Value);
		// AskDelete removes promo 2, returns the delete tabs to 0 and clears the search input.
		promos.AskDelete();
		Assert.False(GlobalManager.DoesPromoExist("2"));
		Assert.Equal(0, App.Get<TabContainer>("PromosMenu/DeleteMenu").CurrentTab);
		Assert.Equal("", promos.deleteSearchInput.Text);
	}
}
