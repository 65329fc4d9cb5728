/*
 * Callbacks that event channels invoke, without or with a payload.
 */
namespace CYDAVIK.EventsFramework
{
public interface IEventListener
{
	void RaiseEvent();
}

public interface IEventListener<in TDataType>
{
	void RaiseEvent(TDataType eventData);
}
}
