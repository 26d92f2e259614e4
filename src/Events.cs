/*
 * Type-keyed event bus reached through one static instance. AddListener folds handlers into a
 * single multicast delegate per event type. RemoveListener peels handlers off and drops the key
 * when none remain. Raise invokes the delegate stored under its type argument, and a separate
 * static table counts registrations per type for PrintListeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Events
{
    private readonly Dictionary<Type, Delegate> _delegates = new Dictionary<Type, Delegate>();
    private static Events _instance = new Events();

    private Events() { }

    public static void PrintListeners()
    {
        int total = 0;
        foreach (int listener in Listeners.Values)
        {
            if (listener > 0) total += listener;
        }
        Debug.Log("Total number of event listeners is " + total);

        Debug.Log("Breakdown of listeners by event type follows");
        foreach (KeyValuePair<Type, int> pair in Listeners)
        {
            Debug.Log(string.Format("{0} has {1} listeners.\n", pair.Key, pair.Value));
        }
    }

    public static Events Instance
    {
        get
        {
            return _instance;
        }
    }

    public delegate void EventDelegate<T>(T e) where T : GameEvent;
    public void AddListener<T>(EventDelegate<T> listener, bool allowRegisterDuplicates = false) where T : GameEvent
    {
        Delegate existingDelegate;
        // With duplicates disallowed, a handler already present is removed and then re-added, so
        // it appears once and moves to the end of the invocation order.
        if(_delegates.TryGetValue(typeof(T), out existingDelegate))
        {
            // by default, prevent multiple registries of same event
            if(!allowRegisterDuplicates)
            {
                existingDelegate = Delegate.Remove(existingDelegate, listener);
            }
            _delegates[typeof(T)] = Delegate.Combine(existingDelegate, listener);
        }
        else
        {
            _delegates[typeof(T)] = listener;
        }

        // add the listener totals...
        if (Listeners.ContainsKey(typeof(T)))
        {
            Listeners[typeof(T)] = Listeners[typeof(T)] + 1;
        }
        else
        {
            Listeners.Add(typeof(T), 1);
        }
    }
    public void RemoveListener<T>(EventDelegate<T> listener) where T : GameEvent
    {
        Delegate existingDelegate;
        if (_delegates.TryGetValue(typeof(T), out existingDelegate))
        {
            Delegate result = Delegate.Remove(existingDelegate, listener);
            Listeners[typeof(T)] = Listeners[typeof(T)] - 1; // decrease total listener count

            // Delegate.Remove returns null once the last handler is gone; dropping the key keeps
            // Raise from finding an empty entry.
            if (result == null)
            {
                _delegates.Remove(typeof(T));
            }
            else
            {
                _delegates[typeof(T)] = result;
            }
        }
    }
    public void Raise<T>(T e) where T : GameEvent
    {
        if (e == null)
        {
            throw new ArgumentNullException("e");
        }

        Delegate existingDelegate;
        // Lookup uses the type argument T, not e's runtime type. A subclass raised through a
        // base-typed variable reaches only base-type listeners, and base-type listeners never see
        // subclass raises.
        if(_delegates.TryGetValue(typeof(T), out existingDelegate))
        {
            EventDelegate<T> remover = existingDelegate as EventDelegate<T>;
            if(remover != null)
            {
                // Handlers run synchronously in registration order, and an exception in one stops
                // the rest.
                remover (e);
            }
        }
    }

    static Dictionary<Type,int> Listeners = new Dictionary<Type,int>();
}
