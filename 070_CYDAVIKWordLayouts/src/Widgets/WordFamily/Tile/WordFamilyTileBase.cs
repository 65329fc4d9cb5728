/*
 * Shared base for word-family tiles: it keeps a label, a voice-over key and the TilesService tile
 * that a subclass's Init assigns. Each Play method asks that tile to play one TilesAnimationType
 * and completes when the tile's animation task completes. Calling any Play method before Init
 * leaves _tile null.
 */
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily.Tile
{
    public class WordFamilyTileBase : MonoBehaviour
    {
        /// <summary>
        /// Set only by the subclasses' Init methods.
        /// </summary>
        protected Reading.TilesService.Services.Tile _tile;
        
        public string Label;
        public string AudioVO;
        
        public async UniTask PlayTappedAnimation()
        {
            await _tile.PlayAnimation(TilesAnimationType.Tapped);
        }
        
        public async UniTask PlayDraggedAnimation()
        {
            await _tile.PlayAnimation(TilesAnimationType.Dragged);
        }
        
        public async UniTask PlayDroppedAnimation()
        {
            await _tile.PlayAnimation(TilesAnimationType.Dropped);
        }
        
        public async UniTask PlayCorrectAnswerAnimation()
        {
            await _tile.PlayAnimation(TilesAnimationType.CorrectAnswer);
        }
        
        public async UniTask PlayWrongAnswerAnimation()
        {
            await _tile.PlayAnimation(TilesAnimationType.WrongAnswer);
        }
        
        /// <summary>
        /// Plays the same Tapped animation as PlayTappedAnimation.
        /// </summary>
        public async UniTask PlaySayWordAnimation()
        {
            await _tile.PlayAnimation(TilesAnimationType.Tapped);
        }

        /// <summary>
        /// Plays the None animation type.
        /// </summary>
        public async UniTask PlayNone()
        {
            await _tile.PlayAnimation(TilesAnimationType.None);
        }
    }
}
