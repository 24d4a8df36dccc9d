/*
 * Planar controls driven by mouse or touch. A SwipeInputHandler reports discrete swipes, which are
 * stored and handed out once by GridMovement. FreeMovement turns a held drag into a continuous
 * offset from where the press began. Swipes are only detected while a caller runs
 * UpdateInputHandler, and Reset clears both paths.
 */
using UnityEngine;

public class SwipeControlScheme:BaseControlScheme
{
    /// <summary>
    /// Last swipe not yet collected; a newer swipe that arrives before the next GridMovement call
    /// overwrites it.
    /// </summary>
    Vector2 gridDisplacement = Vector2.zero;

    bool startedDragging = false;
    Vector2 mouseStart = Vector2.zero;

    /// <summary>
    /// Maximum drag distance in pixels on each axis; dragging further adds no more movement.
    /// </summary>
    float circleSize = 200;
    public SwipeControlScheme(GameObject plane)
        :base(plane)
    {
        inputHandler = new SwipeInputHandler();
        (inputHandler as SwipeInputHandler).OnSwipeCompleet += OnSwipeCompleet;
        tweakableValue = 1f;
        controlState = ControlState.Swipe;
    }

    /// <summary>
    /// Maps each direction, diagonals included, to a unit step on x and y; any other value leaves
    /// the pending step as it is.
    /// </summary>
    void OnSwipeCompleet(SwipeDirections direction)
    {
        switch (direction)
        {
            case SwipeDirections.Down:
                gridDisplacement = new Vector2(0, -1);
                break;
            case SwipeDirections.Left:
                gridDisplacement = new Vector2(-1, 0);
                break;
            case SwipeDirections.LeftDown:
                gridDisplacement = new Vector2(-1, -1);
                break;
            case SwipeDirections.LeftUp:
                gridDisplacement = new Vector2(-1, 1);
                break;
            case SwipeDirections.Right:
                gridDisplacement = new Vector2(1, 0);
                break;
            case SwipeDirections.RightDown:
                gridDisplacement = new Vector2(1, -1);
                break;
            case SwipeDirections.RightUp:
                gridDisplacement = new Vector2(1, 1);
                break;
            case SwipeDirections.Up:
                gridDisplacement = new Vector2(0, 1);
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

            // The drag offset is clamped to ±200 px and divided by 100, so each axis spans -2 to
            // 2. Dragging 300 px right gives -300, clamped to -200, then -2, and 2 after the sign
            // flip below.
            float x = Mathf.Clamp(mouseStart.x - Input.mousePosition.x, -circleSize, circleSize) / 100f;
            float y = Mathf.Clamp(mouseStart.y - Input.mousePosition.y, -circleSize, circleSize) / 100f;

            Vector3 acceleration = new Vector3(-x, -y, 0) *deltaTime;
            attraction = acceleration * this.tweakableValue;
            return attraction;
        }

        return attraction;
    }

    public override Vector3 GridMovement(out bool usingZ)
    {
        // Returns the pending step and clears it, so each swipe moves the plane once.
        Vector2 res = gridDisplacement;
        gridDisplacement = Vector2.zero;
        usingZ = false;
        return res;
    }

    public override void Reset() {
        base.Reset();
        gridDisplacement = Vector2.zero;
        startedDragging = false;
        mouseStart = Vector2.zero;
    }
}
