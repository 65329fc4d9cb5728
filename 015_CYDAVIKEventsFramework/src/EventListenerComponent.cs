/*
 * MonoBehaviours pass channel events on to UnityEvents set in the inspector. Zenject calls the
 * [Inject] method to hand over the channel, and that method registers the component. The channel's
 * RaiseEvent then invokes the serialized UnityEvent, and the value variant passes the payload
 * along. OnDestroy deregisters the component.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace CYDAVIK.EventsFramework
{
public abstract class EventListenerComponent<TEventBase> : MonoBehaviour, IEventListener
	where TEventBase : EventBase
{
	[SerializeField]
	private UnityEvent _unityEvent = new UnityEvent();

	protected TEventBase _eventBase;

	[Inject]
	private void SetEventType(TEventBase eventBase)
	{
		_eventBase = eventBase;

		_eventBase.Register(this);
	}

	public void RaiseEvent()
	{
		_unityEvent.Invoke();
	}


	private void OnDestroy()
	{
		// The null check covers components destroyed before injection set a channel.
		_eventBase?.DeRegister(this);
		_eventBase = null;
	}
}

public abstract class ValueEventListenerComponent<TEventBase, TDataType>
	: MonoBehaviour, IEventListener<TDataType> where TEventBase : EventBase<TDataType>
{
	[SerializeField]
	private UnityEvent<TDataType> _unityEvent = new UnityEvent<TDataType>();

	protected TEventBase _eventBase;

	[Inject]
	private void SetEventType(TEventBase eventBase)
	{
		_eventBase = eventBase;

		_eventBase.Register(this);
	}

	public void RaiseEvent(TDataType eventData)
	{
		_unityEvent.Invoke(eventData);
	}

	private void OnDestroy()
	{
		_eventBase?.DeRegister(this);
		_eventBase = null;
	}
}
}
