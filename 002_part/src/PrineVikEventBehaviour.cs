/*
 * Keeps one multicast delegate per event type and calls it with a new PrineVikEvent on each
 * dispatch; a type with no listeners is dropped without error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * 可派发PrineVik事件的组件基类
 */
public class PrineVikEventBehaviour : MonoBehaviour
{
    private Dictionary<string, Action<PrineVikEvent>> listeners = new Dictionary<string, Action<PrineVikEvent>>();

    public void AddEventListener(string type, Action<PrineVikEvent> listener)
    {
        Action<PrineVikEvent> current;
        listeners.TryGetValue(type, out current);
        // TryGetValue leaves current null for a new type, and null plus a delegate is that
        // delegate; adding one listener twice makes it run twice.
        listeners[type] = current + listener;
    }

    public void DispatchEvent(string type)
    {
        DispatchEvent(type, null);
    }

    public void DispatchEvent(string type, object data)
    {
        Action<PrineVikEvent> listener;
        if (listeners.TryGetValue(type, out listener))
        {
            listener(new PrineVikEvent(type, data));
        }
    }
}
