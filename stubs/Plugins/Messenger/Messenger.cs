// Stands in for the Advanced C# Messenger (Unify community wiki): string-keyed events with one to three arguments.
using System;
using System.Collections.Generic;

public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

/// <summary>
/// Unlike the wiki's Messenger, there is no no-argument Callback and no Cleanup or MarkAsPermanent,
/// so listeners outlive scene loads until removed.
/// </summary>
public static class Messenger
{
    // One entry per event type while it has listeners; every listener of a type has the same signature.
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler)
    {
        Add(eventType, handler);
    }

    public static void RemoveListener<T>(string eventType, Callback<T> handler)
    {
        Remove(eventType, handler);
    }

    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler)
    {
        Remove(eventType, handler);
    }

    public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler)
    {
        Remove(eventType, handler);
    }

    // An event that nobody listens to is dropped.
    public static void Broadcast<T>(string eventType, T arg1)
    {
        // The wiki's Messenger, shipped with REQUIRE_LISTENER defined, throws a BroadcastException
        // here instead of dropping the event.
        Callback<T> callback = Listeners<Callback<T>>(eventType);
        if (callback != null)
        {
            callback(arg1);
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        Callback<T, U> callback = Listeners<Callback<T, U>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        Callback<T, U, V> callback = Listeners<Callback<T, U, V>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2, arg3);
        }
    }

    static void Add(string eventType, Delegate handler)
    {
        Delegate listeners;
        if (eventTable.TryGetValue(eventType, out listeners))
        {
            CheckSignature(eventType, listeners, handler.GetType());
        }
        eventTable[eventType] = Delegate.Combine(listeners, handler);
    }

    static void Remove(string eventType, Delegate handler)
    {
        Delegate listeners;
        if (!eventTable.TryGetValue(eventType, out listeners))
        {
            // This and CheckSignature throw InvalidOperationException, where the wiki's Messenger
            // throws its own ListenerException or BroadcastException.
            throw new InvalidOperationException("Messenger: no listeners for \"" + eventType + "\" to remove");
        }
        CheckSignature(eventType, listeners, handler.GetType());
        listeners = Delegate.Remove(listeners, handler);
        if (listeners == null)
        {
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = listeners;
        }
    }

    static D Listeners<D>(string eventType) where D : Delegate
    {
        Delegate listeners;
        if (!eventTable.TryGetValue(eventType, out listeners))
        {
            return null;
        }
        CheckSignature(eventType, listeners, typeof(D));
        return (D)listeners;
    }

    static void CheckSignature(string eventType, Delegate listeners, Type signature)
    {
        if (listeners.GetType() != signature)
        {
            throw new InvalidOperationException("Messenger: \"" + eventType + "\" used as " + signature.Name
                + ", its listeners are " + listeners.GetType().Name);
        }
    }
}
