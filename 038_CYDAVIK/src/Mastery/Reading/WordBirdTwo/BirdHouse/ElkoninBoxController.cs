using System;
using System.Collections;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.Actions;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal class ElkoninBoxController : Controller<IElkoninBoxView>, IElkoninBoxController
    {
        #region Injections
        [Inject]
        IWordBirdWorldController _worldController;
        
        [Inject]
        IBirdHouseController _birdHouseController;

        [Inject]
        IWordBirdLearningAnalyticsReporter _learningAnalyticsReporter;

        [Inject]
        IWordBirdAudioManager _audioManager;

        [Inject]
        IWordBirdRoundManager _roundManager;

        [Inject]
        ITileFactory _tileFactory;
        
        [Inject]
        IGameCoroutineService _coroutineService;

        [Inject]
        IWaitPromiseService _waitPromiseService;
        #endregion

        // tray
        List<ITileController> _tilesInTray = new List<ITileController>();
        List<int> _emptySlotIndices = new List<int>();
        List<float> _trayTileLocalPositions = new List<float>();
        List<bool> _tileClickSoundPlayed = new List<bool>();
        List<Sequence> _trayUpdateSequence = new List<Sequence>();
        
        float _traySpacingToUse;
        float _emptySlotSize;
        const float _traySpacingFactor = 0.25f;
        
        // gameplay needed
        List<ITileController> _correctAnswerList = new List<ITileController>();
        List<ITileController> _initialTrayTiles = new List<ITileController>();
        Action<ITileController> _removeTileAction;
        ElkoninBoxTrayMode _trayMode;
        
        bool _isTrayFull;
        bool _enableSliderResponse;

        // discarded tiles
        List<ITileController> _discardedTiles = new List<ITileController>();

        // merged tiles
        List<ITileController> _mergedTiles = new List<ITileController>();
        ITileController _blendedTileController;

        // blending sequence related
        List<GameObject> _lightVfxObjects = new List<GameObject>();
        ICoroutineHandle _blendSliderCoroutineHandle;

        public void Initialize(TileSetupInfo tileSetupInfo)
        {
            // solve for empty slot
            var emptySlotPrefab = tileSetupInfo.Prefabs[0];
            // Empty-slot width comes from the first setup prefab's collider and is used for null
            // slots in position maths. Spacing is a quarter of that width.
            _emptySlotSize = emptySlotPrefab.GetComponent<BoxCollider>().size.x;
            _traySpacingToUse = _emptySlotSize * _traySpacingFactor;
        }
        
        public void SetupElkoninBoxRound(
            ElkoninBoxTrayMode mode, 
            List<ITileController> initialTraySetup, 
            Action<ITileController> removeTileAction)
        {
            _birdHouseController.SetupSliderDragCallbacks(OnSliderDrag, OnSliderDragEnd);
            _trayMode = mode;
            // The caller's list is kept by reference, so tray edits below also change the list
            // that was passed in. The copy keeps the preset tiles so EmptyTray can tell them apart
            // from tiles the player placed.
            _tilesInTray = initialTraySetup;
            _initialTrayTiles = new List<ITileController>(initialTraySetup);
            _removeTileAction = removeTileAction;
            SetupInitialTray();
            CreateCorrectAnswerList();
        }

        /// <summary>
        /// Builds the internal _correctAnswerList from the tiles already placed in the tray, filling each empty slot
        /// with the draggable tile whose value matches the answer data at that index. For a read action the answer
        /// is the draggable tile that holds the whole word.
        /// </summary>
        void CreateCorrectAnswerList()
        {
            // The tray setup is copied, and each null slot is filled with the first draggable tile
            // whose value equals the answer letter at that index. For a read action the only
            // answer is the draggable tile holding the whole word.
            _correctAnswerList.Clear();
            var draggableTiles = _roundManager.GetCurrentRound().GetDraggableTiles;    // list of draggable tiles
            var data = _roundManager.GetCurrentRoundData();
            
            // if data.action == "read" answer is the whole word only. Find the one that is the whole word
            if (data.Action != GameplayActionType.read)
            {
                var answerData = data.CorrectAnswer;    // list of answer tile datas
                foreach (var tileInTray in _tilesInTray)
                {
                    _correctAnswerList.Add(tileInTray);
                }
            
                // after building our correct list, iterate over data
                while (_correctAnswerList.IndexOf(null) != -1)
                {
                    var nullIndex = _correctAnswerList.IndexOf(null);
                    var answerTileData = answerData[nullIndex];

                    foreach (var draggableTile in draggableTiles)
                    {
                        if (draggableTile.Model.TileValue == answerTileData.Letter)
                        {
                            _correctAnswerList[nullIndex] = draggableTile;
                            break;
                        }
                    }
                }
            }
            else // its the whole word, then
            {
                foreach (var draggableTile in draggableTiles)
                {
                    if (draggableTile.Model.TileValue == data.Word)
                    {
                        _correctAnswerList.Add(draggableTile);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Resets for the next round: destroys tray, discarded and merged tiles and light objects,
        /// and stops the slider coroutine and tray tweens. Killing the tweens runs their OnKill
        /// snaps. The slider callbacks are detached last.
        /// </summary>
        public void ClearElkoninBoxData()
        {
            _isTrayFull = false;
            _emptySlotIndices.Clear();
            _trayTileLocalPositions.Clear();
            _tileClickSoundPlayed.Clear();
            _removeTileAction = null;
            _enableSliderResponse = false;
            
            // stop any running slider tracking
            if (_blendSliderCoroutineHandle != null)
            { 
                _coroutineService.KillCoroutine(_blendSliderCoroutineHandle);
            }
            _blendSliderCoroutineHandle = null;
            
            _correctAnswerList.Clear();
            
            // remove all tiles in tray
            foreach (var tileController in _tilesInTray)
            {
                if (tileController != null)
                {
                    tileController.Destroy();
                }
            }
            _tilesInTray.Clear();
            
            // remove all discarded tiles
            foreach (var discardedTile in _discardedTiles)
            {
                if (discardedTile != null)
                {
                    discardedTile.Destroy();
                }
            }
            _discardedTiles.Clear();
            
            // remove all merged tiles
            foreach (var mergedTile in _mergedTiles)
            {
                if (mergedTile != null)
                {
                    mergedTile.Destroy();
                }
            }
            _mergedTiles.Clear();
            
            // remove all light vfx objects
            foreach (var lightVfx in _lightVfxObjects)
            {
                if (lightVfx)
                {
                    UnityEngine.Object.Destroy(lightVfx);
                }
            }
            _lightVfxObjects.Clear();
            
            KillTrayTweenSequences();
            
            _birdHouseController.SetupSliderDragCallbacks(null, null);
        }

        public void ToggleTrayTileInteractivity(bool active)
        {
            foreach (var tileController in _tilesInTray)
            {
                if (tileController != null)
                {
                    tileController.Model.Interactable = active;
                }
            }
        }

        #region Placment / Removal

        /// <summary>
        /// check if a tile is within the answer box collider rect to start evaluation
        /// </summary>
        /// <param name="tileController"></param>
        /// <returns></returns>
        public bool TileWithinTrayDropZone(ITileController tileController)
        {
            var draggedTileCamera = _worldController.View.WorldCamera;
            var dragTilePosRay = draggedTileCamera.ScreenPointToRay(
                draggedTileCamera.WorldToScreenPoint(tileController.View.TileCenter.position));
            if (CameraVectorUtilities.IsIntersectingBounds(dragTilePosRay, View.Collider.bounds))
            {
                return true;
            }

            return false;
        }

        public bool IsTileInTray(ITileController tileController)
        {
            return _tilesInTray.Contains(tileController);
        }

        /// <summary>
        /// After mode placement the slot centres are recomputed, because a tile's width can differ
        /// from an empty slot's width and so shift every centre, and the tiles are then tweened to
        /// them. Fullness must be settled before CheckFullTrayInteraction reads it.
        /// </summary>
        public void PlaceTile(ITileController tileController, DraggableEventArgs args)
        {
            // based on the mode type, determine placement logic
            var selectedMode = _trayMode;
            switch (selectedMode)
            {
                case ElkoninBoxTrayMode.FreeForm:
                {
                    PlaceTileFreeForm(tileController, args);
                }
                    break;
                
                case ElkoninBoxTrayMode.Locked:
                {
                    PlaceTileLocked(tileController, args);
                }
                    break;
            }
            
            // update the tray spacing visually by changing tile local positions
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);
            // DOTween the tile transforms to their updated positions now
            TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration, 0.5f);
            
            // determine if tray is full or not
            DetermineTrayFullness();
            
            // call submit button toggle here to avoid one off scenarios later
            CheckFullTrayInteraction();

        }

        /// <summary>
        /// Shared by both tray modes: FreeForm calls this same method. The drop slot is the one in
        /// _emptySlotIndices whose world x is nearest the dragged tile. If there are no empty-slot
        /// indices, slot 0 is used.
        /// </summary>
        void PlaceTileLocked(ITileController tileController, DraggableEventArgs args)
        {
            var placementTracker = View.TilePlacementTracker;
            var draggedTransform = tileController.View.RootObject.transform;

            // iterate over locked empty tray slots to see if we're close enough to one to place, track the index 
            int indexToPlaceAt = 0;
            float snapToOffset = 0;
            float lowestDistance = float.MaxValue;
            foreach (var emptySlotIndex in _emptySlotIndices)
            {
                var emptySlotPosition = _trayTileLocalPositions[emptySlotIndex];
                placementTracker.localPosition = new Vector3(emptySlotPosition, 0, 0);

                var distance = Mathf.Abs(draggedTransform.position.x - placementTracker.position.x);
                if (distance < lowestDistance)
                {
                    lowestDistance = distance;
                    indexToPlaceAt = emptySlotIndex;
                    snapToOffset = emptySlotPosition;
                }
            }
            
            // track DragEnd
            switch (_trayMode)
            {
                case ElkoninBoxTrayMode.FreeForm:
                {
                    _learningAnalyticsReporter.DragEnd(
                        args.PointerEventData.position,
                        tileController.Model.AnalyticsTag,
                        tileController.Model.TileValue, 
                        $"answer_box_{indexToPlaceAt}");   
                }
                    break;
                
                case ElkoninBoxTrayMode.Locked:
                {
                    _learningAnalyticsReporter.DragEnd(
                        args.PointerEventData.position, 
                        tileController.Model.AnalyticsTag, 
                        tileController.Model.TileValue, 
                        "answer_box");   
                }
                    break;
            }
            
            // track Answer change
            // if we're dropping on an occupied slot, we're swapping tiles
            var swapped = false;
            ITileController tileToSwap = null;
            var placementIndex = 0;
            // A tile dropped on an occupied slot swaps with it when the tile is already in the
            // tray; otherwise the occupant is removed through RemoveTile, which nulls the slot
            // before the new tile goes in.
            if (_tilesInTray[indexToPlaceAt] != null)
            {
                // if the tile is already within the tray, then get the tile you want to swap it with and perform that swap
                if (IsTileInTray(tileController))
                {
                    tileToSwap = _tilesInTray[indexToPlaceAt];
                    
                    // assign tile in destination index to dragged
                    var dragIndex = _tilesInTray.IndexOf(tileController);
                    // Sets the tracker to the dragged tile's old slot so the swapped tile jumps
                    // there.
                    placementTracker.localPosition = new Vector3(_trayTileLocalPositions[dragIndex], 0, 0);
                    
                    _tilesInTray.RemoveAt(dragIndex);
                    _tilesInTray.Insert(dragIndex, tileToSwap);
                    
                    tileToSwap.JumpToPosition(placementTracker.position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
                    placementIndex = dragIndex;
                    swapped = true;
                    
                    // Turned off here because a swap leaves the tray full, and
                    // CheckFullTrayInteraction, which runs afterwards from PlaceTile, decides the
                    // final submit state.
                    _birdHouseController.ToggleSubmitButtonInteractivity(false);
                }
                else // if its NOT within the tray, discard the occupied tile and place the new one there
                {
                    RemoveTile(_tilesInTray[indexToPlaceAt]);
                }
            }
            else if (IsTileInTray(tileController))
            {
                var dragIndex = _tilesInTray.IndexOf(tileController);
                _tilesInTray.RemoveAt(dragIndex);
                _tilesInTray.Insert(dragIndex, null);
                swapped = true;
            }
            
            // remove the tile AFTER swapping in case the tile being removed is the tile we swap with!
            _tilesInTray.RemoveAt(indexToPlaceAt);
            _tilesInTray.Insert(indexToPlaceAt, tileController);
            
            // do this AFTER removal so the tile being removed can still tell you which index its in so it knows
            // which spot it should fly to.
            if (tileToSwap != null)
            {
                var swapIndex = $"answer_box_{placementIndex}"; 

                _learningAnalyticsReporter.AnswerChange(
                    AnswerChangeEvent.EventType.Swap, 
                    tileToSwap.Model.TileValue, 
                    swapIndex, 
                    swapIndex, 
                    GetTileTrayWord());
            }
            
            // move the tile to the appropriate slot
            draggedTransform.SetParent(View.TileParent);
            placementTracker.localPosition = new Vector3(snapToOffset, 0, 0);
            tileController.JumpToPosition(placementTracker.position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);
            
            // track tile drop
            var placementStringBuilder = _trayMode == ElkoninBoxTrayMode.Locked ? 
                "answer_box" : 
                $"answer_box_{indexToPlaceAt}";
            var action = swapped ? 
                AnswerChangeEvent.EventType.Swap : AnswerChangeEvent.EventType.Add; // if we're swapping then its swap
            
            _learningAnalyticsReporter.AnswerChange(
                action, 
                tileController.Model.TileValue, 
                placementStringBuilder, 
                placementStringBuilder, 
                GetTileTrayWord());
        }
        
        void PlaceTileFreeForm(ITileController tileController, DraggableEventArgs args)
        {
            PlaceTileLocked(tileController, args);
        }
        
        /// <summary>
        /// Places at the first null slot rather than the nearest one; the nearest empty slot is
        /// used only for the DragEnd location. Throws if the tray has no null slot. Unlike
        /// PlaceTile, it does not update the slider or submit state.
        /// </summary>
        public void PlaceWafbTile(ITileController tileController, DraggableEventArgs args)
        {
            var placementTracker = View.TilePlacementTracker;
            var draggedTransform = tileController.View.RootObject.transform;
            
            // since it's locked, find the first "empty" index and assumes that's the one we want to place at.
            // This won't work in a free form list. We need an internal list of empty slots to place into
            // instead of "finding" the first empty spot
            int indexToPlaceAt = _tilesInTray.IndexOf(null);
            // iterate over locked empty tray slots to see if we're close enough to one to place, track the index 
            int indexToTrackPlacement = 0;
            float lowestDistance = float.MaxValue;
            foreach (var emptySlotIndex in _emptySlotIndices)
            {
                var emptySlotPosition = _trayTileLocalPositions[emptySlotIndex];
                placementTracker.localPosition = new Vector3(emptySlotPosition, 0, 0);

                var distance = Mathf.Abs(draggedTransform.position.x - placementTracker.position.x);
                if (distance < lowestDistance)
                {
                    lowestDistance = distance;
                    indexToTrackPlacement = emptySlotIndex;
                }
            }

            
            _tilesInTray.RemoveAt(indexToPlaceAt);
            _tilesInTray.Insert(indexToPlaceAt, tileController);
            
            draggedTransform.SetParent(View.TileParent);
            var snapToOffset = _trayTileLocalPositions[indexToPlaceAt];
            placementTracker.localPosition = new Vector3(snapToOffset, 0, 0);
            tileController.JumpToPosition(placementTracker.position, WordBirdConstants.TileJumpPower, WordBirdConstants.TileJumpDuration);

            var trackedPlacementIndex =
                _trayMode == ElkoninBoxTrayMode.Locked ? "answer_box" : $"answer_box_{indexToTrackPlacement}";
            _learningAnalyticsReporter.DragEnd(args.PointerEventData.position, 
                tileController.Model.AnalyticsTag,
                tileController.Model.TileValue, 
                trackedPlacementIndex);
            
            var answerChangePlacementIndex = _trayMode == ElkoninBoxTrayMode.Locked ? 
                "answer_box" : 
                $"answer_box_{indexToPlaceAt}";
            
            _learningAnalyticsReporter.AnswerChange(
                AnswerChangeEvent.EventType.Add, 
                tileController.Model.TileValue, 
                answerChangePlacementIndex, 
                answerChangePlacementIndex, 
                GetTileTrayWord());
            
            // update the tray spacing visually by changing tile local positions
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);
            // DOTween the tile transforms to their updated positions now
            TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration, 0.5f);
            
            // determine if tray is full or not
            DetermineTrayFullness();
        }

        void DetermineTrayFullness()
        {
            _isTrayFull = true;
            foreach (var tileController in _tilesInTray)
            {
                if (tileController == null)
                {
                    _isTrayFull = false;
                    break;
                }
            }
        }

        /// <summary>
        /// While slider response is on, a full tray enables the responsive slider and read-aloud
        /// prompt, and submit is always off. Otherwise submit is on exactly when the tray is full.
        /// </summary>
        void CheckFullTrayInteraction()
        {
            if (_enableSliderResponse)
            {
                if (_isTrayFull)
                {
                    _birdHouseController.SetSliderInteractivityState(
                        BirdhouseSliderInteractivityState.DraggableWithResponse);
                    _worldController.ToggleReadAloudUi(true);
                }
                else
                {
                    _birdHouseController.SetSliderInteractivityState(
                        BirdhouseSliderInteractivityState.DraggableWithoutResponse);
                    _birdHouseController.ToggleSubmitButtonInteractivity(false);
                }
            }
            else
            {
                _birdHouseController.ToggleSubmitButtonInteractivity(_isTrayFull);
            }
        }

        /// <summary>
        /// Nulls the tile's slot, reports the answer change and invokes the round's remove action.
        /// It then turns the slider response and submit off and marks the tray not full, because a
        /// slot is now empty.
        /// </summary>
        public void RemoveTile(ITileController tileController)
        {
            // here we only remove the tile, track on answer_change remove, remove from our internal list (and
            // any internal consequences), and (eventually after all of that is done) remove tile from the answer box's
            // UI. The tile REMOVAL (not the parenting) is handled elsewhere
            
            // based on the mode type, determine placement logic
            var selectedMode = _trayMode;
            switch (selectedMode)
            {
                case ElkoninBoxTrayMode.FreeForm:
                {
                    RemoveTileFreeForm(tileController);
                }
                    break;
                
                case ElkoninBoxTrayMode.Locked:
                {
                   RemoveTileLocked(tileController);
                }
                    break;
            }
            
            // disable slider interactivity
            _birdHouseController.SetSliderInteractivityState(BirdhouseSliderInteractivityState.DraggableWithoutResponse);
            // disable submit button interactivity 
            _birdHouseController.ToggleSubmitButtonInteractivity(false);
            // and the read / discard prompt if you have it
            if (_enableSliderResponse)
            {
                _worldController.ToggleReadAloudUi(false);
            }
            
            _isTrayFull = false;
            
            // update the tray spacing visually by changing tile local positions
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);
            // DOTween the tile transforms to their updated positions now
            TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration, 0.5f);
        }
        
        /// <summary>
        /// Preset tiles replay an animation and stay in place. Correct player tiles return through
        /// the remove path, reported as Remove, and incorrect ones are discarded. Removal writes
        /// null in place, so the index loop stays valid while it runs. The loop reads tile.View
        /// without a null check, so every slot must be filled.
        /// </summary>
        public void EmptyTray()
        {
            // remove all tiles
            for (int i = 0; i < _tilesInTray.Count; i++)
            {
                var tile = _tilesInTray[i];
                if (_initialTrayTiles.Contains(tile))
                {
                    tile.View.TileAnimator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.WAMoveMid.ToString());
                }
                else
                {
                    if (_correctAnswerList.Contains(tile))
                    {
                        var selectedMode = _trayMode;
                        switch (selectedMode)
                        {
                            case ElkoninBoxTrayMode.FreeForm:
                            {
                                RemoveTileFreeForm(tile, true);
                            }
                                break;
                
                            case ElkoninBoxTrayMode.Locked:
                            {
                                RemoveTileLocked(tile, true);
                            }
                                break;
                        }
                    }
                    else
                    {
                        DiscardTile(tile);
                    }
                    
                }
            }
            _isTrayFull = false;
        }
        
        /// <summary>
        /// Keeps the slot and writes null into it, so tray length and slot indices stay fixed. A
        /// user removal is reported as Replace and an automatic one from EmptyTray as Remove.
        /// Throws if the tile is not in the tray.
        /// </summary>
        void RemoveTileLocked(ITileController tileController, bool isAutoRemove = false)
        {
            var removeIndex = _tilesInTray.IndexOf(tileController);
            _tilesInTray.RemoveAt(removeIndex);
            _tilesInTray.Insert(removeIndex, null);
            
            var eventType = isAutoRemove ? AnswerChangeEvent.EventType.Remove : AnswerChangeEvent.EventType.Replace;
            if (_trayMode == ElkoninBoxTrayMode.FreeForm)
            {
                var answerBoxString = $"answer_box_{removeIndex}";
                _learningAnalyticsReporter.AnswerChange(
                    eventType, 
                    tileController.Model.TileValue, 
                    answerBoxString, answerBoxString, 
                    GetTileTrayWord());
            }
            else if (_trayMode == ElkoninBoxTrayMode.Locked)
            {
                var answerBoxString = "answer_box";
                _learningAnalyticsReporter.AnswerChange(
                    eventType, 
                    tileController.Model.TileValue, 
                    answerBoxString, 
                    answerBoxString, 
                    GetTileTrayWord());
            }
            
            if (_removeTileAction != null)
            {
                _removeTileAction.Invoke(tileController);
            }
        }

        void RemoveTileFreeForm(ITileController tileController, bool isAutoRemove = false)
        {
            RemoveTileLocked(tileController, isAutoRemove);
        }

        /// <summary>
        /// Nulls the slot, reports a Discard, and plays a hop animation chosen by the slot: left
        /// for the first, middle for inner slots and right for the last; tiles larger than size 1
        /// use LargeWA. After one second it hides the tile and resets it to its parent's origin.
        /// The tile stays in _discardedTiles until ClearElkoninBoxData destroys it.
        /// </summary>
        void DiscardTile(ITileController tileController)
        {
            // remove from our list
            var removeIndex = _tilesInTray.IndexOf(tileController);
            _tilesInTray.RemoveAt(removeIndex);
            _tilesInTray.Insert(removeIndex, null);
            
            if (_trayMode == ElkoninBoxTrayMode.FreeForm)
            {
                var answerBoxString = $"answer_box_{removeIndex}";
                _learningAnalyticsReporter.AnswerChange(AnswerChangeEvent.EventType.Discard, 
                    tileController.Model.TileValue, answerBoxString, answerBoxString, GetTileTrayWord());
            }
            else if (_trayMode == ElkoninBoxTrayMode.Locked)
            {
                var answerBoxString = "answer_box";
                _learningAnalyticsReporter.AnswerChange(AnswerChangeEvent.EventType.Discard, 
                    tileController.Model.TileValue, answerBoxString, answerBoxString, GetTileTrayWord());
            }
            
            tileController.View.RootObject.transform.SetParent(View.DiscardedTileParent);
            string animTrigger = "";
            if (tileController.Model.TileSize > 1) 
            { 
                animTrigger = WordBirdAnimationData.WordBirdTileAnimationTriggers.LargeWA.ToString(); 
            }
            else
            {
                if (removeIndex == 0)
                { 
                    animTrigger = WordBirdAnimationData.WordBirdTileAnimationTriggers.HopHatchL.ToString(); 
                } 
                else if (removeIndex < _tilesInTray.Count - 1) 
                { 
                    animTrigger = WordBirdAnimationData.WordBirdTileAnimationTriggers.HopHatchM.ToString(); 
                }
                else
                {
                    animTrigger = WordBirdAnimationData.WordBirdTileAnimationTriggers.HopHatchR.ToString(); 
                }
            }
            tileController.View.TileAnimator.SetTrigger(animTrigger);
            tileController.Model.Interactable = false;
            _discardedTiles.Add(tileController);
            var outroSeq = new List<Func<IPromise>>();
            outroSeq.Add(()=>
            {
                return _waitPromiseService.Run(1f);
            });

            
            outroSeq.Add(() =>
            {
                tileController.View.RootObject.SetActive(false);
                tileController.View.RootObject.transform.localPosition = Vector3.zero;
                return Promise.Resolved();
            });
            PromiseUtilities.Sequence(outroSeq);

        }

        #endregion

        #region UI Outros

        /// <summary>
        /// The steps run one after another: the tray tiles' outros, then the merged tiles' outros,
        /// then the exits of draggable tiles that were neither used nor discarded. The tray and
        /// merge promises are created right away, so their one-second timers start together; the
        /// wrappers only wait on promises that are already running.
        /// </summary>
        public IPromise ClearTilesOutro()
        {
            var draggableTiles = _roundManager.GetCurrentRound().GetDraggableTiles;
            var exitOutroTransforms = _birdHouseController.View.UnusedTileExitOutroParentTransforms();
            var returnPromiseList = new List<Func<IPromise>>();
            var trayRemovalPromiseList = new List<IPromise>();
            var mergeRemovalPromiseList = new List<IPromise>();
            // first, remove all tiles in the tray
            foreach (var tc in _tilesInTray)
            {
                var animator = tc.View.TileAnimator;
                var anim = WordBirdAnimationData.WordBirdTileAnimationTriggers.LargeWA;
                animator.SetTrigger(anim.ToString());
                
                var sequence = new List<Func<IPromise>>();
                
                // some delay
                sequence.Add(() =>
                {
                    return _waitPromiseService.Run(1f);
                });

                sequence.Add(() =>
                {
                    tc.View.RootObject.SetActive(false);
                    return Promise.Resolved();
                });
                
                trayRemovalPromiseList.Add(PromiseUtilities.Sequence(sequence));
            }
            
            // remove all merged tokens
            foreach (var tc in _mergedTiles)
            {
                var animator = tc.View.TileAnimator;
                var anim = WordBirdAnimationData.WordBirdTileAnimationTriggers.LargeWA;
                animator.SetTrigger(anim.ToString());
                
                var sequence = new List<Func<IPromise>>();
                
                // some delay
                sequence.Add(() =>
                {
                    return _waitPromiseService.Run(1f);
                });

                sequence.Add(() =>
                {
                    tc.View.RootObject.SetActive(false);
                    return Promise.Resolved();
                });
                
                mergeRemovalPromiseList.Add(PromiseUtilities.Sequence(sequence));
            }

            foreach (var trayRemovalPromise in trayRemovalPromiseList)
            {
                var promise = trayRemovalPromise;
                returnPromiseList.Add(() =>
                {
                    return promise;
                });
            }

            foreach (var mergeRemovalPromise in mergeRemovalPromiseList)
            {
                var mergePromise = mergeRemovalPromise;
                returnPromiseList.Add(() =>
                {
                    return mergePromise;
                });
            }
            
            // Create a final new action that will gather ALL of the unused tiles (tiles that werent moved into the
            // boxes) and will await that to finish before returning
            returnPromiseList.Add(()=>
            {
                var finalEventSequence = new List<Func<IPromise>>();
                var exitTileSequences = new List<IPromise>();
                var index = 0;
                for (int i = 0; i < draggableTiles.Count; i++)
                {
                    var tc = draggableTiles[i];
                    if (!_discardedTiles.Contains(tc) && !_tilesInTray.Contains(tc))
                    {
                        var currentIndex = index;
                        var currentIteration = i;
                        // Walk direction comes from the draggable's list position (the first two
                        // walk right) and each exit transform is chosen by that position too. The
                        // stagger uses only the count of unused tiles.
                        var currentAnimBool = currentIteration < 2 ?
                            WordBirdAnimationData.WordBirdTileAnimationBools.UnusedExit_WalkRt.ToString() :
                            WordBirdAnimationData.WordBirdTileAnimationBools.UnusedExit_WalkLf.ToString();
                        var seq = DraggableTileExitSequence(currentIndex, currentAnimBool, tc, 
                            exitOutroTransforms[currentIteration]);  
                        exitTileSequences.Add(seq);
                        
                        index++;
                    }
                }

                foreach (var seqPromise in exitTileSequences)
                {
                    var promise = seqPromise;
                    finalEventSequence.Add(() =>
                    {
                        return promise;
                    });
                }
                finalEventSequence.Add(Promise.Resolved);

                return PromiseUtilities.Sequence(finalEventSequence);
            });
            
            return PromiseUtilities.Sequence(returnPromiseList);
        }
        
        IPromise DraggableTileExitSequence(
            int interval, 
            string animBool, 
            ITileController tc, 
            Transform target)
        {
            var animator = tc.View.TileAnimator;
            var rootObject = tc.View.RootObject;
            
            var sequence = new List<Func<IPromise>>();
            
            // some delay
            sequence.Add(() =>
            {
                // Staggers the exits by 1.5 seconds for each earlier unused tile.
                return _waitPromiseService.Run(1.5f * interval);
            });
            
            sequence.Add(() =>
            {
                animator.CrossFade("Idle", _traySpacingFactor);
                animator.SetBool(animBool, true);
                return _waitPromiseService.Run(0.5f);
            });

            // tween from parent transform to target (and also rotate to to be sitting slightly forward) while the
            // walk anim is happening
            sequence.Add(()=>
            {
                var tileMovePromise = new Promise();
                rootObject.transform.DOMove(target.position, 1f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    tileMovePromise.Resolve();
                });

                return tileMovePromise;
            });

            // after the tween is finished, set the bool walk to false and play the hatch into hatch.
            // current version of the art for walk doesn't have a return to default, but once they do, just go there instead
            // of crossfading to it
            sequence.Add(() =>
            {
                animator.SetBool(animBool, false);
                animator.CrossFade(WordBirdAnimationData.WordBirdTileAnimationStates.Tile_UnusedHopIntoHatch.ToString(), 
                    _traySpacingFactor);
                return _waitPromiseService.Run(1f);
            });
            
            sequence.Add(() =>
            {
                rootObject.SetActive(false);
                return Promise.Resolved();
            });

            return PromiseUtilities.Sequence(sequence);
        }

        #endregion
        
        #region Setters & Getters

        public void OnTileDragOverTray(ITileController tileController, DraggableEventArgs args)
        {
        }

        public List<ITileController> GetAllTilesInTray()
        {
            return _tilesInTray;
        }
        
        public List<ITileController> GetCorrectAnswerTiles()
        {
            return _correctAnswerList;
        }

        public Vector3 GetTrayPositionForIndex(int index)
        {
            var positioner = View.TilePlacementTracker;
            positioner.localPosition = new Vector3(_trayTileLocalPositions[index], 0, 0);
            return positioner.position;
        }

        public string[] GetTileTrayWord()
        {
            var word = new List<string>();
            foreach (var tile in _tilesInTray)
            {
                if (tile != null)
                {
                    word.Add(tile.Model.TileValue);
                }
                else
                {
                    word.Add("");
                }
            }
            return word.ToArray();
        }

        public void ToggleSliderTrayResponse(bool active)
        {
            _enableSliderResponse = active;
        }

        public bool IsTrayFull()
        {
            return _isTrayFull;
        }

        #endregion
        
        #region Tray Position Calculators
        
        void SetupInitialTray()
        {
            // based on the mode type, determine placement logic
            var selectedMode = _trayMode;
            switch (selectedMode)
            {
                case ElkoninBoxTrayMode.FreeForm:
                {
                    SetupFreeFormTray();
                }
                    break;
                
                case ElkoninBoxTrayMode.Locked:
                {
                    SetupLockedTray();
                }
                    break;
            }
        }
        
        /// <summary>
        /// Records which slots start empty, places the preset tiles on their centres, and creates a
        /// hidden light object for each empty slot. _lightVfxObjects gets a null for each filled
        /// slot so it stays index-aligned with the tray, which ToggleTrayLightVfx and
        /// TweenTilesToTrayPositions rely on.
        /// </summary>
        void SetupLockedTray()
        {
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);
            
            var lightVfxPlacementTracker = View.LightVfxPlacementTracker;
            var count = _tilesInTray.Count;
            for (int i = 0; i < count; i++)
            {
                if (_tilesInTray[i] == null)
                {
                    _emptySlotIndices.Add(i);
                }
            }
            
            for (int i = 0; i < count; i++)
            {
                var tile = _tilesInTray[i];
                if (tile != null)
                {
                    var position = _trayTileLocalPositions[i]; 
                    var originalPos = tile.View.RootObject.transform.localPosition;
                    tile.View.RootObject.transform.localPosition = new Vector3(position, originalPos.y, originalPos.z);
                                        
                    // still need to handle the light vfx but nothing to do here
                    _lightVfxObjects.Add(null);
                }
                else
                {
                    var lightTransform = UnityEngine.Object.Instantiate(View.LightVfxPrefab, View.LightVfxParent);
                    lightVfxPlacementTracker.localPosition = 
                        new Vector3(_trayTileLocalPositions[i], 0, 0);
                    lightTransform.transform.position = lightVfxPlacementTracker.position;
                    lightTransform.SetActive(false);
                    
                    _lightVfxObjects.Add(lightTransform);
                }
            }
            
            _tileClickSoundPlayed.Clear();
            for (int i = 0; i < count; i++)
            {
                _tileClickSoundPlayed.Add(false);
            }
        }
        
        void SetupFreeFormTray()
        {
            SetupLockedTray();
        }
        
        public float GetTraySpacing => _traySpacingToUse;

        /// <summary>
        /// Iterate over tray tiles to set the calculated spacing for each depending on their size.
        /// We convert our total width minus the first and last, our spacing to use and then divide it evenly
        /// amongst our local positions such that we can always pass in our width - first/last + spacing and find the
        /// perfect spacing to use, even for expanding or shrinking trays.
        /// </summary>
        /// <param name="spacing"></param>
        public List<float> CalculateTileTrayXPositions(float spacing)
        {
            var returnList = new List<float>();
            var tileX = 0f;
            for (int i = 0; i < _tilesInTray.Count; i++)
            {
                if (i == 0)
                {
                    returnList.Add(tileX);
                }
                else
                {
                    var lastTile = _tilesInTray[i - 1];
                    var lastExtent = lastTile != null ? lastTile.View.Collider.size.x / 2 : _emptySlotSize / 2;
                    tileX += lastExtent;
                    tileX += spacing;
                    var thisTile = _tilesInTray[i];
                    var thisExtent = thisTile != null ? thisTile.View.Collider.size.x / 2 : _emptySlotSize / 2;
                    tileX += thisExtent;
                    
                    returnList.Add(tileX);
                }
            }

            var firstTile = _tilesInTray[0];
            var firstExtent = firstTile != null ? firstTile.View.Collider.size.x / 2 : _emptySlotSize / 2;
            var lastTileIndex = _tilesInTray.Count - 1;
            var endTile = _tilesInTray[lastTileIndex];
            var endExtent = endTile != null ? endTile.View.Collider.size.x / 2 : _emptySlotSize / 2;
            // Since the first centre is at 0 and the last at tileX, this turns the span between
            // centres into edge-to-edge width minus the first extent twice, which centres the row
            // even when the end tiles differ in size.
            if (firstExtent < endExtent)
            {
                tileX += Mathf.Abs(firstExtent - endExtent);
            }
            else if (firstExtent > endExtent)
            {
                tileX -= Mathf.Abs(firstExtent - endExtent);
            }
            
            // adjust by half of the total distance
            for (int i = 0; i < returnList.Count; i++)
            {
                returnList[i] -= tileX / 2;
            }
            return returnList;
        }
        
        void KillTrayTweenSequences()
        {
            foreach (var sequence in _trayUpdateSequence)
            {
                sequence.Kill();
            }
            _trayUpdateSequence.Clear();
        }

        /// <summary>
        /// Every earlier tween is killed first, and each kill snaps its object to its own target,
        /// so a tile never keeps an old tween's destination. The OnKill snap also means that
        /// killing a tween part-way leaves the object at its end point. The light loop indexes
        /// _trayTileLocalPositions by light index, so both lists must have the same length.
        /// </summary>
        public void TweenTilesToTrayPositions(float duration, float delay = 0)
        {
            KillTrayTweenSequences();
            var placementTracker = View.TilePlacementTracker;
            var lightPlacementTracker = View.LightVfxPlacementTracker;
            for (int i = 0; i < _tilesInTray.Count; i++)
            {
                var tile = _tilesInTray[i];
                if (tile != null)
                {
                    var xPos = _trayTileLocalPositions[i];
                    placementTracker.localPosition = new Vector3(xPos, 0, 0);
                    var newTrayPos = placementTracker.position;
                    var trans = tile.View.RootObject.transform;
                    var seq = DOTween.Sequence();
                    seq.SetDelay(delay);
                    seq.Append(trans.DOMove(newTrayPos, duration));
                    seq.OnKill(() =>
                    {
                        trans.position = newTrayPos;
                    });
                    // Rewind before Play restarts the sequence from its start together with its
                    // delay.
                    seq.Rewind();
                    seq.Play();
                    _trayUpdateSequence.Add(seq);
                }
            }

            for (int i = 0; i < _lightVfxObjects.Count; i++)
            {
                var lightObject = _lightVfxObjects[i];
                if (lightObject != null)
                {
                    var xPos = _trayTileLocalPositions[i];
                    lightPlacementTracker.localPosition = new Vector3(xPos, 0, 0);
                    var newLightPos = lightPlacementTracker.position;
                    var trans = lightObject.transform;
                    var seq = DOTween.Sequence();
                    seq.SetDelay(delay);
                    seq.Append(trans.DOMove(newLightPos, duration));
                    seq.OnKill(() =>
                    {
                        trans.position = newLightPos;
                    });
                    seq.Rewind();
                    seq.Play();
                    
                    _trayUpdateSequence.Add(seq);
                }
            }
        }
        
        #endregion
        
        #region Slider Callbacks
        
        /// <summary>
        /// Full-tray slider follow. Each tile but the last is pinned to its slot while the slider
        /// is left of it, tracks the slider within one spacing past it, and is pushed out by
        /// CalculateSliderTrayOffset beyond that. The last tile is never moved here. The click
        /// sound plays once per tile each time the slider crosses past it, and is re-armed when the
        /// slider goes back left of that tile.
        /// </summary>
        void OnSliderDrag(float posX)
        {
            // don't process until the slider script tells us to
            if (!_enableSliderResponse)
            {
                return;
            }
            
            // kill slider drag sequences that are possibly running when we interrupt
            KillTrayTweenSequences();
            
            // follow drag logic if our tray is full
            if (_isTrayFull)
            {
                // tile placement puppet (the child is the one that moves, the parent is the local placement tracker)
                var placer = View.TilePlacementTracker;
                // iterate over our tray index. we do 1 less now that we are using our end index instead of our final 
                // placement in the tray
                for (int i = _tilesInTray.Count - 1, index = 0; index < i; index++)
                {
                    // get the last iteration's end and that tile's position
                    var lastIndex = index;
                    var lastRoot = _tilesInTray[lastIndex].View.RootObject.transform;
                    var lastRootPos = lastRoot.position;
                    
                    // move our placement puppet to the it and get its position
                    var trayPos = _trayTileLocalPositions[lastIndex];
                    placer.localPosition = new Vector3(trayPos, 0, 0);
                    var placerPositionX = placer.position.x;
                    
                    // if the slider is to the left of the current tile, follow the tiles local pos in order to 
                    // keep it locked in the tray at its defined position. set no sound play and exit
                    if (posX < placerPositionX)
                    {
                        lastRoot.position = new Vector3(placerPositionX, lastRootPos.y, lastRootPos.z);
                        // Re-arms the click so it plays again the next time the slider passes this
                        // tile.
                        _tileClickSoundPlayed[index] = false;
                    }
                    // check if the x position is less than our offset? if so move it to the snap pos of the tile.
                    // set no sound play and exit
                    else if ((posX - placerPositionX) < _traySpacingToUse)
                    {
                        lastRoot.position = new Vector3(posX, lastRootPos.y, lastRootPos.z);
                    }
                    else // if its to the right, follow the tile based on the sliders position. set the sound
                         // to happen on multiples of pixel widths of a tile for x iterations
                    {
                        if (!_tileClickSoundPlayed[index])
                        {
                            // Stopping first restarts the click from the beginning rather than
                            // letting a second copy overlap it.
                            _audioManager.Stop(SoundEffects.TileJoinClick, "");
                            _audioManager.Play(SoundEffects.TileJoinClick, "");
                            _tileClickSoundPlayed[index] = true;
                        }

                        lastRoot.position = new Vector3(
                            CalculateSliderTrayOffset(lastIndex, posX),
                            lastRootPos.y, lastRootPos.z);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the world x a full-tray tile at index should take while the slider is past it.
        /// First it finds offsetIndex, the first slot i (from 1) whose window runs from the gap
        /// just behind tile i to one spacing past tile i's centre and holds posX; if none does, the
        /// last slot is used. The result is the tile's own snap x plus one spacing per slot between
        /// index and offsetIndex, so tiles spread apart as the slider passes more slots. Every slot
        /// must hold a tile, since collider sizes are read for i and i - 1.
        /// </summary>
        float CalculateSliderTrayOffset(int index, float posX)
        {
            var sliderOffsetX = 0f;
            
            var placer = View.TilePlacementTracker;
            var offsetIndex = -1;
            
            // traytilelocalpositions is the desired position based on width accounting for total board size and spacing
            // "close to" / overlapping logic
            for (int i = 1; i < _trayTileLocalPositions.Count; i++)
            {
                placer.localPosition = new Vector3(
                    _trayTileLocalPositions[i] - _tilesInTray[i].View.Collider.size.x / 2 -
                    _tilesInTray[i - 1].View.Collider.size.x / 2 
                    - _traySpacingToUse, 0, 0);
                var behindX = placer.position.x;
            
                placer.localPosition = new Vector3(_trayTileLocalPositions[i] + _traySpacingToUse, 0, 0);
                var inFrontX = placer.position.x;
                
                if (posX > behindX && posX < inFrontX)
                {
                    offsetIndex = i;
                    break;
                }
            }

            // if the offset hasn't been set, it will be the last tile, get intended target pos and position tracker
            if (offsetIndex < 0)
            {
                offsetIndex = _trayTileLocalPositions.Count - 1;
            }

            // find the target position of the tile that we are currently offsetting by
            placer.localPosition = new Vector3(_trayTileLocalPositions[index], 0, 0);
            var iPosX = placer.position.x;
            
            placer.localPosition = new Vector3(_trayTileLocalPositions[offsetIndex], 0, 0);
            var oPosX = placer.position.x;

            // while we're here, lets also grab the behind position of the last index
            var endIndex = _trayTileLocalPositions.Count - 1;
            placer.localPosition = new Vector3(
                _trayTileLocalPositions[endIndex] - _tilesInTray[endIndex].View.Collider.size.x / 2, 
                0, 
                0);
            var endBehindX = placer.position.x;
            
            // snap if we're outside the range between the offset tile and the end, offset by the difference to get
            // to the next tile snap point AND the number of indices we're off
            if (posX < oPosX || posX > endBehindX)
            {
                sliderOffsetX = iPosX + _traySpacingToUse * (offsetIndex - index);
            }
            else
            {
                // drag a portion of the distance based on the offset from spacing and the x value from the oPosX
                sliderOffsetX = iPosX + _traySpacingToUse * (offsetIndex - index) + (posX - oPosX);
            }
            
            return sliderOffsetX;
        }

        void OnSliderDragEnd()
        {
            // don't process until the slider script tells us to or tray isn't full
            if (!_enableSliderResponse)
            {
                return;
            }
            
            if (_isTrayFull)
            {
                TweenTilesToTrayPositions(WordBirdConstants.TileRepositionDuration);
            }
        }

        #endregion

        #region Tile Combine / Split

        /// <summary>
        /// Hides every tray tile under the discard parent and spawns one word tile. For read the
        /// word tile replaces the tray contents and takes its value and sound from the first
        /// correct answer, and the old tiles are kept for clean-up. For other actions the old tiles
        /// stay in _tilesInTray and the word tile goes to _mergedTiles. The tray must hold no null,
        /// since each tile is dereferenced.
        /// </summary>
        public IPromise CreateMergedTile()
        {
            var data = _roundManager.GetCurrentRoundData();
            // first iterate over current tiles in tray and freeze them off in a list
            foreach (var tile in _tilesInTray)
            {
                tile.View.RootObject.transform.SetParent(View.DiscardedTileParent);
                tile.View.RootObject.transform.localPosition = Vector3.zero;
                tile.View.RootObject.SetActive(false);
                
                if (data.Action == GameplayActionType.read)
                {
                    _discardedTiles.Add(tile);
                }
            }
            
            // setup second word tile prefab, trayPlacementTracker, jumpToOnBonce,
            var model = new WordBirdTileModel();
            _blendedTileController =
                _tileFactory.Create(Vector3.zero, (int)data.BlendedWordSize, model, View.MergeTileParent, 
                    true, _roundManager.CurrentRoundTileMaterialName);
            _blendedTileController.View.Text.text = data.Word;
            
            if (data.TileFontSize > 0)
            {
                _blendedTileController.View.Text.fontSize = data.TileFontSize;
            }
            
            // if its a read, the individual tiles ARE the blend. Set this tile to the tile this is replacing then.
            // otherwise, add this new tile to the list
            if (data.Action == GameplayActionType.read)
            {
                var firstCorrectAnswerTile = _correctAnswerList[0];
                _blendedTileController.Setup(
                    firstCorrectAnswerTile.Model.TileValue, 
                    firstCorrectAnswerTile.Model.SoundId,
                    firstCorrectAnswerTile.Model.Index, false, firstCorrectAnswerTile.Model.AnalyticsTag);
                
                _tilesInTray.Clear();
                _tilesInTray.Add(_blendedTileController);
            }
            else
            {
                _mergedTiles.Add(_blendedTileController);
            }
            
            // vfx must play on a parent the tile isn't on, we have an actual box that is invisible for such a reason,
            // call it to play
            _birdHouseController.PlayTileMorphVfx();
            
            // play the sfx
            return _audioManager.Play(SoundEffects.Poof, "");
        }

        public ITileController GetMergedTile(int index = 0, bool removeFromList = false)
        {
            if (_mergedTiles.Count > 0 && index >= 0 && index < _mergedTiles.Count)
            {
                var tile = _mergedTiles[index];
                if (removeFromList)
                {
                    _mergedTiles.Remove(tile);
                }

                return tile;
            }

            return null;
        }
        
        /// <summary>
        /// Only the cafb game mode will use this function, find the tray tile that you want based on the index
        ///  Remove it and it's index from the list if the parameter is true as well
        /// </summary>
        /// <returns></returns>
        public ITileController GetTrayTileForCafb(int index = 0, bool removeFromList = true)
        {
            if (_tilesInTray.Count > 0 && index >= 0 && index < _tilesInTray.Count)
            {
                var tile = _tilesInTray[index];
                if (removeFromList)
                {
                    _tilesInTray.Remove(tile);
                    _tilesInTray.Insert(index, null);
                }

                return tile;
            }
            
            return null;
        }
        
        /// <summary>
        /// Hides the current tray tiles, then rebuilds the tray from the round's correct-answer
        /// data with one fresh tile per entry and resets the click flags to match. Their positions
        /// are set at once, without tweening.
        /// </summary>
        public IPromise SplitWordTile()
        {
            foreach (var tc in _tilesInTray)
            {
                tc.View.RootObject.transform.SetParent(View.DiscardedTileParent);
                tc.View.RootObject.transform.localPosition = Vector3.zero;
                tc.Model.Interactable = false;
                _discardedTiles.Add(tc);
                
                var sequence = new List<Func<IPromise>>();
                
                // some delay
                sequence.Add(() =>
                {
                    return _waitPromiseService.Run(1f);
                });

                sequence.Add(() =>
                {
                    tc.View.RootObject.SetActive(false);
                    return Promise.Resolved();
                });
                
                PromiseUtilities.Sequence(sequence);
            }
            
            _tileClickSoundPlayed.Clear();
            _tilesInTray.Clear();
            
            // setup new tiles 
            var correctData = _roundManager.GetCurrentRoundData().CorrectAnswer;
            foreach (var data in correctData)
            {
                var model = new WordBirdTileModel();
                var tc = _tileFactory.Create(Vector3.zero, (int)data.Size, model, View.TileParent, 
                    true, _roundManager.CurrentRoundTileMaterialName);
                tc.Setup(data.Letter, data.Phoneme, _tilesInTray.Count, false, string.Format(WordBirdConstants.WordBirdLearningAnalyticsTags.TraySlotX, _tilesInTray.Count));
                model.HasElongatedPhoneme = data.HasElongatedPhoneme;
                tc.View.Text.text = data.Letter;
                
                _tilesInTray.Add(tc);
                _tileClickSoundPlayed.Add(false);
            }
            
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);

            var placer = View.TilePlacementTracker;
            for (int i = 0; i < _trayTileLocalPositions.Count; i++)
            {
                placer.localPosition = new Vector3(_trayTileLocalPositions[i], 0, 0);
                _tilesInTray[i].View.RootObject.transform.position = placer.position;
            }
            
            // play sfx
            return _audioManager.Play(SoundEffects.TilesSeparate, "");
        }

        public void ToggleTrayLightVfx(int index, bool active)
        {
            if (_lightVfxObjects[index] != null)
            {
                _lightVfxObjects[index].SetActive(active);
            }
        }
        #endregion
        
        #region Blending, Phoneme, Elongated Sequences
        
        public IPromise PlayBlendingSequence(WordBlendingRule rule)
        {
            switch (rule.WordBlendingStyle)
            {
                case WordBlendingStyle.PhonemeReading:
                {
                    return PlayPhonemeReadingBlendingSequence(rule);
                }
                case WordBlendingStyle.PartialBlending:
                {
                    return GetPartialBlendingSequence(rule);
                }
                case WordBlendingStyle.Elongated:
                {
                    return PlayElongatedOnlyBlendingSequence(rule);
                }
                default:
                    return Promise.Resolved();
            }
        }

        /// <summary>
        /// The target is the near edge of the first tile in local space, so the tray must not be
        /// empty and slot 0 must be filled.
        /// </summary>
        public IPromise RewindSliderForBlendingSequence()
        {
            // rewind slider
            var rewindPromise = new Promise();
            var sliderTransform = _birdHouseController.View.SliderAnimator.transform;
            var originalSliderPos = sliderTransform.position;
            
            // only going to work for full word blend
            var checkX = _tilesInTray[0].View.RootObject.transform.localPosition.x - 
                         _tilesInTray[0].View.Collider.size.x / 2;
            
            var placementTracker = View.TilePlacementTracker;

            placementTracker.localPosition = new Vector3(checkX, 0, 0);
            var intendedTransform = placementTracker.position;
            var xPos = intendedTransform.x;
            
            sliderTransform.DOMove(new Vector3(xPos, originalSliderPos.y, originalSliderPos.z), 0.5f).OnComplete(() =>
            {
                rewindPromise.Resolve();
            });
            
            return rewindPromise;
        }
        
        /// <summary>
        /// Queues each tile's phoneme audio and animation for the tiles before SliderEndIndex, one
        /// after another, and sums their clip lengths. With the slider on, the slider is tweened
        /// over that total time to the far edge of the SliderEndIndex tile, while tiles are tracked
        /// between the previous tile and that tile. SliderEndIndex must be at least 1 and less than
        /// the tray count.
        /// </summary>
        IPromise PlayPhonemeReadingBlendingSequence(WordBlendingRule rule)
        {
            _enableSliderResponse = false;
            var sliderTransform = _birdHouseController.View.SliderAnimator.transform;
            
            // iterate over each tile up to but NOT including the slider index, start the animation, play pronunciation.
            // after those are done, bring slider place tile to correct placement tracker and play to 
            // it's correct position
            var sequences = new List<Func<IPromise>>();
            var duration = 0f;
            for (int i = 0, count = rule.SliderEndIndex; i < count; i++)
            {
                var tile = _tilesInTray[i];
                var tileModel = (IWordBirdTileModel)tile.Model;
                var isElongated = tileModel.HasElongatedPhoneme;
                var key = isElongated ? PhonemeSoundKeys.Elongated : PhonemeSoundKeys.Normal;
                var id = tileModel.SoundId;

                duration += _audioManager.GetSoundClipDuration(key, id);
                
                sequences.Add(() =>
                {
                    var animName = id.Replace("/", "");
                    tile.PlayPhonemeAnimation(animName);
                    return _audioManager.Play(key, id);
                });
            }

            if (rule.UseSlider)
            {
                var finalTileIndex = rule.SliderEndIndex;
                var placer = View.TilePlacementTracker;
            
                // find position in behind / ahead that the slider will then play its DoTween to when we are ready
                var sliderBehindX = 
                    _tilesInTray[finalTileIndex - 1].View.RootObject.transform.position.x;
                var sliderAheadX =
                    _tilesInTray[finalTileIndex].View.RootObject.transform.position.x;
            
                // place the next tile and get the offset from the root object. This is because we HAVE to parent 
                // our tile in localspace instead of world space due to limited examples on how to work in both (we 
                // already get world position for the tiles we want to move to)
                var clampX = 
                    _tilesInTray[finalTileIndex].View.RootObject.transform.localPosition.x + 
                    _tilesInTray[finalTileIndex].View.Collider.size.x / 2;
                placer.localPosition = new Vector3(clampX, 0, 0);

                var sliderOriginalPos = sliderTransform.position;
                sliderTransform.DOMove(
                    new Vector3(placer.position.x, sliderOriginalPos.y, sliderOriginalPos.z), 
                    duration, false);
                
                // trigger a coroutine that will track the slider Ts position and set the value we want to match
                _blendSliderCoroutineHandle = _coroutineService.Run(
                    TrackSliderXPosition(duration, sliderBehindX, sliderAheadX));
            }
            
            return PromiseUtilities.Sequence(sequences);
        }
        
        /// <summary>
        /// The first step starts a staggered animation for each tile before sliderIndex, with tile
        /// i waiting i times the duration divided by sliderIndex, and plays the partial-blend clip
        /// alongside them. The added phonemes that follow play as separate clips. sliderIndex must
        /// be at least 2 when the slider is used, since val - 1 is indexed.
        /// </summary>
        IPromise GetPartialBlendingSequence(WordBlendingRule rule)
        {
            _enableSliderResponse = false;
            
            var data = _roundManager.GetCurrentRoundData();
            var combinedWord = data.Word;
            
            var sliderTransform = _birdHouseController.View.SliderAnimator.transform;

            var duration = _audioManager.GetSoundClipDuration(
                WordSoundKeys.PartiallyBlended, combinedWord);
            var sliderIndex = rule.SliderEndIndex;
            var addedPhonemeCount = rule.PartialBlendingAddedPhonemeCount;
            var sequences = new List<Func<IPromise>>();

            // if we have added phonemes which we know is remaining after the slider, first iterate over only
            // the completed blend tiles list, playing their anims in phoneme intervals, but ALSO playing the 
            // full sound clip first as that always accompanies a partial blend (and one visual playthrough)
            sequences.Add(() =>
            {
                for (int i = 0; i < sliderIndex; i++)
                {
                    var tile = _tilesInTray[i];
                    var tileSequence = new List<Func<IPromise>>();
                    var tileModel = (IWordBirdTileModel)tile.Model;
                    var soundId = tileModel.SoundId;
                    
                    var index = i;
                    tileSequence.Add(() =>
                    {
                        // With a 1.2 second clip and sliderIndex 3, the tiles start at 0, 0.4 and
                        // 0.8 seconds.
                        return _waitPromiseService.Run((index * duration) / sliderIndex);
                    });
                
                    tileSequence.Add(() =>
                    {
                        var animName = soundId.Replace("/", "");
                        tile.PlayPhonemeAnimation(animName);
                        return Promise.Resolved();
                    });
                
                    PromiseUtilities.Sequence(tileSequence);
                }
                
                return _audioManager.Play(WordSoundKeys.PartiallyBlended, combinedWord);
            });
            
            // remaining phonemes that will get played and animated as their own clips timed with animations based
            // on the remaining phonemes list
            if (addedPhonemeCount > 0)
            {
                for (int i = sliderIndex; i < (sliderIndex + addedPhonemeCount); i++)
                {
                    var tile = _tilesInTray[i];
                    var tileModel = (IWordBirdTileModel)tile.Model;
                    var isElongated = tileModel.HasElongatedPhoneme;
                    var key = isElongated ? PhonemeSoundKeys.Elongated : PhonemeSoundKeys.Normal;
                    var soundId = tileModel.SoundId;
                    sequences.Add(() =>
                    {
                        var animName = soundId.Replace("/", "");
                        tile.PlayPhonemeAnimation(animName);
                        return _audioManager.Play(key, soundId);
                    });
                }
            }

            if (rule.UseSlider)
            {
                var placer = View.TilePlacementTracker;
            
                var val = sliderIndex - 1;
                var sliderBehindX = 
                    _tilesInTray[val - 1].View.RootObject.transform.position.x;
                var sliderAheadX =
                    _tilesInTray[val].View.RootObject.transform.position.x;
            
                //  place the next tile and get the offset from the root object
                var clampX = 
                    _tilesInTray[val].View.RootObject.transform.localPosition.x + 
                    _tilesInTray[val].View.Collider.size.x / 2;
                placer.localPosition = new Vector3(clampX, 0, 0);
            
                var sliderOffsetPos = sliderTransform.position;
                sliderTransform.DOMove(new Vector3(placer.position.x, sliderOffsetPos.y, 
                    sliderOffsetPos.z), duration, false);
            
                _blendSliderCoroutineHandle = _coroutineService.Run(
                    TrackSliderXPosition(duration, sliderBehindX, sliderAheadX));
            }

            return PromiseUtilities.Sequence(sequences);
        }

        /// <summary>
        /// Spreads the tile animations evenly across the elongated word clip and moves the slider
        /// to the last tile's far edge over the same time. The tray needs at least two tiles for
        /// the slider path.
        /// </summary>
        IPromise PlayElongatedOnlyBlendingSequence(WordBlendingRule rule)
        {
            _enableSliderResponse = false;
            var data = _roundManager.GetCurrentRoundData();
            var useSlider = rule.UseSlider;
            var sliderTransform = _birdHouseController.View.SliderAnimator.transform;
            var originalSliderPos = sliderTransform.position;
            
            var endIndex = _tilesInTray.Count;
            var key = WordSoundKeys.Elongated;
            var combinedWord = data.Word;

            var duration = _audioManager.GetSoundClipDuration(key, combinedWord);

            // quite simple, we play the sound clip and phonemes with spacing between and move the slider
            // because that'll be the rule that validates on the end!
            var sequences = new List<Func<IPromise>>();
            sequences.Add(() =>
            {
                for (int i = 0; i < endIndex; i++)
                {
                    var tile = _tilesInTray[i];
                    var tileSequence = new List<Func<IPromise>>();
                    var tileModel = (IWordBirdTileModel)tile.Model;
                    var soundId = tileModel.SoundId;
                    
                    var index = i;
                    tileSequence.Add(() =>
                    {
                        return _waitPromiseService.Run((index * duration) / endIndex);
                    });
                
                    tileSequence.Add(() =>
                    {
                        var animName = soundId.Replace("/", "");
                        tile.PlayPhonemeAnimation(animName);
                        return Promise.Resolved();
                    });
                
                    PromiseUtilities.Sequence(tileSequence);
                }
                return _audioManager.Play(key, combinedWord);
            });
            
            // assuming we're handling slider for this blend style
            if (useSlider)
            {
                var placer = View.TilePlacementTracker;
            
                var val = _tilesInTray.Count - 1;
                var sliderBehindX = 
                    _tilesInTray[val - 1].View.RootObject.transform.position.x;
                var sliderAheadX =
                    _tilesInTray[val].View.RootObject.transform.position.x;
            
                //  place the next tile and get the offset from the root object
                // because these HAVE to be parented in world space due to limitations again
                var clampX = 
                    _tilesInTray[val].View.RootObject.transform.localPosition.x + 
                    _tilesInTray[val].View.Collider.size.x / 2;
                placer.localPosition = new Vector3(clampX, 0, 0);

                sliderTransform.DOMove(
                    new Vector3(placer.position.x, originalSliderPos.y, originalSliderPos.z), 
                    duration, false).SetEase(Ease.OutCirc);
                _blendSliderCoroutineHandle = _coroutineService.Run(
                    TrackSliderXPosition(duration, sliderBehindX, sliderAheadX));
            }
            
            return PromiseUtilities.Sequence(sequences);
        }

        /// <summary>
        /// Drives OnSliderDrag from the slider's own x for duration seconds while it is tweened.
        /// Slider response is on only while x lies within [minX, maxX]. The coroutine never
        /// restores _enableSliderResponse when it ends, so the flag keeps whatever value the last
        /// frame left.
        /// </summary>
        IEnumerator<float> TrackSliderXPosition(float duration, float minX, float maxX)
        {
            var timer = 0f;
            
            while (timer < duration)
            {
                var sliderXPos = _birdHouseController.View.SliderAnimator.transform.position.x;
                // Outside the window the next OnSliderDrag returns early, so tiles outside the
                // blend span stay still.
                _enableSliderResponse = !(sliderXPos < minX || sliderXPos > maxX);
                
                OnSliderDrag(sliderXPos);
                
                timer += Time.deltaTime;
                yield return 0;
            }
        }

        /// <summary>
        /// Can be used by minigames to track slider position during an audio clip that has batched phonemes / etc that
        /// would disrupt the base elongated slide position update
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        public void TrackSliderPosition(float duration, int startIndex, int endIndex)
        {
            var minX = _tilesInTray[startIndex].View.RootObject.transform.position.x;
            var maxX = _tilesInTray[endIndex].View.RootObject.transform.position.x;

            _blendSliderCoroutineHandle = _coroutineService.Run(
                TrackSliderXPosition(duration, minX, maxX));
        }

        #endregion
    }
}
