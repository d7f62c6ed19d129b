// Stand-in for the device's local notifications: a scheduled notification is only logged.
using System;
using UnityEngine;

/// <summary>The device's local notifications behind NotificationManager.</summary>
public static class LocalNotifications
{
    public static void Schedule(DateTime fireTime, string title, string message)
    {
        Debug.Log("LocalNotification at " + fireTime.ToString("u") + ": " + title + ": " + message);
    }
}
