// Stand-in for UnityEngine.Audio: an AudioMixer whose groups and snapshots exist as soon as they are asked for by
// name, and whose exposed parameters hold the values set (0 dB until set).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        private readonly List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // The snapshot last transitioned to.
        internal AudioMixerSnapshot _current;

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            _parameters.TryGetValue(name, out value);
            return true;
        }

        // subPath is a group name or a path ("Master/VO"); the group is named after its last part.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string groupName = subPath.Split('/').Last();
            AudioMixerGroup group = _groups.FirstOrDefault(g => g.name == groupName);
            if (group == null)
            {
                group = new AudioMixerGroup { name = groupName, audioMixer = this };
                _groups.Add(group);
            }
            return new[] { group };
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot snapshot = _snapshots.FirstOrDefault(s => s.name == name);
            if (snapshot == null)
            {
                snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
                _snapshots.Add(snapshot);
            }
            return snapshot;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot()
        {
        }

        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer._current = this;
        }
    }
}
