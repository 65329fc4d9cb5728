/*
 * Editor test context that builds its own timeline bindings and lets a timeline be played from the
 * inspector. During setup it binds the manager, the creator factory and the serialized decoder,
 * injects itself so the [Inject] fields are filled, then hands the timeline map to the manager.
 * The public create and play methods forward straight to the manager, and Update plays the key in
 * _timelineKey whenever _play is ticked.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline.Editor
{
    public class TimelineTester : Context
    {
        [Header("Setup")]
        [SerializeField]
        TimelineMap _timelineMap;
        [SerializeField]
        TimelineTesterDecoder _timelineDecoder;
        [Header("Playback Control")]
        [SerializeField]
        string _timelineKey;
        [SerializeField]
        bool _play = false;

        [Inject] protected ITimelineManager TimelineManager;
        [Inject] protected ITimelineSetupDecoder TimelineDecoder;

        [Inject] protected IInjector Injector;

        protected override void OnSetupBindings()
        {
            base.OnSetupBindings();
            Container.Bind<ITimelineManager>().To<TimelineManager>().AsSingleton();
            Container.Bind<ITimelineCreatorFactory>().To<TimelineCreatorFactory>().AsSingleton();
            Container.Bind<ITimelineSetupDecoder>(_timelineDecoder).AsSingleton();

            Container.Bind<IInjector>(Container.Injector).AsSingleton();

            // Injection has to come after the bindings above, and the Setup call below needs
            // TimelineManager, which is only filled once this call has run.
            Container.Injector.Inject(this);

            TimelineManager.Setup(null, _timelineMap);
        }

        /// <inheritdoc cref="ITimelineManager.CreateTimeline(string, TimelineMetadata, bool)"/>
        public ITimelineObjectPlayer CreateTimeline(string timelineKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true)
        {
            return
TimelineManager.CreateTimeline(timelineKey, timelineMetadata, destroyOnComplete);
        }

        /// <inheritdoc cref="ITimelineManager.CreateTimeline(object, TimelineMetadata, bool)"/>
        public ITimelineObjectPlayer CreateTimeline(object timelineEnumKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true)
        {
            return TimelineManager.CreateTimeline(timelineEnumKey, timelineMetadata, destroyOnComplete);
        }
        /// <inheritdoc cref="ITimelineManager.PlayTimeline(string, TimelineMetadata, bool)"/>
        public void PlayTimeline(string timelineKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true)
        {
            TimelineManager.PlayTimeline(timelineKey, timelineMetadata, destroyOnComplete);
        }

        /// <inheritdoc cref="ITimelineManager.PlayTimeline(object, TimelineMetadata, bool)"/>
        public void PlayTimeline(object timelineEnumKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true)
        {
            TimelineManager.PlayTimeline(timelineEnumKey, timelineMetadata, destroyOnComplete);
        }

        protected virtual void Update()
        {
            // The flag is cleared after one play, so ticking it in the inspector plays the
            // timeline once, with no metadata and destroy on complete.
            if (_play)
            {
                PlayTimeline(_timelineKey);
                _play = false;
            }
        }
    }
}
