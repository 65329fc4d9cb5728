// Stand-in for UnityEngine.Animator and its value types: records parameters and runs a small state machine
// on the frame loop (a trigger or Play enters the state of that name, which lasts its length, 1 s by default).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Animations;

namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int _shortNameHash;
        internal int _fullPathHash;
        internal int _tagHash;
        internal float _normalizedTime;
        internal float _length;
        internal float _speed;
        internal bool _loop;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == _shortNameHash || hash == _fullPathHash;
        }

        public bool IsTag(string tag) { return Animator.StringToHash(tag) == _tagHash; }
        public int shortNameHash { get { return _shortNameHash; } }
        public int fullPathHash { get { return _fullPathHash; } }
        public int tagHash { get { return _tagHash; } }
        public float normalizedTime { get { return _normalizedTime; } }
        public float length { get { return _length; } }
        public float speed { get { return _speed; } }
        public bool loop { get { return _loop; } }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip _clip;
        internal float _weight;

        public AnimationClip clip { get { return _clip; } }
        public float weight { get { return _weight; } }
    }

    public class RuntimeAnimatorController : Object
    {
        // One state of the controller. With no states declared, every trigger or Play name is a state (tag = name,
        // length 1 s, stays when done). Declared states (from data) give tags, lengths, the state that follows at the end,
        // and the triggers that leave them.
        internal class State
        {
            public string name;
            public string tag;
            public float length = 1f;
            public bool loop;
            public string next;
            public Dictionary<string, string> triggers = new Dictionary<string, string>();
        }

        internal readonly List<State> _states = new List<State>();
        internal readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
        internal readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        private readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();

        // The declared states' clips and those of every state entered so far.
        public AnimationClip[] animationClips
        {
            get
            {
                _states.ForEach(s => ClipFor(s.name, s.length));
                return _clips.Values.ToArray();
            }
        }

        internal State Find(string name) { return _states.FirstOrDefault(s => s.name == name); }

        internal AnimationClip ClipFor(string stateName, float length)
        {
            if (!_clips.TryGetValue(stateName, out AnimationClip clip))
            {
                clip = new AnimationClip { name = stateName, _length = length };
                _clips[stateName] = clip;
            }
            return clip;
        }
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly List<string> _triggers = new List<string>();
        private RuntimeAnimatorController _controller;
        private string _state = string.Empty;
        private float _stateTime;
        private string _pendingPlay;
        private float _pendingNormalizedTime;
        private bool _hooked;

        public float speed { get; set; } = 1f;
        public bool keepAnimatorStateOnDisable { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get
            {
                // When no controller is set, this stub makes and keeps an empty one named after
                // the object; Unity returns null instead.
                if (ReferenceEquals(_controller, null))
                {
                    _controller = new RuntimeAnimatorController { name = name };
                }
                return _controller;
            }
            set { _controller = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var result = new List<AnimatorControllerParameter>(runtimeAnimatorController._parameters);
                // Every parameter name the code has set is listed here, even one the controller
                // never declared; Unity lists only the controller's own parameters.
                foreach (KeyValuePair<string, object> pair in _values)
                {
                    if (result.All(p => p.name != pair.Key))
                    {
                        result.Add(new AnimatorControllerParameter { name = pair.Key });
                    }
                }
                return result.ToArray();
            }
        }

        // CRC-32 of the name, as the engine's hashes are.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            int hash = (int)~crc;
            lock (_names)
            {
                _names[hash] = name;
            }
            return hash;
        }

        private static string NameOf(int hash)
        {
            lock (_names)
            {
                return _names.TryGetValue(hash, out string name) ? name : hash.ToString();
            }
        }

        public void SetTrigger(string name)
        {
            Hook();
            if (!_triggers.Contains(name)) _triggers.Add(name);
        }

        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }
        public void SetBool(string name, bool value) { _values[name] = value; }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
        public bool GetBool(string name) { return _values.TryGetValue(name, out object v) && v is bool b && b; }
        public bool GetBool(int id) { return GetBool(NameOf(id)); }
        public void SetInteger(string name, int value) { _values[name] = value; }
        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
        public int GetInteger(string name) { return _values.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { _values[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
        public float GetFloat(string name) { return _values.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        /// <summary>
        /// This stub always returns 0, as it has a single layer; Unity gives the named layer's
        /// index, or -1 when there is no such layer.
        /// </summary>
        public int GetLayerIndex(string layerName) { return 0; }
        /// <summary>
        /// The weight is ignored here because the stub has only one layer; Unity sets the layer's
        /// weight.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(int stateNameHash) { Play(NameOf(stateNameHash), -1, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Hook();
            _pendingPlay = stateName;
            _pendingNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            Play(stateName, layer, fixedTime / LengthOf(stateName));
        }

        /// <summary>
        /// Both cross-fades jump straight to the state and ignore the duration, unlike Unity, which
        /// blends from the current state over that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName); }

        /// <summary>
        /// This does nothing here; in Unity it ends the animator's playback mode so the object
        /// takes its motion from game logic again.
        /// </summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer index is ignored, so any index reads the one state this stub keeps.
            RuntimeAnimatorController.State state = runtimeAnimatorController.Find(_state);
            float length = LengthOf(_state);
            return new AnimatorStateInfo
            {
                _shortNameHash = StringToHash(_state),
                _fullPathHash = StringToHash("Base Layer." + _state),
                _tagHash = StringToHash(state != null ? state.tag ?? string.Empty : _state),
                _normalizedTime = _stateTime / length,
                _length = length,
                _speed = speed,
                _loop = state != null && state.loop
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { _clip = runtimeAnimatorController.ClipFor(_state, LengthOf(_state)), _weight = 1f } };
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            // When T is not abstract, this is never null here, because GetBehaviours adds an
            // instance; Unity returns null when the controller has no behaviour of that type.
            return GetBehaviours<T>().FirstOrDefault();
        }

        // The controller's behaviours of that type; a controller without one gets a new instance (a placeholder controller
        // holds what its callers ask of it).
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<StateMachineBehaviour> behaviours = runtimeAnimatorController._behaviours;
            if (!behaviours.OfType<T>().Any() && !typeof(T).IsAbstract)
            {
                behaviours.Add(ScriptableObject.CreateInstance<T>());
            }
            Hook();
            return behaviours.OfType<T>().ToArray();
        }

        // The behaviours on the state of that hash; the stand-in's controller runs every behaviour on every state, so all of them.
        public StateMachineBehaviour[] GetBehaviours(int fullPathHash, int layerIndex)
        {
            return runtimeAnimatorController._behaviours.ToArray();
        }

        private float LengthOf(string stateName)
        {
            RuntimeAnimatorController.State state = runtimeAnimatorController.Find(stateName);
            return state != null && state.length > 0f ? state.length : 1f;
        }

        private void Hook()
        {
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Update += Tick;
            }
        }

        // Runs after the MonoBehaviours' Update, as the engine's animation update does.
        private void Tick()
        {
            if (this == null)
            {
                EngineLoop.Update -= Tick;
                return;
            }
            if (!isActiveAndEnabled)
            {
                return;
            }
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (_state.Length == 0 && controller._states.Count > 0)
            {
                _state = controller._states[0].name; // the first declared state is the entry state
            }
            if (_pendingPlay != null)
            {
                string target = _pendingPlay;
                _pendingPlay = null;
                Enter(target, _pendingNormalizedTime * LengthOf(target));
                return;
            }
            foreach (string trigger in _triggers)
            {
                string target = controller._states.Count == 0 ? trigger : null;
                if (controller.Find(_state) is RuntimeAnimatorController.State current && current.triggers.TryGetValue(trigger, out string to))
                {
                    target = to;
                }
                if (target != null)
                {
                    _triggers.Remove(trigger);
                    Enter(target, 0f);
                    return;
                }
            }
            float before = _stateTime;
            _stateTime += Time.deltaTime * speed;
            foreach (AnimationEvent evt in controller.ClipFor(_state, LengthOf(_state)).events)
            {
                if (evt.time > before && evt.time <= _stateTime)
                {
                    gameObject.SendMessage(evt.functionName, evt.stringParameter, SendMessageOptions.DontRequireReceiver);
                }
            }
            RuntimeAnimatorController.State state = controller.Find(_state);
            if (state != null && state.next != null && !state.loop && _stateTime >= LengthOf(_state))
            {
                Enter(state.next, 0f);
                return;
            }
            foreach (StateMachineBehaviour behaviour in controller._behaviours.ToArray())
            {
                behaviour.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            }
        }

        private void Enter(string stateName, float time)
        {
            StateMachineBehaviour[] behaviours = runtimeAnimatorController._behaviours.ToArray();
            AnimatorStateInfo old = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour behaviour in behaviours)
            {
                behaviour.OnStateExit(this, old, 0);
            }
            _state = stateName;
            _stateTime = time;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour behaviour in behaviours)
            {
                behaviour.OnStateEnter(this, info, 0);
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash, AnimatorControllerPlayable controller) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash, AnimatorControllerPlayable controller) { }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable
    {
        public static AnimatorControllerPlayable Null { get { return new AnimatorControllerPlayable(); } }
    }

    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}
