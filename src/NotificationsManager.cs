/*
 * Keeps pending notifications in a JSON file in the user data folder and shows them one at a time
 * as bubble children. Every load, add or remove reads the whole list from disk, and changes write
 * it all back. On ready, and again after each close, the first notification meant for the logged
 * user or for everyone that also passes the admin check is shown; closing deletes it from the
 * file, frees its bubble and looks for the next.
 */
using Godot;
using System;
using System.IO;
using System.Text.Json;
using System.Collections.Generic;

public partial class NotificationsManager : Control
{
    public PackedScene notificationBubble = GD.Load<PackedScene>("res://Prefabs/Notifications/Notification.tscn");

    public override void _Ready()
    {
        Visible = true;
        LookForNotifications();
    }




    /// <summary>
    /// An empty User means everyone, and OnlyAdmins entries pass only when the logged user is an
    /// admin; the return after the first match keeps a single bubble on screen at a time.
    /// </summary>
    public void LookForNotifications(){
        List<Notification> notifications = LoadNotifications();
        string loggedUserID = GlobalManager.loggedUserID;
        bool loggedUserIsAdmin = GlobalManager.loggedUserIsAdmin;

        foreach (var notification in notifications)
        {
            if (notification.User == loggedUserID || string.IsNullOrEmpty(notification.User))
                if (notification.OnlyAdmins == false || loggedUserIsAdmin == true) {
                    GD.Print("Notification: " + notification.Title);
                    GD.Print("Message: " + notification.Message);
                    EmitNotification(notification);
                    return;
                }
        }
    }

    public void EmitNotification(Notification notification)
    {
        var finalNotification = (NotificationBubble)notificationBubble.Instantiate();
        // GetData writes to the labels that the bubble's _Ready looks up, which runs when AddChild
        // puts it in the tree, so GetData has to come after AddChild.
        AddChild(finalNotification);
        finalNotification.notificationsManager = this;
        finalNotification.GetData(notification);
    }

    public void CloseNotification(Notification notification, Node notificationBubble)
    {
        RemoveNotification(notification);
        // Freeing is deferred so the bubble is not deleted while the close call that started from
        // it is still running.
        notificationBubble.CallDeferred("queue_free");
        LookForNotifications();
    }


    private static string notificationsFilePath = ProjectSettings.GlobalizePath("user://notifications.json");

    public void CreateNewNotification(string newTitle, string newMessage, string newUser = "", bool newOnlyAdmins = false){
        AddNotification(new Notification{Title = newTitle, Message = newMessage, User = newUser, OnlyAdmins = newOnlyAdmins});
        GD.Print("Sent new Notification");
    }

    /// <summary>
    /// A missing file or a JSON null both yield an empty list.
    /// </summary>
    public static List<Notification> LoadNotifications()
    {
        if (!File.Exists(notificationsFilePath))
        {
            return new List<Notification>();
        }
        string json = File.ReadAllText(notificationsFilePath);
        return JsonSerializer.Deserialize<List<Notification>>(json) ?? new List<Notification>();
    }

    public static void SaveNotifications(List<Notification> notifications)
    {
        string json = JsonSerializer.Serialize(notifications, new JsonSerializerOptions { WriteIndented = true });
        try
        {
            File.WriteAllText(notificationsFilePath, json);
        }
        catch (IOException e){
            GD.PrintErr(e.Message);
            new NotificationsManager().EmitNotification(new Notification{Title = (string)TranslationServer.Translate("ERR_TITLE_10"), Message = (string)TranslationServer.Translate("ERR_DESC_15") + e.Message, User = GlobalManager.loggedUserID});
        }
    }

    public static void AddNotification(Notification notification)
    {
        List<Notification> notifications = LoadNotifications();
        notifications.Add(notification);
        SaveNotifications(notifications);
    }

    public static void RemoveNotification(Notification notification)
    {
        List<Notification> notifications = LoadNotifications();
        // Matches on Title, Message and User only, so identical duplicates are all removed
        // together whatever their timestamps.
        notifications.RemoveAll(n => n.Title == notification.Title && n.Message == notification.Message && n.User == notification.User);
        SaveNotifications(notifications);
    }
}

public class Notification
{
    public string Title { get; set; }
    public string Message { get; set; }
    public bool OnlyAdmins { get; set; }
    public string User { get; set; } = "";
    public DateTime Timestamp { get; set; } = DateTime.Now;
}
