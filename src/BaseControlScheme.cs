/*
 * Default control scheme that yields no movement; subclasses override the movement methods. A
 * caller ticks any attached input handler through UpdateInputHandler each frame.
 */
using UnityEngine;

public class BaseControlScheme
{
    /// <summary>
    /// Null unless a subclass assigns one, and UpdateInputHandler skips the call while it is null.
    /// </summary>
    public BaseInputHandler inputHandler;
    /// <summary>
    /// Multiplier applied to the movement that subclasses return; their constructors set it to 1.
    /// </summary>
    protected float tweakableValue;
    public ControlState controlState;

    public BaseControlScheme(GameObject plane)
    {
        
    }

    public virtual void UpdateInputHandler()
    {
        if (inputHandler != null)
            inputHandler.Update();
    }

    public virtual Vector3 FreeMovement(float deltaTime, out bool includeZ)
    {
        includeZ = false;
        return Vector3.zero;
    }

    public virtual Vector3 GridMovement(out bool includeZ)
    {
        includeZ = false;
        return Vector3.zero;
    }

    public float GetTweakableValue()
    {
        return tweakableValue;
    }

    public void SetTweakableValue(float newValue)
    {
        tweakableValue = newValue;
    }
    public virtual void Reset() { }
}
