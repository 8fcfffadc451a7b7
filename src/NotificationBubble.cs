/*
 * Shows one notification as a panel that fades in: the manager instantiates it, sets its
 * back-reference and calls GetData, and closing hands the notification back to that manager.
 */
using Godot;

public partial class NotificationBubble : Control
{
    private Label title;
    private Label description;
    private Notification notification;
    private PanelContainer notificationBubble;

    public NotificationsManager notificationsManager;


    public override void _Ready()
    {
        title = GetNode<Label>("Background/MarginContainer/PanelContainer/VBoxContainer/HBoxContainer/ScrollContainer/Title");
        description = GetNode<Label>("Background/MarginContainer/PanelContainer/VBoxContainer/ScrollContainer/Description");
        notificationBubble = GetNode<PanelContainer>("Background");
    }
    /// <summary>
    /// Raises the panel's alpha by the frame time each frame, so a panel starting at alpha 0 is
    /// opaque after about one second; processing then switches off so no per-frame work remains.
    /// </summary>
    public override void _Process(double delta)
    {
        var newColor = notificationBubble.Modulate;
        if (newColor.A < 1f) {
            newColor.A += (float)delta;
            notificationBubble.Modulate = newColor;
        }
        else SetProcess(false);
    }

    public void GetData(Notification newNotification)
    {
        notification = newNotification;

        title.Text = notification.Title;
        description.Text = notification.Message;
    }

    public void CloseNotification(){
        SetProcess(false);
        notificationsManager.CloseNotification(notification, this);
    }
}
