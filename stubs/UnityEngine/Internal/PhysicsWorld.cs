// Stand-in for Unity's physics step (the engine is not available here): trigger and collision messages between colliders.
namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Called by the frame loop once a frame, before Update.
        internal static void Step()
        {
        }
    }
}
