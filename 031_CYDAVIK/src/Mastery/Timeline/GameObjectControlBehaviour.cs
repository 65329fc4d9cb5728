/*
 * Sets the active state of the GameObject bound to its track once. The first frame processed in
 * play mode with a binding calls SetActive(Active) if DoSetActive is set, and later frames do
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class GameObjectControlBehaviour : PlayableBehaviour
    {
        private GameObject _gameObject;

        private bool _hasPlayed;
        
        public bool DoSetActive { get; set; }
        public bool Active      { get; set; }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            _gameObject = playerData as GameObject;

            // A missing binding logs a warning on each frame and leaves _hasPlayed false, so the
            // apply is retried on later frames.
            if (_gameObject == null)
            {
                Debug.LogWarningFormat("No GameObject assigned!");
                return;
            }

            if (!_hasPlayed)
            {
                SetValues();
                _hasPlayed = true;
            }
        }

        private void SetValues()
        {
            if (DoSetActive)
            {
                _gameObject.SetActive(Active);
            }
        }
    }
}
