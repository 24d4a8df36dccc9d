/*
 * Turns device tilt into per-frame free-flight movement. Sideways tilt drives x, and the
 * forward-back reading is snapped to full up or full down outside a middle band. Grid movement is
 * always zero.
 */
using UnityEngine;

public class AcceleroControlScheme:BaseControlScheme {

    public AcceleroControlScheme(GameObject plane)
        : base(plane)
    {
        tweakableValue = 1f;
        controlState = ControlState.Acceloremeter;
    }
    public override Vector3 FreeMovement(float deltaTime, out bool usingZ)
    {
		float x = Input.acceleration.x; // x sideways
		float y = Input.acceleration.z; // z downwards

        // Readings below -0.8 become -1 and readings above -0.6 become 1, so only values between
        // them, such as -0.7, pass through unchanged.
        if( y < -0.8f )
            y = -1;
        else if( y > -0.6f )
            y = 1;

		// Sideways tilt is weighted four times the vertical value, and the result is scaled by
		// frame time.
		Vector3 acceleration = new Vector3(x * 4, y, 0) * deltaTime;
        Vector3 attraction = acceleration * this.tweakableValue;
        
		usingZ = false;
        return attraction;
    }

    public override Vector3 GridMovement(out bool usingZ) 
    {
        int xDiff = 0;
        int yDiff = 0;

        usingZ = false;
        return new Vector2(xDiff, yDiff);
    }
	
}
