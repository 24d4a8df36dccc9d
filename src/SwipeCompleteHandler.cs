/// <summary>
/// Callback for a finished swipe, given one SwipeDirections value, None included.
/// </summary>
public delegate void SwipeCompleteHandler(SwipeDirections direction);
