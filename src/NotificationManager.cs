using System;
using UnityEngine;

/// <summary>
/// Gift timer: a gift is ready until taken, then again once the scheduled time has passed (with a reminder).
/// </summary>
public class NotificationManager : MonoBehaviourSingleton<NotificationManager>
{
    private const string NEXT_GIFT_KEY = "NextGiftTime";
    private const string GIFT_CLICKED_KEY = "GiftClickedTimes";
    private const int GIFT_HOURS = 6;

    /// <summary>
    /// Gets or sets whether a gift can be taken (kept in PlayerPrefs).
    /// </summary>
    public static bool IsGiftReady
    {
        get { return !PlayerPrefs.HasKey(NEXT_GIFT_KEY) || DateTime.UtcNow.Ticks >= long.Parse(PlayerPrefs.GetString(NEXT_GIFT_KEY)); }
        set
        {
            if (value)
            {
                PlayerPrefs.DeleteKey(NEXT_GIFT_KEY);
            }
            else
            {
                PlayerPrefs.SetString(NEXT_GIFT_KEY, DateTime.MaxValue.Ticks.ToString());
            }
        }
    }

    /// <summary>
    /// Gets or sets how many gifts were taken (kept in PlayerPrefs).
    /// </summary>
    public static int GiftClickedTimes
    {
        get { return PlayerPrefs.GetInt(GIFT_CLICKED_KEY, 0); }
        set { PlayerPrefs.SetInt(GIFT_CLICKED_KEY, value); }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<NotificationManager>.Instance = this;
    }

    /// <summary>
    /// Records the next gift time and schedules a reminder for it.
    /// </summary>
    public void ScheduleNotification()
    {
        DateTime next = DateTime.UtcNow.AddHours(GIFT_HOURS);
        PlayerPrefs.SetString(NEXT_GIFT_KEY, next.Ticks.ToString());
        LocalNotifications.Schedule(next, "Your gift is ready", "Come back and take your free coins!");
    }
}
