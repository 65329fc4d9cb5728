/*
 * An event asset whose trigger runs through a coroutine that waits _delay seconds either before or
 * after the normal trigger.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    [CreateAssetMenu(menuName = "Events/GameCustomEventAssetTimed")]
    public class GameCustomEventAssetTimed : GameCustomEventAsset
    {
        [SerializeField] private bool _delayBefore = true;
        [SerializeField] private float _delay;
        public float Delay { get { return _delay; } }

        public override void TriggerCustomEvent()
        {
            CoroutineService.Run(DelayedTrigger());
        }
        
        /// <summary>
        /// With _delayBefore on, subscribers are called after the wait; otherwise they are called
        /// at once and the coroutine then waits _delay seconds before it ends.
        /// </summary>
        public virtual IEnumerator<float> DelayedTrigger()
        {
            if (_delayBefore)
            {
                yield return CoroutineService.WaitForSeconds(_delay);
                base.TriggerCustomEvent();
            } else
            {
                base.TriggerCustomEvent();
                yield return CoroutineService.WaitForSeconds(_delay);
            }
        }
    }
}
