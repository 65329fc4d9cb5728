/*
 * Plays an elongated read and then a normal read without breaking the hand linking between them.
 * It marks the elongated data to skip its unlink outro and the normal data to skip its link-up,
 * builds both inner players through the injected sequence factory, and awaits them in turn. Each
 * inner player is deinitialised once it finishes.
 */
using System.Threading;
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequencePlayerElongatedAndNormalRead : BaseBlurtSequencePlayer<BlurtSequenceDataElongatedAndNormalRead>
    {
        #region Private Injected Fields
        
        [Zenject.Inject] private IBlurtSequenceFactory _blurtSequencePlayerFactory;
        
        #endregion
        
        #region Internal Methods

        internal override void Init(BlurtSequenceDataElongatedAndNormalRead blurtSequenceData)
        {
            base.Init(blurtSequenceData);

            // Only the elongated half is checked here; the normal half is validated when its
            // player is created inside PlaySequence.
            if (blurtSequenceData.BlurtSequenceDataElongatedRead.AudioClip is null ||
                blurtSequenceData.BlurtSequenceDataElongatedRead.TimeStamps.Count == 0)
            {
                throw new BlurtServiceInvalidDataOnSequencePlayer(
                    $"AudioClip cannot be null and TimeStamp.Count must be greater than 0 in the BlurtSequenceDataElongatedRead.");
            }
            
            // The elongated player's own Init repeats this length rule, but checking here reports
            // a mismatch when the combined player is created.
            if (blurtSequenceData.BlurtSequenceDataElongatedRead.TimeStamps.Count !=
                blurtSequenceData.BlurtSequenceDataElongatedRead.Blurts.Count)
            {
                throw new BlurtServiceInvalidDataOnSequencePlayer(
                    $"TimeStamps and blurts must be the same lengths in the BlurtSequenceDataElongatedRead.");
            }
        }
        
        #endregion
        
        #region Public Methods
        
        public override async UniTask PlaySequence(CancellationToken cancellationToken = default)
        {
            // The hands stay linked from the elongated read into the normal read.
            _blurtSequenceData.BlurtSequenceDataElongatedRead.SkipHandsOutro = true;
            // Both flags are written into the caller's data objects, so they stay set after this
            // run ends.
            _blurtSequenceData.BlurtSequenceDataNormalRead.SkipHandsIntro = true;

            // Both players are created before either plays, so invalid data in either half throws
            // before any audio starts.
            var elongatedSequencePlayer = _blurtSequencePlayerFactory.CreateBlurtSequencePlayerElongatedRead(_blurtSequenceData.BlurtSequenceDataElongatedRead);
            var normalReadSequencePlayer = _blurtSequencePlayerFactory.CreateBlurtSequencePlayerNormalRead(_blurtSequenceData.BlurtSequenceDataNormalRead);

            await elongatedSequencePlayer.PlaySequence(cancellationToken);
            elongatedSequencePlayer.DeInit();

            await normalReadSequencePlayer.PlaySequence(cancellationToken);
            normalReadSequencePlayer.DeInit();
        }

        #endregion
    }
}
