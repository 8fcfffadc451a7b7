/*
 * Runs a Godot department screen with three flows (register, edit and delete), each reading and
 * writing department records through GlobalManager and reporting results through
 * mainProgram.eventWindow. Edit and delete each use a tab container: a search fills the fields on
 * tab 1, and the confirming action writes the change, then resets to tab 0. Edit keeps the
 * searched ID in editOriginalID so Update can change the ID itself. List rebuilds the department
 * cards from GlobalManager.GetAllDepartments.
 */
using Godot;

public partial class DepartmentsMenu : ScrollContainer
{
	[ExportCategory("New Department")]
	[Export] SpinBox registerID;
	[Export] LineEdit registerName;

	[ExportCategory("Edit Department")]
	long editOriginalID;
	[Export] TabContainer editMenu;
	[Export] public LineEdit editSearchInput;
	[Export] SpinBox editID;
	[Export] LineEdit editName;

	[ExportCategory("Delete Department")]
	[Export] TabContainer deleteMenu;
	[Export] LineEdit deleteSearchInput;
	[Export] SpinBox deleteID;
	[Export] LineEdit deleteName;

	[ExportCategory("Misc")]
	[Export] MainProgram mainProgram;
	[Export] Node departmentListMenu;
	public PackedScene departmentListing = ResourceLoader.Load<PackedScene>("res://Prefabs/List/ListDepartment.tscn");

	public void RegisterClearFields()
	{
		// Proposes the next free-looking ID as latest plus one; for example, a latest ID of 7
		// gives 8.
		registerID.Value = GlobalManager.GetLatestDepartmentID()+1;
		registerName.Text = "";
	}

	public void Register()
	{
		// Registration goes ahead when the ID is unused, or whenever it is 0, even if a department
		// with ID 0 already exists.
		if (!GlobalManager.DoesDepartmentExist(registerID.Value.ToString()) || registerID.Value == 0)
		{
			GlobalManager.RegisterDepartmentToDataBase(registerID.Value.ToString(), registerName.Text);
			mainProgram.eventWindow.ShowMessage("MSG_TITLE_11", "MSG_DESC_12");
			RegisterClearFields();
		}
		else mainProgram.eventWindow.ShowCritical("ERR_TITLE_1", "ERR_DESC_19");
	}

	public void SearchModify()
	{
		if (GlobalManager.DoesDepartmentExist(editSearchInput.Text))
		{
			string[] data = GlobalManager.GetDepartment(editSearchInput.Text);

			// Keeps the searched ID so Update can still find the record after the user changes
			// editID.
			editOriginalID = long.Parse(editSearchInput.Text);

			editID.Value = long.Parse(data[0]);
			editName.Text = data[1];
			editMenu.CurrentTab = 1;
		}
		else
		{
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_12", "ERR_DESC_20");
		}
	}
	public void Update()
	{
		// If the original record no longer exists, Update does nothing and shows no message.
		if (GlobalManager.DoesDepartmentExist(editOriginalID.ToString()))
		{
			// Only a changed ID needs the collision check; an unchanged ID would always be found
			// as existing and be refused.
			if (editOriginalID != editID.Value)
			{
				GD.Print("Changed Department ID");
				if (GlobalManager.DoesDepartmentExist(editID.Value.ToString()))
				{
					mainProgram.eventWindow.ShowCritical("ERR_TITLE_1", "ERR_DESC_19");
					return;
				}
			}
			GlobalManager.UpdateDepartmentToDataBase(editOriginalID.ToString(), editID.Value.ToString(), editName.Text);
			CancelUpdate();
			mainProgram.eventWindow.ShowMessage("MSG_TITLE_12", "MSG_DESC_13");
		}
	}
	public void CancelUpdate()
	{
		editMenu.CurrentTab = 0;
		editSearchInput.Text = "";
		UpdateClear();
	}
	public void UpdateClear()
	{
		editID.Value = 0;
		editName.Text = "";
	}

	public void SearchDelete()
	{
		if (GlobalManager.DoesDepartmentExist(deleteSearchInput.Text))
		{
			string[] data = GlobalManager.GetDepartment(deleteSearchInput.Text);

			deleteID.Value = long.Parse(data[0]);
			deleteName.Text = data[1];
			deleteMenu.CurrentTab = 1;
		}
		else
		{
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_12", "ERR_DESC_20");
		}
	}
	public void AskDelete()
	{
		// Deletes by the ID in the spin box, which the user may have changed after the search, not
		// by the search text.
		if (GlobalManager.DoesDepartmentExist(deleteID.Value.ToString()))
		{
			GlobalManager.DeleteDepartmentFromDataBase(deleteID.Value.ToString());
			CancelDelete();
			mainProgram.eventWindow.ShowMessage("MSG_TITLE_13", "MSG_DESC_14");
		}
	}
	public void CancelDelete()
	{
		deleteMenu.CurrentTab = 0;
		deleteSearchInput.Text = "";
		DeleteClear();
	}
	public void DeleteClear()
	{
		deleteID.Value = 0;
		deleteName.Text = "";
	}

	public void List()
	{
		string[][] departments = GlobalManager.GetAllDepartments();

		foreach (Node child in departmentListMenu.GetChildren())
		{
			// QueueFree removes the old cards at the end of the frame, so they are still children
			// while the new cards are added in this call.
			child.QueueFree();
		}

		foreach (string[] data in departments)
		{
			ListDepartment card = (ListDepartment)departmentListing.Instantiate();
			departmentListMenu.AddChild(card);
			card.itemDescriptionManager = mainProgram.itemDescriptionWindow;

			card.GetData(data[0], data[1]);
		}
	}
}
