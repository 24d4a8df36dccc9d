/// <summary>
/// Player control modes: Swipe by default, zSwipe, Acceloremeter, or Debug.
/// </summary>
public enum ControlState
{
    Swipe,
    zSwipe,
    Acceloremeter,
    Debug
}
