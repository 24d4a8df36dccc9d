using System;

/// <summary>
/// Easing curves in the (time, start, end, duration) form: time runs from 0 to duration and the
/// result from start to end.
/// </summary>
public static class MathHelper
{
    public static float EaseInQ(float t, float start = 0f, float end = 1f, float duration = 1f)
    {
        t /= duration;
        return start + (end - start) * t * t;
    }

    public static float EaseOutQ(float t, float start = 0f, float end = 1f, float duration = 1f)
    {
        t /= duration;
        return start + (end - start) * t * (2f - t);
    }

    public static float EaseInOutQ(float t, float start = 0f, float end = 1f, float duration = 1f)
    {
        t /= duration;
        float f = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
        return start + (end - start) * f;
    }

    public static float EaseInCubic(float t, float start = 0f, float end = 1f, float duration = 1f)
    {
        t /= duration;
        return start + (end - start) * t * t * t;
    }

    public static float EaseOutQuint(float t, float start = 0f, float end = 1f, float duration = 1f)
    {
        t = 1f - t / duration;
        return start + (end - start) * (1f - t * t * t * t * t);
    }

    /// <summary>
    /// Runs from 0 at t = 0 to 1 at t = 1, swinging around 1 with the given number of bounces that
    /// die out towards the end. With absolute the swings are folded back below 1, as a ball
    /// bouncing off a wall; with inverse the curve runs from 1 to 0.
    /// </summary>
    public static float LerpBounce(float t, int bounces = 2, bool inverse = false, bool absolute = false)
    {
        double swing = Math.Cos(t * Math.PI * (bounces + 0.5)) * (1.0 - t) * (1.0 - t);
        if (absolute)
            swing = Math.Abs(swing);
        float value = 1f - (float)swing;
        return inverse ? 1f - value : value;
    }

    public static float RoundWithPrecision(float value, int digits)
    {
        return (float)Math.Round(value, digits);
    }
}
