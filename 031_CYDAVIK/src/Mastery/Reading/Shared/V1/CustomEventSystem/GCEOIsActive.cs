/*
 * Sets every target GameObject active or inactive, following _isActive, when the local event
 * fires. OnEnable may add this object to _targets and then caches the array length that the
 * trigger loop uses.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEOIsActive : GameCustomEventObject
	{
		[SerializeField] private bool        _useSelf;
		[SerializeField] private GameObject[] _targets;
		[SerializeField] private bool        _isActive;
		int 				_length;
		protected override void OnEnable()
		{
			base.OnEnable();
			// The IndexOf check stops repeated enables from adding this object a second time.
			if(_useSelf && System.Array.IndexOf(_targets, gameObject) < 0)
			{
				// _useSelf puts this object in the first empty slot, or appends it, keeping every
				// target listed in the inspector.
				int slot = System.Array.IndexOf(_targets, null);
				if(slot < 0)
				{
					System.Array.Resize(ref _targets, _targets.Length + 1);
					slot = _targets.Length - 1;
				}
				_targets[slot] = gameObject;
			}
			// The length is cached after any resize, so the loop also covers the slot that was
			// added.
			_length = _targets.Length;
		}
		protected override void OnDisable()
		{
			base.OnDisable();
		}
		public override void TriggerMyLocalEvent()
		{
			base.TriggerMyLocalEvent();
			for(int i = 0; i < _length; i++)
			{
				_targets[i].SetActive(_isActive);
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_targets = null;
		}
	}
}
