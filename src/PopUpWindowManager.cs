/*
 * Pops up a window with a title, a message and a severity icon chosen by tab index. Each Show
 * method picks its tab, then calls SetContent, which sets the title and text and opens the window.
 * CloseWindow hides it again.
 */
using Godot;

public partial class PopUpWindowManager : Window
{
	private TabContainer icons;
	private Label message;

	public override void _Ready()
	{
		icons = GetNode<TabContainer>("Content/Content/Information/Icons");
		message = GetNode<Label>("Content/Content/Information/Message");
	}

	public void ShowMessage(string title, string newMessage)
	{
		// Tab order in Icons matters: 0 message, 1 warning, 2 critical, 3 error.
		icons.CurrentTab = 0;
		SetContent(title, newMessage);
	}

	public void ShowWarning(string title, string newMessage)
	{
		icons.CurrentTab = 1;
		SetContent(title, newMessage);
	}

	public void ShowCritical(string title, string newMessage)
	{
		icons.CurrentTab = 2;
		SetContent(title, newMessage);
	}

	public void ShowError(string title, string newMessage)
	{
		icons.CurrentTab = 3;
		SetContent(title, newMessage);
	}

	private void SetContent(string title, string newMessage)
	{
		Title = title;
		message.Text = newMessage;
		// Popup is called last, so the window opens already showing the new title and message.
		Popup();
	}

	public void CloseWindow()
	{
		Visible = false;
	}
}
