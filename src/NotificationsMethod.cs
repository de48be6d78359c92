/*
 * Schedules local reminders for each chest timer, the free chest and the daily quest reset, and
 * pushes any reminder that would land at night forward to morning. SendNotificationChestsReady
 * measures each wait against SynchronizedTime, asks GetNextNotification how many whole hours to
 * add, and passes the total wait in seconds to LocalNotification.
 */
using System;
using UnityEngine;
using Dordevel;

public static class NotificationsMethod
{
    public static void SendTestNotofication(Texture2D icon, float time)
    {

        LocalNotification.SendNotification(0, (long)time, "Test Notyfication", "Test Notyfication Message", LocalNotification.AndroidSmallIcon.Chest, icon, true, false);
    }

    public static void SendNotificationChestsReady(Texture2D icon)
    {
        var currTime = SynchronizedTime.Time;
        // The loop runs one past the end. Indexes below Length are the current chests and index
        // Length is the free chest, so each reminder's ID matches its slot and the quest reminder
        // takes Length + 1.
        for (int i = 0; i <= StaticData.CurrentChestsReadyTime.Length; i++)
        {
            var notifyCurrent = i == StaticData.CurrentChestsReadyTime.Length ? StaticData.FreeChestReadyTime : StaticData.CurrentChestsReadyTime[i];
            TimeSpan subTime = notifyCurrent - currTime;
            if (subTime.TotalSeconds < 1f)
                continue;
            // Night is judged on the device clock (DateTime.Now), while the wait itself comes from
            // SynchronizedTime.
            var curDateTime = DateTime.Now;
            var subDateTime = curDateTime.AddSeconds(subTime.TotalSeconds);
            // Example: a chest ready at 23:30 stays dark until 09:30, so ten hours (36000 s) are
            // added to its wait.
            long second = GetNextNotification(subDateTime);
            LocalNotification.SendNotification(i, second + (long)subTime.TotalSeconds, Localizator.s("CaseReady"), Localizator.s(i == StaticData.CurrentChestsReadyTime.Length ? "FreeCase" : ChestList.Chests[StaticData.CurrentChests[i]].Name) + " " + Localizator.s("isReady"), LocalNotification.AndroidSmallIcon.Chest, icon, true, false);
            Debug.Log("Send notifications in " + (second + (long)subTime.TotalSeconds));
        }
        var time = SynchronizedTime.TimeToDayUpdate;
        var newTimeDT = System.DateTime.Now.AddSeconds(time.TotalSeconds);
        {
            var second = GetNextNotification(newTimeDT);
            LocalNotification.SendNotification(StaticData.CurrentChestsReadyTime.Length + 1, second + (long)time.TotalSeconds, Localizator.s("NotyficationQuestTitle"), Localizator.s("NotyficationQuestMessage"), LocalNotification.AndroidSmallIcon.Info, icon, true, false);
        }
    }

    public static bool IsDarkTime(DateTime current, TimeSpan time)
    {
        var hour = (current + time).Hour;
        // Night is from 21:00 up to, but not including, 09:00, judged by the hour of the shifted
        // time.
        return (hour >= 21 || hour < 9);
    }

    public static long GetSecondNextNotification(DateTime current)
    {
        for (int i = 1; i <= 24; i++)
            if (!IsDarkTime(current, new TimeSpan(i, 0, 0)))
                return i * 3600;
        return 0;
    }

    public static long GetNextNotification(DateTime current)
    {
        for (int i = 0; i <= 24; i++)
            if (!IsDarkTime(current, new TimeSpan(i, 0, 0)))
                return i * 3600;
        return 0;
    }

    public static void CancelNotifications()
    {
        LocalNotification.CancelAllNotifications();
    }

}
