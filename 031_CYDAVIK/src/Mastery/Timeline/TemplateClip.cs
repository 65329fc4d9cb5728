/*
 * Clip asset that copies _someStringData into a new TemplateBehaviour each time it creates a
 * playable. That behaviour then logs the string when the clip starts playing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TemplateClip : PlayableAsset, ITimelineClipAsset
    {
        [SerializeField]
        private string _someStringData = "Hello!";

        public ClipCaps clipCaps { get; private set; }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<TemplateBehaviour>.Create(graph, 0);
            var behaviour = playable.GetBehaviour();
            behaviour.SomeStringData = _someStringData;
            return playable;
        }
    }
}
