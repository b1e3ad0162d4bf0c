// Stand-in for the Android local-notification plugin: keeps every notification scheduled and every id cancelled.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Notification
    {
        public int Id;
        public long Delay;
        public long Timeout;
        public string Title;
        public string Message;
    }

    /// <summary>Every notification scheduled, in order (a cancel does not remove it).</summary>
    public static readonly List<Notification> Scheduled = new List<Notification>();

    /// <summary>Every id cancelled, in order.</summary>
    public static readonly List<int> Cancelled = new List<int>();

    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Scheduled.Add(new Notification { Id = id, Delay = delay, Timeout = timeout, Title = title, Message = message });
        Debug.Log(string.Format("[LocalNotification] #{0} in {1}s every {2}s: {3} / {4}", id, delay, timeout, title, message));
    }

    public static void CancelNotification(int id)
    {
        Cancelled.Add(id);
        Debug.Log("[LocalNotification] cancel #" + id);
    }
}
