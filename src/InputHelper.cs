/*
 * Converts configured swipe lengths in centimetres to pixels using the screen DPI, separately for
 * in-game and interface swipes.
 */
using UnityEngine;

public class InputHelper
{
	public InputHelper () {
	}

    public static float GetIngameSwipeDistByDPI()
    {
		// Screen.dpi is 0 when the platform can't report it, so a configured pixel distance is
		// used instead.
		if(Screen.dpi > 0)
        {
			// There are 2.54 cm per inch, so 160 dpi gives about 63 pixels per cm.
			float pixPerCm = (Screen.dpi / 2.54f);
			return pixPerCm * GlobalGameplaySettings.Values.Input.IngameSwipeDistanceCM;
		}
		else
		    return GlobalGameplaySettings.Values.Input.IngameFallbackSwipeDistancePix;
    }

	public static float GetInterfaceSwipeDistByDPI()
	{
		if(Screen.dpi > 0)
		{
			float pixPerCm = (Screen.dpi / 2.54f);
			return pixPerCm * GlobalGameplaySettings.Values.Input.InterfaceSwipeDistanceCM;
		}
		else
			return GlobalGameplaySettings.Values.Input.InterfaceFallbackSwipeDistancePix;
	}
}
