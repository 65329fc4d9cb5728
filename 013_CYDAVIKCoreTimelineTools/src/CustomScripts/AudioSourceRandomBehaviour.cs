/*
 * Plays one clip, picked at random from AudioClipList, on the track's bound AudioSource, once per
 * playable, on the first frame processed in play mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using Random = UnityEngine.Random;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    public class AudioSourceRandomBehaviour : PlayableBehaviour
    {
        public List<AudioClip> AudioClipList { get; set; }
        private AudioSource _audioSource;
        private bool _hasPlayed;

        /// <inheritdoc/>
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!Application.isPlaying) return;

            _audioSource = playerData as AudioSource;

            if (_audioSource == null)
            {
                Debug.LogWarningFormat("No AudioSource assigned!");
                return;
            }
            
            //Play random clip
            if(_hasPlayed == false)
            {
                PlayRandomClip();
                _hasPlayed = true;
            }
        }

        private void PlayRandomClip()
        {
            // With an empty list the source is left untouched, yet the caller still sets
            // _hasPlayed, so no later frame tries again.
            if (AudioClipList.Count == 0) return;
            // The integer overload of Random.Range excludes its upper bound, so with 3 clips the
            // index is 0, 1 or 2.
            var randomIndex = Random.Range(0, AudioClipList.Count);
            _audioSource.clip = AudioClipList[randomIndex];
            _audioSource.Play();
        }
    }
}
