/*
 * Makes all blurts say one clip together while their hands are linked. Setup caches the colours
 * and sets the hand poses, the blurts link up, and the clip starts. Every blurt then plays its
 * unison word animation at once, with the optional new colour and the shared phoneme, and after
 * the clip and a pause they unlink. A finally block restores the colours and clears the linking.
 * When this read follows an elongated read, the intro poses and link-up are skipped because the
 * hands are already linked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequencePlayerNormalRead : BaseBlurtSequencePlayer<BlurtSequenceDataNormalRead>
    {
        #region Private Fields

        /// <summary>
        /// Clip instance kept so DeInit can stop it before it ends.
        /// </summary>
        private SoundPlayInstance _activeAudioInstance;
        
        /// <summary>
        /// Original colours by index, filled only when UseColor is set.
        /// </summary>
        private List<BlurtColor> _blurtColors = new List<BlurtColor>();
        
        #endregion
        
        #region Internal Methods

        internal override void Init(BlurtSequenceDataNormalRead blurtSequenceData)
        {
            base.Init(blurtSequenceData);
            
            // Rejects a null clip, an empty blurt list, or colour switching to BlurtColor.Random.
            if (_blurtSequenceData.AudioClip == null || _blurtSequenceData.Blurts.Count == 0 || (_blurtSequenceData.UseColor && _blurtSequenceData.NewColor == BlurtColor.Random))
            {
                throw new BlurtServiceInvalidDataOnSequencePlayer($"Blurts.Count must be > 0.");
            }
        }

        #endregion

        #region Constants

        private const int HandLinkingPauseAtEnd = 1100;  // Allow a small pause so that the hands can stay linked before turning off
        
        #endregion
        
        #region Public Methods

        /// <summary>
        /// Setting the field to null after Stop makes a repeat call do nothing.
        /// </summary>
        public override void DeInit()
        {
            if (_activeAudioInstance != null)
            {
                _activeAudioInstance.Stop();
                _activeAudioInstance = null;
            }
        }

        /// <summary>
        /// The finally block runs after cancellation or an error too, so hand linking and colours
        /// are always reset.
        /// </summary>
        public override async UniTask PlaySequence(CancellationToken cancellationToken = default)
        {
            SetupHandLinkingAndCacheColors();
            try
            {
                await BlurtLinkUpAnimationSequenceAsync(cancellationToken);
                await PlayAnimationsAsync(cancellationToken);
                await BlurtUnLinkAnimationSequenceAsync(cancellationToken);
            }
            finally
            {
                ClearHandLinkingAndResetColor();
            }
        }

        #endregion

        #region Private Methods

        private void SetupHandLinkingAndCacheColors()
        {
            var blurtCount = _blurtSequenceData.Blurts.Count;

            // A fresh list on each run, so its indexes line up with the current Blurts.
            _blurtColors = new List<BlurtColor>();
            
            for (var index = 0; index < blurtCount; index++)
            {
                var currentBlurt = _blurtSequenceData.Blurts[index];
                
                if (_blurtSequenceData.UseColor)
                {
                    _blurtColors.Add(currentBlurt.Color);
                }

                // Skipped when the hands still carry the poses set by a preceding elongated read;
                // otherwise 3 blurts get left, centre and right.
                if (!_blurtSequenceData.SkipHandsIntro)
                {
                    if (index == 0)
                    {
                        // For first blurt
                        currentBlurt.SetHandLinkingLeft();
                    }
                    else if (index == blurtCount - 1)
                    {
                        // For last blurt
                        currentBlurt.SetHandLinkingRight();
                    }
                    else
                    {
                        // For all blurts in the middle
                        currentBlurt.SetHandLinkingCenter();
                    }    
                }
            }
        }

        private async UniTask BlurtLinkUpAnimationSequenceAsync(CancellationToken cancellationToken)
        {
            // With SkipHandsIntro the blurts are already linked, so linking up again is skipped.
            if (_blurtSequenceData.SkipHandsIntro)
            {
                return;
            }
            
            var animationTasks = new List<UniTask>();
            
            foreach (var blurt in _blurtSequenceData.Blurts)
            {
                var blurtAnimationTask = blurt.PlayAnimation(BlurtAction.LinkUp, PhonemeType.Other, cancellationToken);
                animationTasks.Add(blurtAnimationTask);
            }
            
            await UniTask.WhenAll(animationTasks);
        }
        
        private async UniTask PlayAnimationsAsync(CancellationToken cancellationToken)
        {
            _activeAudioInstance = _audioService.PlaySound(_blurtSequenceData.AudioClip, MixerGroupNames.AlphabetMasteryVoiceAudio);

            var totalDuration = _activeAudioInstance.Duration;

            // A 3.2 s clip gives 3200 ms; this delay is awaited after the animations, so the
            // sequence lasts at least as long as the clip.
            UniTask audioDelayTask = UniTask.Delay(Convert.ToInt32(totalDuration * 1000f), cancellationToken: cancellationToken);
            
            var animationTasks = new List<UniTask>();

            // There is no per-blurt delay here: every animation starts at once, unlike the
            // staggered elongated read.
            for (var i = 0; i < _blurtSequenceData.Blurts.Count; i++)
            {
                var blurt = _blurtSequenceData.Blurts[i];

                if (_blurtSequenceData.UseColor)
                {
                    blurt.Color = _blurtSequenceData.NewColor;
                }

                // Every blurt receives the same SharedPhoneme, which is Other unless the data set
                // one.
                var animationTask = blurt.PlayAnimation(BlurtAction.SayWordLinkedUnison, _blurtSequenceData.SharedPhoneme, cancellationToken);
                animationTasks.Add(animationTask);
            }

            await UniTask.WhenAll(animationTasks);
            await audioDelayTask;
            await UniTask.Delay(HandLinkingPauseAtEnd, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Unlike the intro, this always runs, so this is where a combined sequence finally unlinks
        /// its hands.
        /// </summary>
        private async UniTask BlurtUnLinkAnimationSequenceAsync(CancellationToken cancellationToken)
        {
            var animationTasks = new List<UniTask>();
            
            foreach (var blurt in _blurtSequenceData.Blurts)
            {
                animationTasks.Add(blurt.PlayAnimation(BlurtAction.Unlink, PhonemeType.Other, cancellationToken));
            }
     
            await UniTask.WhenAll(animationTasks);
        }

        private void ClearHandLinkingAndResetColor()
        {
            if (_blurtSequenceData.Blurts.Count > 0)
            {
                for (var index = 0; index < _blurtSequenceData.Blurts.Count; index++)
                {
                    var blurt = _blurtSequenceData.Blurts[index];

                    if (!blurt)
                    {
                        // We get the occasional missing blurt in the list, it may happen if a blurt is unloaded by a different module, but not removed from this list.
                        continue;
                    }

                    if (_blurtSequenceData.UseColor)
                    {
                        // Reset the original Color first because turning off the hands will reset the original color of the blurt.
                        blurt.Color = _blurtColors[index];
                    }
                    
                    // Cleared unconditionally, which also ends any linking carried over from an
                    // elongated read.
                    blurt.ClearHandLinking();
                }
            }
        }

        #endregion
    }    
}
