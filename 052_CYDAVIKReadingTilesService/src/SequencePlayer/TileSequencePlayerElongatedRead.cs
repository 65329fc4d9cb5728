using CYDAVIK.AudioService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Exceptions;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    /// <summary>
    /// Plays the clip and, at each tile's timestamp, recolours the tile and plays Tapped. Once the
    /// audio and all tile animations finish, it restores the cached colours.
    /// </summary>
    public class TileSequencePlayerElongatedRead : BaseTileSequencePlayer<TileSequenceDataElongatedRead>
    {
        private List<TileMaterialColor> _tileStartColor = new List<TileMaterialColor>();
        private List<UniTask> _animationTasks = new List<UniTask>();
        
        private SoundPlayInstance _activeSoundInstance;
        private float _audioStartTime;
        private float _audioDuration;
        private bool _isDeInitialized;

        private const float SecondsToMilliseconds = 1000f;
        
        /// <summary>
        /// Setup of various related items for the sequence playing.
        /// </summary>
        /// <param name="tileSequenceData"></param>
        internal override void Init(TileSequenceDataElongatedRead tileSequenceData)
        {
            base.Init(tileSequenceData);
            _isDeInitialized = false;

            // Throws if the counts differ, either list is empty, the clip is null, or NewColor is
            // Random, since nothing would resolve Random here.
            if (_tileSequenceData.TimeStamps.Count != _tileSequenceData.Tiles.Count ||
                _tileSequenceData.TimeStamps.Count == 0 ||
                _tileSequenceData.Tiles.Count == 0 || _tileSequenceData.AudioClip == null ||
                _tileSequenceData.NewColor == TileMaterialColor.Random)
            {
                throw new TileServiceInvalidDataOnSequencePlayer(
                    "TimeStamps.Count and Tiles.Count must be the same.  Both must be > 0.  NewColor cannot be TileMaterialColor.Random.  AudioClip cannot be null.");
            }
        }

        /// <summary>
        /// Removes all the animations or values set by this class and removes this class.
        /// </summary>
        public override void DeInit()
        {
            // Stops the sound and marks the player inactive; tile colours and animations are left as they are.
            _isDeInitialized = true;
            if (_activeSoundInstance != null)
            {
                _activeSoundInstance.Stop();
                _activeSoundInstance = null;
            }
        }
        
        /// <summary>
        /// This will start and play the specific sequence instance.
        /// </summary>
        public override async UniTask PlaySequence()
        {
            //resets all tiles to idle before starting the sequence as they could be playing random animations.
            await SetAllTilesToIdle();
            if (!StillActive())
            {
                return;
            }
            // cache colors first - set color is triggered by the sequence
            CacheTileColor();
            // starts audio to play immediately.
            StartAudio();
            // sets correct color and starts the animation after a set amount of time
            await TilesAnimationSequence();
            // wait for the sequence to finish (which means the sound is done so the tiles are done).
            await WaitUntilSequenceDone();
            //when completed - we need to reset everything back to normal.
            ResetTileColor();
        }

        /// <summary>
        /// This sets all the currently holding tiles to play their idle animation.
        /// This is important as we wait for the animation to complete to gather info. (so they people don't get confused with what is still playing).
        /// </summary>
        /// <returns>UniTask</returns>
        private async UniTask SetAllTilesToIdle()
        {
            // Not awaited: Idle starts on each tile, and the frame waits below give the animators
            // time to pick it up.
            foreach (ITile tile in _tileSequenceData.Tiles)
            {
                tile.PlayAnimation(TilesAnimationType.Idle);
            }
            await UniTask.WaitForEndOfFrame(); //this is to allow animations to start before they are potentially cleared.
            await UniTask.WaitForEndOfFrame(); //this is to allow animations to start before they are potentially cleared.
            await UniTask.WaitForEndOfFrame(); //this is to allow animations to start before they are potentially cleared.
            await UniTask.WaitForEndOfFrame(); //this is to allow animations to start before they are potentially cleared.
        }

        /// <summary>
        /// This handles getting the colors off the tiles.  We use the colors to revert them back once the tile animation is over.
        ///  This way we can reply animations and it always looks like its playing off a fresh look even if we played it once.
        /// </summary>
        private void CacheTileColor()
        {
            // CacheTileColor must run before TilesAnimationSequence recolours the tiles, or the
            // original colours would be lost.
            if (StillActive())
            {
                _tileStartColor.Clear();
                foreach (ITile tile in _tileSequenceData.Tiles)
                {
                    _tileStartColor.Add(tile.Color);
                }
            }
        }
        
        /// <summary>
        /// This handles resetting the tile colors back to their original colors.
        /// </summary>
        private void ResetTileColor()
        {
            if (StillActive())
            {
                // Relies on _tileStartColor having one entry per tile, filled by CacheTileColor.
                for (int i = 0; i < _tileSequenceData.Tiles.Count; i++)
                {
                    _tileSequenceData.Tiles[i].Color = _tileStartColor[i]; 
                }
            }
        }

        /// <summary>
        /// This handles starting the audio on the audio service - and capturing the duration and start time for waiting for the sequence to complete.
        /// </summary>
        private void StartAudio()
        {
            _activeSoundInstance = _audioService.PlaySound(_tileSequenceData.AudioClip, MixerGroupNames.SpeechSounds, MultiPlayHandlingType.AlwaysPlay);
            // Audio timing uses scaled Time.time, while the tile delays use UniTask.Delay's
            // real-time default, so a changed timeScale can let the two drift apart.
            _audioStartTime = Time.time;
            _audioDuration = _activeSoundInstance.Duration;
        }
        
        /// <summary>
        /// This handles changing the tile color, setting the aniamtion and playing it on the timestamps for each tile of an audio clip.
        /// </summary>
        private async UniTask TilesAnimationSequence()
        {
            _animationTasks.Clear();

            int totalNumberOfTiles = _tileSequenceData.Tiles.Count;
            
            for (int i = 0; i < totalNumberOfTiles; i++)
            {
                if (StillActive())
                {
                    ITile activeTile = _tileSequenceData.Tiles[i];
                    if (activeTile != null)
                    {
                        // Delays are relative: stamps 0.2, 0.5 and 0.9 give waits of 200, 300 and
                        // 400 ms. Each tile's extra end-of-frame wait adds a little drift.
                        float delay = _tileSequenceData.TimeStamps[i];
                        if (i != 0)
                        {
                            delay = _tileSequenceData.TimeStamps[i]-_tileSequenceData.TimeStamps[i - 1];
                        }
                        await UniTask.Delay(Mathf.RoundToInt(SecondsToMilliseconds * delay));
                        if (!StillActive())
                        {
                            return;
                        }
                        activeTile.Color = _tileSequenceData.NewColor;
                        // Tapped animations are collected without being awaited, so each one
                        // starts right away while the loop moves on to the next timestamp.
                        _animationTasks.Add(UniTask.Create(async () =>
                        {
                            await activeTile.PlayAnimation(TilesAnimationType.Tapped);
                        }));
                        await UniTask.WaitForEndOfFrame();
                    }
                }
            }
        }

        /// <summary>
        /// Waits until the length of the sound is completed and then waits a full frame for any animations to get kicked in.
        /// </summary>
        /// <returns>UniTask</returns>
        private async UniTask WaitUntilSequenceDone()
        {
            do
            {
                await UniTask.WaitForEndOfFrame();
            } while ((Time.time - _audioStartTime) <= _audioDuration);
            await UniTask.WhenAll(_animationTasks);
            
        }

        /// <summary>
        /// This can check if the class has been shut down or not.  Since the nature of playing these sequences could last for some time
        /// we may shut down  using the DeInit process while the sequence is still playing (like if we transitioned to another screen).
        /// When this happens we want to stop processing since references may have been destroyed and remove the sound if possible (by DeInit).
        /// </summary>
        /// <returns>True if is still active, false if the class is shut down via DeInit.</returns>
        private bool StillActive()
        {
            // Reports false after DeInit, or when the data or its tile list is null or empty.
            if (!_isDeInitialized && _tileSequenceData != null && _tileSequenceData.Tiles != null && _tileSequenceData.Tiles.Count > 0 )
            {
                return true;
            }
            return false;
        }
    }
}
