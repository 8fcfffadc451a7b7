/*
 * Shows an about dialog filled from the project settings and from GlobalManager's registration
 * data, with a licenses tab read from a bundled text file. _Ready resolves the label nodes once
 * and fills them. RequestWindow refreshes the registration fields and pops the window up for an
 * admin user; anyone else gets an error in the sibling EventWindow.
 */
using Godot;

public partial class AboutWindow : Godot.Window
{
	Label versionLabel;
	Label nameLabel;
	Label organizationLabel;
	Label pidLabel;
	RichTextLabel licensesTextLabel;
	public override void _Ready()
	{
		versionLabel = GetNode<Label>("Content/Content/Information/Product/Info/Version/ProductVersion");
		nameLabel = GetNode<Label>("Content/Content/Information/TabContainer/About/LicenseName");
		organizationLabel = GetNode<Label>("Content/Content/Information/TabContainer/About/LicenseOrganization");
		
		pidLabel = GetNode<Label>("Content/Content/Information/TabContainer/About/PID");

		versionLabel.Text = ProjectSettings.GetSetting("application/config/version").ToString();

		nameLabel.Text = GlobalManager.registeredOwner;
		organizationLabel.Text = GlobalManager.registeredOrganization;
		pidLabel.Text = GlobalManager.GetPID();

		licensesTextLabel = GetNode<RichTextLabel>("Content/Content/Information/TabContainer/Licenses/Content");

		licensesTextLabel.Text = FileAccess.GetFileAsString("res://Assets/LICENSES.txt");

	}
	/// <summary>
	/// Registration labels are re-read on each request, so the dialog shows current GlobalManager
	/// values rather than those captured in _Ready, which must already have run to resolve the
	/// labels.
	/// </summary>
	public void RequestWindow()
	{
		if (GlobalManager.loggedUserIsAdmin)
		{
			nameLabel.Text = GlobalManager.registeredOwner;
			organizationLabel.Text = GlobalManager.registeredOrganization;
			pidLabel.Text = GlobalManager.GetPID();
			this.Popup();
		}
		else
		{
		    GetNode<PopUpWindowManager>("../EventWindow").ShowError("ERR_TITLE_9", "ERR_DESC_14");
		}
	}
	public void PressedOK()
	{
		// Hides instead of freeing, so RequestWindow can pop the same window up again.
		this.Visible = false;
	}
}
