/*
 * Applies startup settings taken from AppEnvironmentConfig: Initialize runs the genuine-build
 * check first, so if that check throws, the frame rate and sleep timeout are never set.
 */
using UnityEngine;

public class AppEnvironment
{

    public AppEnvironment() {}

    public void Initialize()
    {
        GenuineCheck();
        SetTargetFps();
        SetSleepTimeout();
    }

    private void GenuineCheck()
    {
        if (!AppEnvironmentConfig.ShouldCheckGenuine) return;
        if (Application.genuineCheckAvailable && !Application.genuine)
        {
            int? divisor = null;
            // Reading Value of an empty int? throws InvalidOperationException, so a build that
            // Unity reports as not genuine stops Initialize here.
            int a = 1 / divisor.Value;
            Jets.Log(a);
        }
    }

    private void SetTargetFps()
    {
        Application.targetFrameRate = AppEnvironmentConfig.TargetFps;
    }

    private void SetSleepTimeout()
    {
        Screen.sleepTimeout = AppEnvironmentConfig.PreventScreenDimming ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
    }


}
