/*
 * Contract for an object that owns one tile. It creates the tile from TileTextData with color,
 * click-audio and size options, raises TileClickedEvent with itself, plays cancellable audio for
 * an animation type, and exposes a drag component, its GameObject and Clear. Here playAudioOnClick
 * defaults to false, unlike the blurt anchor's true.
 */
using System;
using System.Threading;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.WordLayouts.TileComponents.Anchors
{
    public interface ITileAnchor
    {
        event Action<ITileAnchor> TileClickedEvent;
        ITile InstancedTile { get; }
        TileMaterialColor TileColor { get; }
        TileTextData TileTextData { get; }

        UniTask CreateTile(TileTextData tileData,
            TileMaterialColor materialColor = TileMaterialColor.Random,
            bool playAudioOnClick = false,
            float tileSizeMultiplier = 1f);

        bool IsSilentETile();

        UniTask PlayAudioClip(TilesAnimationType tilesAnimationType,
            CancellationToken cancellationToken = default);

        IDragItem GetDragComponent();

        GameObject GameObject { get; }
        void Clear();
    }
}
