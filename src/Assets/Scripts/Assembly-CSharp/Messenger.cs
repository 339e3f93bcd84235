/*
 * Synchronous named events: listeners are kept per name as delegates, and dispatch calls each one
 * directly. Dispatch runs over a copy of the list and checks that each delegate is still
 * registered, so handlers may add or remove listeners while it runs. The signatures must match:
 * DispatchEvent without an argument casts to Action and with one to Action<T>, so a mismatch
 * throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 按名字派发的同步事件
/// </summary>
public static class Messenger
{
    private static Dictionary<string, List<Delegate>> m_listeners = new Dictionary<string, List<Delegate>>();

    public static void AddListener(string eventName, Action handler)
    {
        Add(eventName, handler);
    }

    public static void AddListener<T>(string eventName, Action<T> handler)
    {
        Add(eventName, handler);
    }

    public static void RemoveListener(string eventName, Action handler)
    {
        Remove(eventName, handler);
    }

    public static void RemoveListener<T>(string eventName, Action<T> handler)
    {
        Remove(eventName, handler);
    }

    public static void DispatchEvent(string eventName)
    {
        foreach (Delegate d in GetListeners(eventName))
        {
            // If handler A removes B during a dispatch, B is skipped; a handler added during it is
            // first called on the next dispatch.
            if (IsListening(eventName, d))
                ((Action)d)();
        }
    }

    public static void DispatchEvent<T>(string eventName, T arg)
    {
        foreach (Delegate d in GetListeners(eventName))
        {
            if (IsListening(eventName, d))
                ((Action<T>)d)(arg);
        }
    }

    //换场景时只去掉场景对象的监听，跨场景存活的（如 GameData）保留
    public static void Cleanup()
    {
        // Handlers whose target is not a UnityEngine.Object, such as static methods, stay. Emptied
        // lists stay in the dictionary.
        foreach (List<Delegate> list in m_listeners.Values) list.RemoveAll(d => d.Target is UnityEngine.Object);
    }

    private static void Add(string eventName, Delegate handler)
    {
        List<Delegate> list;
        if (!m_listeners.TryGetValue(eventName, out list))
        {
            list = new List<Delegate>();
            m_listeners[eventName] = list;
        }
        // Duplicates are allowed: a handler added twice is called twice, and each Remove drops
        // only one copy.
        list.Add(handler);
    }

    private static void Remove(string eventName, Delegate handler)
    {
        List<Delegate> list;
        if (m_listeners.TryGetValue(eventName, out list))
        {
            list.Remove(handler);
        }
    }

    private static bool IsListening(string eventName, Delegate handler)
    {
        List<Delegate> list;
        return m_listeners.TryGetValue(eventName, out list) && list.Contains(handler);
    }

    //派发用的副本（回调里可增删监听）
    private static Delegate[] GetListeners(string eventName)
    {
        List<Delegate> list;
        return m_listeners.TryGetValue(eventName, out list) ? list.ToArray() : new Delegate[0];
    }
}
