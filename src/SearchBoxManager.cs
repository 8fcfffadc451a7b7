/*
 * Opens the shared search window for the data kind in searchType. Before opening, it records on
 * mainMenu which line edit and button started the search.
 */
using Godot;

public partial class SearchBoxManager : PanelContainer
{
	public enum SearchType
	{
		Products,
		Providers,
		Departments,
		Promotions
	}
	
	[Export]
	private LineEdit searchBoxInput;
	
	[Export]
	private Button searchButton;
	
	[Export]
	private SearchType searchType;

	[Export]
	private MainMenu mainMenu;

	[Export]
	private SearchProductWindow searchProductWindow;

	public void OpenSearchWindow()
	{
		mainMenu.searchWindowUsingLineEdit = true;
		mainMenu.searchWindowLineInput = searchBoxInput;
		mainMenu.currentSearchButton = searchButton;
		mainMenu.needsSearchButton = true;
		// The enum is passed as its integer (Products 0 through Promotions 3), so its member order
		// must match SetDataType.
		searchProductWindow.SetDataType((int) searchType);
		searchProductWindow.Popup();
	}

	public void TriggerSearchButton()
	{
		// Emitting pressed runs the button's connected handlers as if it were clicked.
		searchButton.EmitSignal("pressed");
	}

}
