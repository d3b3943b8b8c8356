/*
 * Keeps one scene-wide registry that maps event names to UnityEvents, reached through static
 * methods that use the instance stored in manager. Awake must run before StartListening or
 * TriggerEvent is called, because both read manager without a null check. A name's event is
 * created when its first listener is added, and TriggerEvent calls every listener added under that
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    public static EventManager manager;
    void Awake()
    {
        // Only the first instance creates the dictionary; any later instance destroys its own
        // GameObject.
        if (manager == null)
        {
            manager = this;
            eventDictionary = new Dictionary<string, UnityEvent>();
        }
        else if (manager != null)
        {
            Destroy(gameObject);
        }
    }
    private Dictionary<string, UnityEvent> eventDictionary;
    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        // A name with no registered event gets a new UnityEvent that holds this listener.
        if (manager.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            //if event exists, add listener and return 
            thisEvent.AddListener(listener);
            return;
        }
        thisEvent = new UnityEvent();
        thisEvent.AddListener(listener);
        manager.eventDictionary.Add(eventName, thisEvent);
    }
    public static void StopListening(string eventName, UnityAction listener)
    {
        // Unlike the other two methods, this one returns quietly once manager is gone.
        if (manager == null) return;
        UnityEvent thisEvent = null;
        if (manager.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            //if event exists, remove listener
            thisEvent.RemoveListener(listener);
        }
    }
    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        // Triggering a name that never had a listener does nothing.
        if (manager.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            //if event exists, invoke listeners
            thisEvent.Invoke();
        }
    }
}
