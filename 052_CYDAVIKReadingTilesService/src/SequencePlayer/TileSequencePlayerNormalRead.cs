/*
 * Plays a whole-word read. Every tile takes the highlight color and plays SayWord together while
 * one clip plays. Once both the animations and the clip have finished, each tile's original color
 * is restored. PlaySequence runs cache, audio, animations, wait and restore in that order. Init
 * validates the data, and DeInit stops the clip.
 */
using System.Collections.Generic;
using CYDAVIK.AudioService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Exceptions;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequencePlayerNormalRead : BaseTileSequencePlayer<TileSequenceDataNormalRead>
    {
        private SoundPlayInstance _activeAudioInstance = null;
        private List<UniTask> _animationTasks = new List<UniTask>();
        private List<TileMaterialColor> _tileColors = new List<TileMaterialColor>();
        /// <summary>
        /// Overwritten in PlayAudio before WaitUntilSequenceDone reads it.
        /// </summary>
        private float _audioStartTime = Time.time;
        private float _audioDuration;

        
        internal override void Init(TileSequenceDataNormalRead tileSequenceData)
        {
            base.Init(tileSequenceData);
            
            // NewColor must be a concrete color because it is assigned to tiles as is. Random is
            // rejected here.
            if (_tileSequenceData.AudioClip == null || _tileSequenceData.Tiles.Count == 0 || _tileSequenceData.NewColor == TileMaterialColor.Random)
            {
                throw new TileServiceInvalidDataOnSequencePlayer("Tiles.Count must be > 0.  AudioClip must exists.  NewColor cannot be Random.");
            }
        }
        
        public override void DeInit()
        {
            if (_activeAudioInstance != null)
            {
                _activeAudioInstance.Stop();
                _activeAudioInstance = null;
            }
        }
        
        public override async UniTask PlaySequence()
        {
            // Colors are cached before the highlight is applied. ResetColor indexes the cached
            // list in parallel with Tiles.
            CacheColors();
            PlayAudio();
            StartAnimations();
            await WaitUntilSequenceDone();
            ResetColor();
        }

        private void CacheColors()
        {
            _tileColors = new List<TileMaterialColor>();
            foreach (var tile in _tileSequenceData.Tiles)
            {
                _tileColors.Add(tile.Color);
            }
        }

        private void PlayAudio()
        {
            _activeAudioInstance = _audioService.PlaySound(_tileSequenceData.AudioClip, MixerGroupNames.Tiles);
            _audioDuration = _activeAudioInstance.Duration;
            _audioStartTime = Time.time;
        }
        
        private void StartAnimations()
        {
            _animationTasks = new List<UniTask>();
            if (_tileSequenceData.Tiles.Count > 0)
            {
                for (var i = 0; i < _tileSequenceData.Tiles.Count; i++)
                {
                    var activeBlurt = _tileSequenceData.Tiles[i];
                    // The color is set before the animation starts, so the highlight shows for the
                    // animation's whole length.
                    activeBlurt.Color = _tileSequenceData.NewColor;
                    // Each animation is started at once and collected rather than awaited, so all
                    // tiles animate together.
                    _animationTasks.Add(UniTask.Create(async () =>
                    {
                        await activeBlurt.PlayAnimation(TilesAnimationType.SayWord);
                    }));
                }    
            }
        }

        private async UniTask WaitUntilSequenceDone()
        {
            await UniTask.WhenAll(_animationTasks);
            // After the animations finish, polls each frame until the clip's duration has passed
            // since PlayAudio. If the animations outlast the audio, the loop exits at once.
            while (Time.time - _audioStartTime < _audioDuration)
            {
                await UniTask.WaitForEndOfFrame();
            }
        }

        private void ResetColor()
        {
            if (_tileSequenceData.Tiles.Count > 0)
            {
                for (var i = 0; i < _tileSequenceData.Tiles.Count; i++)
                {
                    var activeBlurt = _tileSequenceData.Tiles[i];
                    // Skips tiles that are null at restore time, and otherwise restores the color
                    // cached at the same index.
                    if (activeBlurt != null)
                    {
                        activeBlurt.Color = _tileColors[i];
                    }
                }    
            }
        }
    }
}
