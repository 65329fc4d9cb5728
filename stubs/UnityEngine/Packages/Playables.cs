// Stand-in for UnityEngine.Playables: a PlayableDirector plays its timeline in frame-loop time, drives the clips'
// behaviours and sends the markers it passes to the notification receivers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Timeline;

namespace UnityEngine
{
    /// <summary>
    /// Builds nodes for a director's timeline clips and advances the director's time on each frame
    /// of the package loop, so behaviours get play, frame and pause calls as the time enters and
    /// leaves each clip, and the markers passed get sent to receivers. IExposedPropertyTable has no
    /// members in this stub, unlike Unity, where it stores and looks up exposed references by name.
    /// </summary>
    public interface IExposedPropertyTable
    {
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public T defaultValue;

        /// <summary>
        /// This stub ignores the resolver and always gives defaultValue, unlike Unity, which first
        /// looks the reference up in the resolver's table and falls back to defaultValue only when
        /// it is not found there.
        /// </summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            return defaultValue;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public interface INotification
    {
    }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    // One node of a graph: a behaviour with its local time, speed and duration.
    internal sealed class PlayableNode
    {
        internal PlayableBehaviour _behaviour;
        internal double _time;
        internal double _speed = 1;
        internal double _duration = double.PositiveInfinity;
        internal bool _playing;
    }

    // What a director builds from its timeline: every node, and the clips with the node that plays each.
    internal sealed class GraphData
    {
        internal PlayableDirector _director;
        internal readonly List<PlayableNode> _nodes = new List<PlayableNode>();
        internal readonly List<(TimelineClip clip, TrackAsset track, PlayableNode node)> _clips = new List<(TimelineClip, TrackAsset, PlayableNode)>();
        internal bool _started;
    }

    public struct PlayableHandle
    {
        internal PlayableNode _node;
    }

    public struct Playable : IPlayable
    {
        internal PlayableNode _node;

        internal Playable(PlayableNode node)
        {
            _node = node;
        }

        public PlayableHandle GetHandle()
        {
            return new PlayableHandle { _node = _node };
        }
    }

    public struct ScriptPlayable<T> : IPlayable where T : PlayableBehaviour, new()
    {
        private static readonly MethodInfo _clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal PlayableNode _node;

        /// <summary>
        /// Both Create overloads ignore inputCount in this stub, unlike Unity, which gives the new
        /// playable that many input ports.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Make(graph, new T());
        }

        // Like Unity, the playable gets a copy of the template, not the template itself.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return Make(graph, template == null ? new T() : (T)_clone.Invoke(template, null));
        }

