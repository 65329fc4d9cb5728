/*
 * Spawns a copy of _targetObj under _targetPos each time the local event fires, and keeps a
 * reference only to the latest copy. On disable that copy is destroyed if _removeOnDisable is set,
 * and the reference is dropped either way.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEOInstantiate : GameCustomEventObject
	{
		[SerializeField] private GameObject  _targetObj;
		[SerializeField] private Transform   _targetPos;
		[SerializeField] private bool        _useWorldSpace;
		[SerializeField] private GameObject  _spawnedObj;
		[SerializeField] private bool        _removeOnDisable;

		protected override void OnEnable()
		{
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			if(_removeOnDisable)
			{
				Destroy(_spawnedObj);
			}
			_spawnedObj = null;
			base.OnDisable();
		}

		public override void TriggerMyLocalEvent()
		{
			base.TriggerMyLocalEvent();
			// Earlier spawns stay in the scene untracked, since each call overwrites _spawnedObj.
			_spawnedObj = Instantiate(_targetObj, _targetPos, _useWorldSpace);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_targetObj = null;
			_targetPos = null;
			_spawnedObj = null;
		}
	}
}
