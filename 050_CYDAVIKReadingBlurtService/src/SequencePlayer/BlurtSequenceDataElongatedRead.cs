/*
 * Carries the input for an elongated read: the blurts, one narration clip, and one timestamp per
 * blurt in seconds from the start of the clip. It can also carry a colour that each blurt switches
 * to as its word is reached.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService.Shared;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequenceDataElongatedRead : BaseBlurtSequenceData
    {
        #region Properties

        public AudioClip AudioClip { get; internal set; }
        
        public List<float> TimeStamps { get; internal set; }
        
        public BlurtColor NewColor { get; internal set; }
        
        public bool UseColor { get; internal set; }

        /// <summary>
        /// The combined player sets this so the hands stay linked instead of playing the unlink
        /// outro.
        /// </summary>
        internal bool SkipHandsOutro { get; set; }

        #endregion
        
        #region Constructors
        
        public BlurtSequenceDataElongatedRead(List<Blurt> blurts, AudioClip audioClip, List<float> timeStamps)
        {
            SequenceType = BlurtSequenceType.ElongatedRead;
            Blurts = blurts;
            AudioClip = audioClip;
            TimeStamps = timeStamps;
            UseColor = false;
            SkipHandsOutro = false;
        }

        /// <summary>
        /// Chains to the first constructor, then turns colour switching on; passing
        /// BlurtColor.Random here makes the player's Init throw.
        /// </summary>
        public BlurtSequenceDataElongatedRead(List<Blurt> blurts, AudioClip audioClip, List<float> timeStamps, BlurtColor newColor) : this(blurts, audioClip, timeStamps)
        {
            NewColor = newColor;
            UseColor = true;
        }

        #endregion
    }
}
