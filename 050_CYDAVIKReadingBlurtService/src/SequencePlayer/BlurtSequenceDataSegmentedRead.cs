/*
 * Carries the input for a segmented read: a list of blurts and a list of clips paired by index, so
 * clip i plays while blurt i taps.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService.Shared;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequenceDataSegmentedRead : BaseBlurtSequenceData
    {
        #region Properties

        public List<AudioClip> AudioClips { get; internal set; }
        
        #endregion

        #region Constructors

        public BlurtSequenceDataSegmentedRead(List<Blurt> blurts, List<AudioClip> audioClips)
        {
            SequenceType = BlurtSequenceType.SegmentedRead;
            Blurts = blurts;
            AudioClips = audioClips;
        }

        #endregion
    }
}
