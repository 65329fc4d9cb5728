// Stand-in for UnityEngine.Animation (legacy), AnimationClip and AnimationEvent: clips with a length (1 s for a
// placeholder); Animation.Play plays one for that length in frame-loop time.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        internal float _length = 1f;
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get { return _length; } }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get { return _events.ToArray(); } }

        public void AddEvent(AnimationEvent evt) { _events.Add(evt); }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        private float _playingUntil = -1f;

        // A placeholder Animation holds a clip of every name it is asked for.
        public AnimationClip GetClip(string name)
        {
            if (!_clips.TryGetValue(name, out AnimationClip clip))
            {
                clip = new AnimationClip { name = name };
                _clips[name] = clip;
            }
            return clip;
        }

        public bool Play(string animation)
        {
            _playingUntil = Time.time + GetClip(animation).length;
            return true;
        }

        public bool isPlaying { get { return Time.time < _playingUntil; } }
    }
}
