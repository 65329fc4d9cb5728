/*
 * Carries the input for a normal read, in which all blurts say one clip in unison. Along with the
 * blurts and the clip it holds an optional replacement colour and the phoneme passed to every
 * blurt's animation.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequenceDataNormalRead : BaseBlurtSequenceData
    {
        #region Properties

        public AudioClip AudioClip { get; internal set; }
        
        public BlurtColor NewColor { get; internal set; }
        
        public bool UseColor { get; internal set; }

        /// <summary>
        /// Set to true by the combined player so this read starts with the hands already linked and
        /// skips the link-up.
        /// </summary>
        internal bool SkipHandsIntro { get; set; }
        
        public PhonemeType SharedPhoneme { get; internal set; }

        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Without a colour, NewColor is Random and UseColor is false; sharedPhoneme defaults to
        /// PhonemeType.Other.
        /// </summary>
        public BlurtSequenceDataNormalRead(List<Blurt> blurts, AudioClip audioClip, PhonemeType sharedPhoneme = PhonemeType.Other)
        {
            SequenceType = BlurtSequenceType.NormalRead;
            Blurts = blurts;
            AudioClip = audioClip;
            NewColor = BlurtColor.Random;
            UseColor = false;
            SkipHandsIntro = false;
            SharedPhoneme = sharedPhoneme;
        }

        /// <summary>
        /// Turns colour switching on after the chained constructor; passing BlurtColor.Random here
        /// makes the player's Init throw.
        /// </summary>
        public BlurtSequenceDataNormalRead(List<Blurt> blurts, AudioClip audioClip, BlurtColor newColor, PhonemeType sharedPhoneme = PhonemeType.Other) : this(blurts, audioClip, sharedPhoneme)
        {
            NewColor = newColor;
            UseColor = true;
        }

        #endregion
    }
}
