/*
 * A base component that, on enable, picks an event asset from a scene
 * GameCustomEventAssetReference by list type and index, then subscribes its TriggerMyLocalEvent
 * hook to either the asset's main event or its completion callback. It unsubscribes on disable and
 * destroy, and subclasses override the hook to act when the asset fires.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using UnityEngine;
using UnityEngine.Events;

namespace CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem
{
    public class GameCustomEventObject : MonoBehaviour
    {
        [Inject]
        protected IGameCoroutineService CoroutineService;

        [SerializeField] private EventType _eventType;
        [SerializeField] private int _event;
        /// <summary>
        /// If this is left empty in the Inspector, a scene-wide FindObjectOfType search fills it on
        /// enable.
        /// </summary>
        [SerializeField] private GameCustomEventAssetReference _eventAssetReferencer;
        [SerializeField] private bool _useOnCompleteInstead;

        private GameCustomEventAsset _eventReference;

        protected virtual void OnEnable()
        {
            if(_eventAssetReferencer == null) _eventAssetReferencer = FindObjectOfType<GameCustomEventAssetReference>();
            
            // The asset is re-read on every enable, so a reference set by ChangeAction while the
            // component was disabled is replaced here.
            ProcessEventType();

            if (_eventReference != null)
            {
                if (_useOnCompleteInstead)
                {
                    _eventReference.AddToOnCompleteEvent(TriggerMyLocalEvent);
                }
                else
                {
                    // The first GameCustomEventObject on this GameObject is queued with the asset,
                    // which injects it before calling subscribers on its next trigger.
                    _eventReference.AddToCustomEvent(TriggerMyLocalEvent, this.gameObject.GetComponent<GameCustomEventObject>());
                }
            }
        }

        protected virtual void OnDisable()
        {
            // Removing the subscription also resets the asset's trigger counter.
            ClearEventRef();
        }

        private void ClearEventRef()
        {
            if (_eventReference != null)
            {
                if (_useOnCompleteInstead)
                {
                    _eventReference.RemoveFromOnCompleteEvent(TriggerMyLocalEvent);
                }
                else
                {
                    _eventReference.RemoveFromCustomEvent(TriggerMyLocalEvent);
                }
            }
        }

        /// <summary>
        /// _event indexes the chosen array and must lie within its length; any type other than
        /// Intro, Outro or Other falls back to the intro list.
        /// </summary>
        private void ProcessEventType()
        {
            switch (_eventType)
            {
                case EventType.Intro:
                    _eventReference = _eventAssetReferencer.IntroEvent[_event];
                    break;
                case EventType.Outro:
                    _eventReference = _eventAssetReferencer.OutroEvent[_event];
                    break;
                case EventType.Other:
                    _eventReference = _eventAssetReferencer.OtherEvent[_event];
                    break;
                default:
                    _eventReference = _eventAssetReferencer.IntroEvent[_event];
                    break;
            }
        }

        protected virtual void OnDestroy()
        {
            ClearEventRef();
        }

        public virtual void ChangeAction(GameCustomEventAsset newEvent)
        {
            // While enabled, moves this object's subscription to the new asset.
            bool wasSubscribed = isActiveAndEnabled;
            if (wasSubscribed) ClearEventRef();
            _eventReference = newEvent;
            if (wasSubscribed && _eventReference != null)
            {
                if (_useOnCompleteInstead) _eventReference.AddToOnCompleteEvent(TriggerMyLocalEvent);
                else _eventReference.AddToCustomEvent(TriggerMyLocalEvent, this);
            }
        }

        /// <summary>
        /// An empty hook that the asset calls; subclasses override it.
        /// </summary>
        public virtual void TriggerMyLocalEvent()
        {
        }
    }    
}
