// Stands in for Stan's Assets Android Native local notifications: keeps what is scheduled and cancelled in PlayerPrefs, as
// the plug-in keeps its pending ones for the app to read back, so a later launch finds them; never fires one.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    const string PrefsKey = "AndroidNotificationManager";

    // Raised with the id of the notification the app was opened from; here the app never is.
    public Action<int> OnNotificationIdLoaded;

    [JsonProperty] readonly List<LocalNotificationTemplate> pending = new List<LocalNotificationTemplate>();
    [JsonProperty] internal readonly List<LocalNotificationTemplate> cancelled = new List<LocalNotificationTemplate>();

    // What an earlier launch scheduled and cancelled.
    void Awake()
    {
        JsonConvert.PopulateObject(PlayerPrefs.GetString(PrefsKey, "{}"), this);
    }

    void Keep()
    {
        PlayerPrefs.SetString(PrefsKey, JsonConvert.SerializeObject(this));
    }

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
        Keep();
        return builder.Id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs)
    {
        cancelled.AddRange(pending.FindAll(item => item.id == id));
        pending.RemoveAll(item => item.id == id);
        Keep();
    }

    public void CancelAllLocalNotifications()
    {
        cancelled.AddRange(pending);
        pending.Clear();
        Keep();
    }

    // Clears the fired ones; none ever fire here.
    public void ClearNotificationHistory()
    {
    }
}

[JsonObject(MemberSerialization.Fields)]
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

[JsonObject(MemberSerialization.Fields)]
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