        private static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour)
        {
            PlayableNode node = new PlayableNode { _behaviour = behaviour };
            graph._data?._nodes.Add(node);
            return new ScriptPlayable<T> { _node = node };
        }

        public T GetBehaviour()
        {
            return (T)_node?._behaviour;
        }

        public PlayableHandle GetHandle()
        {
            return new PlayableHandle { _node = _node };
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable._node);
        }
    }

    public static class PlayableExtensions
    {
        public static double GetTime<U>(this U playable) where U : struct, IPlayable
        {
            return playable.GetHandle()._node?._time ?? 0;
        }

        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle()._node;
            if (node != null)
            {
                node._time = value;
            }
        }

        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle()._node;
            if (node != null)
            {
                node._speed = value;
            }
        }

        public static double GetDuration<U>(this U playable) where U : struct, IPlayable
        {
            return playable.GetHandle()._node?._duration ?? 0;
        }
    }

    public struct PlayableGraph
    {
        internal GraphData _data;

        internal PlayableGraph(GraphData data)
        {
            _data = data;
        }

        // The root playable is the director's own clock: its time and speed are the director's.
        public Playable GetRootPlayable(int index)
        {
            return new Playable(_data?._director._root);
        }

        public IExposedPropertyTable GetResolver()
        {
            return _data?._director;
        }
    }

    public struct FrameData
    {
        internal PlayState _state;

        public PlayState effectivePlayState
        {
            get { return _state; }
        }
    }

    public struct PlayableBinding
    {
        public Object sourceObject { get; set; }
        public string streamName { get; set; }
        public Type outputTargetType { get; set; }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration
        {
            get { return double.PositiveInfinity; }
        }

        public virtual IEnumerable<PlayableBinding> outputs
        {
            get { yield break; }
        }
    }

    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;
        [SerializeField] private bool m_PlayOnAwake = true;
        // Unity's inspector default is Hold; None is used here so that a timeline ends and raises stopped.
        [SerializeField] private DirectorWrapMode m_WrapMode = DirectorWrapMode.None;
        internal readonly PlayableNode _root = new PlayableNode();
        private readonly Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();
        private GraphData _graph;
        private PlayState _state = PlayState.Paused;
        private int _tickGeneration;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        // Raised when a director starts playing (the host prints the audio clips the app plays).
        internal static event Action<PlayableDirector> Started;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set
            {
                if (m_PlayableAsset != value)
                {
                    DestroyGraph();
                    m_PlayableAsset = value;
                }
            }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public DirectorWrapMode extrapolationMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public PlayState state
        {
            get { return _state; }
        }

        public double time
        {
            get { return _root._time; }
            set { _root._time = value; }
        }

        public double duration
        {
            get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0; }
        }

        public PlayableGraph playableGraph
        {
            get { return new PlayableGraph(_graph); }
        }

        private void Awake()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play()
        {
            if (m_PlayableAsset == null || _state == PlayState.Playing)
            {
                return;
            }
            if (_graph == null)
            {
                BuildGraph();
            }
            _state = PlayState.Playing;
            StartGraph();
            int generation = ++_tickGeneration;
            PackageLoop.Add(() => Step(generation));
            Started?.Invoke(this);
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (_state != PlayState.Playing)
            {
                return;
            }
            _state = PlayState.Paused;
            _tickGeneration++;
            PauseClips();
            paused?.Invoke(this);
        }

        public void Resume()
        {
            if (_graph != null)
            {
                Play();
            }
        }

        public void Stop()
        {
            bool hadGraph = _graph != null;
            _state = PlayState.Paused;
            _tickGeneration++;
            DestroyGraph();
            _root._time = 0;
            if (hadGraph)
            {
                stopped?.Invoke(this);
            }
        }

        public void Evaluate()
        {
            if (m_PlayableAsset == null)
            {
                return;
            }
            if (_graph == null)
            {
                BuildGraph();
            }
            Process(_root._time, _root._time);
        }

        public void RebuildGraph()
        {
            DestroyGraph();
            if (m_PlayableAsset != null)
            {
                BuildGraph();
                if (_state == PlayState.Playing)
                {
                    StartGraph();
                }
            }
        }

        // Bindings are read each frame, so there is nothing to push into the graph.
        public void RebindPlayableGraphOutputs()
        {
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if (key != null)
            {
                _bindings[key] = value;
            }
        }

        public Object GetGenericBinding(Object key)
        {
            return key != null && _bindings.TryGetValue(key, out Object value) ? value : null;
        }

        public void ClearGenericBinding(Object key)
        {
            if (key != null)
            {
                _bindings.Remove(key);
            }
        }

        private void BuildGraph()
        {
            _graph = new GraphData { _director = this };
            _root._speed = 1;
            _root._duration = duration;
            PlayableGraph graph = new PlayableGraph(_graph);
            if (m_PlayableAsset is TimelineAsset timeline)
            {
                foreach (TrackAsset track in timeline.GetOutputTracks())
                {
                    if (track.muted)
                    {
                        continue;
                    }
                    foreach (TimelineClip clip in track.GetClips())
                    {
                        PlayableNode node = track.CreateClipPlayable(graph, gameObject, clip)._node;
                        if (node != null)
                        {
                            node._duration = clip.duration;
                            _graph._clips.Add((clip, track, node));
                        }
                    }
                }
            }
        }

        private void StartGraph()
        {
            if (_graph == null || _graph._started)
            {
                return;
            }
            _graph._started = true;
            foreach (PlayableNode node in _graph._nodes.ToArray())
            {
                node._behaviour?.OnGraphStart(new Playable(node));
            }
        }

        private void PauseClips()
        {
            if (_graph == null)
            {
                return;
            }
            foreach ((TimelineClip _, TrackAsset _, PlayableNode node) in _graph._clips.ToArray())
            {
                if (node._playing)
                {
                    node._playing = false;
                    node._behaviour?.OnBehaviourPause(new Playable(node), new FrameData { _state = PlayState.Paused });
                }
            }
        }

        private void DestroyGraph()
        {
            GraphData graph = _graph;
            if (graph == null)
            {
                return;
            }
            PauseClips();
            _graph = null;
            if (graph._started)
            {
                foreach (PlayableNode node in graph._nodes)
                {
                    node._behaviour?.OnGraphStop(new Playable(node));
                }
            }
            foreach (PlayableNode node in graph._nodes)
            {
                node._behaviour?.OnPlayableDestroy(new Playable(node));
            }
        }

        private bool Step(int generation)
        {
            if (generation != _tickGeneration || _destroyed || _graph == null)
            {
                return true;
            }
            if (!isActiveAndEnabled)
            {
                return false;
            }
            double from = _root._time;
            double end = duration;
            double to = from + Time.deltaTime * _root._speed;
            if (to < end)
            {
                _root._time = to;
                Process(from, to);
                return false;
            }
            _root._time = end;
            Process(from, end);
            if (generation != _tickGeneration || _graph == null)
            {
                return true;
            }
            switch (extrapolationMode)
            {
                case DirectorWrapMode.Hold:
                    return false;
                case DirectorWrapMode.Loop:
                    _root._time = end > 0 ? (to - end) % end : 0;
                    return false;
                default:
                    Stop();
                    return true;
            }
        }

        // Plays the clips under the time, then sends the markers passed between from and to.
        private void Process(double from, double to)
        {
            GraphData graph = _graph;
            bool playing = _state == PlayState.Playing;
            FrameData frame = new FrameData { _state = _state };
            foreach ((TimelineClip clip, TrackAsset track, PlayableNode node) in graph._clips.ToArray())
            {
                PlayableBehaviour behaviour = node._behaviour;
                Playable playable = new Playable(node);
                if (to >= clip.start && to < clip.end)
                {
                    node._time = (to - clip.start) * clip.timeScale;
                    if (playing && !node._playing)
                    {
                        node._playing = true;
                        behaviour?.OnBehaviourPlay(playable, frame);
                    }
                    behaviour?.PrepareFrame(playable, frame);
                    behaviour?.ProcessFrame(playable, frame, GetGenericBinding(track));
                }
                else if (node._playing)
                {
                    node._playing = false;
                    behaviour?.OnBehaviourPause(playable, new FrameData { _state = PlayState.Paused });
                }
            }
            if (to <= from || !(m_PlayableAsset is TimelineAsset timeline))
            {
                return;
            }
            foreach (TrackAsset track in timeline.GetOutputTracks())
            {
                if (track.muted)
                {
                    continue;
                }
                foreach (IMarker marker in track.GetMarkers())
                {
                    if (marker is INotification notification && marker.time <= to && (marker.time > from || (marker.time == 0 && from == 0)))
                    {
                        Notify(track, notification);
                    }
                }
            }
        }

        // Receivers are the components of the track's bound object, or of the director's object when unbound.
        private void Notify(TrackAsset track, INotification notification)
        {
            Object binding = GetGenericBinding(track);
            GameObject target = binding is GameObject go ? go : binding is Component component ? component.gameObject : gameObject;
            if (target == null)
            {
                return;
            }
            foreach (INotificationReceiver receiver in target.GetComponents<INotificationReceiver>())
            {
                receiver.OnNotify(new Playable(_root), notification, null);
            }
        }
    }
}
