/*
 * Shows one user's username, full name and admin flag in a panel. _Ready must resolve the labels
 * before GetData fills them. GetSaleDetails passes the shown username to usersManager.ModifyUser.
 */
using Godot;

public partial class ListUsers : PanelContainer
{
	public ConfigMenu usersManager;
	private Button modify;
	private Label username, fullname;
	private CheckBox isAdmin;
	private Panel warningColour;

	public override void _Ready()
	{
		username = GetNode<Label>("Organizer/Username/Value");
		fullname = GetNode<Label>("Organizer/FullName/Value");
		isAdmin = GetNode<CheckBox>("Organizer/IsAdmin");
		warningColour = GetNode<Panel>("WarningColour");
	}

	public void GetData(string newUserName, string newFullName, bool newPermissions)
	{
		username.Text = newUserName;
		fullname.Text = newFullName;
		isAdmin.ButtonPressed = newPermissions;
	}

	public void GetSaleDetails()
	{
		// usersManager is a public field that is never set here, so it must be assigned from
		// outside before this runs.
		usersManager.ModifyUser(username.Text);
	}
}
