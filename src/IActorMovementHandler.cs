/*
 * Moves an actor relative to the airplane with each update. ForceStart and ForceStop switch the
 * movement, and CheckDisposal tests it against the camera position.
 */
using UnityEngine;

public interface IActorMovementHandler
{
    bool isMoving { get; }
    void SetActorGameObject(Vector3 airplanePos, GameObject actorGO, float boundsExtendMag);
    void Update(Vector3 airplanePos, float airplaneVelocity, float deltaGameTime);
    void ForceStart();
    void ForceStop();
    bool CheckDisposal(Vector3 camPos);
    void Dispose();
}
