/*
 * Reads a word one segment at a time. For each index it starts that index's clip and awaits that
 * blurt's tap animation before moving on, so segments play strictly in order with one clip and one
 * tap each. No hand linking or colour change is involved, and DeInit stops the most recent clip.
 */
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequencePlayerSeqmentedRead : BaseBlurtSequencePlayer<BlurtSequenceDataSegmentedRead>
    {
        #region Private Fields

        /// <summary>
        /// Holds only the latest clip, because each iteration overwrites it, so DeInit stops at
        /// most the current segment.
        /// </summary>
        private SoundPlayInstance _activeAudioInstance;

        #endregion
        
        #region Internal Methods

        internal override void Init(BlurtSequenceDataSegmentedRead blurtSequenceData)
        {
            base.Init(blurtSequenceData);
            
            // For example, 3 blurts with 2 clips throws here, before any segment plays.
            if (_blurtSequenceData.AudioClips.Count != _blurtSequenceData.Blurts.Count || _blurtSequenceData.AudioClips.Count == 0 || _blurtSequenceData.Blurts.Count == 0)
            {
                throw new BlurtServiceInvalidDataOnSequencePlayer($"AudioClips.Count and Blurts.Count must be the same size and > 0.");
            }
        }

        #endregion
        #region Public Methods

        public override void DeInit()
        {
            if (_activeAudioInstance != null)
            {
                _activeAudioInstance.Stop();
                _activeAudioInstance = null;
            }
        }

        public override async UniTask PlaySequence(CancellationToken cancellationToken = default)
        {
            var index = 0;

            while (index < _blurtSequenceData.Blurts.Count)
            {
                // Segmented read requires 1:1 blurt per audio.  An exception is thrown in the Init function so there should be no possibility of this not being true
                if (_blurtSequenceData.AudioClips.Count > index && _blurtSequenceData.AudioClips[index] != null)
                {
                    // Not awaited: the clip plays alongside the tap, and the loop moves on when
                    // the animation ends rather than when the clip does.
                    _activeAudioInstance = _audioService.PlaySound(_blurtSequenceData.AudioClips[index], MixerGroupNames.AlphabetMasteryVoiceAudio);
                }
                
                if (_blurtSequenceData.Blurts.Count > index && _blurtSequenceData.Blurts[index] != null)
                {
                    // Awaiting each tap is what keeps the segments in order; a null blurt skips
                    // its tap, so the next clip starts straight away.
                    await _blurtSequenceData.Blurts[index].PlayAnimation(BlurtAction.Tap, PhonemeType.Other, cancellationToken);
                }
                
                index++;
            }
        }

        #endregion
    }
}
