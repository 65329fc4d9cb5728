/*
 * Plays the clips in AudioClipSequence one after another on the bound AudioSource in play mode,
 * timed by the playable's local time. ProcessFrame starts the clip at _nextClipIndex whenever
 * local time passes _switchTime. PlayClip then schedules the next switch at the current time plus
 * that clip's length plus ClipPadding, and advances the index; -1 marks that the sequence has
 * finished. On destroy it asks the owning AudioSourceSequenceClip to restore any runtime changes
 * to its clip list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    public class AudioSourceSequenceBehaviour : PlayableBehaviour
    {
        public List<AudioClip> AudioClipSequence { get; set; }
        public float ClipPadding { get; set; }
        public AudioSourceSequenceClip ClipAsset { get; set; }
        private AudioSource _audioSource;
        /// <summary>
        /// Starts at 0, so the first clip plays on the first frame whose local time is above 0.
        /// </summary>
        private float _switchTime;
        private int _nextClipIndex;
        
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

            //Play clip at index [_nextClipIndex] every time time exceeds switch time
            if (playable.GetTime() > _switchTime && _nextClipIndex != -1)
            {
                PlayClip(_nextClipIndex, (float)playable.GetTime());
            }
        }
        
        /// <inheritdoc/>
        public override void OnPlayableDestroy(Playable playable)
        {
            if (ClipAsset.OriginalAudioClipsModified)
            {
                ClipAsset.ResetClip();
            }
            
            base.OnPlayableDestroy(playable);
        }

        /// <summary>
        /// Example: started at time 0.1 with a 2-second clip and padding of 0.5, the next clip
        /// starts on the first frame after 2.6. A null entry counts as zero length but still takes
        /// its turn.
        /// </summary>
        private void PlayClip(int index, float currentTime)
        {
            // An empty list returns without advancing the index, so this check repeats on each
            // later frame.
            if (AudioClipSequence.Count == 0) return;
            var clipAtIndex = AudioClipSequence[index];
            _audioSource.clip = clipAtIndex;
            _audioSource.Play();
            
            //If last clip in list, reset to -1
            if (index == AudioClipSequence.Count - 1)
            {
                // Once the last clip has started, -1 blocks any further switches however far time
                // advances.
                _nextClipIndex = -1;
                return;
            }
            
            //Set next switch time
            _switchTime = currentTime + (clipAtIndex != null ? clipAtIndex.length : 0f) + ClipPadding;
                
            //Increment next clip index
            _nextClipIndex += 1;
        }
    }
}
