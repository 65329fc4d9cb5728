/*
 * Builds sequence players by resolving each one from the injected Zenject container and then
 * giving it its data through Init. The installer binds the players without a scope, so each call
 * yields a new instance and no per-run state is shared between sequences. Init validates the data
 * and throws BlurtServiceInvalidDataOnSequencePlayer when it is malformed, so bad data surfaces
 * when a player is created, not when it plays.
 */
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using Zenject;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequenceFactory : IBlurtSequenceFactory
    {
        #region Injected Fields

        [Inject] private DiContainer _diContainer;
        
        #endregion
        
        #region Public Methods

        public BlurtSequencePlayerSeqmentedRead CreateBlurtSequencePlayerSegmentedRead(
            BlurtSequenceDataSegmentedRead blurtSequenceDataSegmentedRead)
        {
            // Resolve performs Zenject injection, so _audioService and the other injected fields
            // are set before Init runs.
            var blurtSequenceReadAll = _diContainer.Resolve<BlurtSequencePlayerSeqmentedRead>();
            blurtSequenceReadAll.Init(blurtSequenceDataSegmentedRead);
            return blurtSequenceReadAll;
        }

        public BlurtSequencePlayerElongatedRead CreateBlurtSequencePlayerElongatedRead(
            BlurtSequenceDataElongatedRead blurtSequenceDataElongatedRead)
        {
            var blurtSequencePlayerElongatedRead = _diContainer.Resolve<BlurtSequencePlayerElongatedRead>();
            blurtSequencePlayerElongatedRead.Init(blurtSequenceDataElongatedRead);
            return blurtSequencePlayerElongatedRead;
        }

        public BlurtSequencePlayerNormalRead CreateBlurtSequencePlayerNormalRead(
            BlurtSequenceDataNormalRead blurtSequenceDataNormalRead)
        {
            var blurtSequencePlayerNormalRead = _diContainer.Resolve<BlurtSequencePlayerNormalRead>();
            blurtSequencePlayerNormalRead.Init(blurtSequenceDataNormalRead);
            return blurtSequencePlayerNormalRead;
        }

        public BlurtSequencePlayerElongatedAndNormalRead CreateBlurtSequencePlayerElongatedAndNormalRead(
            BlurtSequenceDataElongatedAndNormalRead blurtSequenceDataElongatedAndNormalRead)
        {
            // The combined player resolved here has this same factory injected, and it uses it to
            // build its two inner players.
            var blurtSequencePlayerElongatedAndNormalRead =
                _diContainer.Resolve<BlurtSequencePlayerElongatedAndNormalRead>();
            blurtSequencePlayerElongatedAndNormalRead.Init(blurtSequenceDataElongatedAndNormalRead);
            return blurtSequencePlayerElongatedAndNormalRead;
        }

        #endregion
    }
}
