/*
 * Plays a segmented read. For each tile in order, its own clip starts and the tile's Tapped
 * animation is awaited, then one frame passes before the next tile. Init requires one clip per
 * tile, and DeInit stops only the most recently started clip.
 */
using CYDAVIK.AudioService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Exceptions;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequencePlayerSeqmentedRead : BaseTileSequencePlayer<TileSequenceDataSegmentedRead>
    {
        #region Fields
        private SoundPlayInstance _activeAudioInstance = null;
        #endregion

        #region Local
        internal override void Init(TileSequenceDataSegmentedRead tileSequenceData)
        {
            base.Init(tileSequenceData);
            
            if (_tileSequenceData.AudioClips.Count != _tileSequenceData.Tiles.Count 
                || _tileSequenceData.AudioClips.Count == 0
                || _tileSequenceData.Tiles.Count == 0)
            {
                throw new TileServiceInvalidDataOnSequencePlayer("AudioClips.Count and Tiles.Count must be the same size and > 0.");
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
            for (var i = 0; i < _tileSequenceData.Tiles.Count; i++)
            {
                // Null clips and null tiles are skipped individually, so a step may play sound
                // without animation, or animation without sound.
                if (_tileSequenceData.AudioClips.Count > i && _tileSequenceData.AudioClips[i] != null)
                {
                    // The clip is not awaited, because pacing comes from the tap animation. A clip
                    // longer than the animation overlaps the next one.
                    _activeAudioInstance = _audioService.PlaySound(_tileSequenceData.AudioClips[i], MixerGroupNames.Tiles);
                }
                if (_tileSequenceData.Tiles.Count > i && _tileSequenceData.Tiles[i] != null)
                {
                    await _tileSequenceData.Tiles[i].PlayAnimation(TilesAnimationType.Tapped);    
                }
                await UniTask.WaitForEndOfFrame();
            }
        }
        #endregion
    }
}
