/*
 * Drives an Elkonin-box round in the phonics assessment tool. It builds shuffled draggable letter
 * tiles and a tray of prefilled and empty slots, lays the slots out centred on the tray, and moves
 * tiles between their home parents, the tray and a discard area as the player places them. A
 * horizontal slider sweeps across a full tray and pushes the tiles apart, and releasing it near
 * its right end arms the submit button. Blending sequences chain phoneme or word audio with tile
 * animations through promises, while a tween moves the slider and a coroutine follows it every
 * frame. Call Initialize once, then SetupElkoninBoxRound for each round, with ClearElkoninBoxData
 * between rounds because the tile and empty-slot lists grow by appending and are only emptied
 * there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class ElkoninBoxController : Controller<IElkoninBoxView>, IElkoninBoxController
    {
        [Inject] protected ITileFactory _tileFactory;
        [Inject] private IInjector _injector;

        [Inject] private IDraggableFactory _draggableFactory;
        [Inject] private IClickableFactory _clickableFactory;
        [Inject] private IGameCoroutineService _coroutineService;
        [Inject] private IWaitPromiseService _waitPromiseService;

        /// <summary>
        /// Set for each round by SetupElkoninBoxRound. Its Word, RoundType and CorrectAnswer drive
        /// the answer building and the word-level blending audio.
        /// </summary>
        private PhonicsAssessmentToolRoundData _roundData;
        private IPhonicsAssessmentTool _phonicsAssessmentTool;

        /// <summary>
        /// Created in Initialize on the view's slider and submit objects. Their events go to
        /// OnSliderDragged and OnSubmitButtonClicked.
        /// </summary>
        private IDraggableController _sliderDraggable;
        private IClickableController _submitClickable;

        /// <summary>
        /// Gap between neighbouring tray slots in tray-local units, a quarter of the prefab
        /// collider width. It is also how far a tile follows the slider before it gets pushed.
        /// </summary>
        private float _traySpacingToUse;
        /// <summary>
        /// Width used for an empty slot when laying out the tray.
        /// </summary>
        private float _emptySlotSize;
        private const float _traySpacingFactor = 0.25f;
        /// <summary>
        /// True only when no tray slot is null. It gates slider-driven tile movement and lets a
        /// slide arm submit.
        /// </summary>
        private bool _isTrayFull;

        private Action _submitAction;
        /// <summary>
        /// Armed by a completed slide on a full tray and cleared whenever the tray changes. Submit
        /// clicks are ignored while it is false.
        /// </summary>
        private bool _submitEnabled;

        /// <summary>
        /// Every tile created from roundData.Choices, kept here even after it is placed into the
        /// tray.
        /// </summary>
        private List<ITileController> _draggableTiles = new List<ITileController>();
        /// <summary>
        /// Tray slots in left-to-right order, with null marking an empty slot. The length stays
        /// fixed for the round because every removal writes null back in place instead of shrinking
        /// the list, so slot indices stay aligned with _trayTileLocalPositions and
        /// _tileClickSoundPlayed.
        /// </summary>
        private List<ITileController> _tilesInTray = new List<ITileController>();
        /// <summary>
        /// Expected tile for each slot, or the single target tile in a FindTheWord round.
        /// </summary>
        private List<ITileController> _correctAnswerList = new List<ITileController>();
        /// <summary>
        /// Snapshot of the tray taken right after setup. EmptyTray uses it to keep the prefilled
        /// tiles.
        /// </summary>
        private List<ITileController> _initialTrayTiles = new List<ITileController>();
        /// <summary>
        /// Tiles sent to the discard area; they are destroyed in ClearElkoninBoxData.
        /// </summary>
        private List<ITileController> _discardedTiles = new List<ITileController>();

        /// <summary>
        /// Indices of the slots that were empty at setup. PlaceTile only ever targets these, so
        /// prefilled slots are never replaced.
        /// </summary>
        private List<int> _emptySlotIndices = new List<int>();
        /// <summary>
        /// Tray-local x centre of each slot. It is recomputed with CalculateTileTrayXPositions
        /// whenever the tray contents change, because slot spacing depends on the widths of the
        /// tiles in the slots.
        /// </summary>
        private List<float> _trayTileLocalPositions = new List<float>();
        /// <summary>
        /// Per-slot flag. It is set once the slider has pushed the tile past its follow zone and
        /// reset when the slider moves back to the left of the tile.
        /// </summary>
        private List<bool> _tileClickSoundPlayed = new List<bool>();

        /// <summary>
        /// Running reposition tweens. They are killed before new ones start and whenever the slider
        /// takes over tile positions.
        /// </summary>
        private List<Sequence> _trayUpdateSequence = new List<Sequence>();

        /// <summary>
        /// Coroutine that follows the slider during a blending sequence; it is killed in
        /// ClearElkoninBoxData.
        /// </summary>
        private ICoroutineHandle _blendSliderCoroutineHandle;
        /// <summary>
        /// Decides whether slider drags move the slider and whether releasing it can arm submit.
        /// </summary>
        private SliderInteractivityState _sliderInteractivityState;

        /// <summary>
        /// Wires the slider and submit button to this controller and derives tray sizing from the
        /// first tile prefab, which must carry a BoxCollider. For a collider 2 units wide, empty
        /// slots are 2 wide and the slot gap is 2 × 0.25 = 0.5.
        /// </summary>
        public void Initialize(IPhonicsAssessmentTool phonicsAssessmentTool, TileSetupInfo tileSetupInfo)
        {
            _phonicsAssessmentTool = phonicsAssessmentTool;

            _sliderDraggable = _draggableFactory.CreateDefault(View.SliderGameObjectParent.gameObject);
            _sliderDraggable.Dragged += OnSliderDragged;
            _sliderDraggable.IsEnabled = true;

            _submitClickable = _clickableFactory.CreateDefault(View.SubmitButtonGameObjectParent.gameObject);
            _submitClickable.ButtonClicked += OnSubmitButtonClicked;
            _submitClickable.IsEnabled = true;

            GameObject tilePrefab = tileSetupInfo.Prefabs[0];

            _emptySlotSize = tilePrefab.GetComponent<BoxCollider>().size.x;
            _traySpacingToUse = _emptySlotSize * _traySpacingFactor;
        }

        /// <summary>
        /// Creates the round's tiles. A shuffled copy of the choices, which leaves roundData's
        /// order untouched, becomes draggable tiles parked on the view's draggable parents.
        /// roundData.Tray becomes the tray, with null entries kept as empty slots. Tray layout and
        /// the correct answer are then derived from the finished tray.
        /// </summary>
        public void SetupElkoninBoxRound(PhonicsAssessmentToolRoundData roundData, string tileMaterialName)
        {
            ITileInteractionManager tileInteractionManager = _phonicsAssessmentTool.TileInteractionManager;
            _roundData = roundData;

            List<WordBirdTileData> tilesToShuffle = new List<WordBirdTileData>(roundData.Choices);
            CollectionUtilities.Shuffle(tilesToShuffle);

            List<Transform> draggableTileParents = View.DraggableTileParents;
            int draggableIndex = 0;
            foreach (WordBirdTileData tileData in tilesToShuffle)
            {
                // Choices beyond the number of draggable parents are skipped, though the index
                // still advances.
                if (draggableIndex < draggableTileParents.Count)
                {
                    IPhonicsAssessmentToolTileModel model = new PhonicsAssessmentToolTileModel();
                    ITileController tileController =
                        _tileFactory.Create(Vector3.zero,
                                            tileData.Size,
                                            model,
                                            draggableTileParents[draggableIndex],
                                            true,
                                            tileMaterialName);
                    // Draggable tiles get the drag handler and their parent index. Tray tiles
                    // below get the button-down handler instead.
                    tileController.Setup(tileData.Letter,
                                         tileData.Phoneme,
                                         draggableIndex,
                                         false,
                                         "",
                                         tileInteractionManager.OnDragged,
                                         null,
                                         null,
                                         null);
                    model.HasElongatedPhoneme = tileData.HasElongatedPhoneme;
                    tileController.View.Text.text = tileData.Letter;

                    tileController.View.RootObject.transform.localPosition = Vector3.zero;

                    _draggableTiles.Add(tileController);
                }

                draggableIndex++;
            }

            int trayIndex = 0;
            foreach (WordBirdTileData tileData in roundData.Tray)
            {
                // A null entry keeps its place so that later slot indices line up with the round
                // data.
                if (tileData == null)
                {
                    _tilesInTray.Add(null);
                }
                else
                {
                    IPhonicsAssessmentToolTileModel model = new PhonicsAssessmentToolTileModel();
                    ITileController tileController =
                        _tileFactory.Create(Vector3.zero,
                                            tileData.Size,
                                            model,
                                            View.TrayParent,
                                            true,
                                            tileMaterialName);
                    tileController.Setup(tileData.Letter,
                                         tileData.Phoneme,
                                         trayIndex,
                                         false,
                                         "",
                                         null,
                                         null,
                                         tileInteractionManager.OnTileButtonDown,
                                         null);
                    model.HasElongatedPhoneme = tileData.HasElongatedPhoneme;
                    tileController.View.Text.text = tileData.Letter;

                    tileController.View.RootObject.transform.localPosition = Vector3.zero;

                    _tilesInTray.Add(tileController);

                    draggableIndex++;
                }

                trayIndex++;
            }

            // Both steps read _tilesInTray, so they run only after every tray entry has been
            // added.
            SetupInitialTray();
            CreateCorrectAnswerList();
        }

        /// <summary>
        /// Builds the expected tiles. For ordered rounds it starts from the tray, keeping the
        /// prefilled tiles, and fills each empty slot with the first draggable tile whose TileValue
        /// equals the letter at the same index of roundData.CorrectAnswer. For a tray [c, null, t]
        /// and a correct answer [c, a, t], slot 1 receives the draggable tile valued a. A
        /// FindTheWord round holds only the one draggable tile whose value equals the whole word,
        /// or nothing if no tile matches.
        /// </summary>
        private void CreateCorrectAnswerList()
        {
            _correctAnswerList.Clear();

            if (_roundData.RoundType != RoundType.FindTheWord)
            {
                List<WordBirdTileData> tilesToOrganise = _roundData.CorrectAnswer;

                foreach (ITileController tileController in _tilesInTray)
                {
                    _correctAnswerList.Add(tileController);
                }

                // Repeats until no slot is null, so each empty slot's letter is expected to exist
                // among the draggable tiles. Two slots needing the same letter both get the first
                // tile with that value.
                while (_correctAnswerList.IndexOf(null) != -1)
                {
                    int emptyIndex = _correctAnswerList.IndexOf(null);
                    WordBirdTileData tileData = tilesToOrganise[emptyIndex];

                    foreach (ITileController tileController in _draggableTiles)
                    {
                        bool isAddedToList = false;
                        if (tileController.Model.TileValue == tileData.Letter)
                        {
                            _correctAnswerList[emptyIndex] = tileController;
                            isAddedToList = true;
                        }

                        if (isAddedToList)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (ITileController tileController in _draggableTiles)
                {
                    if (tileController.Model.TileValue == _roundData.Word)
                    {
                        _correctAnswerList.Add(tileController);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Places the prefilled tray tiles at their computed x, changing only x so each tile keeps
        /// its y and z. It also records which slots start empty, snapshots the tray for EmptyTray,
        /// and sizes the click flags to the slot count.
        /// </summary>
        private void SetupInitialTray()
        {
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);

            int trayCount = _tilesInTray.Count;

            for (int i = 0; i < trayCount; i++)
            {
                if (_tilesInTray[i] == null)
                {
                    // _emptySlotIndices is appended to, not reset, so this relies on
                    // ClearElkoninBoxData having run since the previous round.
                    _emptySlotIndices.Add(i);
                }
            }

            for (int i = 0; i < trayCount; i++)
            {
                ITileController tileController = _tilesInTray[i];
                if (tileController != null)
                {
                    float posX = _trayTileLocalPositions[i];
                    Vector3 oldTilePos = tileController.View.RootObject.transform.localPosition;
                    tileController.View.RootObject.transform.localPosition = new Vector3(posX, oldTilePos.y, oldTilePos.z);
                }
            }

            _initialTrayTiles = new List<ITileController>(_tilesInTray);
            _tileClickSoundPlayed.Clear();
            for (int i = 0; i < trayCount; i++)
            {
                _tileClickSoundPlayed.Add(false);
            }
        }

        /// <summary>
        /// Tears down a round: resets flags and lists, stops the slider-following coroutine and the
        /// tray tweens, and destroys tiles.
        /// </summary>
        public void ClearElkoninBoxData()
        {
            _isTrayFull = false;
            _emptySlotIndices.Clear();
            _trayTileLocalPositions.Clear();
            _tileClickSoundPlayed.Clear();

            if (_blendSliderCoroutineHandle != null)
            {
                _coroutineService.KillCoroutine(_blendSliderCoroutineHandle);
            }
            _blendSliderCoroutineHandle = null;

            _correctAnswerList.Clear();

            foreach (ITileController tileController in _draggableTiles)
            {
                if (tileController != null)
                {
                    // Tiles sitting in the tray are skipped here because the tray loop below
                    // destroys them, so a placed tile is not destroyed by both of these loops.
                    if (!IsTileInTray(tileController))
                    {
                        tileController.Destroy();
                    }
                }
            }
            _draggableTiles.Clear();

            foreach (ITileController tileController in _tilesInTray)
            {
                if (tileController != null)
                {
                    tileController.Destroy();
                }
            }
            _tilesInTray.Clear();

            foreach (ITileController tileController in _discardedTiles)
            {
                if (tileController != null)
                {
                    tileController.Destroy();
                }
            }
            _discardedTiles.Clear();

            KillTrayTweenSequences();
        }

        /// <summary>
        /// Stores the callback run from OnSubmitButtonClicked; only the latest one is kept.
        /// </summary>
        public void SetupSubmitButtonCallback(Action action)
        {
            _submitAction = action;
        }

        /// <summary>
        /// Sets the same flag a completed slide sets, so callers can arm or disarm submit directly.
        /// </summary>
        public void ToggleSubmitButtonInteractivity(bool active)
        {
            _submitEnabled = active;
        }

        /// <summary>
        /// Exposes the live list, which changes as the round is built and cleared.
        /// </summary>
        public List<ITileController> DraggableTiles => _draggableTiles;
        /// <summary>
        /// Sets Interactable on every draggable tile, including those now in the tray.
        /// </summary>
        public void ToggleDraggableTilesInteractivity(bool active)
        {
            foreach (ITileController tileController in _draggableTiles)
            {
                tileController.Model.Interactable = active;
            }
        }
        /// <summary>
        /// Empty slots are skipped.
        /// </summary>
        public void ToggleTrayTilesInteractivity(bool active)
        {
            foreach (ITileController tileController in _tilesInTray)
            {
                if (tileController != null)
                {
                    tileController.Model.Interactable = active;
                }
            }
        }
        public List<ITileController> TrayTiles => _tilesInTray;
        /// <summary>
        /// Returns the live list, not a copy, so callers see it refilled by the next
        /// CreateCorrectAnswerList.
        /// </summary>
        public List<ITileController> GetCorrectAnswerTiles()
        {
            return _correctAnswerList;
        }

        /// <summary>
        /// Reads the tray left to right as tile values, with an empty string for each empty slot,
        /// so the array length always equals the slot count.
        /// </summary>
        public string[] GetTileTrayWord()
        {
            List<string> result = new List<string>();
            foreach (ITileController tile in _tilesInTray)
            {
                if (tile != null)
                {
                    result.Add(tile.Model.TileValue);
                }
                else
                {
                    result.Add("");
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Projects the tile's centre to the screen, casts a camera ray back through that point and
        /// tests the ray against the drop collider's bounds. A tile therefore counts as inside when
        /// it visually covers the drop zone, whatever its depth.
        /// </summary>
        public bool TileWithinTrayDropZone(ITileController tileController)
        {
            Camera camera = _phonicsAssessmentTool.GameCamera;
            Vector3 screenPosition = camera.WorldToScreenPoint(tileController.View.TileCenter.position);

            Ray ray = camera.ScreenPointToRay(screenPosition);
            bool isIntersectingBounds = ray.IsIntersectingBounds(View.TileDropCollider.bounds);

            return isIntersectingBounds;
        }

        public bool IsTileInTray(ITileController tileController)
        {
            bool contains = _tilesInTray.Contains(tileController);

            return contains;
        }

        /// <summary>
        /// Returns centred tray-local x positions, one per slot. Each step adds half the previous
        /// slot's width, the spacing and half the current slot's width, with empty slots using
        /// _emptySlotSize. The run is then shifted so the outer edges sit symmetric about zero. It
        /// reads _tilesInTray[0] directly, so the tray needs at least one slot.
        /// </summary>
        public List<float> CalculateTileTrayXPositions(float spacing)
        {
            List<float> result = new List<float>();

            float totalSpacing = 0;
            for (int i = 0; i < _tilesInTray.Count; i++)
            {
                if (i == 0)
                {
                    result.Add(totalSpacing);
                }
                else
                {
                    ITileController prevTile = _tilesInTray[i - 1];
                    float prevTileSize = (prevTile != null) ? prevTile.View.Collider.size.x / 2f : _emptySlotSize / 2f;

                    totalSpacing += prevTileSize;
                    totalSpacing += spacing;

                    ITileController currTile = _tilesInTray[i];
                    float currTileSize = (currTile != null) ? currTile.View.Collider.size.x / 2f : _emptySlotSize / 2f;
                    totalSpacing += currTileSize;

                    result.Add(totalSpacing);
                }
            }

            ITileController firstTile = _tilesInTray[0];
            float firstTileSize = (firstTile != null) ? firstTile.View.Collider.size.x / 2f : _emptySlotSize / 2f;
            ITileController lastTile = _tilesInTray[_tilesInTray.Count - 1];
            float lastTileSize = (lastTile != null) ? lastTile.View.Collider.size.x / 2f : _emptySlotSize / 2f;


            // The total so far runs from the first centre to the last centre. Adding the last half
            // width minus the first half width makes halving it centre the outer edges rather than
            // the end centres. With widths 2 and 4 and spacing 0.5, the centres are 0 and 3.5, the
            // total becomes 4.5, and shifting by 2.25 gives -2.25 and 1.25, so the edges land at
            // -3.25 and 3.25.
            if (firstTileSize < lastTileSize)
            {
                totalSpacing += Mathf.Abs(firstTileSize - lastTileSize);
            }
            else if (firstTileSize > lastTileSize)
            {
                totalSpacing -= Mathf.Abs(firstTileSize - lastTileSize);
            }

            for (int i = 0; i < result.Count; i++)
            {
                result[i] -= totalSpacing / 2f;
            }

            return result;
        }

        /// <summary>
        /// Tweens every placed tile to its slot's world position after waiting delay seconds,
        /// skipping empty slots. Existing tray tweens are killed first so two sets never drive the
        /// same tile.
        /// </summary>
        public void TweenTilesToTrayPositions(float duration, float delay = 0f)
        {
            KillTrayTweenSequences();

            Transform placementTracker = View.TrayTilePlacementTracker;
            for (int i = 0; i < _tilesInTray.Count; i++)
            {
                ITileController tileController = _tilesInTray[i];
                if (tileController != null)
                {
                    float posX = _trayTileLocalPositions[i];

                    // The placement tracker is a helper transform. Setting its local x to a slot
                    // position and reading its world position turns the tray-local slot x into a
                    // world target, whose height and depth also come from the tracker.
                    placementTracker.localPosition = new Vector3(posX, 0, 0);
                    Vector3 newTrayPos = placementTracker.position;

                    Transform tileTransform = tileController.View.RootObject.transform;

                    Sequence sequence = DOTween.Sequence();
                    sequence.SetDelay(delay);
                    sequence.Append(tileTransform.DOMove(newTrayPos, duration));
                    // Snaps the tile to its target whenever the sequence is killed, so
                    // KillTrayTweenSequences leaves tiles at their final spots instead of
                    // mid-flight.
                    sequence.OnKill(() => tileTransform.position = newTrayPos);

                    sequence.Rewind();
                    sequence.Play();
                    _trayUpdateSequence.Add(sequence);
                }
            }
        }

        private void KillTrayTweenSequences()
        {
            foreach (Sequence sequence in _trayUpdateSequence)
            {
                // Kill(false) does not complete the tween, but the OnKill snap set in
                // TweenTilesToTrayPositions still places the tile.
                sequence.Kill(false);
            }

            _trayUpdateSequence.Clear();
        }

        /// <summary>
        /// Drops a tile into the nearest slot that started empty, measured by world x distance from
        /// the tile. If that slot holds another tile, a tile coming from the tray swaps places with
        /// it, while a tile coming from outside sends the occupant home through RemoveTile. A tray
        /// tile moved into an empty slot leaves null behind. Afterwards the tray is laid out again,
        /// tiles tween into place after 0.5 s, fullness is rechecked and submit is disarmed.
        /// </summary>
        public void PlaceTile(ITileController tileController, DraggableEventArgs args)
        {
            Transform placementTracker = View.TrayTilePlacementTracker;
            Transform tileTransform = tileController.View.RootObject.transform;

            int closestIndex = 0;
            float closestPosX = 0;
            float closestDistance = float.MaxValue;
            foreach (int emptyIndex in _emptySlotIndices)
            {
                float posX = _trayTileLocalPositions[emptyIndex];
                placementTracker.localPosition = new Vector3(posX, 0, 0);

                float distance = Mathf.Abs(tileTransform.position.x - placementTracker.position.x);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = emptyIndex;
                    closestPosX = posX;
                }
            }

            ITileController otherTileController = null;
            if (_tilesInTray[closestIndex] != null)
            {
                if (IsTileInTray(tileController))
                {
                    otherTileController = _tilesInTray[closestIndex];

                    int indexToSwap = _tilesInTray.IndexOf(tileController);
                    // The tracker is moved to the dragged tile's old slot before the list swap, so
                    // the displaced tile jumps there.
                    placementTracker.localPosition = new Vector3(_trayTileLocalPositions[indexToSwap], 0, 0);
                    _tilesInTray.RemoveAt(indexToSwap);
                    _tilesInTray.Insert(indexToSwap, otherTileController);

                    otherTileController.JumpToPosition(placementTracker.position, PhonicsAssessmentToolConstants.TileJumpPower, PhonicsAssessmentToolConstants.TileJumpDuration);
                }
                else
                {
                    RemoveTile(_tilesInTray[closestIndex]);
                }
            }
            else
            {
                if (IsTileInTray(tileController))
                {
                    int indexToRemove = _tilesInTray.IndexOf(tileController);
                    _tilesInTray.RemoveAt(indexToRemove);
                    _tilesInTray.Insert(indexToRemove, null);
                }
            }

            _tilesInTray.RemoveAt(closestIndex);
            _tilesInTray.Insert(closestIndex, tileController);

            tileTransform.SetParent(View.TrayParent);
            placementTracker.localPosition = new Vector3(closestPosX, 0, 0);
            tileController.JumpToPosition(placementTracker.position, PhonicsAssessmentToolConstants.TileJumpPower, PhonicsAssessmentToolConstants.TileJumpDuration);

            // Recomputed after the list changes because the new tile may have a different width
            // from what the slot held before.
            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);

            TweenTilesToTrayPositions(PhonicsAssessmentToolConstants.TileRepositionDuration, 0.5f);
            DetermineTrayFullness();

            _submitEnabled = false;
            // A slide can arm submit again only if this placement filled the tray.
            _sliderInteractivityState = _isTrayFull ? SliderInteractivityState.DraggableWithResponse : SliderInteractivityState.DraggableWithoutResponse;
        }

        /// <summary>
        /// Sends a tray tile back to the home draggable parent picked by its model Index and leaves
        /// null in its slot so indices stay fixed. The tray is then laid out again, and fullness,
        /// submit and the slider response are reset because a slot is now empty. The tile must be
        /// in the tray, since RemoveAt throws on the -1 that IndexOf returns for a missing item.
        /// </summary>
        public void RemoveTile(ITileController tileController)
        {
            int index = _tilesInTray.IndexOf(tileController);
            _tilesInTray.RemoveAt(index);
            _tilesInTray.Insert(index, null);

            Transform originalTileParent = View.DraggableTileParents[tileController.Model.Index];
            tileController.JumpToPosition(originalTileParent.position, PhonicsAssessmentToolConstants.TileJumpPower, PhonicsAssessmentToolConstants.TileJumpDuration);
            tileController.View.RootObject.transform.SetParent(originalTileParent);

            _trayTileLocalPositions = CalculateTileTrayXPositions(_traySpacingToUse);

            TweenTilesToTrayPositions(PhonicsAssessmentToolConstants.TileRepositionDuration, 0.5f);

            _isTrayFull = false;
            _submitEnabled = false;
            _sliderInteractivityState = SliderInteractivityState.DraggableWithoutResponse;
        }

        /// <summary>
        /// Full means no slot is null, so a tray with no slots would count as full.
        /// </summary>
        private void DetermineTrayFullness()
        {
            _isTrayFull = true;
            foreach (ITileController tileController in _tilesInTray)
            {
                if (tileController == null)
                {
                    _isTrayFull = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Undoes the player's placements. Tiles not in the setup snapshot go home if they belong
        /// to the correct answer and are discarded otherwise, so prefilled tiles stay. Both paths
        /// null the slot instead of removing it, so the loop's indices stay valid while it runs.
        /// </summary>
        public void EmptyTray()
        {
            for (int i = 0; i < _tilesInTray.Count; i++)
            {
                ITileController tileController = _tilesInTray[i];

                if (!_initialTrayTiles.Contains(tileController))
                {
                    if (_correctAnswerList.Contains(tileController))
                    {
                        RemoveTile(tileController);
                    }
                    else
                    {
                        DiscardTile(tileController);
                    }
                }
            }

            _isTrayFull = false;
        }

        /// <summary>
        /// Takes a wrong tile out of play. Its slot becomes null, it jumps to the discard parent,
        /// stops being interactable and is recorded for destruction when the round is cleared.
        /// After 0.5 s it is hidden and reset to the parent's origin; this timed chain runs on its
        /// own and nothing waits for it.
        /// </summary>
        private void DiscardTile(ITileController tileController)
        {
            int index = _tilesInTray.IndexOf(tileController);
            _tilesInTray.RemoveAt(index);
            _tilesInTray.Insert(index, null);

            tileController.View.RootObject.transform.SetParent(View.DiscardedTileParent);
            tileController.JumpToPosition(View.DiscardedTileParent.position, PhonicsAssessmentToolConstants.TileJumpPower, PhonicsAssessmentToolConstants.TileJumpDuration);

            tileController.Model.Interactable = false;
            _discardedTiles.Add(tileController);

            List<Func<IPromise>> funcs = new List<Func<IPromise>>();

            funcs.Add(() => _waitPromiseService.Run(0.5f));
            funcs.Add(() =>
            {
                tileController.View.RootObject.SetActive(false);
                tileController.View.RootObject.transform.localPosition = Vector3.zero;

                return Promise.Resolved();
            });

            PromiseUtilities.Sequence(funcs);
        }

        /// <summary>
        /// Turning on fires the Reset animator trigger and starts an idle-break sequence for each
        /// draggable tile and each placed tray tile. Turning off cancels through the interaction
        /// manager in a single call.
        /// </summary>
        public void ToggleAllTilesIdleBreakSequences(bool active)
        {
            ITileInteractionManager tileInteractionManager = _phonicsAssessmentTool.TileInteractionManager;
            if (active)
            {
                foreach (ITileController tileController in _draggableTiles)
                {
                    tileController.View.TileAnimator.SetTrigger("Reset");
                    tileInteractionManager.SetTileIdleBreakSequencePromise(tileController, true);
                }
                foreach (ITileController tileController in _tilesInTray)
                {
                    if (tileController != null)
                    {
                        tileController.View.TileAnimator.SetTrigger("Reset");
                        tileInteractionManager.SetTileIdleBreakSequencePromise(tileController, true);
                    }
                }
            }
            else
            {
                tileInteractionManager.CancelTileIdleBreakSequencePromise();
            }
        }

        /// <summary>
        /// Clicks do nothing until submit is armed, and nothing if no callback has been set.
        /// </summary>
        private void OnSubmitButtonClicked(object sender, ClickableEventArgs args)
        {
            if (_submitEnabled)
            {
                _submitAction?.Invoke();
            }
        }

        /// <summary>
        /// A drag moves the slider only in the two draggable states. End is handled in every state,
        /// so the slider always returns left on release.
        /// </summary>
        private void OnSliderDragged(object sender, DraggableEventArgs args)
        {
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Drag:
                    if (_sliderInteractivityState == SliderInteractivityState.DraggableWithResponse || _sliderInteractivityState == SliderInteractivityState.DraggableWithoutResponse)
                    {
                        CalculateSliderFreeDrag(args);
                    }
                    break;

                case DraggableEventArgs.EventType.End:
                    OnSliderDragEnd();
                    break;
            }
        }

        /// <summary>
        /// Projects the pointer onto a plane facing along z through the slider and moves the slider
        /// to that x, clamped between the left and right limits. If the projection fails, the
        /// slider stays put. Tiles react only when the tray is full.
        /// </summary>
        private void CalculateSliderFreeDrag(DraggableEventArgs args)
        {
            Transform sliderTransform = View.SliderGameObjectParent;

            Vector3 sliderPos = sliderTransform.position;
            Plane plane = new Plane(Vector3.forward, sliderPos);
            Vector3 position = sliderPos;
            KeyValuePair<bool, Vector3> result = _phonicsAssessmentTool.GameCamera.GetScreenPointProjectionOnPlane(args.DragPosition, plane);
            if (result.Key)
            {
                position = result.Value;
            }

            float leftLimit = View.SliderLeftLimit.position.x;
            float rightLimit = View.SliderRightLimit.position.x;
            float posX = Mathf.Clamp(position.x, leftLimit, rightLimit);
            sliderTransform.position = new Vector3(posX, sliderPos.y, sliderPos.z);

            if (_isTrayFull)
            {
                OnSliderDrag(posX);
            }
        }

        /// <summary>
        /// Pushes tray tiles right as the slider passes them, for every slot except the last, which
        /// never moves. With a tile's rest x as R and the spacing as s: a slider left of R keeps
        /// the tile at rest and clears its flag, a slider within s to the right of R drags the tile
        /// along, and beyond that the tile takes the offset from CalculateSliderTrayOffset.
        /// </summary>
        private void OnSliderDrag(float posX)
        {
            // Stops reposition tweens so they cannot overwrite the positions set below.
            KillTrayTweenSequences();

            int rangeToCheck = _tilesInTray.Count - 1;
            if (_isTrayFull)
            {
                Transform placementTracker = View.TrayTilePlacementTracker;
                for (int i = 0; i < rangeToCheck; i++)
                {
                    Transform tileTransform = _tilesInTray[i].View.RootObject.transform;

                    Vector3 tilePos = tileTransform.position;

                    float posX1 = _trayTileLocalPositions[i];

                    placementTracker.localPosition = new Vector3(posX1, 0, 0);
                    float tilePosX = placementTracker.position.x;
                    if (posX < tilePosX)
                    {
                        tileTransform.position = new Vector3(tilePosX, tilePos.y, tilePos.z);
                        _tileClickSoundPlayed[i] = false;
                    }
                    else if (posX - tilePosX < _traySpacingToUse)
                    {
                        tileTransform.position = new Vector3(posX, tilePos.y, tilePos.z);
                    }
                    else
                    {
                        if (!_tileClickSoundPlayed[i])
                        {
                            _tileClickSoundPlayed[i] = true;
                        }

                        tileTransform.position = new Vector3(CalculateSliderTrayOffset(i, posX), tilePos.y, tilePos.z);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the pushed x for the tile at index. It picks the first slot i from 1 whose window
        /// covers the slider; the window runs from slot i-1's centre, since slot i's centre minus
        /// both half widths and the gap equals that centre, to one spacing past slot i's centre.
        /// With no match the last slot is used. The tile moves one spacing per slot between it and
        /// that slot, and also follows the slider past that slot's centre until the last tile's
        /// left edge.
        /// </summary>
        private float CalculateSliderTrayOffset(int index, float posX)
        {
            float offsetX = 0;

            Transform placementTracker = View.TrayTilePlacementTracker;
            int swapIndex = -1;
            for (int i = 1; i < _trayTileLocalPositions.Count; i++)
            {
                float currentTilePrevX = _trayTileLocalPositions[i] - _tilesInTray[i].View.Collider.size.x / 2f - _tilesInTray[i - 1].View.Collider.size.x / 2f - _traySpacingToUse;
                placementTracker.localPosition = new Vector3(currentTilePrevX, 0, 0);
                float placementTrackerCurrentTilePrevX = placementTracker.position.x;

                float currentTileNextX = _trayTileLocalPositions[i] + _traySpacingToUse;
                placementTracker.localPosition = new Vector3(currentTileNextX, 0, 0);
                float placementTrackerCurrentTileNextX = placementTracker.position.x;

                if (posX > placementTrackerCurrentTilePrevX && posX < placementTrackerCurrentTileNextX)
                {
                    swapIndex = i;
                    break;
                }
            }
            if (swapIndex < 0)
            {
                swapIndex = _trayTileLocalPositions.Count - 1;
            }

            placementTracker.localPosition = new Vector3(_trayTileLocalPositions[index], 0, 0);
            float placementTrackerX1 = placementTracker.position.x;

            placementTracker.localPosition = new Vector3(_trayTileLocalPositions[swapIndex], 0, 0);
            float placementTrackerX2 = placementTracker.position.x;

            int lastTileIndex = _trayTileLocalPositions.Count - 1;
            placementTracker.localPosition = new Vector3(_trayTileLocalPositions[lastTileIndex] - _tilesInTray[lastTileIndex].View.Collider.size.x / 2f, 0, 0);
            float placementTrackerLastTilePosX = placementTracker.position.x;

            if (posX < placementTrackerX2 || posX > placementTrackerLastTilePosX)
            {
                // Index 0 with a chosen slot of 2 and a spacing of 0.5 gives the tile's rest x
                // plus 1.
                offsetX = placementTrackerX1 + _traySpacingToUse * (swapIndex - index);
            }
            else
            {
                offsetX = placementTrackerX1 + _traySpacingToUse * (swapIndex - index) + (posX - placementTrackerX2);
            }

            return offsetX;
        }

        /// <summary>
        /// On release, a slider more than 90% of the way from the left limit arms submit, but only
        /// in the DraggableWithResponse state. The slider then tweens back to the left limit and,
        /// on a full tray, tiles tween back from their pushed positions. With limits at x 0 and 10,
        /// a release at 9.5 passes 9 and arms submit.
        /// </summary>
        private void OnSliderDragEnd()
        {
            Transform sliderTransform = View.SliderGameObjectParent;
            Vector3 sliderPos = sliderTransform.position;

            float leftLimit = View.SliderLeftLimit.position.x;
            float rightLimit = View.SliderRightLimit.position.x;
            float leftRightLimitsDiff = rightLimit - leftLimit;
            float posX = sliderPos.x - leftLimit;

            float percentage = 0.9f;
            if (posX > leftRightLimitsDiff * percentage && _sliderInteractivityState == SliderInteractivityState.DraggableWithResponse)
            {
                _submitEnabled = true;
            }

            Vector3 newPos = new Vector3(View.SliderLeftLimit.position.x, sliderPos.y, sliderPos.z);
            sliderTransform.DOMove(newPos, PhonicsAssessmentToolConstants.SliderReturnDuration);

            if (_isTrayFull)
            {
                TweenTilesToTrayPositions(PhonicsAssessmentToolConstants.TileRepositionDuration);
            }
        }

        /// <summary>
        /// Chooses the sequence by blending style; any other style resolves at once with nothing
        /// played.
        /// </summary>
        public IPromise PlayBlendingSequence(WordBlendingRule rule)
        {
            switch (rule.WordBlendingStyle)
            {
                case WordBlendingStyle.PhonemeReading:
                    return PlayPhonemeReadingBlendingSequence(rule);
                case WordBlendingStyle.PartialBlending:
                    return GetPartialBlendingSequence(rule);
                case WordBlendingStyle.Elongated:
                    return PlayElongatedOnlyBlendingSequence(rule);
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Plays the first SliderEndIndex tray tiles one after another. Each animation starts with
        /// its phoneme clip, elongated or enunciated as the tile model says, and the next step
        /// waits for that clip's promise. The clip lengths are summed so the optional slider sweep
        /// lasts as long as the audio.
        /// </summary>
        private IPromise PlayPhonemeReadingBlendingSequence(WordBlendingRule rule)
        {
            IPhonicsAssessmentToolAudioManager audioManager = _phonicsAssessmentTool.AudioManager;

            Transform sliderTransform = View.SliderGameObjectParent;
            List<Func<IPromise>> funcs = new List<Func<IPromise>>();

            float wordDuration = 0;
            for (int i = 0; i < rule.SliderEndIndex; i++)
            {
                ITileController tile = _tilesInTray[i];

                IPhonicsAssessmentToolTileModel model = (IPhonicsAssessmentToolTileModel)tile.Model;
                bool isElongated = model.HasElongatedPhoneme;
                PhonemeSoundKeys phonemeSoundKey = isElongated ? PhonemeSoundKeys.Elongated : PhonemeSoundKeys.Enunciated;
                string soundId = model.SoundId;

                wordDuration += audioManager.GetSoundClipDuration(phonemeSoundKey, soundId);
                funcs.Add(() =>
                {
                    // The animation name is the sound id with slashes removed.
                    string soundName = soundId.Replace("/", "");
                    tile.PlayPhonemeAnimation(soundName);
                    return audioManager.Play(phonemeSoundKey, soundId);
                });
            }

            // The slider tweens to the right edge of the tile at SliderEndIndex, so that index
            // must exist in the tray, and the coroutine pushes tiles from the slider's position
            // every frame.
            if (rule.UseSlider)
            {
                int sliderEndIndex = rule.SliderEndIndex;
                Transform placementTracker = View.TrayTilePlacementTracker;

                float leftPosX = _tilesInTray[sliderEndIndex - 1].View.RootObject.transform.position.x;
                float rightPosX = _tilesInTray[sliderEndIndex].View.RootObject.transform.position.x;

                float posX = _tilesInTray[sliderEndIndex].View.RootObject.transform.localPosition.x + _tilesInTray[sliderEndIndex].View.Collider.size.x / 2f;
                placementTracker.localPosition = new Vector3(posX, 0, 0);

                Vector3 oldPos = sliderTransform.position;
                sliderTransform.DOMove(new Vector3(placementTracker.position.x, oldPos.y, oldPos.z), wordDuration);
                _blendSliderCoroutineHandle = _coroutineService.Run(TrackSliderXPosition(wordDuration, leftPosX, rightPosX));
            }

            return PromiseUtilities.Sequence(funcs);
        }

        /// <summary>
        /// Plays the partially blended word clip for the first SliderEndIndex tiles while their
        /// animations start staggered across the clip. It then plays the phonemes of
        /// PartialBlendingAddedPhonemeCount further tiles one by one.
        /// </summary>
        private IPromise GetPartialBlendingSequence(WordBlendingRule rule)
        {
            IPhonicsAssessmentToolAudioManager audioManager = _phonicsAssessmentTool.AudioManager;

            string word = _roundData.Word;
            Transform sliderTransform = View.SliderGameObjectParent;

            float wordDuration = audioManager.GetSoundClipDuration(WordSoundKeys.PartiallyBlended, word);
            int sliderEndIndex = rule.SliderEndIndex;
            int addedRuleCount = rule.PartialBlendingAddedPhonemeCount;

            List<Func<IPromise>> funcs = new List<Func<IPromise>>();

            funcs.Add(() => {
                for (int i = 0; i < sliderEndIndex; i++)
                {
                    ITileController tile = _tilesInTray[i];

                    List<Func<IPromise>> localFuncs = new List<Func<IPromise>>();
                    IPhonicsAssessmentToolTileModel model = (IPhonicsAssessmentToolTileModel)tile.Model;
                    string soundId = model.SoundId;

                    int index = i;
                    // Tile i starts after i × wordDuration / sliderEndIndex, so a 1.2 s clip over
                    // 3 tiles starts the animations at 0, 0.4 and 0.8 s. These inner chains are
                    // not awaited; the step completes with the word audio.
                    localFuncs.Add(() => _waitPromiseService.Run(index * wordDuration / sliderEndIndex));
                    localFuncs.Add(() =>
                    {
                        string soundName = soundId.Replace("/", "");
                        tile.PlayPhonemeAnimation(soundName);
                        return Promise.Resolved();
                    });
                    PromiseUtilities.Sequence(localFuncs);
                }
            
                return audioManager.Play(WordSoundKeys.PartiallyBlended, word);
            });

            if (addedRuleCount > 0)
            {
                // Tiles from SliderEndIndex onward each get their own sequential step after the
                // word.
                for (int i = sliderEndIndex; i < sliderEndIndex + addedRuleCount; i++)
                {
                    ITileController tile = _tilesInTray[i];

                    IPhonicsAssessmentToolTileModel model = (IPhonicsAssessmentToolTileModel)tile.Model;
                    bool isElongated = model.HasElongatedPhoneme;
                    PhonemeSoundKeys phonemeSoundKey = isElongated ? PhonemeSoundKeys.Elongated : PhonemeSoundKeys.Enunciated;
                    string soundId = model.SoundId;

                    funcs.Add(() =>
                    {
                        string soundName = soundId.Replace("/", "");
                        tile.PlayPhonemeAnimation(soundName);
                        return audioManager.Play(phonemeSoundKey, soundId);
                    });
                }
            }

            // The slider stops at the right edge of tile SliderEndIndex - 1, the last blended
            // tile. The tile before it is also read, so SliderEndIndex must be at least 2 here.
            if (rule.UseSlider)
            {
                Transform placementTracker = View.TrayTilePlacementTracker;

                int sliderIndex = sliderEndIndex - 1;
                float leftPosX = _tilesInTray[sliderIndex - 1].View.RootObject.transform.position.x;
                float rightPosX = _tilesInTray[sliderIndex].View.RootObject.transform.position.x;
                float posX = _tilesInTray[sliderIndex].View.RootObject.transform.localPosition.x + _tilesInTray[sliderIndex].View.Collider.size.x / 2f;
                placementTracker.localPosition = new Vector3(posX, 0, 0);

                Vector3 oldPos = sliderTransform.position;
                sliderTransform.DOMove(new Vector3(placementTracker.position.x, oldPos.y, oldPos.z), wordDuration);
                _blendSliderCoroutineHandle = _coroutineService.Run(TrackSliderXPosition(wordDuration, leftPosX, rightPosX));
            }

            return PromiseUtilities.Sequence(funcs);
        }

        /// <summary>
        /// Blends the whole tray with the elongated word clip, staggering every tile's animation
        /// across the clip's length, and disables slider dragging before it starts.
        /// </summary>
        private IPromise PlayElongatedOnlyBlendingSequence(WordBlendingRule rule)
        {
            IPhonicsAssessmentToolAudioManager audioManager = _phonicsAssessmentTool.AudioManager;

            _sliderDraggable.IsEnabled = false;
            bool useSlider = rule.UseSlider;
            Transform sliderTransform = View.SliderGameObjectParent;
            Vector3 oldPos = sliderTransform.position;

            int count = _tilesInTray.Count;

            WordSoundKeys wordSoundKey = WordSoundKeys.Elongated;
            string soundId = _roundData.Word;
            float wordDuration = audioManager.GetSoundClipDuration(wordSoundKey, soundId);

            List<Func<IPromise>> funcs = new List<Func<IPromise>>();

            funcs.Add(() => {
                for (int i = 0; i < count; i++)
                {
                    ITileController tile = _tilesInTray[i];

                    List<Func<IPromise>> localFuncs = new List<Func<IPromise>>();
                    IPhonicsAssessmentToolTileModel model = (IPhonicsAssessmentToolTileModel)tile.Model;
                    string tileSoundId = model.SoundId;

                    int index = i;
                    // Same stagger as partial blending but spread over all slots: 4 tiles and a 2
                    // s clip start at 0, 0.5, 1 and 1.5 s.
                    localFuncs.Add(() => _waitPromiseService.Run(index * wordDuration / count));
                    localFuncs.Add(() =>
                    {
                        string soundName = tileSoundId.Replace("/", "");
                        tile.PlayPhonemeAnimation(soundName);
                        return Promise.Resolved();
                    });
                    PromiseUtilities.Sequence(localFuncs);
                }

                return audioManager.Play(wordSoundKey, soundId);
            });

            // Sweeps to the last tile's right edge with an OutCirc ease. Reading the previous tile
            // requires at least two slots.
            if (useSlider)
            {
                Transform placementTracker = View.TrayTilePlacementTracker;

                int endIndex = _tilesInTray.Count - 1;
                float leftPosX = _tilesInTray[endIndex - 1].View.RootObject.transform.position.x;
                float rightPosX = _tilesInTray[endIndex].View.RootObject.transform.position.x;
                float posX = _tilesInTray[endIndex].View.RootObject.transform.localPosition.x + _tilesInTray[endIndex].View.Collider.size.x / 2f;
                placementTracker.localPosition = new Vector3(posX, 0, 0);

                sliderTransform.DOMove(new Vector3(placementTracker.position.x, oldPos.y, oldPos.z), wordDuration).SetEase(Ease.OutCirc);
                _blendSliderCoroutineHandle = _coroutineService.Run(TrackSliderXPosition(wordDuration, leftPosX, rightPosX));
            }

            return PromiseUtilities.Sequence(funcs);
        }

        /// <summary>
        /// Each iteration passes the slider's current world x to OnSliderDrag, so tiles part as the
        /// tweened slider reaches them. It stops once the accumulated frame time reaches duration.
        /// </summary>
        private IEnumerator<float> TrackSliderXPosition(float duration, float minX, float maxX)
        {
            float timer = 0;
            while (timer < duration)
            {
                float posX = View.SliderGameObjectParent.position.x;

                OnSliderDrag(posX);

                timer += Time.deltaTime;
                yield return 0;
            }
        }

        /// <summary>
        /// Moves the slider to the left edge of the first tray tile over 0.5 s and resolves the
        /// returned promise from the tween's OnComplete.
        /// </summary>
        public IPromise RewindSliderForBlendingSequence()
        {
            Promise rewindPromise = new Promise();

            Transform sliderTransform = View.SliderGameObjectParent;
            Vector3 sliderPos = sliderTransform.position;
            Transform placementTracker = View.TrayTilePlacementTracker;

            float posX = _tilesInTray[0].View.RootObject.transform.localPosition.x - _tilesInTray[0].View.Collider.size.x / 2f;
            placementTracker.localPosition = new Vector3(posX, 0, 0);

            sliderTransform.DOMove(new Vector3(placementTracker.position.x, sliderPos.y, sliderPos.z), 0.5f)
                .OnComplete(() =>
                {
                    rewindPromise.Resolve();
                });

            return rewindPromise;
        }

        /// <summary>
        /// Returns the slider to its left limit over SliderReturnDuration and resolves the promise
        /// from the tween's OnComplete.
        /// </summary>
        public IPromise ResetSliderPosition()
        {
            Promise resetPromise = new Promise();

            Transform sliderTransform = View.SliderGameObjectParent;

            Vector3 sliderPos = sliderTransform.position;
            float posX = View.SliderLeftLimit.position.x;
            sliderTransform.DOMove(new Vector3(posX, sliderPos.y, sliderPos.z), PhonicsAssessmentToolConstants.SliderReturnDuration)
                .OnComplete(() =>
                {
                    resetPromise.Resolve();
                });

            return resetPromise;
        }

        /// <summary>
        /// PlaceTile and RemoveTile also overwrite this state whenever the tray changes.
        /// </summary>
        public void SetSliderInteractivityState(SliderInteractivityState state)
        {
            _sliderInteractivityState = state;
        }

        /// <summary>
        /// Only the two draggable states let drags move the slider, and only DraggableWithResponse
        /// lets a release arm submit. NoInteraction and Clickable ignore drags here.
        /// </summary>
        public enum SliderInteractivityState
        {
            NoInteraction,
            DraggableWithResponse,
            DraggableWithoutResponse,
            Clickable
        }
    }
}
