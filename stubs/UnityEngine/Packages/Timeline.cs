// Stand-in for UnityEngine.Timeline: timelines, tracks, clips and markers as plain data that PlayableDirector plays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    /// <summary>
    /// Keeps timelines, tracks, clips and markers as plain lists that the stub's director reads
    /// when it builds its graph. Assets here build no playable graph of their own.
    /// </summary>
    [Flags]
    public enum ClipCaps
    {
        None = 0
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public interface IMarker
    {
        double time { get; set; }
        TrackAsset parent { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;

        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;

        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
        }
    }

    public class TimelineAsset : PlayableAsset, ISerializationCallbackReceiver
    {
        private readonly List<TrackAsset> _tracks = new List<TrackAsset>();

        // In the asset JSON `{"signals": {"SignalName": seconds}}`: signal emitters on one unbound signal track.
        [Newtonsoft.Json.JsonProperty("signals")]
        private Dictionary<string, double> _signals;

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            if (_signals != null && _signals.Count > 0)
            {
                SignalTrack track = CreateTrack<SignalTrack>("Signals");
                foreach (KeyValuePair<string, double> signal in _signals)
                {
                    SignalAsset asset = ScriptableObject.CreateInstance<SignalAsset>();
                    asset.name = signal.Key;
                    track.CreateMarker<SignalEmitter>(signal.Value).asset = asset;
                }
            }
        }

        // Length of a timeline without clips or markers (a placeholder); the asset store sets it from `{"length": n}`.
        [Newtonsoft.Json.JsonProperty("length")]
        internal double _length = 1;

        public override double duration
        {
            get
            {
                double end = GetOutputTracks().Select(t => t.End).DefaultIfEmpty(0).Max();
                return end > 0 ? end : _length;
            }
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get { return GetOutputTracks().SelectMany(t => t.outputs); }
        }

        public IEnumerable<TrackAsset> GetRootTracks()
        {
            return _tracks.ToList();
        }

        /// <summary>
        /// This stub lists only the root tracks and their direct children, unlike Unity, which
        /// lists output tracks at every depth.
        /// </summary>
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            return _tracks.SelectMany(t => new[] { t }.Concat(t.GetChildTracks())).ToList();
        }

        public T CreateTrack<T>() where T : TrackAsset, new()
        {
            return CreateTrack<T>(typeof(T).Name);
        }

        public T CreateTrack<T>(string trackName) where T : TrackAsset, new()
        {
            T track = ScriptableObject.CreateInstance<T>();
            track.name = trackName;
            _tracks.Add(track);
            return track;
        }

        /// <summary>
        /// This stub gives an empty playable, unlike Unity, which builds the timeline's playable
        /// here. The stub's director builds its nodes itself from the tracks.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return default;
        }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> _clips = new List<TimelineClip>();
        private readonly List<IMarker> _markers = new List<IMarker>();
        private readonly List<TrackAsset> _children = new List<TrackAsset>();

        public bool muted { get; set; }

        // The end of the last clip or marker on the track.
        internal double End
        {
            get { return _clips.Select(c => c.end).Concat(_markers.Select(m => m.time)).DefaultIfEmpty(0).Max(); }
        }

        public override double duration
        {
            get { return End; }
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                yield return new PlayableBinding
                {
                    sourceObject = this,
                    streamName = name,
                    outputTargetType = GetType().GetCustomAttribute<TrackBindingTypeAttribute>(true)?.type
                };
            }
        }

        public IEnumerable<TimelineClip> GetClips()
        {
            return _clips.ToList();
        }

        public IEnumerable<IMarker> GetMarkers()
        {
            return _markers.ToList();
        }

        public IEnumerable<TrackAsset> GetChildTracks()
        {
            return _children.ToList();
        }

        public T CreateMarker<T>(double time) where T : ScriptableObject, IMarker
        {
            T marker = ScriptableObject.CreateInstance<T>();
            marker.time = time;
            if (marker is Marker m)
            {
                m.parent = this;
            }
            _markers.Add(marker);
            return marker;
        }

        public bool DeleteMarker(IMarker marker)
        {
            return _markers.Remove(marker);
        }

        public bool DeleteClip(TimelineClip clip)
        {
            return _clips.Remove(clip);
        }

        internal TimelineClip AddClip(PlayableAsset asset, double clipDuration, string displayName)
        {
            TimelineClip clip = new TimelineClip
            {
                asset = asset,
                start = End,
                duration = clipDuration,
                displayName = displayName,
                parentTrack = this
            };
            _clips.Add(clip);
            return clip;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return default;
        }

        protected virtual Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            return clip.asset is PlayableAsset asset ? asset.CreatePlayable(graph, gameObject) : default;
        }

        internal Playable CreateClipPlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            return CreatePlayable(graph, gameObject, clip);
        }
    }

    public class TimelineClip
    {
        internal TimelineClip()
        {
        }

        public double start { get; set; }
        public double duration { get; set; }
        public double timeScale { get; set; } = 1;
        public double easeInDuration { get; set; }
        public double easeOutDuration { get; set; }
        public string displayName { get; set; }
        public Object asset { get; set; }
        public TrackAsset parentTrack { get; internal set; }

        public double end
        {
            get { return start + duration; }
        }
    }

    public abstract class Marker : ScriptableObject, IMarker
    {
        public double time { get; set; }
        public TrackAsset parent { get; internal set; }
    }

    public class SignalAsset : ScriptableObject
    {
    }

    public class SignalEmitter : Marker, INotification
    {
        public SignalAsset asset { get; set; }
    }

    // Unity's receiver maps signals to reactions set in the editor (a method called on an object, with at most one argument);
    // here the reactions are parallel lists: signal name, target object, method name, argument ("" for none).
    public class SignalReceiver : MonoBehaviour, INotificationReceiver
    {
        [SerializeField] private string[] _signals = new string[0];
        [SerializeField] private Object[] _targets = new Object[0];
        [SerializeField] private string[] _methods = new string[0];
        [SerializeField] private string[] _arguments = new string[0];

        public void OnNotify(Playable origin, INotification notification, object context)
        {
            for (int i = 0; i < _signals.Length; i++)
            {
                if (notification is SignalEmitter emitter && emitter.asset != null && emitter.asset.name == _signals[i] && _targets[i] != null)
                {
                    // A GameObject target is the object itself or the first of its components that has the method.
                    string argument = i < _arguments.Length ? _arguments[i] : "";
                    int count = string.IsNullOrEmpty(argument) ? 0 : 1;
                    (Object target, MethodInfo method) = new[] { _targets[i] }.Concat(_targets[i] is GameObject g ? g.GetComponents<Component>() : new Component[0])
                        .Select(t => (t, t.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == _methods[i] && m.GetParameters().Length == count)))
                        .First(c => c.Item2 != null);
                    method.Invoke(target, count == 0 ? null
                        : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) });
                }
            }
        }
    }

    [TrackBindingType(typeof(SignalReceiver))]
    public class SignalTrack : TrackAsset
    {
    }

    public class PlayableTrack : TrackAsset
    {
    }

    [TrackBindingType(typeof(AudioSource))]
    public class AudioTrack : TrackAsset
    {
        public TimelineClip CreateClip(AudioClip clip)
        {
            AudioPlayableAsset asset = ScriptableObject.CreateInstance<AudioPlayableAsset>();
            asset.clip = clip;
            return AddClip(asset, asset.duration, clip != null ? clip.name : string.Empty);
        }
    }

    public class AudioPlayableAsset : PlayableAsset, ITimelineClipAsset
    {
        public AudioClip clip { get; set; }

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override double duration
        {
            get { return clip != null ? clip.length : 0; }
        }

        /// <summary>
        /// This stub gives an empty playable, so the director makes no node for an audio clip and
        /// calls no behaviour for it, unlike Unity, which creates an audio clip playable.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return default;
        }
    }
}
