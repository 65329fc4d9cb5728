/*
 * Clip asset holding a UnityEvent and one UnityEventBehaviour instance, which it passes as the
 * template when it creates each playable with no inputs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    public class UnityEventClip : PlayableAsset, ITimelineClipAsset
    {
        [SerializeField] public UnityEvent Event;

        private UnityEventBehaviour _unityEventBehaviour = new UnityEventBehaviour();
        public  ClipCaps            clipCaps { get; private set; }

        

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return ScriptPlayable<UnityEventBehaviour>.Create(graph, _unityEventBehaviour, 0);
        }
    }
}
