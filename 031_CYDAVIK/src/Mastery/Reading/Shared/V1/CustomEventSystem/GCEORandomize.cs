/*
 * Picks one GameCustomEventAsset from _myEvents, either at random or at the index given to
 * SetChoicevalue, and can fire it at once. Unless _useSelf is set, the pick is also handed to
 * _targetEventObject through ChangeAction. OnDisable clears the most recently picked event.
 */
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEORandomize : GameCustomEventObject
	{
		[SerializeField]	private bool                    _useSelf;
		[SerializeField]	private GameCustomEventObject   _targetEventObject;
		[SerializeField]	private GameCustomEventAsset[]  _myEvents;
		[SerializeField]	private GameCustomEventAsset    _localRefEvent;
		[SerializeField]	private bool                    _triggerOnSet = true;
		[SerializeField]	private int                     _choice = -1;  //-1 is random, 0 < is stop on that value

		public void SetChoicevalue(int myChoice)
		{
			_choice = myChoice;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			if(_useSelf)
			{
				_targetEventObject = this;
			}
		}
		protected override void OnDisable()
		{
			// _localRefEvent is only set once the event has fired, so it may still be unset here.
			if(_localRefEvent != null)
			{
				_localRefEvent.ClearCustomEvent();
			}
			base.OnDisable();
		}
		public override void TriggerMyLocalEvent()
		{
			if(_choice == -1)
			{
				int cachedLength = _myEvents.Length;
				// Random.Range with int bounds excludes the maximum, so with three events the
				// index is 0, 1 or 2.
				_localRefEvent = _myEvents[UnityEngine.Random.Range(0,cachedLength)];
				if(!_useSelf){
					_targetEventObject.ChangeAction(_localRefEvent);
				}
			}
			else
			{
				// Any value other than -1 is used directly as an index, so it must lie within the
				// array.
				_localRefEvent = _myEvents[_choice];
				if(!_useSelf){
					_targetEventObject.ChangeAction(_localRefEvent);
				}
			}
			if(_triggerOnSet)
			{
				_localRefEvent.TriggerCustomEvent();
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_targetEventObject = null;
			_localRefEvent = null;
		}


	}
}
