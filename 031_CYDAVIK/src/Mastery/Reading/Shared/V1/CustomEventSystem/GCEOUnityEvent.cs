/*
 * On its event, starts a coroutine that invokes the UnityEvent configured in the Inspector and
 * then yields once before ending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    public class GCEOUnityEvent : GameCustomEventObject
    {
        [SerializeField] private UnityEvent _myUnityEvent;

        public override void TriggerMyLocalEvent()
        {
            CoroutineService.Run(PlaySequence());
        }

        /// <summary>
        /// The base hook runs before the UnityEvent listeners are invoked.
        /// </summary>
        public virtual IEnumerator<float> PlaySequence()
        {
            base.TriggerMyLocalEvent();

            _myUnityEvent.Invoke();
            yield return 0f;
        }
    }
}
