/*
 * After Init, sets the fan's rotation each frame from its distance to the player's airplane, so
 * the fan turns as the plane moves.
 */
using UnityEngine;

public class RotateFan : BaseFXComponent
{
    private bool isInited;
    private Transform airplane;
    private float fanSpeed = 15;

    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        airplane = GameplayAccesPoint.Instance.playerController.motionHandler.airplaneTransform;
        isInited = true;
    }

    void Update()
    {
        if (!isInited)
            return;

        Rotate();
    }

    void Rotate()
    {
        var distance = Vector3.Distance(transform.position, airplane.position);
        // The angle is set, not added: at 10 units away the fan sits at 150 degrees about z, and
        // its x and y rotation are zero.
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, distance * fanSpeed));
    }
}
