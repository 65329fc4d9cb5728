namespace CYDAVIK.EventsFramework
{
/// <summary>
/// Marker shared by the plain and the value events, so either kind can be bound and held as an event.
/// </summary>
public interface IEvent
{
}
}
