/*
 * A ScriptableObject event channel: scene objects subscribe callbacks, and triggering it calls
 * them, then calls the OnComplete listeners after _eventDuration seconds. Subscribers are queued
 * for dependency injection and are injected before the next trigger or Setup. A counter limits how
 * many triggers reach subscribers between resets.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using UnityEngine;
using UnityEngine.Events;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Events/GameCustomEventAsset")]
    public class GameCustomEventAsset : ScriptableObject
    {
        [Inject]
        private IInjector _injector;
        
        [Inject]
        protected IGameCoroutineService CoroutineService;

        public delegate void CustomAction();

        private event CustomAction _customEvent;

        public UnityAction OnComplete;

        [SerializeField] private float _eventDuration;
        /// <summary>
        /// Triggers reach subscribers only while the incremented count stays below this value.
        /// After a reset, the first trigger makes _curCount 1 and fires; the second makes it 2 and
        /// is dropped.
        /// </summary>
        private int _maxCount = 2;

        /// <summary>
        /// Holds subscribers that are waiting for injection; SetupObjects empties it.
        /// </summary>
        private List<GameCustomEventObject> StuffToInject = new List<GameCustomEventObject>();

        private int _curCount = 0;

        /// <summary>
        /// Pending subscribers are injected before the count check, even when the trigger itself is
        /// then dropped.
        /// </summary>
        public virtual void TriggerCustomEvent()
        {
            if (StuffToInject.Count > 0)
            {
                SetupObjects();
            }
            
            _curCount++;
            if (_customEvent != null && _curCount < _maxCount)
            {
                _customEvent();
                if (OnComplete != null)
                {
                    // OnComplete listeners run only when subscribers were called, and only after
                    // the delayed wait.
                    CoroutineService.Run(CompleteCallBackDelayed());
                }
            }
        }

        public void ClearCustomEvent()
        {
            _curCount = 0;
            if (_customEvent != null)
            {
                _customEvent = null;
            }
        }

        public void ClearOnComplete()
        {
            if (OnComplete != null)
            {
                OnComplete = null;
            }
        }

        /// <summary>
        /// This must run before any SetupObjects call, because Inject fills the _injector that
        /// SetupObjects uses for each queued subscriber.
        /// </summary>
        public void Setup(IInjector injector)
        {
            injector.Inject(this);
            SetupObjects();
        }

        public void SetupObjects()
        {
            for (int i = 0; i < StuffToInject.Count; i++)
            {
                _injector.Inject(StuffToInject[i]);
            }
            
            StuffToInject.Clear();
        }

        public void AddToCustomEvent(CustomAction newEvent, GameCustomEventObject source)
        {
            StuffToInject.Add(source);
            _customEvent += newEvent;
        }

        /// <summary>
        /// Every removal resets the trigger counter, as ClearCustomEvent does, so the next trigger
        /// fires again.
        /// </summary>
        public void RemoveFromCustomEvent(CustomAction oldEvent)
        {
            _curCount = 0;
            if (_customEvent != null)
            {
                _customEvent -= oldEvent;
            }
        }

        public void AddToOnCompleteEvent(UnityAction newEvent)
        {
            OnComplete += newEvent;
        }

        public void RemoveFromOnCompleteEvent(UnityAction newEvent)
        {
            _curCount = 0;
            if (OnComplete != null)
            {
                OnComplete -= newEvent;
            }
        }

        /// <summary>
        /// Accumulates frame deltas: with _eventDuration 0.5 at a steady 60 fps it yields about 30
        /// frames, and with 0 or less it calls OnComplete without yielding.
        /// </summary>
        private IEnumerator<float> CompleteCallBackDelayed()
        {
            if (StuffToInject.Count > 0)
            {
                SetupObjects();
            }
            
            float time = 0.0f, wait = _eventDuration;
            while (time < wait)
            {
                time += Time.deltaTime;
                yield return 0f;
            }

            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }
}
