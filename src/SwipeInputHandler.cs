/*
 * Detects swipes from a mouse or touch drag and from arrow or WASD keys, and raises
 * OnSwipeCompleet with the direction. Update, called once per frame, records where a press began,
 * measures the offset from there while the button is held, and classifies it in four or eight
 * directions. At most one drag event fires per press, and releasing the button rearms it. Key
 * presses bypass that limit.
 */
using UnityEngine;

public class SwipeInputHandler : BaseInputHandler
{
    /// <summary>
    /// Computed once in the constructor from the screen DPI.
    /// </summary>
    float swipeDistancePixels;

    /// <summary>
    /// Set once a drag has raised its event, and cleared on release.
    /// </summary>
    bool firedEvent = false;
    public SwipeCompleteHandler OnSwipeCompleet;
    bool startedDragging = false;
    Vector2 mousePos = Vector2.zero;

    /// <summary>
    /// When true, drags are classified in eight directions instead of four.
    /// </summary>
    public bool diagonalSwiping = false;


	public SwipeInputHandler() : base()
    {
        swipeDistancePixels = InputHelper.GetIngameSwipeDistByDPI();
    }

    public override void Update()
    {
        HandleKeyInput();

        // A new drag starts only on the frame the button goes down, not while it is merely held.
        if (Input.GetMouseButtonDown(0) && !startedDragging)
        {
            startedDragging = true;
            mousePos = Input.mousePosition;
        }
        else if (!Input.GetMouseButton(0) && startedDragging)
        {
            startedDragging = false;
            firedEvent = false;
        }

        if (startedDragging)
        {
            // The offset is measured from the press point on every frame, so a drag that passes
            // the threshold fires mid-drag without waiting for release.
            Vector2 mouseEndPos = Input.mousePosition;
            float xDiff = mouseEndPos.x - mousePos.x;
            float yDiff = mouseEndPos.y - mousePos.y;
            if (diagonalSwiping)
            {
                DoDiagonalSwipe(xDiff, yDiff);
            }
            else
            {
                DoNonDiagonalSwipe(xDiff, yDiff);
            }
        }
    }

    //No diagnoal swiping
    void DoNonDiagonalSwipe(float xDiff, float yDiff)
    {
        SwipeDirections swipeDir = SwipeDirections.None;

        // The dominant axis wins, and an exact tie takes the vertical branch. A drag shorter than
        // the threshold returns without firing, while one exactly at the threshold counts.
        if (Mathf.Abs(xDiff) > Mathf.Abs(yDiff))
        {
            //x larger
            if (Mathf.Abs(xDiff) < swipeDistancePixels)
                return;
            else if (xDiff > 0)
                swipeDir = SwipeDirections.Right;
            else
                swipeDir = SwipeDirections.Left;
        }
        else
        {
            //y larger
            if (Mathf.Abs(yDiff) < swipeDistancePixels)
                return;
            else if (yDiff > 0)
                swipeDir = SwipeDirections.Up;
            else
                swipeDir = SwipeDirections.Down;
        }
        FireEvent(swipeDir);
    }

    void DoDiagonalSwipe(float xDiff, float yDiff)
    {
        SwipeDirections swipeDir = SwipeDirections.None;

        // Each axis must strictly exceed the threshold. If only x does, the result is horizontal;
        // if only y does, it is vertical; if both do, the horizontal direction is shifted to a
        // diagonal below.
        if (Mathf.Abs(xDiff) > swipeDistancePixels)
        {
            if (xDiff > 0)
                swipeDir = SwipeDirections.Right;
            else
                swipeDir = SwipeDirections.Left;
        }

        if (Mathf.Abs(yDiff) > swipeDistancePixels)
        {
            if (swipeDir == SwipeDirections.None)
            {
                if (yDiff > 0)
                    swipeDir = SwipeDirections.Up;
                else
                    swipeDir = SwipeDirections.Down;
            }
            else
            {
                // Upward drags add 3 to the horizontal direction's enum value and downward drags
                // add 6, so this depends on the member order of SwipeDirections.
                if (yDiff > 0)
                    swipeDir += 3; //Offset this horizontal direction to its diagonal counterpart
                else
                    swipeDir += 6;
            }
        }

        FireEvent(swipeDir);
    }

    void FireEvent(SwipeDirections direction)
    {
        // None, and any repeat call within the same drag, is dropped.
        if (OnSwipeCompleet != null && direction != SwipeDirections.None && !firedEvent)
        {
            OnSwipeCompleet(direction);
            firedEvent = true;
        }
    }

    void HandleKeyInput()
    {
        SwipeDirections swipeDir = SwipeDirections.None;

        // Only the first matching key pair is used per frame, checked in the order left, right,
        // up, down.
        if (Input.GetKeyDown("left") || Input.GetKeyDown("a"))
        {
            swipeDir = SwipeDirections.Left;
        }
        else if (Input.GetKeyDown("right") || Input.GetKeyDown("d"))
        {
            swipeDir = SwipeDirections.Right;
        }
        else if (Input.GetKeyDown("up") || Input.GetKeyDown("w"))
        {
            swipeDir = SwipeDirections.Up;
        }
        else if (Input.GetKeyDown("down") || Input.GetKeyDown("s"))
        {
            swipeDir = SwipeDirections.Down;
        }

        // Key swipes call the handler directly, so they ignore firedEvent and can fire even during
        // a drag.
        if (OnSwipeCompleet != null && swipeDir != SwipeDirections.None)
        {
            OnSwipeCompleet(swipeDir);
        }
    }

}
