using UnityEngine;

/// <summary>
/// Spins its RectTransform about Axis. With the default zero axis it does not move.
/// </summary>
public class RotateUI : MonoBehaviour 
{
    private RectTransform myRect;
    public float Speed = 1.0f;
    public Vector3 Axis = Vector3.zero;
 
    // Awake is called when the script instance is being loaded.
    void Awake() 
    {
        // Caching the game object
        myRect = this.gameObject.GetComponent<RectTransform>();
    }
   
    // Update is called once per frame
    void Update() 
    {
        if (myRect != null)
        {
            // Degrees per second are Axis times Speed. For example, axis (0,0,1) and speed 90 give
            // a quarter turn each second.
            myRect.Rotate(Axis * Speed * Time.deltaTime);
        }
    }
}
