/*
 * Plays an onset-rime read. All tiles are set to Idle, their colors cached and the clip started.
 * Each step's tiles are then highlighted and tapped when playback reaches that step's time stamp.
 * After the clip's duration has passed and every tap animation has completed, the original colors
 * are restored. DeInit stops the clip and sets a flag checked by StillActive, so later steps,
 * caching and restoring are skipped.
 */
using System.Collections.Generic;
using CYDAVIK.AudioService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Exceptions;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequencePlayerOnsetRimeRead : BaseTileSequencePlayer<TileSequenceDataOnsetRimeRead>
    {
        #region Local
        private const float SecondsToMilliseconds = 1000f;
        #endregion
        
        #region Fields
        private List<TileMaterialColor> _tileStartColor = new List<TileMaterialColor>();
        private SoundPlayInstance _activeSoundInstance = null;
        private List<UniTask> _animationTasks = new List<UniTask>();
        private float _audioStartTime = 0;
        private float _audioDuration;
        private bool _isDeInitialized;
        #endregion
        
        #region Methods

        internal override void Init(TileSequenceDataOnsetRimeRead tileSequenceData)
        {
            base.Init(tileSequenceData);
            // Reset on each Init, so a player can run again after DeInit.
            _isDeInitialized = false;
            
            // Time stamps must pair one-to-one with steps, since step i is animated after stamp i.
            if (_tileSequenceData.TimeStampsForSteps.Count != _tileSequenceData.TilesPerStep.Count 
                || _tileSequenceData.TimeStampsForSteps.Count == 0
                || _tileSequenceData.TilesPerStep.Count == 0
                || _tileSequenceData.AudioClip == null
                || _tileSequenceData.NewColor == TileMaterialColor.Random)
            {
                throw new TileServiceInvalidDataOnSequencePlayer("TimeStampsForSteps.Count and TilesPerStep.Count must be the same.  Both must be > 0.  NewColor cannot be TileMaterialColor.Random.  AudioClip cannot be null.");
            }
        }
        
        public override void DeInit()
        {
            _isDeInitialized = true;
            if (_activeSoundInstance != null)
            {
                _activeSoundInstance.Stop();
                _activeSoundInstance = null;
            }
        }
        
        public override async UniTask PlaySequence()
        {
            await SetAllTilesToIdle();
            CacheTileColor();
            StartAudio();
            await TilesAnimationSequence();
            await WaitUntilSequenceDone();
            ResetTileColor();
        }

        private async UniTask SetAllTilesToIdle()
        {
            foreach (var tile in _tileSequenceData.Tiles)
            {
                // Not awaited, because Idle loops. The four end-of-frame waits then let frames
                // pass before colors are cached and the audio starts.
                tile.PlayAnimation(TilesAnimationType.Idle);
            }

            await UniTask.WaitForEndOfFrame();
            await UniTask.WaitForEndOfFrame();
            await UniTask.WaitForEndOfFrame();
            await UniTask.WaitForEndOfFrame();

        }

        private void CacheTileColor()
        {
            if (StillActive())
            {
                // Cleared rather than reassigned. Indices match Tiles, so ResetTileColor restores
                // colors by position.
                _tileStartColor.Clear();
                foreach (var tile in _tileSequenceData.Tiles)
                {
                    _tileStartColor.Add(tile.Color);
                }    
            }
        }
        
        private void ResetTileColor()
        {
            if (StillActive())
            {
                for (var i = 0; i < _tileSequenceData.Tiles.Count; i++)
                {
                    _tileSequenceData.Tiles[i].Color = _tileStartColor[i];
                }    
            }
        }
        
        private void StartAudio()
        {
            _activeSoundInstance = _audioService.PlaySound(_tileSequenceData.AudioClip, MixerGroupNames.Tiles);
            _audioStartTime = Time.time;
            _audioDuration = _activeSoundInstance.Duration;
        }

        private async UniTask TilesAnimationSequence()
        {
            _animationTasks.Clear();
            // Stamps are seconds from the start of the audio, and each delay is the gap from the
            // previous stamp. For example, [0.2, 0.9, 1.5] waits 200 ms, 700 ms and 600 ms. Each
            // gap is counted from the end of the previous step, which spends a frame per tile, so
            // later steps can land after their stamps.
            for (var i = 0; i < _tileSequenceData.TimeStampsForSteps.Count; i++)
            {
                var delay = _tileSequenceData.TimeStampsForSteps[i];
                if (i != 0)
                {
                    delay = _tileSequenceData.TimeStampsForSteps[i] - _tileSequenceData.TimeStampsForSteps[i - 1];
                }
                
                await UniTask.Delay(Mathf.RoundToInt(SecondsToMilliseconds * delay));

                // The delay still runs after DeInit. Only this step's animation is skipped.
                if (StillActive())
                {
                    await AnimateAllTilesInStep(i);
                }
            }
        }

        private async UniTask AnimateAllTilesInStep(int step)
        {
            foreach (var tile in _tileSequenceData.TilesPerStep[step])
            {
                if (tile != null)
                {
                    // The highlight is applied as each step arrives, so the color spreads across
                    // the tiles step by step.
                    tile.Color = _tileSequenceData.NewColor;
                    // Tap animations are started, not awaited, and collected for
                    // WaitUntilSequenceDone. One frame passes between tiles in the same step.
                    _animationTasks.Add(UniTask.Create(async () =>
                    {
                        await tile.PlayAnimation(TilesAnimationType.Tapped);
                    }));
                    await UniTask.WaitForEndOfFrame();
                }
            }
        }
        
        private async UniTask WaitUntilSequenceDone()
        {
            // The do-while waits at least one frame even if the clip has already ended. It reads
            // only the times saved in StartAudio, so DeInit does not shorten it.
            do
            {
                await UniTask.WaitForEndOfFrame();
            } while (Time.time - _audioStartTime <= _audioDuration);

            // Then waits for every tap animation started during the steps.
            await UniTask.WhenAll(_animationTasks);
        }

        /// <summary>
        /// Guards against DeInit, or the data being cleared or emptied, while the sequence was awaiting.
        /// </summary>
        private bool StillActive()
        {
            if (!_isDeInitialized && _tileSequenceData != null && _tileSequenceData.Tiles != null && _tileSequenceData.Tiles.Count > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
