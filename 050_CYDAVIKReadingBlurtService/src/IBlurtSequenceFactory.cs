/*
 * Declares one factory method per sequence kind. Each method turns that kind's data object into a
 * player of the matching type that PlaySequence can be called on.
 */
using CYDAVIK.Reading.BlurtService.SequencePlayer;

namespace CYDAVIK.Reading.BlurtService
{
    public interface IBlurtSequenceFactory
    {
        #region Public Methods
        
        /// <summary>
        /// In BlurtSequenceFactory each of these passes the data to the player's Init, so malformed
        /// data throws here rather than during playback.
        /// </summary>
        BlurtSequencePlayerSeqmentedRead CreateBlurtSequencePlayerSegmentedRead(
            BlurtSequenceDataSegmentedRead blurtSequenceDataSegmentedRead);

        BlurtSequencePlayerElongatedRead CreateBlurtSequencePlayerElongatedRead(
            BlurtSequenceDataElongatedRead blurtSequenceDataElongatedRead);
        
        BlurtSequencePlayerNormalRead CreateBlurtSequencePlayerNormalRead(
            BlurtSequenceDataNormalRead blurtSequenceDataNormalRead);

        BlurtSequencePlayerElongatedAndNormalRead CreateBlurtSequencePlayerElongatedAndNormalRead(
            BlurtSequenceDataElongatedAndNormalRead blurtSequenceDataElongatedAndNormalRead);

        #endregion
    }
}
