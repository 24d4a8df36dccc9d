/*
 * Overrides StripFX to remove costly UI effects once quality has been lowered. It removes
 * gradient-sprite Images under the state together with their nearest parent Mask, and Shadow and
 * Outline components found across the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class JetsPerformanceManager : PerformanceManager 
{
	protected override void StripFX(BaseState state)
	{
		if(state == null) return;

		// true includes inactive children.
		Image[] images = state.gameObject.GetComponentsInChildren<Image>(true);
		int count = 0;
		foreach(Image image in images)
		{
			// Matches any sprite whose name contains "gradient", in any letter case.
			if(image.sprite != null && image.sprite.name.ToLower().Contains("gradient"))
			{
				Mask mask = image.gameObject.GetComponentInParent<Mask>();
				if(mask != null)
				{
					Destroy(mask);
					Destroy(image);
					count++;
				}
			}
		}

		if(count > 0) Jets.Log("StripFX - Done removing masks: " + count);

		// Searches the whole scene, not only the given state.
		Shadow[] shadows = FindObjectsOfType<Shadow>();
		if(shadows.Length > 0)
		{
			foreach(Shadow shadow in shadows)
				Destroy(shadow);

			Jets.Log("StripFX - Done removing ui-shadows: " + count);
		}

		Outline[] outlines = FindObjectsOfType<Outline>();
		if(shadows.Length > 0)
		{
			foreach(Outline outline in outlines)
				Destroy(outline);

			Jets.Log("StripFX - Done removing ui-outlines: " + count);
		}
	}
}
