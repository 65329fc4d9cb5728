/*
 * Asset pairing an Event with a UnityEvent response; OnEventRaised invokes every listener
 * registered on Response.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu]
public class EventListener : ScriptableObject
{
    public Event Event;
    public UnityEvent Response;

    public void OnEventRaised()
    {
        Response.Invoke();
    }
    
    public void OnDestroy()
    { 
    }

    public void Dispose()
    {
    }
}
