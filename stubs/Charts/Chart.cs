// Stand-in for the report screen's chart nodes (pie and line charts whose scripts belong to the
// scenes and draw through the renderer, neither of which is here). It keeps what ReportsMenu
// hands it, under the member names ReportsMenu calls.
using Godot;

namespace Charts;

public partial class Chart : Control
{
	public string center_text = "";
	public Godot.Collections.Dictionary data;
	public string period = "";
	public Godot.Collections.Array<Vector2> totals;
	public Godot.Collections.Array<Vector2> profits;
	public int days;

	public void set_new_data(Godot.Collections.Dictionary newData) => data = newData;

	public void get_weekly_sales(Godot.Collections.Array<Vector2> newTotals, Godot.Collections.Array<Vector2> newProfits) => Keep("week", newTotals, newProfits);
	public void get_last_7_days_sales(Godot.Collections.Array<Vector2> newTotals, Godot.Collections.Array<Vector2> newProfits) => Keep("last 7 days", newTotals, newProfits);
	public void get_yearly_sales(Godot.Collections.Array<Vector2> newTotals, Godot.Collections.Array<Vector2> newProfits) => Keep("year", newTotals, newProfits);

	public void get_monthly_sales(Godot.Collections.Array<Vector2> newTotals, Godot.Collections.Array<Vector2> newProfits, int daysInMonth)
	{
		Keep("month", newTotals, newProfits);
		days = daysInMonth;
	}

	private void Keep(string newPeriod, Godot.Collections.Array<Vector2> newTotals, Godot.Collections.Array<Vector2> newProfits)
	{
		period = newPeriod;
		totals = newTotals;
		profits = newProfits;
	}
}
