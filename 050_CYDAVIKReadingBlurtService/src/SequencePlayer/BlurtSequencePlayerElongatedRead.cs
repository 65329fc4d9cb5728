/*
 * Reads a phrase word by word while the blurts hold hands. All blurts link up together, the
 * narration clip starts, and each blurt plays its linked word animation at its own timestamp,
 * switching to the new colour if one was given. Once all animations and the clip have finished and
 * a 1.1 s pause has passed, the blurts unlink unless the outro is skipped. A finally block then
 * restores the cached colours and clears the hand linking, even after cancellation or an error.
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
using Object = UnityEngine.Object;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public class BlurtSequencePlayerElongatedRead : BaseBlurtSequencePlayer<BlurtSequenceDataElongatedRead>
    {
        #region Private Fields

        /// <summary>
        /// Original colour of each blurt by index, filled only when UseColor is set, so
        /// TurnOffBlurtHandsAndResetColor can put it back.
        /// </summary>
        private List<BlurtColor> _blurtStartColor = new List<BlurtColor>();
        
        #endregion
        
        #region Internal Methods

        internal override void Init(BlurtSequenceDataElongatedRead blurtSequenceData)
        {
            base.Init(blurtSequenceData);
            
            // The counts must be equal and above zero, there must be a clip, and colour switching
            // needs a concrete colour. For example, 3 blurts with 2 timestamps throws here instead
            // of indexing past TimeStamps during play.
            if (_blurtSequenceData.TimeStamps.Count != _blurtSequenceData.Blurts.Count ||
                _blurtSequenceData.TimeStamps.Count == 0 ||
                _blurtSequenceData.Blurts.Count == 0 ||
                _blurtSequenceData.AudioClip == null ||
                (_blurtSequenceData.UseColor && _blurtSequenceData.NewColor == BlurtColor.Random))
            {
                throw new BlurtServiceInvalidDataOnSequencePlayer($"TimeStamps.Count and Blurts.Count must be the same.  Both must be > 0.  NewColor cannot be BlurtColor.Random.  AudioClip cannot be null.");
            }
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// Clip instance started by PlayAnimationsAsync and kept so DeInit can stop it.
        /// </summary>
        private SoundPlayInstance _activeAudioInstance;

        #endregion

        #region Constants

        /// <summary>
        /// Timestamps and the clip duration are in seconds, while UniTask.Delay takes milliseconds.
        /// </summary>
        private const float SecondsToMilliseconds = 1000f;
        
        private const int HandLinkingPauseAtEnd = 1100;  // Allow a small pause so that the hands can stay linked before turning off
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Clearing the field after Stop makes a second call do nothing.
        /// </summary>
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
            // Colours are cached before any animation changes them, so the reset in finally has
            // the originals to restore.
            SetupBlurtHandsAndCacheColor();
            try
            {
                await BlurtLinkUpAnimationSequenceAsync(cancellationToken);
                await PlayAnimationsAsync(cancellationToken);
                await BlurtUnLinkAnimationSequenceAsync(cancellationToken);
            }
            finally
            {
                // Runs after cancellation or an animation error too, so blurts are not left linked
                // or recoloured.
                TurnOffBlurtHandsAndResetColor();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Chooses each hand pose by position: index 0 links left, the last index links right and
        /// the rest link centre. With 4 blurts that gives left, centre, centre, right; with a
        /// single blurt only the left branch runs.
        /// </summary>
        private void SetupBlurtHandsAndCacheColor()
        {
            if (StillActive())
            {
                var blurtCount = _blurtSequenceData.Blurts.Count;

                // Cleared so a repeated PlaySequence on the same player does not append a second
                // set of colours and shift the indexes used in the reset.
                _blurtStartColor.Clear();
                
                for (var i = 0; i < blurtCount; i++)
                {
                    var currentBlurt = _blurtSequenceData.Blurts[i];

                    if (_blurtSequenceData.UseColor)
                    {
                        _blurtStartColor.Add(currentBlurt.Color);
                    }
                    
                    if (i == 0)
                    {
                        // For first blurt
                        currentBlurt.SetHandLinkingLeft();
                    }
                    else if (i == blurtCount - 1)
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

        /// <summary>
        /// Starts every blurt's LinkUp animation at once and waits for all of them, so the hands
        /// join together; unlike in the normal read, this step is never skipped.
        /// </summary>
        private async UniTask BlurtLinkUpAnimationSequenceAsync(CancellationToken cancellationToken)
        {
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
            // The clip starts here, so every timestamp is measured from this call.
            _activeAudioInstance = _audioService.PlaySound(_blurtSequenceData.AudioClip, MixerGroupNames.AlphabetMasteryVoiceAudio);

            var totalDuration = _activeAudioInstance.Duration;
            
            // Started now and awaited last, so the sequence lasts at least the clip's length even
            // when the final animation ends earlier; a 2.5 s clip gives 2500 ms.
            UniTask audioDelayTask = UniTask.Delay(Convert.ToInt32(totalDuration * SecondsToMilliseconds), cancellationToken: cancellationToken);
            
            var animationTasks = new List<UniTask>();
            
            for (var i = 0; i < _blurtSequenceData.Blurts.Count; i++)
            {
                if (!StillActive())
                {
                    continue;
                }
                
                var activeBlurt = _blurtSequenceData.Blurts[i];
                if (activeBlurt != null)
                {
                    // Animation Delay
                    var delay = _blurtSequenceData.TimeStamps[i]; // first animation is the elapse of the time from start to first word.
                    if (i != 0)
                    {
                        // Delays are relative to the previous word. With timestamps 0.4, 1.1 and
                        // 1.9 s the waits are 400, 700 and 800 ms, so word i starts roughly
                        // TimeStamps[i] seconds after the clip.
                        delay = _blurtSequenceData.TimeStamps[i] - _blurtSequenceData.TimeStamps[i - 1];
                    }
                    // Only the delays are awaited one by one; the word animations are collected
                    // and run overlapping.
                    await UniTask.Delay(Mathf.RoundToInt(SecondsToMilliseconds * delay), cancellationToken: cancellationToken);
                    
                    // Color change before playing animation if it should be changed
                    if (_blurtSequenceData.UseColor)
                    {
                        // The colour changes just before this blurt's animation, so the new colour
                        // spreads across the blurts word by word.
                        activeBlurt.Color = _blurtSequenceData.NewColor;
                    }
                    
                    // Animation play
                    animationTasks.Add(activeBlurt.PlayAnimation(BlurtAction.SayWordLinkedSequential, PhonemeType.Other, cancellationToken));
                }
            }
            
            // Waits for every word animation, then for the rest of the clip, then for the
            // linked-hands pause.
            await UniTask.WhenAll(animationTasks);
            await audioDelayTask;
            await UniTask.Delay(HandLinkingPauseAtEnd, cancellationToken: cancellationToken);
        }

        private async UniTask BlurtUnLinkAnimationSequenceAsync(CancellationToken cancellationToken)
        {
            // Set by the combined player so the hands remain linked for the normal read that
            // follows.
            if (_blurtSequenceData.SkipHandsOutro)
            {
                return;
            }
            
            var animationTasks = new List<UniTask>();
            
            foreach (var blurt in _blurtSequenceData.Blurts)
            {
                animationTasks.Add(blurt.PlayAnimation(BlurtAction.Unlink, PhonemeType.Other, cancellationToken));
            }
            
            await UniTask.WhenAll(animationTasks);
        }

        /// <summary>
        /// Restores each colour from _blurtStartColor by index, which holds one entry per blurt
        /// whenever UseColor is set. Hand linking is left in place when SkipHandsOutro is set, so
        /// the next read can carry it on.
        /// </summary>
        private void TurnOffBlurtHandsAndResetColor()
        {
            if (StillActive())
            {
                for (var i = 0; i < _blurtSequenceData.Blurts.Count; i++)
                {
                    if (_blurtSequenceData.UseColor)
                    {
                        // Reset the original Color first because turning off the hands will reset the original color of the blurt.
                        _blurtSequenceData.Blurts[i].Color = _blurtStartColor[i];
                    }
                    
                    if (!_blurtSequenceData.SkipHandsOutro)
                    {
                        _blurtSequenceData.Blurts[i].ClearHandLinking();
                    }
                }
            }
        }

        /// <summary>
        /// True when there is data and a non-empty blurt list; it does not look at the individual
        /// blurts.
        /// </summary>
        private bool StillActive()
        {
            return _blurtSequenceData != null && _blurtSequenceData.Blurts != null && _blurtSequenceData.Blurts.Count > 0;
        }

        #endregion
    }
}
