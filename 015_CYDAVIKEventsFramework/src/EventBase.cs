/*
 * Event channels keep a multicast delegate of listeners, one without a payload and one carrying a
 * value. Listeners join through Register, either as an IEventListener or as a plain delegate.
 * RaiseEvent calls every registered listener. Dispose clears the list.
 */
using System;
using UnityEngine;

namespace CYDAVIK.EventsFramework
{
[Serializable]
public abstract class EventBase : IEvent, IDisposable
{
	private event Action _eventBus = delegate { };

	private event Action EventAction
	{
		add
		{
			// Removing before adding keeps each handler subscribed at most once, so registering
			// the same listener twice still calls it only once per raise.
			_eventBus -= value;

			_eventBus += value;
		}

		remove => _eventBus -= value;
	}

	public void RaiseEvent()
	{
		// The empty default delegate keeps this non-null until Dispose sets it to null, which
		// turns raising into a no-op.
		_eventBus?.Invoke();
	}

	public void Register(IEventListener eventListener)
	{
		EventAction += eventListener.RaiseEvent;
	}

	public void Register(Action listenerMethod)
	{
		EventAction += listenerMethod;
	}

	public void DeRegister(IEventListener eventListener)
	{
		EventAction -= eventListener.RaiseEvent;
	}

	public void DeRegister(Action listenerMethod)
	{
		EventAction -= listenerMethod;
	}

	public virtual void Dispose()
	{
		_eventBus = null;
	}
}

[Serializable]
public abstract class EventBase<TDataType> : IEvent, IDisposable
{
	private event Action<TDataType> _eventBus = delegate { };

	private event Action<TDataType> EventAction
	{
		add
		{
			_eventBus -= value;

			_eventBus += value;
		}

		remove => _eventBus -= value;
	}

	public void RaiseEvent(TDataType data)
	{
		_eventBus?.Invoke(data);
	}

	public void Register(IEventListener<TDataType> eventListener)
	{
		EventAction += eventListener.RaiseEvent;
	}

	public void Register(Action<TDataType> listenerMethod)
	{
		EventAction += listenerMethod;
	}

	public void DeRegister(IEventListener<TDataType> eventListener)
	{
		EventAction -= eventListener.RaiseEvent;
	}

	public void DeRegister(Action<TDataType> listenerMethod)
	{
		EventAction -= listenerMethod;
	}

	public virtual void Dispose()
	{
		_eventBus = null;
	}
}
}
