/*
 * Bundles an elongated-read data object and a normal-read data object so one combined player can
 * play them back to back.
 */
using CYDAVIK.Reading.BlurtService.Shared;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequenceDataElongatedAndNormalRead : BaseBlurtSequenceData
    {
        #region Properties
        
        public BlurtSequenceDataElongatedRead BlurtSequenceDataElongatedRead { get; private set; }
        
        public BlurtSequenceDataNormalRead BlurtSequenceDataNormalRead { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the base Blurts list unset; the blurts are read from the two inner data objects
        /// instead.
        /// </summary>
        public BlurtSequenceDataElongatedAndNormalRead(BlurtSequenceDataElongatedRead blurtSequenceDataElongatedRead, BlurtSequenceDataNormalRead blurtSequenceDataNormalRead)
        {
            SequenceType = BlurtSequenceType.ElongatedAndNormalRead;
            BlurtSequenceDataElongatedRead = blurtSequenceDataElongatedRead;
            BlurtSequenceDataNormalRead = blurtSequenceDataNormalRead;
        }

        #endregion
    }
}
