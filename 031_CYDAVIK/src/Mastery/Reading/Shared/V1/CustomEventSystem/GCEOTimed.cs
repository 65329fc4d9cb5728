/*
 * Reacts to its event by starting a coroutine that fires every listed event asset in array order
 * within the same step, then yields once and ends.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
	public class GCEOTimed : GameCustomEventObject
	{
		[UnityEngine.SerializeField] private GameCustomEventAsset[] timedEvents;

		public override void TriggerMyLocalEvent()
		{
			CoroutineService.Run(PlaySequence());
		}

		public virtual IEnumerator<float> PlaySequence()
		{
			int count = timedEvents.Length;

			base.TriggerMyLocalEvent();

			for (int i = 0; i < count; i++)
			{
				timedEvents[i].TriggerCustomEvent();
			}

			yield return 0f;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			timedEvents = null;
		}
	}
}
