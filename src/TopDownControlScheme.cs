/*
 * Works like the planar swipe scheme but maps vertical swipes onto depth. A SwipeInputHandler
 * reports swipes, which become x or z steps handed out once by GridMovement. GridMovement also
 * reports that z is in use. FreeMovement still turns a held drag into x and y motion from where
 * the press began, and Reset clears both paths.
 */
using UnityEngine;

public class TopDownControlScheme:BaseControlScheme
{
    /// <summary>
    /// Pending swipe step on x or z; a newer swipe that arrives before the next GridMovement call
    /// overwrites it.
    /// </summary>
    Vector3 gridDisplacement = Vector3.zero;

    bool startedDragging = false;
    Vector2 mouseStart = Vector2.zero;

    float circleSize = 200;
    public TopDownControlScheme(GameObject plane)
        :base(plane)
    {
        inputHandler = new SwipeInputHandler();
        (inputHandler as SwipeInputHandler).OnSwipeCompleet += OnSwipeCompleet;
        tweakableValue = 1f;
        controlState = ControlState.zSwipe;
    }

    /// <summary>
    /// Only the four straight directions are mapped, with up and down becoming +z and -z; a
    /// diagonal leaves the pending step unchanged.
    /// </summary>
    void OnSwipeCompleet(SwipeDirections direction)
    {
        switch (direction)
        {
            case SwipeDirections.Down:
                gridDisplacement = new Vector3(0, 0, -1);
                break;
            case SwipeDirections.Left:
                gridDisplacement = new Vector3(-1, 0, 0);
                break;
            case SwipeDirections.Right:
                gridDisplacement = new Vector3(1, 0, 0);
                break;
            case SwipeDirections.Up:
                gridDisplacement = new Vector3(0, 0, 1);
                break;
        }
    }

    public override Vector3 FreeMovement(float deltaTime, out bool usingZ)
    {
        usingZ = false;
        Vector3 attraction = Vector3.zero;
        // The drag origin is captured on the first frame the button is held and is kept until
        // release.
        if (Input.GetMouseButton(0) && !startedDragging)
        {
            startedDragging = true;
            mouseStart = Input.mousePosition;
        }
        else if (!Input.GetMouseButton(0))
            startedDragging = false;

        if (startedDragging)
        {
            // Offsets are clamped to ±200 px and divided by 100, giving -2 to 2 per axis before
            // the sign flip and the deltaTime scaling.
            float x = Mathf.Clamp(mouseStart.x - Input.mousePosition.x, -circleSize, circleSize) / 100f;
            float y = Mathf.Clamp(mouseStart.y - Input.mousePosition.y, -circleSize, circleSize) / 100f;
            float z = 0;
            if(usingZ)
                z =Mathf.Clamp(mouseStart.y - Input.mousePosition.y, -circleSize, circleSize) / 100f;

            Vector3 acceleration = new Vector3(-x, -y, z) * deltaTime;
            attraction = acceleration * this.tweakableValue;
            return attraction;
        }

        return attraction;
    }

    /// <summary>
    /// Returns the pending step and clears it, so each swipe moves the plane once; usingZ set to
    /// true tells the caller the z component carries the vertical swipe.
    /// </summary>
    public override Vector3 GridMovement(out bool usingZ)
    {
        Vector3 res = gridDisplacement;
        gridDisplacement = Vector3.zero;
        usingZ = true;
        return res;
    }

    /// <summary>
    /// Clears the pending step and any drag in progress, so no stale swipe or drag origin carries
    /// over.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        gridDisplacement = Vector3.zero;
        startedDragging = false;
        mouseStart = Vector2.zero;
    }

}
