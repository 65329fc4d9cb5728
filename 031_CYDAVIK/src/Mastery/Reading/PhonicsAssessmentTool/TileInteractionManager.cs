/*
 * Turns pointer events on phonics tiles into phoneme sounds, tile animations and movement in an
 * Elkonin box. A press starts a per-tile hold timer coroutine; the phoneme then plays either when
 * that timer reaches the hold threshold or on a release or drag start before it does. A drag begin
 * on an interactable tile makes the other tiles look at it and flags it for free dragging. Drag
 * events then move it on a plane, and drag end places it in the tray, removes it, or jumps it back
 * to its slot. Three dictionaries keyed by tile controller hold press data, drag flags and
 * idle-break loop promises, and Setup must run before any event.
 */
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class TileInteractionManager : ITileInteractionManager
    {
        [Inject] private IGameCoroutineService _coroutineService;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IInjector _injector;

        /// <summary>
        /// One entry per tile from its press until release or drag start, holding the hold timer
        /// and the coroutine that advances it.
        /// </summary>
        private Dictionary<ITileController, TileClickData> _tileClickStartData = new Dictionary<ITileController, TileClickData>();
        /// <summary>
        /// Per-tile flag: added as false on press, set true when an interactable tile begins
        /// dragging, removed at drag end; free drag and the jump-back both need it true.
        /// </summary>
        private Dictionary<ITileController, bool> _tileDragStarted = new Dictionary<ITileController, bool>();
        /// <summary>
        /// Current idle-break loop promise for each tile; a loop keeps rescheduling only while its
        /// promise is the tile's entry here.
        /// </summary>
        private Dictionary<ITileController, IPromise> _tileIdleBreakPromises = new Dictionary<ITileController, IPromise>();
        private IPhonicsAssessmentTool _phonicsAssessmentTool;
        private TileSetupInfo _tileSetupInfo;

        /// <summary>
        /// Must run before any tile event, since the drag, audio and animation paths read both
        /// values.
        /// </summary>
        public void Setup(IPhonicsAssessmentTool phonicsAssessmentTool, TileSetupInfo tileSetupInfo)
        {
            _phonicsAssessmentTool = phonicsAssessmentTool;
            _tileSetupInfo = tileSetupInfo;
        }
	
	    /// <summary>
	    /// Snapshots interactability at press time, so a later model change does not alter whether
	    /// the hold or release plays the phoneme. Add throws if the tile still has an entry from an
	    /// earlier press that no release or drag start cleared.
	    /// </summary>
	    private void CreateTileClickData(ITileController tileController, Vector2 startPos)
	    {
	        var tileClickData = new TileClickData();
	        tileClickData.ClickStartPos = startPos;
	        tileClickData.Interactable = tileController.Model.Interactable;
	        tileClickData.ClickTimeoutCoroutine = _coroutineService.Run(ClickTimeoutCounter(tileClickData, tileController));
	        _tileClickStartData.Add(tileController, tileClickData);
	    }
	
	    /// <summary>
	    /// Adds frame delta to the shared timer each frame until it reaches the threshold, then
	    /// plays with a jump. Release and drag start kill this coroutine and then read the timer,
	    /// so exactly one of the two paths plays: a short press plays on release, a long hold plays
	    /// here.
	    /// </summary>
	    private IEnumerator<float> ClickTimeoutCounter(TileClickData data, ITileController tileController) {
	        data.ClickHoldTimer = 0;
	        while(data.ClickHoldTimer < PhonicsAssessmentToolConstants.ClickHoldTimeoutThreshold) {
	            data.ClickHoldTimer += Time.deltaTime;
	            yield return 0;
	        }
	        if (data.Interactable)
	        {
	            PlayTilePhonemeSequence(tileController, true);	        
	        }
	    }

        /// <summary>
        /// Plays with a jump on press, checking the model's current interactability rather than a
        /// snapshot.
        /// </summary>
        public void OnTileButtonDown(ITileController tileController, ClickableEventArgs args)
        {
            if (tileController.Model.Interactable)
            {
                PlayTilePhonemeSequence(tileController, true);
            }
        }

        /// <summary>
        /// Routes each drag event by its type; types not listed are ignored.
        /// </summary>
        public void OnDragged(ITileController tileController, DraggableEventArgs args)
        {
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Down:
                    OnDragDown(tileController, args);
                    break;
                case DraggableEventArgs.EventType.Up:
                    OnDragUp(tileController, args);
                    break; 
                case DraggableEventArgs.EventType.Begin:
                    OnDragBegin(tileController, args);
                    break;
                case DraggableEventArgs.EventType.Drag:
                    CalculateFreeDrag(tileController, args);
                    break;
                case DraggableEventArgs.EventType.End:
                    OnDragEnd(tileController, args);
                    break;
            }
        }
		
		/// <summary>
		/// Starts the hold timer and resets the drag flag, reusing the flag entry if the tile was
		/// pressed before.
		/// </summary>
		private void OnDragDown(ITileController tileController, DraggableEventArgs args)
		{
			CreateTileClickData(tileController, args.DragPosition);
			
			if (!_tileDragStarted.ContainsKey(tileController))
			{
			    _tileDragStarted.Add(tileController, false);
			}
			else
			{
			    _tileDragStarted[tileController] = false;
			}
			
			var isInteractable = tileController.Model.Interactable;
		}

		private void OnDragUp(ITileController tileController, DraggableEventArgs args)
        {
	        // Acts only if the press entry still exists; drag begin removes it, so a release after
	        // dragging plays nothing here.
	        if (_tileClickStartData.ContainsKey(tileController))
	        {
	            var tileClickData = _tileClickStartData[tileController];
	            _coroutineService.KillCoroutine(tileClickData.ClickTimeoutCoroutine);
	            
	            var dragDistance = Mathf.Abs(Vector2.Distance(args.DragPosition, tileClickData.ClickStartPos));
	            // Example: with the timer at 0.2 and a larger threshold the press counts as a tap
	            // and plays with a jump; at or past the threshold the timeout coroutine has
	            // already played it.
	            if (tileClickData.ClickHoldTimer < PhonicsAssessmentToolConstants.ClickHoldTimeoutThreshold && tileClickData.Interactable)
	            {
	                PlayTilePhonemeSequence(tileController, true);
	            }
	            _tileClickStartData.Remove(tileController);
	        }
	        
	        var isInteractable = tileController.Model.Interactable;
        }

        private void OnDragBegin(ITileController tileController, DraggableEventArgs args)
		{
            if (_tileClickStartData.ContainsKey(tileController))
            {
                var tileClickData = _tileClickStartData[tileController];
                _coroutineService.KillCoroutine(tileClickData.ClickTimeoutCoroutine);
                
                // A tap cut short by a drag still plays, but with the no-jump animation.
                if (tileClickData.ClickHoldTimer < PhonicsAssessmentToolConstants.ClickHoldTimeoutThreshold && tileClickData.Interactable)
                {
                    PlayTilePhonemeSequence(tileController, false);
                }
                _tileClickStartData.Remove(tileController);
            }
            
            var isInteractable = tileController.Model.Interactable;
            if (isInteractable)
            {
                // Look at tile
                SetTilesLookAt(tileController.View.RootObject.transform);
                
                // Tell the manager the free dragging has begun
                _tileDragStarted[tileController] = true;
            }
		}
        
        /// <summary>
        /// Reads the flag added on press; the tile moves only while it is interactable and its drag
        /// has begun.
        /// </summary>
        private void CalculateFreeDrag(ITileController tileController, DraggableEventArgs args)
        {
            var isInteractable = tileController.Model.Interactable;
            var isTileDragStarted = _tileDragStarted[tileController];
            if (!isInteractable || !isTileDragStarted)
            {
                return;
            }
            
            var rootDraggableTile = _phonicsAssessmentTool.ElkoninBoxController.View.DraggableTilesRootParent;
            var tileRootObject = tileController.View.RootObject.transform;
            var currentPosition = tileRootObject.position;
            
            var rootDraggableTilePosition = rootDraggableTile.position;
            // The plane faces the world z axis through the draggable-tiles root, so dragged tiles
            // stay at that root's depth.
            var dragPlane = new Plane(Vector3.forward, rootDraggableTilePosition);
            var dragProjectionPoint =
                CameraVectorUtilities.GetScreenPointProjectionOnPlane(_phonicsAssessmentTool.GameCamera,
                    args.DragPosition, dragPlane);
            // Key reports whether the screen ray hit the plane; on a miss the tile keeps its
            // current position.
            if (dragProjectionPoint.Key)
            {
                currentPosition = dragProjectionPoint.Value;
            }

            
            var tileShadow = tileController.GetTileShadow();
            // Compares the root's position from before this event's move with the shadow's height,
            // so the shadow shows only while the tile is at or above it.
            tileShadow.IsEnabled = tileRootObject.position.y >= tileShadow.View.ShadowTransform.position.y;
           
            // Subtracts the tile centre's local position so the centre lands at the projected
            // point: a point of (3, 1, 0) with the centre at local (0, 0.5, 0) puts the root at
            // (3, 0.5, 0).
            var pos = currentPosition - tileController.View.TileCenter.localPosition;
            tileRootObject.position = pos;
        }

        private void OnDragEnd(ITileController tileController, DraggableEventArgs args)
        {
            // Clears look-at on all tiles before deciding where the dropped tile goes.
            SetTilesLookAt(null);
            var elkoninBoxController = _phonicsAssessmentTool.ElkoninBoxController;
            // A drop in the tray zone places an interactable tile; a tray tile dropped outside it
            // is removed; any other tile that was dragged jumps back to its home slot.
            if (elkoninBoxController.TileWithinTrayDropZone(tileController))
            {
                var isInteractable = tileController.Model.Interactable;
                if (isInteractable)
                {
                    elkoninBoxController.PlaceTile(tileController, args);
                }
            }
            else if (elkoninBoxController.IsTileInTray(tileController))
            {
                elkoninBoxController.RemoveTile(tileController);
            }
            else
            {
                var isInteractable = tileController.Model.Interactable;
                var isTileDragStarted = _tileDragStarted[tileController];
                if (isInteractable && isTileDragStarted)
                {
                    // The home slot is the draggable-tile parent at the tile's model index, so
                    // Index must fall within that list.
                    var winningPosition = elkoninBoxController.View.DraggableTileParents[tileController.Model.Index];
                    tileController.JumpToPosition(winningPosition.position, PhonicsAssessmentToolConstants.TileJumpPower, PhonicsAssessmentToolConstants.TileJumpDuration);
                }
            }
			
            if (_tileDragStarted.ContainsKey(tileController))
            {
            	_tileDragStarted.Remove(tileController);
            }
        }

        /// <summary>
        /// Points every other draggable and tray tile at the given transform, or clears all look-at
        /// targets when it is null; null slots are skipped and the target tile never looks at
        /// itself.
        /// </summary>
        private void SetTilesLookAt(Transform lookaAtTransform)
        {
            var draggableTiles = _phonicsAssessmentTool.ElkoninBoxController.DraggableTiles;
            var trayTiles = _phonicsAssessmentTool.ElkoninBoxController.TrayTiles;
            foreach (var tileController in draggableTiles)
            {
                if (tileController == null)
                {
                    continue;
                }
                
                if (lookaAtTransform != null)
                {
                    var isSameTransform = tileController.View.RootObject.transform == lookaAtTransform;
                    if (!isSameTransform)
                    {
                        tileController.LookAt(lookaAtTransform);
                    }
                }
                else
                {
                    tileController.LookAt(null);
                }
            }
            
            foreach (var tileController in trayTiles)
            {
                if (tileController == null)
                {
                    continue;
                }
                
                if (lookaAtTransform != null)
                {
                    var isSameTransform =  tileController.View.RootObject.transform == lookaAtTransform;
                    if (!isSameTransform)
                    {
                        tileController.LookAt(lookaAtTransform);
                    }
                }
                else
                {
                    tileController.LookAt(null);
                }
            }
        }

        /// <summary>
        /// Does nothing if the tile has no sound id. Audio gets the id as stored, while animation
        /// gets it with slashes stripped, so "/b/" plays as "/b/" and animates as "b".
        /// </summary>
        private void PlayTilePhonemeSequence(ITileController tileController, bool hasJump)
        {
            var audioManager = _phonicsAssessmentTool.AudioManager;
            var phoneme = tileController.Model.SoundId;
            if (string.IsNullOrEmpty(phoneme))
            {
                return;
            }
            audioManager.Play(PhonemeSoundKeys.Normal, phoneme);
            
            phoneme = phoneme.Replace("/", "");
            
            // Stops the idle-break loop so it cannot fire during the phoneme animation; the
            // sequence below restarts it one second later.
            SetTileIdleBreakSequencePromise(tileController, false);

            if (hasJump)
            {
                tileController.PlayPhonemeAnimation(phoneme);
            }
            else
            {
                PlayNoJumpTilePhonemeAnimation(tileController, phoneme);
            }
            
            // The one-second delay is not tied to the animation; if another phoneme plays within
            // that second, the earlier delay still restarts the loop and the later one then
            // replaces it.
            var list = new List<System.Func<IPromise>>()
            {
                () => _waitPromiseService.Run(1),
                () =>
                {
                    SetTileIdleBreakSequencePromise(tileController, true);
                    return Promise.Resolved();
                }
            };
            list.Sequence();
        }

        /// <summary>
        /// Looks up the phoneme's blend value, sets it on the animator's blend parameter and fires
        /// the no-jump trigger, returning a half-second wait.
        /// </summary>
        private IPromise PlayNoJumpTilePhonemeAnimation(ITileController tileController, string phoneme)
        {
            var blendValue = _tileSetupInfo.PhonemeBlendData.GetPhonemeBlendValue(phoneme);
            
            var tileAnimator = tileController.View.TileAnimator;
            var tileSetupData = _tileSetupInfo.SetupData;
            tileAnimator.SetFloat(tileSetupData.BlendParam, blendValue);
            tileAnimator.SetTrigger("PhonemesNoJump");
            
            return _waitPromiseService.Run(0.5f);
        }

        /// <summary>
        /// With active set, starts or restarts the tile's loop: wait a random 2 to 6 whole seconds
        /// (integer Random.Range excludes its upper bound), fire IdleBreak if the tile still has an
        /// entry, wait 2 seconds, then repeat. Otherwise cancels and drops the entry; a null tile
        /// is ignored.
        /// </summary>
        public void SetTileIdleBreakSequencePromise(ITileController tileController, bool active)
        {
            if (tileController == null)
            {
                return;
            }
            
            var hasPromise = _tileIdleBreakPromises.ContainsKey(tileController);
            
            if (active)
            {
                var idleBreakList = new List<System.Func<IPromise>>()
                {
                    () =>
                    {
                        var randTime = Random.Range(2, 7);
                        return _waitPromiseService.Run(randTime);
                    },
                    () =>
                    {
                        if (tileController != null && tileController.View.TileAnimator != null)
                        {
                            // A cancelled loop whose wait still completes skips the trigger once
                            // its entry is gone.
                            if (_tileIdleBreakPromises.ContainsKey(tileController))
                            {
                                tileController.View.TileAnimator.SetTrigger("IdleBreak");
                            }
                        }
                        return _waitPromiseService.Run(2);
                    }
                };

                // Declared before assignment so the continuation can compare the tile's entry with
                // the promise Chain returns.
                IPromise newPromise = null;
                newPromise = idleBreakList.Sequence().Chain(() =>
                {
                    if (tileController != null && _tileIdleBreakPromises.ContainsKey(tileController)
                        && _tileIdleBreakPromises[tileController] == newPromise)
                    {
                        // The loop reschedules itself only while its own promise is the tile's
                        // entry, so a cancelled or replaced loop ends even if its wait still
                        // resolves.
                        SetTileIdleBreakSequencePromise(tileController, true);
                    }
                    return Promise.Resolved();
                });

                if (!hasPromise)
                {
                    _tileIdleBreakPromises.Add(tileController, newPromise);
                }
                else
                {
                    // Restarting cancels the stored promise and replaces it; the old loop then
                    // stops, as its promise is no longer the entry.
                    _tileIdleBreakPromises[tileController].RequestCancel();
                    _tileIdleBreakPromises[tileController] = newPromise;
                }
            }
            else
            {
                if (hasPromise)
                {
                    _tileIdleBreakPromises[tileController].RequestCancel();
                    _tileIdleBreakPromises.Remove(tileController);
                }
            }
        }

        /// <summary>
        /// Cancels every loop and empties the map, so pending continuations find no entry and
        /// neither fire IdleBreak nor reschedule.
        /// </summary>
        public void CancelTileIdleBreakSequencePromise()
        {
            foreach (var tileController in _tileIdleBreakPromises.Keys)
            {
                _tileIdleBreakPromises[tileController].RequestCancel();
            }
            _tileIdleBreakPromises.Clear();
        }

        /// <summary>
        /// Per-press state shared by the timeout coroutine and the release and drag-begin handlers,
        /// which read ClickHoldTimer after killing the coroutine.
        /// </summary>
        public class TileClickData
        {
            public Vector2 ClickStartPos;
            public float ClickHoldTimer;
            public bool Interactable;
            public ICoroutineHandle ClickTimeoutCoroutine;
        }
    }
}
