// Stands in for Stan's Assets Android Native local notifications: keeps what is scheduled and cancelled, never fires one.
using System;
using System.Collections.Generic;

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    // Raised with the id of the notification the app was opened from; here the app never is.
    public Action<int> OnNotificationIdLoaded;

    readonly List<LocalNotificationTemplate> pending = new List<LocalNotificationTemplate>();
    internal readonly List<LocalNotificationTemplate> cancelled = new List<LocalNotificationTemplate>();

    public void LocadAppLaunchNotificationId()
    {
    }

    // Nothing fires, so every scheduled notification that is not cancelled is pending.
    public List<LocalNotificationTemplate> LoadPendingNotifications(bool includeAll)
    {
        return new List<LocalNotificationTemplate>(pending);
    }

    public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
    {
        pending.Add(new LocalNotificationTemplate(builder));
        return builder.Id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs)
    {
        cancelled.AddRange(pending.FindAll(item => item.id == id));
        pending.RemoveAll(item => item.id == id);
    }

    public void CancelAllLocalNotifications()
    {
        cancelled.AddRange(pending);
        pending.Clear();
    }

    // Clears the fired ones; none ever fire here.
    public void ClearNotificationHistory()
    {
    }
}

public class AndroidNotificationBuilder
{
    internal readonly int Id;
    internal readonly string Title;
    internal readonly string Message;
    internal readonly int SecondsFromNow;
    internal string IconName = "notification_icon";
    internal string LargeIcon = string.Empty;
    internal string SoundName = "notification.wav";
    internal string ExtraData = string.Empty;

    public AndroidNotificationBuilder(int id, string title, string message, int secondsFromNow)
    {
        Id = id;
        Title = title;
        Message = message;
        SecondsFromNow = secondsFromNow;
    }

    public void SetIconName(string iconName)
    {
        IconName = iconName;
    }

    public void SetLargeIcon(string largeIcon)
    {
        LargeIcon = largeIcon;
    }

    public void SetSoundName(string soundName)
    {
        SoundName = soundName;
    }

    public void SetExtraData(string extraData)
    {
        ExtraData = extraData;
    }
}

public class LocalNotificationTemplate
{
    public readonly int id;
    public readonly string extraData;
    internal readonly AndroidNotificationBuilder Builder;

    internal LocalNotificationTemplate(AndroidNotificationBuilder builder)
    {
        Builder = builder;
        id = builder.Id;
        extraData = builder.ExtraData;
    }

    public bool IsFired
    {
        get { return false; }
    }
}
