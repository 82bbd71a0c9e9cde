using System;
using System.Collections.Generic;

// Events by name, with or without an argument. Dispatch calls the listeners at once; listeners may add or remove
// listeners while it runs: one removed before its turn is not called, one added is called from the next dispatch on.
public class GlobalEventManager : Singleton<GlobalEventManager>
{
    private class Listener
    {
        public Delegate Callback;
        public bool Once;
    }

    private Dictionary<string, List<Listener>> _listeners = new Dictionary<string, List<Listener>>();

    public void AddEventListener(string eventName, Action callback)
    {
        addListener(eventName, callback, false);
    }

    public void AddEventListener<T>(string eventName, Action<T> callback)
    {
        addListener(eventName, callback, false);
    }

    public void AddEventListenerOnce(string eventName, Action callback)
    {
        addListener(eventName, callback, true);
    }

    public void RemoveEventListener(string eventName, Action callback)
    {
        removeListener(eventName, callback);
    }

    public void RemoveEventListener<T>(string eventName, Action<T> callback)
    {
        removeListener(eventName, callback);
    }

    public void Dispatch(string eventName)
    {
        foreach (Listener listener in takeListenersToCall(eventName))
        {
            Action callback = listener.Callback as Action;
            if (callback != null)
            {
                callback();
            }
        }
    }

    public void Dispatch<T>(string eventName, T argument)
    {
        foreach (Listener listener in takeListenersToCall(eventName))
        {
            Action<T> callback = listener.Callback as Action<T>;
            if (callback != null)
            {
                callback(argument);
            }
        }
    }

    private void addListener(string eventName, Delegate callback, bool once)
    {
        List<Listener> listeners;
        if (!_listeners.TryGetValue(eventName, out listeners))
        {
            listeners = new List<Listener>();
            _listeners[eventName] = listeners;
        }
        listeners.Add(new Listener { Callback = callback, Once = once });
    }

    private void removeListener(string eventName, Delegate callback)
    {
        List<Listener> listeners;
        if (_listeners.TryGetValue(eventName, out listeners))
        {
            int index = listeners.FindIndex(listener => listener.Callback.Equals(callback));
            if (index >= 0)
            {
                listeners.RemoveAt(index);
            }
        }
    }

    // The listeners of the event, one at a time while they are still registered; a once-listener is removed before its call.
    private IEnumerable<Listener> takeListenersToCall(string eventName)
    {
        List<Listener> listeners;
        if (!_listeners.TryGetValue(eventName, out listeners))
        {
            yield break;
        }
        foreach (Listener listener in listeners.ToArray())
        {
            if (!listeners.Contains(listener))
            {
                continue;
            }
            if (listener.Once)
            {
                listeners.Remove(listener);
            }
            yield return listener;
        }
    }
}
