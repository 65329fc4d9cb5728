/*
 * Destroys each GameObject in _targets when the local event fires, then runs the base handling.
 * With _useSelf, OnEnable replaces any targets set in the inspector with this object alone, so
 * firing destroys the object that carries this component.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEODestroy : GameCustomEventObject
	{
		[SerializeField]
		private bool 				_useSelf;
		[SerializeField]
		private GameObject[] 		_targets;

		protected override void OnEnable()
		{
			base.OnEnable();
			if(_useSelf)
			{
				_targets = new GameObject[]{ gameObject };
			}
		}
		protected override void OnDisable()
		{
			base.OnDisable();
		}
		public override void TriggerMyLocalEvent()
		{
			int parentLength = _targets.Length;
			for(int i = 0; i < parentLength; i++)
			{
				Destroy(_targets[i]);
			}
			base.TriggerMyLocalEvent();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_targets = null;
		}
	}
}
