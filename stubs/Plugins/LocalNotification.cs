// Stand-in for the local-notification plug-in: scheduled notifications are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum AndroidSmallIcon { Chest, Info }

    public class Notification
    {
        public int Id;
        public long DelaySeconds;
        public string Title, Message;
        public AndroidSmallIcon SmallIcon;
    }

    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void SendNotification(int id, long delay, string title, string message, AndroidSmallIcon smallIcon, Texture2D bigIcon, bool sound, bool vibrate)
    {
        Scheduled.RemoveAll(n => n.Id == id);
        Scheduled.Add(new Notification { Id = id, DelaySeconds = delay, Title = title, Message = message, SmallIcon = smallIcon });
        Debug.Log("Notification " + id + " in " + delay + " s: " + title + " - " + message);
    }

    public static void CancelAllNotifications()
    {
        Scheduled.Clear();
        Debug.Log("Notifications cancelled");
    }
}
