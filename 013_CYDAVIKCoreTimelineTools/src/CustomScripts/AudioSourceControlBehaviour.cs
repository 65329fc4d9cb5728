/*
 * Performs one AudioSource playback operation on the track's bound AudioSource, optionally after
 * swapping in a new AudioClip, on the first frame the clip is processed in play mode. After that
 * it writes Volume to the source on every frame. AudioSourceControlClip configures each behaviour
 * when it creates the playable and links itself through ClipAsset. When the playable is destroyed,
 * the behaviour asks that asset to restore its original audio clip and timeline duration if they
 * were changed.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [Serializable]
    public class AudioSourceControlBehaviour : PlayableBehaviour
    {
        public enum PlaybackOperation
        {
            Pause,
            Play,
            Stop,
            Unpause
        }

        public AudioSourceControlClip ClipAsset { get; set; }
        public PlaybackOperation DefinedPlaybackOperation { get; set; }
        public bool DoSetAudioClip {get; set;}
        public AudioClip AudioClip { get; set; }
        public float Volume {
            get => volume;
            set => volume = value;
        }

        [Range(0f, 1f)]
        [SerializeField] 
        private float volume = 1f;
        private AudioSource _audioSource;
        private bool _hasPlayed;

        /// <inheritdoc/>
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // Returning before playerData is read means edit-mode scrubbing neither logs a warning
            // nor touches the AudioSource.
            if (!Application.isPlaying) return;
            _audioSource = playerData as AudioSource;
            
            if (_audioSource == null)
            {
                Debug.LogWarningFormat("No AudioSource assigned!");
                return;
            }
            
            //Perform defined AudioSource playback operation
            if (_hasPlayed == false && Application.isPlaying)
            {
                Execute();
                _hasPlayed = true;
            }

            // Volume is reapplied on every processed frame, not just once, so a change to this
            // behaviour's Volume while the clip is active takes effect on the next frame.
            if(Application.isPlaying == true)
                _audioSource.volume = volume;
        }

        /// <inheritdoc/>
        public override void OnPlayableDestroy(Playable playable)
        {
            // ClipAsset must already be assigned, as CreatePlayable does, by the time the playable
            // is destroyed.
            if (ClipAsset.OriginalAudioClipModified)
            {
                ClipAsset.ResetClip();    
            }
            
            base.OnPlayableDestroy(playable);
        }

        private void Execute()
        {
            //Optionally set audio source clip
            if (DoSetAudioClip)
            {
                // The clip is swapped before the switch runs, so a Play operation starts the newly
                // assigned clip.
                _audioSource.clip = AudioClip;
            }
            
            switch (DefinedPlaybackOperation)
            {
                case PlaybackOperation.Pause:
                    _audioSource.Pause();
                    break;
                case PlaybackOperation.Play:
                    _audioSource.Play();
                    break;
                case PlaybackOperation.Stop:
                    _audioSource.Stop();
                    break;
                case PlaybackOperation.Unpause:
                    _audioSource.UnPause();
                    break;
            }
        }
    }
}
