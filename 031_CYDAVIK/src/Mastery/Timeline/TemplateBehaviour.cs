/*
 * Skeleton playable behaviour that logs SomeStringData when the behaviour starts playing. In play
 * mode, ProcessFrame only checks for a GameObject binding and sets _hasPlayed once, doing no other
 * work. Its empty overrides mark the hooks of the playable lifecycle.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TemplateBehaviour : PlayableBehaviour
    {
        private GameObject _gameObject;

        private bool _hasPlayed;

        public string SomeStringData { get; set; }

        public override void OnGraphStart(Playable playable) { }

        public override void OnGraphStop(Playable playable) { }

        /// <summary>
        /// Has no play-mode check, unlike the body of ProcessFrame below.
        /// </summary>
        public override void OnBehaviourPlay(Playable playable, FrameData info) {
            Debug.Log(SomeStringData);
        }

        public override void OnBehaviourPause(Playable playable, FrameData info) { }

        public override void PrepareFrame(Playable playable, FrameData info) { }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            _gameObject = playerData as GameObject;

            // A missing binding logs a warning on each frame and keeps _hasPlayed false.
            if (_gameObject == null)
            {
                Debug.LogWarningFormat("No GameObject assigned!");
                return;
            }

            if (!_hasPlayed)
            {
                _hasPlayed = true;
            }
        }
    }
}
