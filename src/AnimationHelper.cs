using System;
using UnityEngine;

/// <summary>
/// Partial-name lookups are case-insensitive and take the first state in the component's order. The
/// ByName setters need the exact name and change only the first match.
/// </summary>
public static class AnimationHelper 
{
	/// <summary>
	/// A convenience method to play an animation that contains the given partial name in its key.
	/// </summary>
	public static void PlayAnimationByPartialName(this Animation animation, string partialName, float speed = 1.0f,
		 PlayMode playMode = PlayMode.StopSameLayer)
	{
		string fullName = FindAnimationClipNameByPartialName(animation, partialName);
		// Speed is set before playing. With no match the name is null and every step does nothing,
		// which also covers a null animation.
		SetAnimationSpeedByName(animation, fullName, speed);

		if (!string.IsNullOrEmpty(fullName))
		{
			animation.Play(fullName, playMode);
		}
	}

	/// <summary>
	/// A convenience method to play the first available animation on the object.
	/// </summary>
	public static string PlayFirstAvailableAnimation(Animation animation, WrapMode mode = WrapMode.Once)
	{
		if (animation == null || animation.GetClipCount() == 0)
		{
			return null;
		}

		// Returns inside the first pass, so only the first state gets the wrap mode and is played.
		foreach (AnimationState state in animation)
		{
			// Set wrap mode.
			state.wrapMode = mode;

			// Play the animation.
			animation.Play(state.name);

			return state.name;
		}
		return null;
	}

	/// <summary>
	/// A convenience method to blend with an animation that contains the given partial name in its key.
	/// </summary>
	public static void BlendAnimationByPartialName(Animation animation, string partialName, float speed = 1.0f,
		float targetWeight = 1.0f, float fadeLength = 0.3f, AnimationBlendMode blendMode = AnimationBlendMode.Blend)
	{
		string fullName = FindAnimationClipNameByPartialName(animation, partialName);
		SetAnimationSpeedByName(animation, fullName, speed);
		// Blend mode is set before Blend so the fade uses it.
		SetBlendmodeByName(animation, fullName, blendMode);

		if (!string.IsNullOrEmpty(fullName))
		{
			animation.Blend(fullName, targetWeight, fadeLength);
		}
	}

	/// <summary>
	/// A convenience method to cross fade with an animation that contains the given partial name in its key.
	/// </summary>
	public static void CrossfadeAnimationByPartialName(Animation animation, string partialName, float speed = 1.0f,
		float fadeLength = 0.3f, PlayMode playMode = PlayMode.StopSameLayer)
	{
		string fullName = FindAnimationClipNameByPartialName(animation, partialName);
		SetAnimationSpeedByName(animation, fullName, speed);

		if (!string.IsNullOrEmpty(fullName))
		{
			animation.CrossFade(fullName, fadeLength, playMode);
		}
	}

	/// <summary>
	/// A convenience method to rewind an animation that contains the given partial name in its key.
	/// </summary>
	public static void RewindAnimationByPartialName(Animation animation, string partialName, PlayMode playMode = PlayMode.StopSameLayer)
	{
		if (animation == null)
		{
			return;
		}

		string fullName = FindAnimationClipNameByPartialName(animation, partialName);
		if (!string.IsNullOrEmpty(fullName))
		{
			animation.Rewind(fullName);
		}
	}

	/// <summary>
	/// Utility Method to help retrieve the correct animation clip name by a partial name
	/// </summary>
	public static string FindAnimationClipNameByPartialName(Animation animation, string partialName)
	{
		// Returns null for a null animation, an empty partial name or no match.
		if (animation == null || string.IsNullOrEmpty(partialName))
		{
			return null;
		}

		partialName = partialName.ToLower();
		foreach (AnimationState state in animation)
		{
			if (state.name.ToLower().Contains(partialName))
			{
				return state.name;
			}
		}
		return null;
	}

	/// <summary>
	/// Utility Method to help retrieve an animation clip by a partial name
	/// </summary>
	public static AnimationClip FindAnimationClipByPartialName(Animation animation, string partialName)
	{
		// Same lookup as above, but returns the clip instead of its state name.
		if (animation == null || string.IsNullOrEmpty(partialName))
		{
			return null;
		}

		partialName = partialName.ToLower();
		foreach (AnimationState state in animation)
		{
			if (state.name.ToLower().Contains(partialName))
			{
				return state.clip;
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the duration of the animation by part of its match.
	/// </summary>
	public static float GetDurationByPartialName(Animation animation, string partialName = null)
	{
		// -1 means no animation, no clips or no matching clip.
		if (animation == null || animation.GetClipCount() == 0)
		{
			return -1.0f;
		}

		// With the default null partialName the lookup returns null, so the result is -1.
		string name = FindAnimationClipNameByPartialName(animation, partialName);

		if (string.IsNullOrEmpty(name))
		{
			return -1.0f;
		}

		return animation[name].length;
	}

	/// <summary>
	/// Gets the duration of the animation by name.
	/// </summary>
	public static float GetDurationByName(Animation animation, string name)
	{
		if (animation == null || animation.GetClipCount() == 0)
		{
			return -1.0f;
		}

		// An unknown name makes the indexer lookup fail, and the catch turns any exception into
		// -1.
		try
		{
			return animation[name].length;
		}
		catch
		{
			return -1.0f;
		}
	}

	public static void SetAnimationSpeedByPartialName(Animation animation, string partialName, float speed)
	{
		SetAnimationSpeedByName(animation, FindAnimationClipNameByPartialName(animation, partialName), speed);
	}

	public static void SetAnimationSpeedByName(Animation animation, string clipName, float speed)
	{
		if (animation == null || string.IsNullOrEmpty(clipName))
		{
			return;
		}

		// Set speed to all states that mach request clip name.
		foreach (AnimationState state in animation)
		{
			// This is an exact, case-sensitive compare, so pass a name returned by
			// FindAnimationClipNameByPartialName.
			if (state.name == clipName)
			{
				state.speed = speed;
				break;
			}
		}
	}

	public static void SetBlendmodeByPartialName(Animation animation, string partialName, AnimationBlendMode blendMode)
	{
		SetBlendmodeByName(animation, FindAnimationClipNameByPartialName(animation, partialName), blendMode);
	}

	public static void SetBlendmodeByName(Animation animation, string clipName, AnimationBlendMode blendMode)
	{
		if (animation == null || string.IsNullOrEmpty(clipName))
		{
			return;
		}

		// Set blend mode to the state that matches the requested clip name.
		foreach (AnimationState state in animation)
		{
			if (state.name == clipName)
			{
				state.blendMode = blendMode;
				break;
			}
		}
	}

	public static void SetWrapModeByPartialName(Animation animation, string partialName, WrapMode wrapMode)
	{
		SetWrapModeByName(animation, FindAnimationClipNameByPartialName(animation, partialName), wrapMode);
	}

	public static void SetWrapModeByName(Animation animation, string clipName, WrapMode wrapMode)
	{
		if (animation == null || string.IsNullOrEmpty(clipName))
		{
			return;
		}

		// Set wrap mode to the state that matches the requested clip name.
		foreach (AnimationState state in animation)
		{
			if (state.name == clipName)
			{
				state.wrapMode = wrapMode;
				break;
			}
		}
	}
}
