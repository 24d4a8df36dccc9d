/*
 * A manager with Order 1 that only runs the base startup; its pause, resume and shutdown hooks do
 * nothing.
 */
using UnityEngine;

internal class TransitionManager : BaseManager
{
    public override int Order { get { return 1; } }

    public override void Startup(ManagersSystem managerSystem)
    {
        base.Startup(managerSystem);
    }

    public override void Pause()
    {
    }

    public override void Resume()
    {
    }

    public override void Shutdown()
    {
    }
}
