/*
 * Abstract MonoBehaviour base for an activity: Zenject injects the state container, loading-screen
 * actions and event holder. StartState, CancelState, EndState and Unity's application-pause
 * callback each raise their matching event. Subclasses supply Initialize and should call base when
 * overriding a lifecycle method, or that event stops firing.
 */
using System.Threading.Tasks;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.ApplicationStateLoader.Loading;
using UnityEngine;
using Zenject;

namespace CYDAVIK.ActivityFramework {
    public abstract class ActivityState: MonoBehaviour, IStateInitialization {
        protected IStateContainer Container;
        protected LoadingScreenActions LoadingScreenActions;
        protected ActivityEvents ActivityEvents;

        public abstract Task Initialize();
        
        /// <summary>
        /// Zenject calls this, so the fields stay null until injection runs; the ?. guards below
        /// skip raising events before then.
        /// </summary>
        [Inject]
        private void SetContainer(IStateContainer container, 
            LoadingScreenActions loadingScreenActions,
            ActivityEvents activityEvents) {
            Container = container;
            LoadingScreenActions = loadingScreenActions;
            ActivityEvents = activityEvents;
        }

        private void OnApplicationPause(bool pauseStatus) {
            ActivityEvents?.PauseEvent.RaiseEvent(pauseStatus);
        }

        public virtual void StartState() {
            ActivityEvents?.ActivityStartEvent.RaiseEvent();
        }

        public virtual void CancelState() {
            ActivityEvents?.ActivityCancelEvent.RaiseEvent();
        }

        public virtual void EndState() {
            ActivityEvents?.ActivityEndEvent.RaiseEvent();
        }
    }
}
