/*
 * Contract for a spawned tile: its text, size, phoneme, color and GameObject, animation playback
 * by TilesAnimationType, scale changes, effect toggles and back-face text. Init is internal, so
 * only this assembly can initialize a tile from TileData.
 */
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;
using TMPro;

namespace CYDAVIK.Reading.TilesService
{
    public interface ITile
    {
        internal void Init(TileData tileData);
        string Text { get; set; }
        TileSize Size { get; }
        GameObject GameObject { get; }
        PhonemeType CurrentPhoneme { get; }
        TilesAnimationType CurrentAnimationType { get; }
        TileMaterialColor Color { get;set; }
        /// <summary>
        /// Returns an awaitable, and the sequence players await it to pace steps or to wait for tap
        /// animations.
        /// </summary>
        UniTask PlayAnimation(TilesAnimationType tileAnimationType);
        bool DoesAnimationLoop(TilesAnimationType tileAnimationType);
        void SetScaleRoot(Vector3 newScale, float duration = 0f);
        TextMeshPro TextMeshPro { get; }
        bool OuterLineActive { get; set; }
        bool OutlineActive { get; set; }
        bool GleamActive { get; set; }
        bool GlowActive { get; set; }
        TextMeshPro BackTextMeshPro { get; }
        Transform BackAttachPoint { get; }
    }
}
