/*
 * Lets a Timeline track fire a C# callback when a clip starts. The track accepts EventTriggerAsset
 * clips, and each asset creates a script playable from its eventTriggerBehaviour template. The
 * behaviour then invokes whatever action was assigned when the playable begins playing.
 */
using System;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Reading.Results
{
    [TrackClipType(typeof(EventTriggerAsset))]
    internal class EventTriggerTrack : TrackAsset
    {
    }

    internal class EventTriggerAsset : PlayableAsset, ITimelineClipAsset
    {
        public EventTriggerBehaviour eventTriggerBehaviour = new EventTriggerBehaviour();

        public ClipCaps clipCaps => ClipCaps.None;

        public override Playable CreatePlayable(PlayableGraph graph, UnityEngine.GameObject owner)
        {
            return ScriptPlayable<EventTriggerBehaviour>.Create(graph, eventTriggerBehaviour);
        }
    }

    internal class EventTriggerBehaviour : PlayableBehaviour
    {
        private Action _triggerCallback;

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Does nothing until AssignTrigger has set a callback.
            _triggerCallback?.Invoke();

            base.OnBehaviourPlay(playable, info);
        }

        public void AssignTrigger(Action newTrigger)
        {
            _triggerCallback = newTrigger;
        }
    }
}
