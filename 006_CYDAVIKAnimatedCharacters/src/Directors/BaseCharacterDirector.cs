/*
 * Base for character directors. Zenject method injection hooks OnPaused into both the application
 * pause event and the activity pause event, and OnDestroy unhooks both. Subclasses supply the
 * pause reaction and the sequence-playing members of ICharacterDirector.
 */
using CYDAVIK.ActivityFramework;
using CYDAVIK.ApplicationEvents;
using System;
using Zenject;

namespace CYDAVIK.AnimatedCharacters.Directors
{
    public abstract class BaseCharacterDirector : UnityEngine.MonoBehaviour, ICharacterDirector
    {
        protected ApplicationEvents.ApplicationEvents _applicationEvents;
        protected ActivityEvents _activityEvents;
        
        
        [Inject]
        void SetDependencies(ApplicationEvents.ApplicationEvents applicationEvents, ActivityEvents activityEvents)
        {
            _applicationEvents = applicationEvents;
            // Each pause event calls OnPaused directly, so the two pause sources are not combined
            // into one state and the latest call from either wins.
            _applicationEvents.PauseEvent.Register(OnPaused);
            
            _activityEvents = activityEvents;
            _activityEvents.PauseEvent.Register(OnPaused);
        }
        
        
        protected virtual void OnDestroy()
        {
            // The null-conditionals let this run for an object destroyed before injection
            // happened.
            _applicationEvents?.PauseEvent?.DeRegister(OnPaused);
            _applicationEvents = null;
            
            _activityEvents?.PauseEvent?.DeRegister(OnPaused);
            _activityEvents = null;
        }
        
        protected abstract void OnPaused(bool isPaused);
        public abstract Cysharp.Threading.Tasks.UniTask ActivateSequence(string sequenceIdentifier);
        public abstract void ActivateSequence(string sequenceIdentifier, Action sequenceCompleteCallback);
        public abstract bool SequenceAvailable(string sequenceIdentifier);
    }
}
