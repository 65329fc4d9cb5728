/*
 * Declares the controller for the Elkonin box tray that holds tiles. It is initialised with tile
 * setup data, then set up each round with a mode, starting tiles and a removal callback. After
 * that it places, removes, merges, splits and tweens tiles. Members that return IPromise cover
 * timed sequences such as the clear-out, merging, splitting and slider blending, so callers can
 * wait on them.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal interface IElkoninBoxController : IController<IElkoninBoxView>
    {
        void Initialize(TileSetupInfo tileSetupInfo);

        /// <summary>
        /// The removeTileAction callback takes a tile controller and is passed in each round along
        /// with the starting tray tiles.
        /// </summary>
        void SetupElkoninBoxRound(ElkoninBoxTrayMode mode, List<ITileController> initialTraySetup, Action<ITileController> removeTileAction);

        void ClearElkoninBoxData();

        void ToggleTrayTileInteractivity(bool active);

        bool TileWithinTrayDropZone(ITileController tileController);
        bool IsTileInTray(ITileController tileController);

        void PlaceTile(ITileController tileController, DraggableEventArgs args);
        void PlaceWafbTile(ITileController tileController, DraggableEventArgs args);

        void RemoveTile(ITileController tileController);

        void EmptyTray();

        IPromise ClearTilesOutro();

        void OnTileDragOverTray(ITileController tileController, DraggableEventArgs args);
        List<ITileController> GetAllTilesInTray();
        List<ITileController> GetCorrectAnswerTiles();
        Vector3 GetTrayPositionForIndex(int index);
        string[] GetTileTrayWord();
        void ToggleSliderTrayResponse(bool active);

        bool IsTrayFull();
        float GetTraySpacing { get; }
        List<float> CalculateTileTrayXPositions(float spacing);
        void TweenTilesToTrayPositions(float duration, float delay = 0);

        IPromise CreateMergedTile();
        /// <summary>
        /// The two tile getters have different defaults: GetMergedTile keeps the tile in its list
        /// unless asked, while GetTrayTileForCafb removes it by default.
        /// </summary>
        ITileController GetMergedTile(int index = 0, bool removeFromList = false);
        ITileController GetTrayTileForCafb(int index = 0, bool removeFromList = true);
        IPromise SplitWordTile();

        void ToggleTrayLightVfx(int index, bool active);

        // Slider
        IPromise PlayBlendingSequence(WordBlendingRule rule);
        IPromise RewindSliderForBlendingSequence();

        void TrackSliderPosition(float duration, int startIndex, int endIndex);
    }
}
