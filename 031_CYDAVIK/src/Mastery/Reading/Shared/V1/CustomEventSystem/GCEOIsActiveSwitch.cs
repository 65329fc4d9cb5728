/*
 * Activates every object in _onTargets and then deactivates every object in _offTargets when the
 * local event fires, using array lengths cached in OnEnable.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEOIsActiveSwitch : GameCustomEventObject
	{
		[SerializeField] private GameObject[]   _onTargets;
		[Space][SerializeField] private GameObject[]   _offTargets;
		        int 					   _lengthOn;
		        int 					   _lengthOff;

		protected override void OnEnable(){
			base.OnEnable();
			// The lengths are taken only on enable, so arrays changed later are not measured again
			// until the next enable.
			_lengthOn = _onTargets.Length;
			_lengthOff = _offTargets.Length;
		}
		protected override void OnDisable(){
			base.OnDisable();
		}
		public override void TriggerMyLocalEvent(){
			base.TriggerMyLocalEvent();
			for(int i = 0; i < _lengthOn; i++)
			{
				_onTargets[i].SetActive(true);
			}
			// This loop runs after the activation loop, so an object listed in both arrays ends up
			// inactive.
			for(int i = 0; i < _lengthOff; i++)
			{
				_offTargets[i].SetActive(false);
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_onTargets = null;
			_offTargets = null;
		}
	}
}
