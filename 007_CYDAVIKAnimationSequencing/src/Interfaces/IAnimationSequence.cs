/*
 * Contract for a sequence that outside code plays, pauses, stops and observes through chained
 * callback registration. The global pause, global resume and GameObject access members are
 * internal and reachable only within this assembly.
 */
using System;
using UnityEngine;

namespace CYDAVIK.AnimationSequencing.Interfaces
{
    public interface IAnimationSequence
    {
        string Name { get; }
        bool PlayOnAwake { get; }

        IAnimationSequence AddAnimationBeginCallback(Action<IAnimationSequence> callback);
        IAnimationSequence AddAnimationCompleteCallback(Action<IAnimationSequence> callback);
        IAnimationSequence AddAnimationLinkCallback(Action<IAnimationSequence> callback);
        IAnimationSequence AddLoadNextScreenCallback(Action<IAnimationSequence> callback);
        IAnimationSequence AddOnDestroyedCallback(Action<IAnimationSequence> callback);

        void Play();
        void Pause();
        void Unpause();
        internal void GlobalPause();
        internal void GlobalUnpause();
        internal GameObject GameObject { get; }
        /// <summary>
        /// The default of true applies only to calls made through this interface, so a bare Stop()
        /// fires every callback before destruction.
        /// </summary>
        void Stop(bool forceCallbacks = true);
    }
}
