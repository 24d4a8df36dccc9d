/*
 * Manager with the default Order of 999 whose Startup only records the ManagersSystem through
 * BaseManager.
 */
using UnityEngine;
using System;

public class NetworkManager : BaseManager
{
    public override void Startup(ManagersSystem managerSystem)
    {
        base.Startup(managerSystem);
    }

    public override void Pause()
    {
        throw new NotImplementedException();
    }

    public override void Resume()
    {
        throw new NotImplementedException();
    }

    public override void Shutdown()
    {
        throw new NotImplementedException();
    }
}
