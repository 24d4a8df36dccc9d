/*
 * Base class for managers run by a ManagersSystem: Startup stores the system, and CompareTo sorts
 * managers by ascending Order, so DictionaryManager's 0 comes before the default 999.
 */
using UnityEngine;
using System;

public class BaseManager : UniqueMonoBehaviour, IComparable<BaseManager>
{
    [HideInInspector]
    public ManagersSystem ManagerSystem;
    public bool AutoStart = true;

    public virtual int Order
    {
        get { return 999; }
    }

    public virtual void Startup( ManagersSystem managerSystem)
    {
		ManagerSystem = managerSystem;
    }

    /// <summary>
    /// Pause, Resume and Shutdown throw unless a subclass overrides them.
    /// </summary>
    public virtual void Pause()
    {
        throw new NotImplementedException("Not implemented Pause in " + GetType().Name);
    }

    public virtual void Resume()
    {
        throw new NotImplementedException("Not implemented Resume in " + GetType().Name);
    }

    public virtual void Shutdown()
    {
        throw new NotImplementedException("Not implemented Shutdown in " + GetType().Name);
    }

    public int CompareTo(BaseManager other)
    {
        return Order.CompareTo(other.Order);
    }
}
