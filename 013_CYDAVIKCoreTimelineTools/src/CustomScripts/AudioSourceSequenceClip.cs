/*
 * Timeline clip asset for a timed sequence of AudioClips with a padding gap between them.
 * CreatePlayable gives the behaviour the live list, the padding and a link back to this asset.
 * Duration is computed from the clips, so the timeline clip matches the sequence's length. The
 * first replacement of the list through AudioClipSequence snapshots the original contents and the
 * TriggeringClip duration. ResetClip, which the behaviour calls when its playable is destroyed,
 * writes that snapshot back, restores the duration and re-arms the snapshot for the next change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    public class AudioSourceSequenceClip : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Must be set before the AudioClipSequence setter or ResetClip is used, since both read or
        /// write its duration.
        /// </summary>
        public TimelineClip TriggeringClip { get; set; }
        
        [Tooltip("List of AudioClips to play.")]
        [SerializeField]
        private List<AudioClip> _audioClipSequence = new List<AudioClip>();
        public List<AudioClip> AudioClipSequence
        {
            get => _audioClipSequence;
            set
            {
                // Saves the original duration and list only on the first change.
                if(OriginalAudioClipsModified == false)
                {
                    _originalClipDuration = TriggeringClip.duration;
                    SaveOriginalClips();
                    // The flag makes later assignments keep the first snapshot, so ResetClip
                    // returns to the state before the first change.
                    OriginalAudioClipsModified = true;   
                }

                _audioClipSequence = value;
            }
        }
        
        [Tooltip("Silence between audio clips.")]
        [SerializeField]
        private float _clipPadding = 0.5f;
        private List<AudioClip> _originalAudioClipSequence = new List<AudioClip>();
        public bool OriginalAudioClipsModified { get; set; }
        private double _originalClipDuration;

        /// <inheritdoc/>
        public ClipCaps clipCaps { get; private set; }
        
        /// <inheritdoc/>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            // An empty list is only logged as an error; the playable is still created.
            if (_audioClipSequence.Count == 0)
            {
                Debug.LogErrorFormat(this, "No audio clips specified on AudioSourceSequenceClip.");
            }
            
            var playable = ScriptPlayable<AudioSourceSequenceBehaviour>.Create(graph);
            var behaviour = playable.GetBehaviour();
            
            behaviour.AudioClipSequence = _audioClipSequence;
            behaviour.ClipPadding = _clipPadding;
            behaviour.ClipAsset = this;
            
            return playable;
        }
        public override double duration
        {
            get => CalculateLength();
        }

        public void ResetClip()
        {
            // Clear and Add act on whatever list AudioClipSequence currently holds, which after a
            // replacement is the list that was assigned, so that list object's contents are
            // overwritten with the originals.
            AudioClipSequence.Clear();
            
            foreach (var clip in _originalAudioClipSequence)
            {
                AudioClipSequence.Add(clip);
            }
            
            TriggeringClip.duration = _originalClipDuration;
            OriginalAudioClipsModified = false;
        }

        private float CalculateLength()
        {
            var length = 0f;
            foreach (var ac in _audioClipSequence)
            {
                if(ac == null)continue;
                length += ac.length + _clipPadding;
            }
            // Padding is added after each non-null clip, then one padding is taken off, so only
            // the gaps between clips count: clips of 2 and 3 seconds with 0.5 padding give 5.5.
            length -= _clipPadding;
            return length;
        }

        private void SaveOriginalClips()
        {
            // Copies the entries rather than keeping the reference, so later in-place edits of the
            // current list leave the snapshot unchanged.
            _originalAudioClipSequence.Clear();

            foreach (var clip in _audioClipSequence)
            {
                _originalAudioClipSequence.Add(clip);
            }
        }
    }
}
