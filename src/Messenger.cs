/*
 * Keeps one combined delegate per event name in a static dictionary that AddListener grows,
 * RemoveListener shrinks and DispatchEvent calls with its params array.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named events: listeners added by name get the arguments of each DispatchEvent.
/// </summary>
public static class Messenger
{
    static readonly Dictionary<string, Action<object[]>> _listeners = new Dictionary<string, Action<object[]>>();

    public static void AddListener(string name, Action<object[]> listener)
    {
        Action<object[]> current;
        _listeners.TryGetValue(name, out current);
        // A new name gives current null, and null plus the listener is the listener alone.
        _listeners[name] = current + listener;
    }

    public static void RemoveListener(string name, Action<object[]> listener)
    {
        Action<object[]> current;
        if (_listeners.TryGetValue(name, out current))
            _listeners[name] = current - listener;
    }

    public static void DispatchEvent(string name, params object[] args)
    {
        Action<object[]> current;
        // Removing a name's last listener leaves null stored under it, hence this check.
        if (_listeners.TryGetValue(name, out current) && current != null)
            current(args);
    }
}
