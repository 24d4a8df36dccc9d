/*
 * Schedules, cancels and reads back local notifications through the singleton
 * AndroidNotificationManager, and records the extra data of a notification the app was opened or
 * resumed from. Scheduling goes from SendNotification, which turns a UTC time into a
 * seconds-from-now delay and fills in default assets, to CreateAndroidNotification, which builds
 * and queues the notification. Two paths report a received notification: the launch-id callback
 * attached in Startup, and a scan of fired entries each time the app resumes. Both store the extra
 * data in shared fields that other code polls through HasNewData and clears with
 * GetLatestNotification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationHelper : BaseManager
{
    /// <summary>
    /// Holds the extra data of the most recently received notification, and whether it has been
    /// read yet.
    /// </summary>
    List<int> iosLocalNotificationIds;
    string lastExtraData;
    bool newData = false;

    /// <summary>
    /// Flight notifications are matched by these prefixes followed by the flight id, so flight 42
    /// gives "initial42" and "reminder42".
    /// </summary>
    public static string initialData = "initial";
    public static string reminderData = "reminder";

    /// <summary>
    /// When false, SendNotification schedules nothing and returns -1.
    /// </summary>
    public static bool NotificationsEnabled = true;

    /// <summary>
    /// Unity passes true when the app is paused and false when it resumes, so the
    /// fired-notification scan runs only on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            return;
        }

        CheckForAndroidNotifications();
    }

    public override void Startup(ManagersSystem managerSystem)
    {
        Jets.Log("checkForNotifications");
        // The handler is attached before the launch notification id is requested, so the reply to
        // that request reaches OnNotificationIdLoaded.
        SA_Singleton<AndroidNotificationManager>.instance.OnNotificationIdLoaded += OnNotificationIdLoaded;
        SA_Singleton<AndroidNotificationManager>.instance.LocadAppLaunchNotificationId();
    }

    //Pause app
    public override void Pause()
    {
    }

    //Resume game
    public override void Resume()
    {
    }

    //Shut down this instance
    public override void Shutdown()
    {
        Jets.Log("Notification listener removed");
        // Unsubscribes only while the manager instance still exists.
        if (SA_Singleton<AndroidNotificationManager>.instance != null)
        {
            SA_Singleton<AndroidNotificationManager>.instance.OnNotificationIdLoaded -= OnNotificationIdLoaded;
        }
       
    }



    public bool NotificationIdExists(int id)
    {
        bool exists = false;

        exists = SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(false).FindIndex(item => item.id == id) != -1;

        return exists;
    }

    public void TestNotification(int afterSec)
    {
		DateTime timeOfNotification = DateTime.UtcNow;
		timeOfNotification = timeOfNotification.AddSeconds(afterSec);
        string title = DictionaryManager.Instance.GetText("FlightNotification_Reminder_Title");
        string subtitle = DictionaryManager.Instance.GetText("FlightNotification_Reminder_SubTitle");
        string message = DictionaryManager.Instance.GetText("FlightNotification_Reminder_Message");

        // The prefixes mark each part of the text so it can be told apart when the test
        // notification is shown.
        SendNotification(timeOfNotification, "t_" + title, "sT_" + subtitle, "m_" + message, "ExtraContent");
    }

    public void TestNotificationInitial(int afterSec)
    {
		DateTime timeOfNotification = DateTime.UtcNow;
		timeOfNotification = timeOfNotification.AddSeconds(afterSec);
        string title = DictionaryManager.Instance.GetDynamicText("FlightNotification_Initial_Title", "destination", "Klazienaveen");//test
        string subtitle = DictionaryManager.Instance.GetText("FlightNotification_Initial_SubTitle");
        string message = DictionaryManager.Instance.GetText("FlightNotification_Initial_Message");

        SendNotification(timeOfNotification, title, subtitle,message, "ExtraContent");
    }

    public void TestNotificationOneHour(int afterSec)
    {
		DateTime timeOfNotification = DateTime.UtcNow;
		timeOfNotification = timeOfNotification.AddSeconds(afterSec);
        string title = DictionaryManager.Instance.GetText("FlightNotification_Reminder_Title");
        string subtitle = DictionaryManager.Instance.GetText("FlightNotification_Reminder_SubTitle");
        string message = DictionaryManager.Instance.GetText("FlightNotification_Reminder_Message");

        SendNotification(timeOfNotification, title, subtitle, message, "ExtraContent");


    }

    //DateTime timeOfNotification must be in UTC
    //returns the notificationId for this notification
    public int SendNotification(DateTime timeOfNotification, string title, string subtitle, string message, string extraContent, string smallIcon = null, string largeIcon = null, string soundName = null)
    {
        if (!NotificationsEnabled)
        {
            return -1;
        }

        // Both times go through the same conversion, so the epoch cancels out and only their
        // difference counts; a notification 90 seconds ahead gives deltaTime 90.
        long secondsFromNow = DateToUnix(timeOfNotification);
        long currentUnixTime = DateToUnix(DateTime.UtcNow);
        long deltaTime = secondsFromNow - currentUnixTime;
        // A delay of zero is still scheduled; only times already in the past return -1.
        if (deltaTime < 0)
        {
            Jets.LogWarning("Planning notification on a date that has already happened");
            return -1;
        }

        if (smallIcon == null)
        {
            smallIcon = "notification_icon";
        }

        if (largeIcon == null)
        {
            largeIcon = string.Empty;
        }

        if (soundName == null)
        {
            soundName = "notification.wav";
        }

        return CreateAndroidNotification(deltaTime, title, subtitle, message, extraContent, smallIcon, largeIcon, soundName);
    }

    public void CancelAllNotifications()
    {
        SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
    }

    public void CancelNotification(int id)
    {
        // Negative ids, such as the -1 that SendNotification returns, are ignored.
        if (id < 0)
        {
            return;
        }
        SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(id, true);
    }

    public void CancelNotificationForFlight(int flightId)
    {
        // Collects every pending notification tagged for this flight, whether initial or reminder,
        // and cancels each one.
        List<LocalNotificationTemplate> notSomethingPending = SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(true).FindAll(item => item.extraData == (initialData + flightId) || item.extraData == (reminderData + flightId));

        for (int i = 0; i < notSomethingPending.Count; i++)
        {
            int notificationId = notSomethingPending[i].id;
            SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(notificationId, true);
        }


    }

    int CreateAndroidNotification(long secondsFromNow, string title, string subtitle, string message, string extraContent, string smallIcon, string largeIcon, string soundName)
    {
        // Random.Range with int bounds excludes the maximum, so the id falls between 0 and
        // int.MaxValue - 1.
        int notificationId = UnityEngine.Random.Range(0, int.MaxValue);
        string gameTitle = DictionaryManager.Instance.GetText("GameTitle");

        // The game title is the notification header, and the body is the title and message joined
        // by a space.
        var notification =
        new AndroidNotificationBuilder(notificationId, gameTitle, title + " " + message, (int)secondsFromNow);
        notification.SetIconName(smallIcon);
        notification.SetLargeIcon(largeIcon);
        notification.SetSoundName(soundName);

        notification.SetExtraData(extraContent);

        // Returns the id the manager gives back, which is what callers pass to CancelNotification.
        int androidNotificationId = SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(notification);
        return androidNotificationId;
    }


    void OnNotificationIdLoaded(int notificationId)
    {
        // Looks up the notification the app was launched from; if no pending entry has that id,
        // nothing is recorded.
        LocalNotificationTemplate lastNotification = SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(true).Find(item => item.id == notificationId);

        if (lastNotification == null)
        {
            return;
        }

        OnNotificationReceived(lastNotification.extraData);
        // History is cleared only after the extra data has been recorded.
        SA_Singleton<AndroidNotificationManager>.instance.ClearNotificationHistory();

    }

    void CheckForAndroidNotifications()
    {
        List<LocalNotificationTemplate> notificationNotFired = SA_Singleton<AndroidNotificationManager>.instance.LoadPendingNotifications(true);

        List<LocalNotificationTemplate> firedNotification = notificationNotFired.FindAll(item => item.IsFired);

        int loopCount = firedNotification.Count - 1;

        // Only the last fired entry in list order is reported; a loopCount of -1 means none has
        // fired.
        if (loopCount >= 0)
        {
            LocalNotificationTemplate notification = firedNotification[loopCount];

            OnNotificationReceived(notification.extraData);
        }
    }

    long DateToUnix(DateTime time)
    {
        // The epoch is built with unspecified kind and subtraction ignores kind, so the result is
        // Unix time only when the input is in UTC.
        return (long)(time - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
    }


    void OnNotificationReceived(string stringExtraData)
    {
        // A later notification overwrites the stored data even if the earlier one was never read.
        newData = true;
        lastExtraData = stringExtraData;
    }


    public string GetLatestNotification()
    {
        // Reading clears the flag, so HasNewData stays false until the next notification is
        // received.
        newData = false;
        return lastExtraData;
    }

    public bool HasNewData
    {
        get { return newData; }
    }


}
