/*
 * Runs a Unity word game round by round: it builds letter or word tiles in a bird house, plays the
 * intro, and reads the player's taps and drags on the pendulum, slider, chickadee and checkmark.
 * It then plays long, coroutine-driven correct or failed-answer sequences and logs every
 * interaction to the learning analytics service. ResetForLevel must run first because it resolves
 * ScoreService and wires the world controller. For each round, ResetForRound clears the per-round
 * flags, PlayRoundIntroSequence builds the tiles and unlocks the pendulum, and a pendulum tap runs
 * CommonIntro to unlock play. The checkmark compares the combined box string with the target word
 * and runs CorrectAnswerSequence, which ends in TryStartNextRound, or CommonWASequence, which
 * raises WALevel. ActiveTiles, the lock flags, WALevel and the slider fields are shared by all of
 * these methods, and subclasses supply the tutorial, WA and inactivity hooks.
 */
using System;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.WordBird.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBird.Chickadee;
using CYDAVIK.Mastery.Reading.WordBird.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBird.GameData;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld.Data;
using CYDAVIK.Mastery.Reading.WordBird.Inactivity;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using UnityEngine;
using Random = UnityEngine.Random;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;
using CYDAVIK.Promises.V1.Interfaces;
using System.Linq;

namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
    /// <summary>
    /// Abstract base for the word-bird game modes; the isolate, build and read branches below pick
    /// their behaviour from PlayerDataService flags, while subclasses fill in the abstract WA,
    /// inactivity and tile-blend hooks.
    /// </summary>
    internal abstract class WordBirdGameplayControllerBase : GameplayController<BasicGameplaySettings>
    {
        /// <summary>
        /// Starts locked, so the checkmark ignores taps until StartRoundIntro, StartBonusSequence,
        /// CommonWASequence or a subclass unlocks it.
        /// </summary>
        private bool _doneButtonLocked = true;

        /// <summary>
        /// When a subclass sets this, the next slider tap or unlocked drag start runs
        /// PracticeGamesTutorialSliderSequence once, clears the flag and locks the slider.
        /// </summary>
        protected bool PracticeGamesTutorialSliderAction { get; set; }
        /// <summary>
        /// Set true only at the end of PracticeGamesTutorialSliderSequence; nothing in this class
        /// sets it back to false.
        /// </summary>
        protected bool PracticeGamesTutorialSliderFinished { get; private set; }

        private bool _sliderLocked;

        /// <summary>
        /// Every tile of the current round. After SetupCurrentRoundTiles, a tile's index is its
        /// home slot, and isolate-game prefilled tiles are appended after the slot tiles.
        /// DiscardTilesInUse destroys whatever is still listed, so a tile must be removed from this
        /// list first to survive the end of a round.
        /// </summary>
        protected readonly System.Collections.Generic.List<WordBirdTile> ActiveTiles = new System.Collections.Generic.List<WordBirdTile>();

        private bool _pendulumLocked = true;
        private bool _chickadeeLocked = true;

        /// <summary>
        /// Index of the answer tile in the previous isolate or read round; -1 until the first such
        /// round. ResetForRound does not clear it, so the no-repeat rule spans rounds.
        /// </summary>
        private int _lastAnswerSlot = -1;

        /// <summary>
        /// Time.time at the last pendulum or slider drag start; the drag-end handlers subtract it
        /// to report the drag duration in milliseconds.
        /// </summary>
        private float _dragStartTime;

        private float _currentDelay;

        /// <summary>
        /// Set in RoundIntroSequence just after the round start event is sent;
        /// CorrectAnswerSequence turns the difference into the round's elapsed milliseconds.
        /// </summary>
        private float _roundStartTime;

        /// <summary>
        /// Shuffled bag of encouragement line indices; GetChickeeEncouragementAudio removes one per
        /// call and refills it when empty, so all four play before any repeats.
        /// </summary>
        private System.Collections.Generic.List<int> _chickeeRandomEncouragementAudio;

        /// <summary>
        /// Same bag scheme as above with six punctuating lines, drained by
        /// GetChickeePunctuatingAudio.
        /// </summary>
        private System.Collections.Generic.List<int> _chickeeRandomPunctuatingAudio;

        /// <summary>
        /// Snapshot of each tile's InputBlocked taken when blending starts, indexed like
        /// ActiveTiles at that moment; StartTileBlendingAnimations writes it back.
        /// </summary>
        private bool[] _tilePreviousLockStatus;

        /// <summary>
        /// Done-button lock saved when blending starts and restored when
        /// StartTileBlendingAnimations finishes.
        /// </summary>
        private bool _doneButtonPreviousLockState;

        /// <summary>
        /// Idle seconds plus a wait length, stored by WaitForSecondsPromise; PlaySound reports this
        /// value instead of the live idle time when useStoredTime is set.
        /// </summary>
        protected long StoredInactivityTime;

        public int GetWALevel => WALevel;

        /// <summary>
        /// Handle of the SliderLerpToPosition coroutine that follows the pointer, so a new drag can
        /// stop the previous follower before starting another.
        /// </summary>
        private ICoroutineHandle _sliderLerpCoroutine;
        /// <summary>
        /// Pointer position recorded at drag begin, in the same units as
        /// DraggableEventArgs.DragPosition; OnSliderDragging measures the pull distance from it.
        /// </summary>
        private Vector2 _sliderStartPos;
        /// <summary>
        /// Becomes true while the pointer is still within SliderPullThreshold of its start. Once
        /// true, each drag event moves the slider target and OnSliderEndDrag accepts the release.
        /// </summary>
        private bool _sliderDragging;

        /// <summary>
        /// Pull distance in DragPosition units: each drag event closer than this to the start
        /// restarts the follow coroutine, for example a start of (100, 200) and an event at (100.1,
        /// 200) is 0.1 away, below 0.2.
        /// </summary>
        private const float SliderPullThreshold = 0.2f;
        /// <summary>
        /// Point the follow coroutine eases toward; CalculateFreeDrag rewrites it on every drag
        /// event.
        /// </summary>
        private Vector3 _sliderTargetPos = Vector3.zero;
        /// <summary>
        /// Set true by StartTileBlendingAnimations once the slider has been released after blending
        /// began; cleared again at the next drag begin.
        /// </summary>
        private bool _sliderDraggedToEnd = false;

        /// <summary>
        /// Set by a drag begin that passed the lock check; drag and drag-end events are ignored
        /// without it.
        /// </summary>
        private bool _sliderGrabbed = false;

        /// <summary>
        /// Blend-started flags, one per entry. Only index 0 is set in this class; once it is set
        /// the slider cannot start blending again until ReturnSliderToStart clears all entries.
        /// </summary>
        private bool[] _sliderPlayedPhoneme = new bool[] { false, false, false };
        protected WordBirdGameplayControllerBase() { }


        /// <summary>
        /// Plain wrapper; the slider lock below is the only lock with side effects.
        /// </summary>
        protected bool DoneButtonLocked
        {
            get => _doneButtonLocked;
            set => _doneButtonLocked = value;
        }

        protected bool PendulumLocked
        {
            get => _pendulumLocked;
            set => _pendulumLocked = value;
        }

        protected bool ChickadeeLocked
        {
            get => _chickadeeLocked;
            set => _chickadeeLocked = value;
        }

        /// <summary>
        /// Setting this lock also switches the bird house tile attract effect, so every lock or
        /// unlock of the slider updates that effect.
        /// </summary>
        protected bool SliderLocked
        {
            get => _sliderLocked;
            set
            {
                _sliderLocked = value;

                // Locking turns the effect off, except in a tutorial round, where the effect is
                // left as it was.
                if (value)
                {
                    if (!PlayerDataService.IsTutorialRound) WorldController.BirdHouse.SetTileAttractVFXEnabled(false);
                    return;
                }

                // Unlocking shows the effect only while the boxes hold enough tiles and the slider
                // has not been used this round; in every other case it is turned off.
                if (WorldController.BirdHouse.HaveNeededNumberOfTiles())
                {
                    if (!WorldController.SliderUsedAtLeastOnce)
                    {
                        WorldController.BirdHouse.SetTileAttractVFXEnabled(true);
                        return;
                    }

                    WorldController.BirdHouse.SetTileAttractVFXEnabled(false);
                    return;
                }

                WorldController.BirdHouse.SetTileAttractVFXEnabled(false);
            }
        }

        /// <summary>
        /// Read-only view for subclasses of whether the last blend finished with the slider
        /// released.
        /// </summary>
        protected bool SliderDraggedToEnd => _sliderDraggedToEnd;

        /// <summary>
        /// Count of failed submissions this round, kept within 0 to 2 by IncrementWALevel and
        /// zeroed by ResetForRound. It picks the WA1 or WA2 follow-up, the idle prompt state,
        /// whether the word card is earned, and the attempts reported at round end.
        /// </summary>
        protected int WALevel;

        /// <summary>
        /// Level-wide setup: the world controller gets the settings, ScoreService is resolved from
        /// the container and reset, the done button's active function is wired to
        /// SubmitButtonSequenceExecutor, extra nests are disabled and the score tree texture is
        /// sized. The base method's promise is not chained; this returns an already resolved
        /// promise.
        /// </summary>
        protected override IPromise ResetForLevel()
        {
            base.ResetForLevel();

            WorldController.Settings = Settings;

            ScoreService = Container.Resolve<IScoreService>();
            ScoreService.ResetForLevel();
            PlayerDataService.ResetForLevel();
            // The bird house calls this delegate to start or stop the submit prompting, so idle
            // prompts follow the state of the button.
            WorldController.BirdHouse.DoneButtonActiveFunction = SubmitButtonSequenceExecutor;
            WorldController.ScoreTree.DisableUnusedNests(Settings.TotalAmountOfNests);

            // Back-reference that lets world objects call into this controller.
            WorldController.WordBirdGameplayControllerBase = this;

            WorldController.ScoreTree.UpdateScoreTreeTexture(WorldController.Settings.TotalAmountOfNests);
            
            return Promise.Resolved();
        }

        /// <summary>
        /// Linear search by SoundId that returns the first match in current list order, which is
        /// the shuffled slot order. It returns null after a log line when no tile matches, so
        /// callers must check the result.
        /// </summary>
        protected WordBirdTile GetWordBirdTileByLetter(string letter)
        {
            foreach (var tile in ActiveTiles)
            {
                if (tile.SoundId == letter) return tile;
            }
            Debug.Log("No tile found for letter " + letter);
            return null;
        }

        /// <summary>
        /// Called by TryKillWA1Feedback after it has actually stopped a running WA1 coroutine.
        /// </summary>
        protected abstract void WA1Reset();

        /// <summary>
        /// Used by CorrectAnswerSequence as the whole-word tile that the others look at, that
        /// blending reveals and that becomes the earned card.
        /// </summary>
        protected abstract WordBirdTile CreateBlendedWordTile();

        /// <summary>
        /// The default reuses the shared failed-answer flow; note that OnDoneButtonClicked runs
        /// CommonWASequence directly.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerator<float> WrongAnswerSequence() => CommonWASequence();

        /// <summary>
        /// These three prompts are registered in SetupInactivityService for the WA0Idle, WA1Idle
        /// and WA2Idle states.
        /// </summary>
        protected abstract IPromise WA0InactivitySequence();

        protected abstract IPromise WA1InactivitySequence();

        protected abstract IPromise WA2InactivitySequence();

        protected abstract IPromise DragItToTheXSpot();

        /// <summary>
        /// One step of SubmitButtonSequence: it turns every tile to the chickadee for one second
        /// and fires its tap animation, then resolves at once without waiting for the animation.
        /// </summary>
        protected IPromise ChickeeTapClosed()
        {
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 1);
            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
            return Promise.Resolved();
        }

        /// <summary>
        /// Rebuilds ActiveTiles for the round. It destroys the old tiles, creates the answer
        /// tile(s) for the game type, appends the distractors, shuffles, moves the answer off last
        /// round's slot, parents each tile to its default slot and sets its HomeSlot. In an isolate
        /// game it also appends the prefilled box tiles, and it leaves all tile input locked.
        /// </summary>
        protected void SetupCurrentRoundTiles()
        {
            if (ActiveTiles != null)
                foreach (var tile in ActiveTiles)
                    tile.Destroy();

            ActiveTiles.Clear();

            // Isolate game: a single tile for the target letter, created with the extra Setup flag
            // set to true.
            if (PlayerDataService.IsIsolateGame)
            {
                var tile = _tileFactory.Create<WordBirdTile>(Vector3.zero,
                    TileSizeFromContent(PlayerDataService.Letter),
                    WorldController.BirdHouse.GetTileDefaultPositionTransform(0), TryToGetTileMaterial());

                tile.Setup(PlayerDataService.Letter, WorldController.MainCamera, WorldController, true, false, true);
                tile.SetTargets(RoundTileTargets);
                tile.SetParent(WorldController.BirdHouse.GetTileDefaultPositionTransform(0), false, false);
                tile.SetInactivityService(GameInactivityService);
                ActiveTiles.Add(tile);
            }
            else if (PlayerDataService.IsBuildGame)
            {
                // Build game: one tile per letter of the word, each sized from its own text
                // length, so a digraph tile such as "sh" comes out Medium.
                for (var i = 0; i < PlayerDataService.Letters.Length; i++)
                {
                    var tileSize = TileSizeFromContent(PlayerDataService.Letters[i]);
                    var tile = _tileFactory.Create<WordBirdTile>(Vector3.zero,
                        tileSize,
                        WorldController.BirdHouse.GetTileDefaultPositionTransform(i), TryToGetTileMaterial());

                    tile.Setup(PlayerDataService.Letters[i], WorldController.MainCamera, WorldController, true, false);
                    tile.SetTargets(RoundTileTargets);
                    tile.SetParent(WorldController.BirdHouse.GetTileDefaultPositionTransform(i), false, false);
                    tile.SetInactivityService(GameInactivityService);
                    SetAnimatorIsLargeParameter(tileSize, tile);
                    ActiveTiles.Add(tile);
                }
            }
            else if (PlayerDataService.IsReadGame)
            {
                // Read game: a single whole-word tile, forced to IsLarge; the last Setup argument
                // is true only when the module number is below 8.
                var tileSize = TileSizeFromContent(PlayerDataService.CurrentCorrectWord);
                var tile = _tileFactory.Create<WordBirdTile>(Vector3.zero,
                    tileSize,
                    WorldController.BirdHouse.GetTileDefaultPositionTransform(0), TryToGetTileMaterial());

                tile.Setup(PlayerDataService.CurrentCorrectWord, WorldController.MainCamera, WorldController, true,
                    false, !(WorldController.Settings.Module >= 8));
                tile.SetTargets(RoundTileTargets);
                tile.SetParent(WorldController.BirdHouse.GetTileDefaultPositionTransform(0), false, false);
                tile.SetInactivityService(GameInactivityService);
                ActiveTiles.Add(tile);

                tile.SetBool(TileBool.IsLarge, true);
                SetAnimatorIsLargeParameter(tileSize, tile);
            }

            // Distractors spawn at the default slot matching the current list count; no SetParent
            // here because the loop after the shuffle parents every tile anyway.
            for (var i = 0; i < PlayerDataService.Distractors.Length; i++)
            {
                var tileSize = TileSizeFromContent(PlayerDataService.Distractors[i]);
                var newTile = _tileFactory.Create<WordBirdTile>(Vector3.zero,
                    tileSize,
                    WorldController.BirdHouse.GetTileDefaultPositionTransform(ActiveTiles.Count),
                    TryToGetTileMaterial());

                newTile.Setup(PlayerDataService.Distractors[i], WorldController.MainCamera, WorldController, true, false);
                newTile.SetTargets(RoundTileTargets);
                newTile.SetInactivityService(GameInactivityService);

                ActiveTiles.Add(newTile);
                SetAnimatorIsLargeParameter(tileSize, newTile);
            }

            // After this shuffle, a tile's list index is the slot it will occupy.
            CollectionUtilities.Shuffle(ActiveTiles);

            if (PlayerDataService.IsIsolateGame)
            {
                // First isolate round: just record where the answer landed.
                if (_lastAnswerSlot == -1)
                {
                    for (var i = 0; i < ActiveTiles.Count; i++)
                    {
                        if (ActiveTiles[i].SoundId == PlayerDataService.Letter)
                        {
                            _lastAnswerSlot = i;
                            break;
                        }
                    }
                }
                else
                {
                    // Later rounds: when the answer lands on the same index as last round,
                    // reshuffle and rescan; the loop ends once it sits elsewhere. For example,
                    // last slot 2 and a shuffle giving 2 causes a reshuffle, and a reshuffle
                    // giving 0 records 0.
                    var loopingTimeAllotment = true;
                    while (loopingTimeAllotment)
                    {
                        for (var i = 0; i < ActiveTiles.Count; i++)
                        {
                            if (ActiveTiles[i].SoundId == PlayerDataService.Letter)
                            {
                                if (i == _lastAnswerSlot)
                                {
                                    CollectionUtilities.Shuffle(ActiveTiles);
                                    loopingTimeAllotment = true;
                                    break;
                                }

                                _lastAnswerSlot = i;
                                loopingTimeAllotment = false;
                            }
                        }
                    }
                }
            }
            else if (PlayerDataService.IsReadGame)
            {
                // Same no-repeat slot rule for read games, matched on the whole correct word.
                if (_lastAnswerSlot == -1)
                {
                    for (var i = 0; i < ActiveTiles.Count; i++)
                    {
                        if (ActiveTiles[i].SoundId == PlayerDataService.CurrentCorrectWord)
                        {
                            _lastAnswerSlot = i;
                            break;
                        }
                    }
                }
                else
                {
                    var loopingTimeAllotment = true;
                    while (loopingTimeAllotment)
                    {
                        for (var i = 0; i < ActiveTiles.Count; i++)
                        {
                            if (ActiveTiles[i].SoundId == PlayerDataService.CurrentCorrectWord)
                            {
                                if (i == _lastAnswerSlot)
                                {
                                    CollectionUtilities.Shuffle(ActiveTiles);
                                    loopingTimeAllotment = true;
                                    break;
                                }

                                _lastAnswerSlot = i;
                                loopingTimeAllotment = false;
                            }
                        }
                    }
                }
            }

            // Final placement: each tile goes to the default slot transform of its index, and that
            // index is stored as HomeSlot, which the end-of-round hop triggers use.
            for (var i = 0; i < ActiveTiles.Count; i++)
            {
                ActiveTiles[i]
                    .SetParent(WorldController.BirdHouse.GetTileDefaultPositionTransform(i), false, false);
                ActiveTiles[i].HomeSlot = i;
            }

            // Prefilled tiles are appended after the placement loop so they keep the HomeSlot and
            // box positions set by PrePopulateHouseTiles.
            if (PlayerDataService.IsIsolateGame)
            {
                var prepopulatedAnswers = PrePopulateHouseTiles(PlayerDataService.PrefilledLetters, new[]
                {
                    Vector3.zero, Vector3.zero, Vector3.zero
                });

                ActiveTiles.AddRange(prepopulatedAnswers);
            }

            // Tiles stay blocked until StartRoundIntro or a tutorial unlocks them.
            LockAllTileInput();
        }

        /// <summary>
        /// Creates one tap-only tile per non-empty entry and places it into the drop target of the
        /// same index; spawnPositions must be at least as long as tileContent. HomeSlot numbering
        /// continues after the current ActiveTiles count and counts only created tiles. Example:
        /// with 4 active tiles and content {"s", "", "t"}, "s" goes to box 0 with HomeSlot 4 and
        /// "t" goes to box 2 with HomeSlot 5.
        /// </summary>
        protected System.Collections.Generic.List<WordBirdTile> PrePopulateHouseTiles(string[] tileContent, Vector3[] spawnPositions)
        {
            var prepopulatedTiles = new System.Collections.Generic.List<WordBirdTile>();
            var iDAdjust = 0;
            for (var i = 0; i < tileContent.Length; i++)
            {
                // An empty string marks a box to leave open for the player.
                if (tileContent[i] == "") continue;

                var tileSize = TileSizeFromContent(tileContent[i]);
                var tile = _tileFactory.Create<WordBirdTile>(spawnPositions[i], tileSize,
                    WorldController.BirdHouse.GetWordTileSnapTransform(i), TryToGetTileMaterial());

                tile.Setup(tileContent[i], WorldController.MainCamera, WorldController, true, false);
                // The tile is added with ignoreAnswerChanged set, placing it without the usual
                // answer-change handling.
                WorldController.BirdHouse.AllDropTargets[i]
                    .AddTile(tile, true, ignoreAnswerChanged: true);
                tile.IsDraggableEnabled = true;
                tile.OnlyAllowTapping = true;
                tile.SetParent(WorldController.BirdHouse.GetWordTileSnapTransform(i), false, false);
                tile.SetInactivityService(GameInactivityService);
                prepopulatedTiles.Add(tile);
                SetAnimatorIsLargeParameter(tileSize, tile);
                // Box index kept for TilesSlideIn, which hops the tile out to this box's snap
                // point.
                tile.Practice1SlotNum = i;
                tile.HomeSlot = ActiveTiles.Count + iDAdjust;
                iDAdjust++;
            }

            return prepopulatedTiles;
        }

        protected virtual TileDropTarget[] RoundTileTargets => WorldController.BirdHouse.GetCurrentRoundTileTargets();

        /// <summary>
        /// Only ever sets IsLarge to true, for Medium, Large and Bonus sizes; a Small tile keeps
        /// whatever value it already had.
        /// </summary>
        protected void SetAnimatorIsLargeParameter(TileSize size, WordBirdTile tile)
        {
            if (size != TileSize.Small) tile.SetBool(TileBool.IsLarge, true);
        }

        /// <summary>
        /// Size from text length: 3 or more is Large, 2 is Medium, 1 is Small, and 0 is Bonus. So
        /// "cat" is Large, "sh" is Medium, and the empty bonus tile content maps to Bonus. A null
        /// string would throw on Length.
        /// </summary>
        public static TileSize TileSizeFromContent(string s)
        {
            if (s.Length >= 3) return TileSize.Large;

            if (s.Length == 2) return TileSize.Medium;

            if (s.Length == 1) return TileSize.Small;

            return TileSize.Bonus;
        }

        /// <summary>
        /// Started the first time the slider passes the first box. It plays the bird house sliding
        /// sequence, waits for the slider to be locked, marks the slider used, opens the checkmark
        /// outside tutorials and finally restores the input locks saved when blending started.
        /// </summary>
        private System.Collections.Generic.IEnumerator<float> StartTileBlendingAnimations()
        {
            yield return GameCoroutineService.WaitUntilDone(
                GameCoroutineService.Run(
                    WorldController.BirdHouse.AutomaticTileSlidingSequence(),
                    Settings.CoreGameCoroutineTag));

            yield return GameCoroutineService.WaitForSeconds(0.35f);

            // SliderLocked becomes true in OnSliderEndDrag once blending has started, so this wait
            // holds the blend until the player lets go of the slider.
            while (!SliderLocked) { yield return 0; }

            _sliderDraggedToEnd = true;

            // The box tiles return to their slots before input is restored.
            WorldController.BirdHouse.TweenElkoninTilesBackToSlots();

            WorldController.SliderUsedAtLeastOnce = true;

            if (!PlayerDataService.IsTutorialRound)
            {
                WorldController.ShowReadOutLoudIcon(false);
                WorldController.BirdHouse.SetButtonEnabled(true);
                // An idle prompt that was asking the player to blend switches to asking for the
                // checkmark.
                if (GameInactivityService.State == InactivityState.Blend)
                    GameInactivityService.State = InactivityState.DoneButton;
            }

            yield return GameCoroutineService.WaitForSeconds(0.5f);

            // Tile locks are restored from the snapshot, by list index, only outside tutorial
            // rounds; tutorial rounds keep their own locking.
            if (!PlayerDataService.IsTutorialRound)
            {
                for (int i = 0; i < ActiveTiles.Count; i++)
                {
                    var tile = ActiveTiles[i];
                    if (tile != null) tile.InputBlocked = _tilePreviousLockStatus[i];
                }
            }

            if (!PlayerDataService.IsTutorialRound) SliderLocked = false;
            // The done-button lock is restored in every round, tutorial or not.
            DoneButtonLocked = _doneButtonPreviousLockState;

            yield return 0;
        }

        /// <summary>
        /// Converts the pointer into a slider target. The screen point is projected onto a plane
        /// facing the forward axis through the slider, and the current slider position is kept if
        /// the projection fails. x is clamped to the left and right extremes, y and z come from the
        /// slider, and x may never go left of the slider's current x. Example: extremes -2 and 2,
        /// slider at 0.5: a pointer at -1 gives 0.5, and a pointer at 3 gives 2.
        /// </summary>
        private void CalculateFreeDrag(DraggableEventArgs args)
        {
            var sliderPos = WorldController.BirdHouse.SliderLocator.position;
            var handPlane = new Plane(Vector3.forward, WorldController.BirdHouse.SliderLocator.position);
            var tryProject = _cameraVectorResolver.GetScreenPointProjectionOnPlane(WorldController.MainCamera,
                (Vector3) args.DragPosition, handPlane);
            if (tryProject.Key)
                sliderPos = tryProject.Value;

            sliderPos.z = WorldController.BirdHouse.TileDragLocatorZ.position.z;
            if (sliderPos.x < WorldController.BirdHouse.SliderLeftExtreme.position.x)
                sliderPos.x = WorldController.BirdHouse.SliderLeftExtreme.position.x;

            if (sliderPos.x > WorldController.BirdHouse.SliderRightExtreme.position.x)
                sliderPos.x = WorldController.BirdHouse.SliderRightExtreme.position.x;
            
            sliderPos.y = WorldController.BirdHouse.SliderLocator.position.y;
            sliderPos.z = WorldController.BirdHouse.SliderLocator.position.z;
            
            // This clamp makes a drag able to move the slider only to the right; moving back is
            // done by ReturnSliderToStart.
            if (sliderPos.x < WorldController.BirdHouse.SliderLocator.position.x)
                sliderPos.x = WorldController.BirdHouse.SliderLocator.position.x;

            _sliderTargetPos = sliderPos;
        }
        protected void MoveSliderToTilePosition(int position)
        {
            // Stops any other lerp tagged "SliderLerp" first so two lerps never fight over the
            // slider; the slider keeps its own y and z.
            GameCoroutineService.KillAll("SliderLerp");
            GameCoroutineService.Run(
                SliderLerpToSpecificPosition(WorldController.BirdHouse.GetWordTileSnapTransform(position).position), 
                "SliderLerp");
        }

        /// <summary>
        /// Run by TryPendulum after the pendulum is pulled: tiles slide in first, then either the
        /// tutorial or the normal unlock runs, each awaited under the core tag.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerator<float> CommonIntro()
        {
            yield return GameCoroutineService.WaitUntilDone(
                GameCoroutineService.Run(TilesSlideIn(), Settings.CoreGameCoroutineTag));

            if (PlayerDataService.IsTutorialRound)
                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService.Run(StartTutorial(), Settings.CoreGameCoroutineTag));
            else
                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService.Run(StartRoundIntro(), Settings.CoreGameCoroutineTag));
        }

        /// <summary>
        /// Normal round start: tiles, checkmark, chickadee and slider unlock; the pendulum stays
        /// locked from TryPendulum.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerator<float> StartRoundIntro()
        {
            UnlockJustGameplayInput();
            DoneButtonLocked = false;
            yield return 0;
        }

        /// <summary>
        /// No-op here; subclasses that teach a tutorial round override it.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerator<float> StartTutorial()
        {
            yield return 0;
        }

        /// <summary>
        /// Bonus round: no tiles are built for this round, so the single empty-content bonus tile
        /// created here becomes ActiveTiles[0], which CorrectAnswerBonusSequence depends on. After
        /// the voice lines, the helping hand points at the checkmark, which is enabled and
        /// unlocked, and idle prompting switches to TapTheCheckMark.
        /// </summary>
        protected System.Collections.Generic.IEnumerator<float> StartBonusSequence()
        {
            yield return GameCoroutineService.WaitForSeconds(0.5f);

            WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                true);

            yield return GameCoroutineService.WaitForSeconds(0.5f);

            var tile = _tileFactory.Create<WordBirdTile>(Vector3.zero,
                TileSize.Bonus,
                WorldController.BirdHouse.GetWordTileSnapTransform(1, true), TryToGetTileMaterial());

            // Empty content gives the Bonus size and a tile with no letters; it hops out of the
            // hatch at snap point 1.
            tile.Setup("", WorldController.MainCamera, WorldController, true, true, true);
            tile.SetTargets(RoundTileTargets);
            tile.SetParent(WorldController.BirdHouse.GetWordTileSnapTransform(1), true, true);
            // The bonus tile cannot be dragged or tapped; only the checkmark moves the round on.
            tile.IsDraggableEnabled = false;
            tile.InputBlocked = true;
            ActiveTiles.Add(tile);
            tile.SetBool(TileBool.IsLarge, true);
            tile.SetInactivityService(GameInactivityService);
            tile.SetTrigger(TileTrigger.HopOutBonus);

            yield return GameCoroutineService.WaitForSeconds(0.25f);

            WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                false);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedABonusWord);

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);

            yield return WaitUntilSoundDone(Settings.ChickeeKeys.Bonus);

            yield return GameCoroutineService.WaitForSeconds(0.5f);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TapTheCheckmark);

            WorldController.HelpingHand.Show(WorldController.BirdHouse.DoneButtonLocator.position, true);
            WorldController.BirdHouse.SetButtonEnabled(true);
            DoneButtonLocked = false;
            GameInactivityService.State = InactivityState.TapTheCheckMark;
        }

        protected System.Collections.Generic.IEnumerator<float> CorrectAnswerBonusSequence()
        {
            // The round's material is handed to AddFailedMaterial in a bonus round as well.
            AddFailedMaterial(CurrentRoundMaterial);
            // The bonus tile is taken out of ActiveTiles so the DiscardTilesInUse call at the end
            // leaves it alive as the new nest card.
            var bonusCard = ActiveTiles[0];
            ActiveTiles.Remove(bonusCard);

            WorldController.BirdHouse.SetTrigger(
                BirdHouseAnimationNames.DoorsOpenTrigger);

            yield return WaitUntilSoundDone(Settings.SfxKeys.DoorOpen); //0.25f
            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.OpenTrigger);
            bonusCard.SetTrigger(TileTrigger.ToCuckoo);

            yield return WaitUntilSoundDone(Settings.SfxKeys.CuckooClock); //0.25f

            yield return GameCoroutineService.WaitForSeconds(0.25f);

            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.SpringOutTrigger);
            bonusCard.SetTrigger(TileTrigger.JumpToCuckoo);
            PlaySound(Settings.SfxKeys.CuckooSpring);

            // Polls the cuckoo animator each frame until it reaches the tag where the tile should
            // attach.
            while (!WorldController.Cuckoo.IsCurrentTag(
                                WorldController.Cuckoo.GetCuckooAnimString(
                                    CuckooAnimationNames
                                        .TileAttachTag)))
                yield return 0;

            // Reparenting with zeroed local transform snaps the card to the cuckoo's tile holder.
            bonusCard.transform.SetParent(WorldController.Cuckoo.TileParentGameObject
                .transform);
            bonusCard.transform.localPosition = Vector3.zero;
            bonusCard.transform.localRotation = Quaternion.identity;
            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames
                .SpringOutFinishTrigger);
            yield return GameCoroutineService.WaitForSeconds(2.5f);

            WorldController.SetScoreCardSceneActive(true);
            WorldController.ScoreTree.MakeAllNestTilesIdle();

            WorldController.BirdHouse.SetTrigger(
                BirdHouseAnimationNames.DoorsCloseTrigger);

            // The cuckoo moves under the score tree with its local position and rotation reset.
            WorldController.Cuckoo.MyTransform.SetParent(WorldController.ScoreTree.GetTransform, true);
            WorldController.Cuckoo.MyTransform.localPosition = Vector3.zero;
            WorldController.Cuckoo.MyTransform.localRotation = Quaternion.identity;
            // The current card count chooses the nest the cuckoo drops the card into.
            WorldController.Cuckoo.SetDropTileTrigger(WorldController.ScoreTree.GetNumberOfCards());

            PlayDelayedSound(Settings.SfxKeys.BirdSwoop, 0.15f);

            while (
                !WorldController.Cuckoo.IsCurrentTag(
                    WorldController.Cuckoo.GetCuckooAnimString(
                        CuckooAnimationNames.DropTileTag)))
                yield return 0;

            // Once the drop tag is reached, the card moves into the current nest, turns 180
            // degrees about y and plays the drop animation for that nest index.
            WorldController.SetScoreCameraPushedIn(true);
            bonusCard.transform.SetParent(WorldController.ScoreTree.GetCurrentNestTransform(), true);
            bonusCard.transform.localPosition = Vector3.zero;
            bonusCard.transform.localRotation = Quaternion.Euler(0, 180, 0);
            bonusCard.SetTrigger(WordTileView.GetDropTileTriggerFromInt(WorldController.ScoreTree
                .GetNumberOfCards()));
            bonusCard.SetTrigger(TileTrigger.DropIn);
            PlayDelayedSound(Settings.SfxKeys.TileLand, 0.65f);

            yield return GameCoroutineService.WaitForSeconds(1.25f);

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.FillAllTheNestsWithWordsYouMake);

            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.ResetTrigger);
            WorldController.ResetCuckooPosition();

            // The card is recorded on the score tree under the current correct word, and the tile
            // object is kept as its visual.
            WorldController.ScoreTree.AddNewCard(PlayerDataService.CurrentCorrectWord, TryToGetTileMaterial());
            WorldController.ScoreTree.AddTileReferenceToList(bonusCard);
            // Clears the remaining tiles and releases the drop zones; the bonus card survives
            // because it was removed earlier.
            DiscardTilesInUse();
        }

        /// <summary>
        /// Maps indices 0 to 3 to Position1 to Position4; any other value falls back to Position1.
        /// </summary>
        private TileTrigger GetTileTriggerPositionFromInt(int position)
        {
            switch (position)
            {
                case 0: return TileTrigger.Position1;
                case 1: return TileTrigger.Position2;
                case 2: return TileTrigger.Position3;
                case 3: return TileTrigger.Position4;
                default: return TileTrigger.Position1;
            }
        }

        /// <summary>
        /// Slides up to four tiles in, one on each pendulum swing. In an isolate game it then hops
        /// the prefilled tiles out of the hatch into their boxes and finally moves the camera in.
        /// </summary>
        protected System.Collections.Generic.IEnumerator<float> TilesSlideIn()
        {
            // Four steps in all, even when fewer tiles exist; steps with no tile only wait for the
            // swing and play the tick or tock.
            for (var tileIndex = 0; tileIndex < 4; tileIndex++)
            {
                // Indices 1 and 2 are swapped, so tiles arrive in the order 0, 2, 1, 3; step 1,
                // for example, waits for a right swing and moves tile 2.
                var adjustedTileIndex = tileIndex;
                switch (adjustedTileIndex)
                {
                    case 1:
                        adjustedTileIndex = 2;
                        break;
                    case 2:
                        adjustedTileIndex = 1;
                        break;
                }

                // Even steps wait for the left-swing tag and odd steps for the right-swing tag,
                // which paces the slide-ins with the pendulum animation.
                while (
                    !WorldController.BirdHouse.IsCurrentPendulumTag(WorldController.BirdHouse.GetBirdHouseAnimString(
                        tileIndex % 2 == 0 ? BirdHouseAnimationNames.PendulumSwingLeftTag : BirdHouseAnimationNames.PendulumSwingRightTag))
                )
                    yield return 0;

                if (tileIndex == 0)
                    PlayDelayedSound(Settings.SfxKeys.TileEntrance, 0.5f);

                // The slide sound plays on step 1, and on step 3 only when a fourth tile exists.
                if (tileIndex == 1)
                    PlaySound(Settings.SfxKeys.TileSlide);
                else if (tileIndex == 3 && tileIndex < ActiveTiles.Count)
                    PlaySound(Settings.SfxKeys.TileSlide);

                // The tile is placed at its default slot before its position trigger fires.
                if (adjustedTileIndex < ActiveTiles.Count)
                {
                    ActiveTiles[adjustedTileIndex].transform.position =
                        WorldController.BirdHouse.GetTileDefaultPositionTransform(adjustedTileIndex).position;
                    ActiveTiles[adjustedTileIndex].SetTrigger(GetTileTriggerPositionFromInt(adjustedTileIndex));
                }

                PlaySound(tileIndex % 2 == 0 ? Settings.SfxKeys.TickAlt : Settings.SfxKeys.TockAlt);
            }

            // After the fourth step, waits for the pendulum to settle into its idle tag.
            while (
                !WorldController.BirdHouse.IsCurrentPendulumTag(WorldController.BirdHouse.GetBirdHouseAnimString(BirdHouseAnimationNames.PendulumIdleTag))
            )
                yield return 0;

            PlaySound(Settings.SfxKeys.DongLight);

            if (PlayerDataService.IsIsolateGame)
            {
                WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                    true);

                yield return GameCoroutineService.WaitForSeconds(0.5f);

                // Starts at index 4 because the prefilled tiles were appended after the four slot
                // tiles; each tile appears at its box's snap point and hops out of the door for
                // that box.
                for (var i = 4; i < ActiveTiles.Count; i++)
                {
                    ActiveTiles[i].transform.position =
                        WorldController.BirdHouse
                            .GetWordTileSnapTransform(ActiveTiles[i].Practice1SlotNum).position;

                    ActiveTiles[i].SetTrigger(WordTileView.GetHopOutDoorTriggerFromInt(ActiveTiles[i]
                        .Practice1SlotNum));
                }
            }

            yield return GameCoroutineService.WaitForSeconds(1f);

            WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                false);

            yield return GameCoroutineService.WaitForSeconds(1f);

            // Moves the camera in once the hatch has closed.
            WorldController.CameraIn();
        }

        protected void UnlockAllTileInput()
        {
            for (var i = 0; i < ActiveTiles.Count; i++)
            {
                ActiveTiles[i].InputBlocked = false;
            }
        }

        protected void LockAllTileInput()
        {
            for (var i = 0; i < ActiveTiles.Count; i++)
            {
                ActiveTiles[i].InputBlocked = true;
            }
        }

        protected void UnlockSpecificTileInput(WordBirdTile tile)
        {
            tile.InputBlocked = false;
        }

        protected void LockSpecificTileInput(WordBirdTile tile)
        {
            tile.InputBlocked = true;
        }

        /// <summary>
        /// Locks every input. The SliderLocked setter also turns the tile attract effect off,
        /// except in tutorial rounds.
        /// </summary>
        protected void LockAllInput()
        {
            LockAllTileInput();
            DoneButtonLocked = true;
            PendulumLocked = true;
            ChickadeeLocked = true;
            SliderLocked = true;
        }

        /// <summary>
        /// Unlocks every input; the SliderLocked setter may turn the attract effect on.
        /// </summary>
        protected void UnlockAllInput()
        {
            UnlockAllTileInput();
            DoneButtonLocked = false;
            PendulumLocked = false;
            ChickadeeLocked = false;
            SliderLocked = false;
        }

        /// <summary>
        /// Like UnlockAllInput but leaves the pendulum lock as it is.
        /// </summary>
        protected void UnlockJustGameplayInput()
        {
            UnlockAllTileInput();
            DoneButtonLocked = false;
            ChickadeeLocked = false;
            SliderLocked = false;
        }

        /// <summary>
        /// Destroys every tile still in the list, empties it and frees the bird house drop zones.
        /// Tiles removed from the list beforehand, such as an earned card, are not touched.
        /// </summary>
        protected void DiscardTilesInUse()
        {
            foreach (var tile in ActiveTiles)
                tile.Destroy();

            ActiveTiles.Clear();

            WorldController.BirdHouse.ReleaseDropZones();
        }

        /// <summary>
        /// Chickadee tap: with more than one touch it returns before any logging.
        /// </summary>
        protected override void OnChickadeeClicked(object sender, ClickableEventArgs args)
        {
            if (Input.touchCount > 1) return;

            // The analytics event records whether the tap was allowed, so taps made while locked
            // are still logged.
            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    "word_bird", !ChickadeeLocked);
            interactionEvent.SetObjectValue("");

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);

            // Only an unlocked tap restarts the idle timer, stops any running WA1 feedback,
            // animates the chickadee, speaks the word and turns the tiles toward it for a second.
            if (ChickadeeLocked) return;

            GameInactivityService.Restart(false);

            TryKillWA1Feedback();

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);

            PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 1);
        }


        protected override void OnCuckooClicked(object sender, ClickableEventArgs args)
        {
            // Only the multi-touch guard; a cuckoo tap has no other effect here.
            if (Input.touchCount > 1) return;
        }

        protected override void OnDoneButtonClicked(object sender, ClickableEventArgs args)
        {
            //this only deals with the Done BUTTON. NOT the tutorial feedback checkmark
            if (Input.touchCount > 1) return;

            // Logged as allowed only when the lock is off and the bird house reports the button as
            // enabled.
            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    "done_button", !DoneButtonLocked && WorldController.BirdHouse.DoneButtonEnabled);
            interactionEvent.SetObjectValue("");

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);

            // The lock flag and the bird house's enabled state must both allow the tap.
            if (DoneButtonLocked) return;

            if (!WorldController.BirdHouse.DoneButtonEnabled) return;

            // Submitting stops idle prompts; the sequence started below sets the next state.
            GameInactivityService.State = InactivityState.None;

            // Tiles, slider, chickadee and checkmark are locked so nothing changes the boxes while
            // the answer is judged; the pendulum was already locked by TryPendulum.
            DoneButtonLocked = true;
            ChickadeeLocked = true;
            SliderLocked = true;
            LockAllTileInput();
            WorldController.BirdHouse.SetButtonEnabled(false);
            WorldController.HelpingHand.Hide();

            WorldController.BirdHouse.DisableAllBoxLights();

            PlaySound(Settings.SfxKeys.ButtonClick);

            // Read before CommonWASequence raises WALevel, so this reflects failures before this
            // submit. Example: on a third submit WALevel is 2 and the event type is
            // TakeAwayLetter; on a second submit it is 1 and the type is Normal.
            var hasWA = WALevel == 2;
            // Correct when the combined box string equals the target word; a bonus round always
            // counts as correct.
            var isWordCorrect =
                WorldController.BirdHouse.GetCombinedTileString() ==
                PlayerDataService.CurrentCorrectWord || PlayerDataService.IsBonusRound;

            // Non-read games report the per-box string array and read games report the combined
            // string.
            var submitEvent = new SubmitEvent(isWordCorrect, hasWA ? SubmitEvent.EventType.TakeAwayLetter : SubmitEvent.EventType.Normal, !PlayerDataService.IsReadGame?(object)WorldController.BirdHouse.GetCombinedTileStringArray():WorldController.BirdHouse.GetCombinedTileString(), PlayerDataService.CurrentCorrectWord);

            _learningAnalyticsService.AddAnalyticsEvent(submitEvent);

            // The same test picks the outcome coroutine, both run under the core tag so OnDestroy
            // can stop them.
            if (WorldController.BirdHouse.GetCombinedTileString() ==
                PlayerDataService.CurrentCorrectWord || PlayerDataService.IsBonusRound)
                GameCoroutineService.Run(CorrectAnswerSequence(), Settings.CoreGameCoroutineTag);
            else
                GameCoroutineService.Run(CommonWASequence(), Settings.CoreGameCoroutineTag);
        }

        protected override void OnPendulumClicked(object sender, ClickableEventArgs args)
        {
            // Pendulum tap: with more than one touch it returns before any logging.
            if (Input.touchCount > 1) return;

            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    "pendulum", !PendulumLocked);

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);

            // Any logged tap tries to start the round; TryPendulum does nothing while the pendulum
            // is locked.
            TryPendulum();
        }

        protected override void OnGroundClicked(object sender, ClickableEventArgs args)
        {
            if (Input.touchCount > 1) return;

            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    "ground", false);

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);
        }

        protected override void OnSlot1Clicked(object sender, ClickableEventArgs args)
        {
            if (Input.touchCount > 1) return;

            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    PlayerDataService.IsBuildGame?"answer_box_left":"answer_box", false);

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);
        }

        protected override void OnSlot2Clicked(object sender, ClickableEventArgs args)
        {
            if (Input.touchCount > 1) return;

            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    PlayerDataService.IsBuildGame?"answer_box_center":"answer_box", false);

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);
        }

        protected override void OnSlot3Clicked(object sender, ClickableEventArgs args)
        {
            if (Input.touchCount > 1) return;

            var interactionEvent =
                new TapInteractionEvent(new Vector2(args.PointerEventData.position.x,
                    args.PointerEventData.position.y),
                    PlayerDataService.IsBuildGame?"answer_box_right":"answer_box", false);

            _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);
        }

        protected override void OnPendulumDragged(object sender, DraggableEventArgs args)
        {
            // A pendulum drag start counts as a pull, like a tap; the drag end is only logged.
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.OnDragBegin:
                    // The multi-touch guard covers only the drag start; drag ends are always
                    // logged.
                    if (Input.touchCount > 1) return;

                    var dragBeginName = "pendulum";
                    var dragBeginInputBlocked = !PendulumLocked;

                    var beginEvent = new DragBeginInteractionEvent(
                        new Vector2(args.DragPosition[0], args.DragPosition[1]),
                        dragBeginName, dragBeginInputBlocked);

                    _learningAnalyticsService.AddAnalyticsEvent(beginEvent);

                    // Start time for the duration reported at drag end.
                    _dragStartTime = Time.time;

                    TryPendulum();

                    break;
                case DraggableEventArgs.EventType.OnDragEnd:
                    var dragEndName = "pendulum";

                    // The second vector is DragPosition minus DragDelta, and the duration is in
                    // milliseconds, for example a start at 10.0 s and an end at 10.35 s gives 350.
                    var dragEndEvent = new DragEndInteractionEvent(
                        new Vector2(args.DragPosition[0], args.DragPosition[1]),
                        new Vector2(args.DragPosition[0] - args.DragDelta[0],
                            args.DragPosition[1] - args.DragDelta[1]),
                        dragEndName, (long) ((Time.time - _dragStartTime) * 1000));

                    _learningAnalyticsService.AddAnalyticsEvent(dragEndEvent);

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the round intro at most once per unlock: the pendulum is locked before
        /// CommonIntro runs, so a tap and a drag start arriving together cannot run it twice.
        /// </summary>
        private void TryPendulum()
        {
            if (PendulumLocked) return;

            GameInactivityService.State = InactivityState.None;

            // After locking, idle prompts and the helping hand are cleared and the pendulum-up
            // animation plays.
            PendulumLocked = true;
            HideHelpingHand();
            WorldController.BirdHouse.SetTrigger(
                BirdHouseAnimationNames.PendulumUpTrigger);

            GameCoroutineService.Run(CommonIntro(), Settings.CoreGameCoroutineTag);
        }

        protected override void OnSliderDragged(object sender, DraggableEventArgs args)
        {
            switch (args.DragType)
            {
                // A tap on the slider is logged and can start the practice tutorial slider
                // sequence; this path does not check SliderLocked.
                case DraggableEventArgs.EventType.OnClick:
                { if (Input.touchCount > 1) return;

                    var name = "slider";
                    var inputBlocked = !SliderLocked;

                    var interactionEvent =
                        new TapInteractionEvent(
                            new Vector2(args.PointerEventData.position.x, args.PointerEventData.position.y),
                            name, inputBlocked);
                    interactionEvent.SetObjectValue("");
                    _learningAnalyticsService.AddAnalyticsEvent(interactionEvent);

                    if (PracticeGamesTutorialSliderAction)
                    {
                        GameCoroutineService.Run(PracticeGamesTutorialSliderSequence());
                        PracticeGamesTutorialSliderAction = false;
                        SliderLocked = true;
                    }

                    break;
                }
                // Drag phases go to the three handlers below.
                case DraggableEventArgs.EventType.OnDragBegin:
                    OnSliderBeginDrag(args);
                    break;
                case DraggableEventArgs.EventType.OnDrag:
                    OnSliderDragging(args);
                    break;
                case DraggableEventArgs.EventType.OnDragEnd: // OnDragCanceled is the same value
                    OnSliderEndDrag(args);
                    break;
            }
        }

        private void OnSliderBeginDrag(DraggableEventArgs args)
        {
            // Logging happens before the lock check, so blocked drag starts are still recorded.
            if (Input.touchCount > 1) return;

            var name = "slider";
            var inputBlocked = !SliderLocked;

            var beginEvent =
                new DragBeginInteractionEvent(
                    new Vector2(args.DragPosition[0], args.DragPosition[1]),
                    name, inputBlocked);
            beginEvent.SetObjectValue("");

            _dragStartTime = Time.time;

            _learningAnalyticsService.AddAnalyticsEvent(beginEvent);

            // A locked slider refuses the grab, so the drag and end handlers ignore the rest of
            // this gesture.
            if (SliderLocked) return;

            // A practice tutorial drag runs the scripted slider sequence and locks the slider, so
            // the grab below has no further effect until it is unlocked.
            if (PracticeGamesTutorialSliderAction)
            {
                GameCoroutineService.Run(PracticeGamesTutorialSliderSequence());
                PracticeGamesTutorialSliderAction = false;
                SliderLocked = true;
            }

            // In tutorial rounds the guiding hand is hidden; otherwise the slider light turns on
            // for the first use in a round once the boxes are filled.
            if (PlayerDataService.IsTutorialRound)
            {
                WorldController.HelpingHand.Hide();
            }
            else if (!WorldController.SliderUsedAtLeastOnce &&
                WorldController.BirdHouse.HaveNeededNumberOfTiles())
            {
                WorldController.BirdHouse.SetSliderTrigger(SliderAnimationNames.LightOnTrigger);
            }

            // Any drag counts as activity: the idle timer restarts and running WA1 feedback stops.
            GameInactivityService.Restart(false);
            
            TryKillWA1Feedback();

            // The start position, end flag and grab flag are reset on every accepted grab.
            _sliderStartPos = args.DragPosition;

            _sliderDraggedToEnd = false;
            
            _sliderGrabbed = true;
        }

        /// <summary>
        /// Moves the slider with the pointer and starts blending once. Within SliderPullThreshold
        /// of the start, each event restarts a follow coroutine aimed at the slider's current
        /// position; after that, CalculateFreeDrag moves the target.
        /// </summary>
        private void OnSliderDragging(DraggableEventArgs args)
        {
            if (SliderLocked) return;

            if (!_sliderGrabbed) return;

            GameInactivityService.Restart(false);
            
            TryKillWA1Feedback();

            if ((args.DragPosition - _sliderStartPos).magnitude < SliderPullThreshold)
            {
                _sliderDragging = true;

                // The previous follow coroutine is stopped so only one coroutine writes the slider
                // position.
                if (_sliderLerpCoroutine != null) GameCoroutineService.KillCoroutine(_sliderLerpCoroutine);

                _sliderTargetPos = WorldController.BirdHouse.SliderLocator.position;
                _sliderLerpCoroutine = GameCoroutineService.Run(SliderLerpToPosition(), Settings.CoreGameCoroutineTag);
            }

            if (_sliderDragging) CalculateFreeDrag(args);

            // Blending starts only outside read games, with enough tiles in the boxes, the first
            // time the slider x passes the first box's snap x.
            if (WorldController.BirdHouse.HaveNeededNumberOfTiles() &&
                           !PlayerDataService.IsReadGame &&
                           !_sliderPlayedPhoneme[0] &&
                           WorldController.BirdHouse.SliderLocator.position.x >
                           WorldController.BirdHouse.GetWordTileSnapTransform(0).position.x)
            {
                _sliderPlayedPhoneme[0] = true;

                GameCoroutineService.Run(StartTileBlendingAnimations(), Settings.CoreGameCoroutineTag);
                // Saves the done-button lock and each tile's input lock, then locks them all, so
                // StartTileBlendingAnimations can restore exactly the earlier state.
                _doneButtonPreviousLockState = DoneButtonLocked;

                DoneButtonLocked = true;

                _tilePreviousLockStatus = new bool[ActiveTiles.Count];

                for (int i = 0; i < ActiveTiles.Count; i++)
                {
                    var tile = ActiveTiles[i];
                    if (tile != null)
                    {
                        _tilePreviousLockStatus[i] = tile.InputBlocked;
                        tile.InputBlocked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Release of the slider. It needs both an accepted grab and a started drag, and it logs
        /// the drag duration in milliseconds.
        /// </summary>
        private void OnSliderEndDrag(DraggableEventArgs args)
        {
            if (!_sliderDragging) return;

            if (!_sliderGrabbed) return;

            var name = "slider";

            var endEvent =
                new DragEndInteractionEvent(
                    new Vector2(args.DragPosition[0], args.DragPosition[1]),
                    new Vector2(args.DragPosition[0] - args.DragDelta[0],
                        args.DragPosition[1] - args.DragDelta[1]),
                    name, (long) ((Time.time - _dragStartTime) * 1000));

            endEvent.SetObjectValue("");

            _learningAnalyticsService.AddAnalyticsEvent(endEvent);

            // While locked, the grab and drag flags are left set and the slider is not returned.
            if (SliderLocked)
            {
                return;
            }

            // Both follow mechanisms stop: the tracked handle and anything tagged "SliderLerp".
            _sliderDragging = false;
            _sliderGrabbed = false;

            GameCoroutineService.KillCoroutine(_sliderLerpCoroutine);
            GameCoroutineService.KillAll("SliderLerp");

            // Same blend check as in OnSliderDragging, so a release that crosses the first box in
            // its last movement still starts blending.
            if (WorldController.BirdHouse.HaveNeededNumberOfTiles() && !PlayerDataService.IsReadGame && !_sliderPlayedPhoneme[0] &&
                WorldController.BirdHouse.SliderLocator.position.x >
                 WorldController.BirdHouse.GetWordTileSnapTransform(0).position.x)
            {
                _sliderPlayedPhoneme[0] = true;

                GameCoroutineService.Run(StartTileBlendingAnimations(), Settings.CoreGameCoroutineTag);
                _doneButtonPreviousLockState = DoneButtonLocked;

                DoneButtonLocked = true;

                _tilePreviousLockStatus = new bool[ActiveTiles.Count];

                for (int i = 0; i < ActiveTiles.Count; i++)
                {
                    var tile = ActiveTiles[i];
                    if (tile != null)
                    {
                        _tilePreviousLockStatus[i] = tile.InputBlocked;
                        tile.InputBlocked = true;
                    }
                }
            }

            // Locking here releases the wait inside StartTileBlendingAnimations. When no blend
            // happened, the slider light pulses instead, only outside read and tutorial rounds,
            // before the first use and with enough tiles.
            if (_sliderPlayedPhoneme[0]) SliderLocked = true;
            else if (!PlayerDataService.IsReadGame &&
                    !PlayerDataService.IsTutorialRound &&
                    !WorldController.SliderUsedAtLeastOnce &&
                    WorldController.BirdHouse.HaveNeededNumberOfTiles())
            {
                WorldController.BirdHouse.SetSliderTrigger(SliderAnimationNames.LightPulseTrigger);
            }

            // The slider always eases back to the left extreme after a release that got this far.
            GameCoroutineService.Run(ReturnSliderToStart(), Settings.CoreGameCoroutineTag);
        }

        /// <summary>
        /// Follows _sliderTargetPos each frame, moving a fraction 15 times deltaTime of the
        /// remaining gap, which is 0.25 per frame at 60 fps. It can only end itself while not
        /// dragging and within 0.001 of the target; during a drag it runs until it is stopped.
        /// </summary>
        private System.Collections.Generic.IEnumerator<float> SliderLerpToPosition()
        {
            while (true)
            {
                var sliderPos = WorldController.BirdHouse.SliderLocator.position;
                var diff = sliderPos - _sliderTargetPos;
                // The stopping distance is measured before this step, and on exit the slider snaps
                // onto the target.
                sliderPos = Vector3.Lerp(sliderPos, _sliderTargetPos, 15 * Time.deltaTime);
                WorldController.BirdHouse.SliderLocator.position = sliderPos;
                if (!_sliderDragging && Mathf.Abs(diff.magnitude) < 0.001f)
                {
                    WorldController.BirdHouse.SliderLocator.position = _sliderTargetPos;
                    break;
                }

                yield return 0;
            }
        }
        protected System.Collections.Generic.IEnumerator<float> SliderLerpToSpecificPosition(Vector3 toPosition)
        {
            // Only x is taken from the requested point; the slider keeps its own y and z.
            toPosition.y = WorldController.BirdHouse.SliderLocator.position.y;
            toPosition.z = WorldController.BirdHouse.SliderLocator.position.z;
            while (true)
            {
                var sliderPos = WorldController.BirdHouse.SliderLocator.position;
                var diff = sliderPos - toPosition;
                sliderPos = Vector3.Lerp(sliderPos, toPosition, 15 * Time.deltaTime);
                WorldController.BirdHouse.SliderLocator.position = sliderPos;
                // Stops within 0.0005 of the point and snaps onto it, using the same 15 times
                // deltaTime easing.
                if (Mathf.Abs(diff.magnitude) < 0.0005f)
                {
                    WorldController.BirdHouse.SliderLocator.position = toPosition;
                    break;
                }

                yield return 0;
            }
        }

        public System.Collections.Generic.IEnumerator<float> ReturnSliderToStart(bool doNotUnlockAfterwards = false)
        {
            // Ends any "SliderLerp" movement so the return is not overridden; this coroutine
            // itself runs under whatever tag the caller gives it.
            GameCoroutineService.KillAll("SliderLerp");

            var l = 0;
            for (var i = 0; i < _sliderPlayedPhoneme.Length - 1; i++)
            {
                if (!_sliderPlayedPhoneme[i]) break;

                l++;
            }

            // Eases to the left extreme at the same rate, then snaps there once within 0.001.
            while (true)
            {
                var sliderPos = WorldController.BirdHouse.SliderLocator.position;
                var diff = sliderPos - WorldController.BirdHouse.SliderLeftExtreme.position;
                sliderPos = Vector3.Lerp(sliderPos, WorldController.BirdHouse.SliderLeftExtreme.position,
                    15 * Time.deltaTime);
                WorldController.BirdHouse.SliderLocator.position = sliderPos;
                if (Mathf.Abs(diff.magnitude) < 0.001f)
                {
                    WorldController.BirdHouse.SliderLocator.position =
                        WorldController.BirdHouse.SliderLeftExtreme.position;
                    break;
                }

                yield return 0;
            }

            // Clearing every blend flag allows the next pass over the first box to start blending
            // again.
            for (int i = 0; i < _sliderPlayedPhoneme.Length; i++)
                _sliderPlayedPhoneme[i] = false;


            yield return 0;
        }

        /// <summary>
        /// Only at WALevel 1: it stops coroutines tagged "WordBirdWA1Sequence" and, when at least
        /// one was running, calls WA1Reset to undo its effects.
        /// </summary>
        public void TryKillWA1Feedback()
        {
            if (WALevel != 1) return;

            var killed = GameCoroutineService.KillAll("WordBirdWA1Sequence");

            if (killed == 0) return;

            WA1Reset();
        }

        /// <summary>
        /// Raises WALevel and keeps it at most 2, so the sequence is 0, 1, 2, 2, and so on.
        /// </summary>
        private void IncrementWALevel()
        {
            WALevel++;

            if (WALevel > 2) WALevel = 2;
        }

        private void ResetWALevel()
        {
            WALevel = 0;
        }

        protected virtual System.Collections.Generic.IEnumerator<float> WA1Sequence()
        {
            yield return 0;
        }

        protected virtual System.Collections.Generic.IEnumerator<float> WA2Sequence(bool playThatsAlmostRight = false)
        {
            yield return 0;
        }

        private bool IsDistractorInBox()
        {
            // Only the first distractor is checked, against the tile in every current round
            // target.
            var distractor = PlayerDataService.Distractors[0];

            foreach (var target in WorldController.BirdHouse.GetCurrentRoundTileTargets())
                if (target.HasTile &&
                    distractor == target.GetTileInUse().SoundId)
                    return true;

            return false;
        }

        /// <summary>
        /// Counts boxes whose tile matches the character of the word at the same box index.
        /// Example: word "cat" with boxes c, o, t gives 2. A multi-letter tile such as "sh" is
        /// compared with a single character, so it never matches here.
        /// </summary>
        private int GetNumberOfMatchingLetters()
        {
            var matchingLetters = 0;

            // Starts at -1 because the counter is raised before each box is checked, so the first
            // box uses index 0.
            var adj = -1;

            foreach (var target in WorldController.BirdHouse.GetCurrentRoundTileTargets())
            {
                adj++;

                if (target.HasTile)
                    if (target.GetTileInUse().SoundId ==
                        PlayerDataService.CurrentCorrectWord[adj].ToString())
                        matchingLetters++;
            }

            return matchingLetters;
        }

        /// <summary>
        /// Failed-submit flow. After half a second, WALevel rises and the attempt is scored. The
        /// boxes' phonemes are recited, the chickadee and tiles react, and the tiles leave for the
        /// bin. The WA1 or WA2 follow-up then runs depending on the new WALevel.
        /// </summary>
        protected System.Collections.Generic.IEnumerator<float> CommonWASequence()
        {
            yield return GameCoroutineService.WaitForSeconds(0.5f);
            IncrementWALevel();

            ScoreService.AddWrongAttempt();

            //reset the tutorial.
            if (!PlayerDataService.IsReadGame)
                WorldController.SliderUsedAtLeastOnce = false;

            // The failed string is recorded as an answered attempt along with the wrong attempt.
            var data = new WordBirdAttemptDataPayload
            {
                AttemptedWord = WorldController.BirdHouse.GetCombinedTileString()
            };
            ScoreService.AddAnswered(data);

            // Build games only: almost right when the first distractor is not in any box or at
            // least two boxes match by position. Example: word "cat", distractor "m", boxes c, m,
            // t gives a distractor present but 2 matches, so true.
            var almostRight = false;

            if (PlayerDataService.IsBuildGame)
                almostRight = IsDistractorInBox() == false ||
                              GetNumberOfMatchingLetters() >= 2;

            // The recital of the boxes' phonemes is awaited before the chickadee reacts.
            yield return GameCoroutineService.WaitUntilDone(
                GameCoroutineService.Run(WorldController.BirdHouse.RecitePhonemes(true, false), Settings.CoreGameCoroutineTag));

            yield return GameCoroutineService.WaitForSeconds(0.5f);

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.NuhUhTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 1);

            yield return WaitUntilSoundDone(Settings.ChickeeKeys.Uhhunh);

            PlaySound(Settings.SfxKeys.Wrong);

            yield return GameCoroutineService.WaitForSeconds(1.2f);

            PlaySound(Settings.SfxKeys.GroupAww);

            // The gasp runs in parallel; the sequence waits its own second instead of waiting for
            // it.
            GameCoroutineService.Run(MakeTilesGasp(), Settings.CoreGameCoroutineTag);

            yield return GameCoroutineService.WaitForSeconds(1f);

            // The hatch opens and closes only when the bird house reports that tiles left.
            if (WorldController.BirdHouse.ExitWATiles())
                GameCoroutineService.Run(WorldController.BirdHouse.OpenAndCloseHatch(), Settings.CoreGameCoroutineTag);

            PlayDelayedSound(Settings.SfxKeys.BinHop, 0.5f);
            PlayDelayedSound(Settings.SfxKeys.BinLand, 1.25f);
            // Idle prompting is cleared so the WA follow-ups can set their own state.
            GameInactivityService.State = InactivityState.None;
            // At level 1 the player gets input back right away and WA1 runs under its own tag, so
            // TryKillWA1Feedback can stop it on the next chickadee tap or slider drag.
            if (WALevel == 1)
            {
                DoneButtonLocked = false;
                UnlockJustGameplayInput();

                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService.Run(WA1Sequence(), "WordBirdWA1Sequence"));
            }
            else if (WALevel == 2)
            {
                // At level 2, which is also every later failure, WA2 runs with the almost-right
                // hint.
                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService.Run(WA2Sequence(almostRight), "WordBirdWA2Sequence"));
            }
        }

        protected System.Collections.Generic.IEnumerator<float> MakeTilesGasp()
        {
            // Iterates a copy, because this coroutine yields between tiles while other sequences
            // may remove or destroy list entries.
            WordBirdTile[] tilesCopy = new WordBirdTile[ActiveTiles.Count];
            ActiveTiles.CopyTo(tilesCopy);
            foreach (var tile in tilesCopy)
            {
                // Tiles already removed from the game are skipped, and the others react one by
                // one, 0.15 seconds apart.
                if (!tile.RemovedFromGame)
                {
                    tile.SetTrigger(TileTrigger.Disappointed);
                    yield return GameCoroutineService.WaitForSeconds(0.15f);
                }
            }

            yield return GameCoroutineService.WaitForSeconds(1f);
        }

        private string GetRoundName()
        {
            string roundName;

            // Flags are checked in order read, isolate, build; when none is set the name is
            // "bonus".
            if (PlayerDataService.IsReadGame)
            {
                roundName = "decode_word";
            }
            else if (PlayerDataService.IsIsolateGame)
            {
                roundName = "isolate_sound";
            }
            else if (PlayerDataService.IsBuildGame)
            {
                roundName = "build_word";
            }
            else
            {
                roundName = "bonus";
            }

            return roundName;
        }

        /// <summary>
        /// Correct-submit flow. It scores the attempt, blends and celebrates the word outside bonus
        /// rounds, gives the card when there were no failures, logs the round end and moves to the
        /// next round.
        /// </summary>
        private System.Collections.Generic.IEnumerator<float> CorrectAnswerSequence()
        {

            // Any earlier failure in the round sends the round's material to AddFailedMaterial.
            if (WALevel > 0)
                AddFailedMaterial(CurrentRoundMaterial);

            var data = new WordBirdAttemptDataPayload
            {
                AttemptedWord = WorldController.BirdHouse.GetCombinedTileString()
            };
            ScoreService.AddAnswered(data);

            yield return GameCoroutineService.WaitForSeconds(0.5f);

            if (!PlayerDataService.IsBonusRound)
            {
                // The leftover tiles turn to face the new word tile; the checks skip tiles sitting
                // in a box, tiles removed from the game and tiles without a home slot.
                var targetTile = CreateBlendedWordTile();

                //make all tiles stare at correct tile, so that they don't run into it going out of the bird house.
                for (var i = 0; i < ActiveTiles.Count; i++)
                {
                    if (ActiveTiles[i].CurrentTarget != null) continue;

                    if (ActiveTiles[i].RemovedFromGame) continue;

                    if (!ActiveTiles[i].HomeSlot.HasValue) continue;

                    ActiveTiles[i].KillIdleBreaks();
                    ActiveTiles[i].LookAtTarget(targetTile.CenterTransform);
                }

                // Only build and isolate games blend; read games go straight to the hop-away.
                if (!PlayerDataService.IsReadGame)
                    yield return GameCoroutineService.WaitUntilDone(
                        GameCoroutineService.Run(BlendingSequence(targetTile), Settings.CoreGameCoroutineTag));

                // The leftover tiles hop away according to their home slot.
                for (var i = 0; i < ActiveTiles.Count; i++)
                {
                    if (ActiveTiles[i].CurrentTarget != null) continue;

                    if (ActiveTiles[i].RemovedFromGame) continue;

                    if (!ActiveTiles[i].HomeSlot.HasValue) continue;

                    ActiveTiles[i].SetTrigger(
                        WordTileView.GetHopAwayTriggerFromInt(ActiveTiles[i].HomeSlot.Value));
                }

                // The card is earned only on a first-try success; any failure leads to the
                // not-earned ending.
                if (WALevel == 0)
                    yield return GameCoroutineService.WaitUntilDone(
                        GameCoroutineService.Run(RoundEndCardEarned(targetTile), Settings.CoreGameCoroutineTag));
                else
                    yield return GameCoroutineService.WaitUntilDone(
                        GameCoroutineService.Run(RoundEndCardNotEarned(targetTile), Settings.CoreGameCoroutineTag));
            }
            else
            {
                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService.Run(CorrectAnswerBonusSequence(), Settings.CoreGameCoroutineTag));
            }
            
            {
                // The round end event carries the elapsed milliseconds, 1 for a first-try success
                // and 0 otherwise, the round type, a fresh id and the round index.
                var adjustedElapsedTime = (long) ((Time.time - _roundStartTime) * 1000);
                
                var roundEndEvent = new RoundEndEvent( adjustedElapsedTime,
                    WALevel == 0?1:0, 
                    PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round", 
                Guid.NewGuid().ToString(),
                    PlayerDataService.CurrentRoundIndex);

                // Example: WALevel 1 reports scaffolding and 2 attempts. Because WALevel stops at
                // 2, four or more submissions still report 3 attempts.
                roundEndEvent.SetUsedScaffolding(WALevel >= 1);

                roundEndEvent.SetAttempts(WALevel + 1);

                _learningAnalyticsService.AddAnalyticsEvent(roundEndEvent);

                ScoreService.PopulateEndActivityRoundData();
            }

            // Hands over to the next round only after every awaited step above.
            TryStartNextRound();

            yield return 0;
        }

        private System.Collections.Generic.IEnumerator<float> BlendingSequence(WordBirdTile correctTile)
        {
            // Modules 5 and up use the short sound blend; lower modules use the long one.
            if (WorldController.Settings.Module >= 5)
            {
                yield return GameCoroutineService.WaitUntilDone(
                GameCoroutineService.Run(
                    WorldController.BirdHouse.ShortSoundBlending(),
                    Settings.CoreGameCoroutineTag));
            }
            else
            {
                yield return GameCoroutineService.WaitUntilDone(
                    GameCoroutineService.Run(
                        WorldController.BirdHouse.LongSoundBlending(),
                        Settings.CoreGameCoroutineTag));
            }


            // The word tile appears as the box tiles are removed, under the morph effect and poof
            // sound.
            correctTile.gameObject.SetActive(true);
            HideElkoninBoxTiles();
            WorldController.BirdHouse.PlayTileMorphVFX();
            PlaySound(Settings.SfxKeys.Poof);
            yield return GameCoroutineService.WaitForSeconds(1.1f);
            correctTile.SetBool(TileBool.Celebrate,true);
            PlayDelayedSound(Settings.SfxKeys.TileDance, 0.35f);

            // The tile speaks the word while celebrating, then the slider is sent home.
            yield return WaitUntilSoundDone(string.Format(Settings.TileKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

            yield return GameCoroutineService.WaitForSeconds(0.75f);
            correctTile.SetBool(TileBool.Celebrate, false);
            GameCoroutineService.KillAll("SliderLerp");
            GameCoroutineService.Run(ReturnSliderToStart(), Settings.CoreGameCoroutineTag);
        }

        private System.Collections.Generic.IEnumerator<float> RoundEndCardNotEarned(WordBirdTile targetTile)
        {
            // Not-earned ending: the word tile plays its WA animation and the leftover tiles hop
            // out toward the bin.
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsItAlt); //0.25f

            WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                true);

            // The whole word tile is not moved to the cuckoo or into ActiveTiles here; the final
            // DiscardTilesInUse destroys whatever the list still holds.
            targetTile.SetTrigger(TileTrigger.LargeWA);

            ResetTilesLookAt();

            if (!PlayerDataService.IsReadGame)
                yield return GameCoroutineService.WaitForSeconds(0.75f);

            // Only leftover tiles move: tiles in a box, removed tiles and tiles without a home
            // slot are skipped.
            for (var i = 0; i < ActiveTiles.Count; i++)
            {
                if (ActiveTiles[i].CurrentTarget != null) continue;

                if (ActiveTiles[i].RemovedFromGame) continue;

                if (!ActiveTiles[i].HomeSlot.HasValue) continue;

                ActiveTiles[i].SetTrigger(WordTileView.GetUnusedHopTriggerFromInt(ActiveTiles[i].HomeSlot.Value));
            }

            PlayDelayedSound(Settings.SfxKeys.BinHop, 0.5f);
            PlayDelayedSound(Settings.SfxKeys.BinLand, 1.25f);

            // Read games and the other games hear different try-again lines.
            yield return WaitUntilSoundDone(PlayerDataService.IsReadGame? Settings.NarratorVoKeys.LetsTryThisWordAgainLater: Settings.NarratorVoKeys.LetsPracticeThatWordAgainLater);

            WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.TapClosedTrigger);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 1.5f);

            yield return WaitUntilSoundDone(GetChickeeEncouragementAudio()); //0.25f
            yield return GameCoroutineService.WaitForSeconds(0.25f);
            WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                false);

            // Clears all listed tiles and frees the drop zones before the next round.
            DiscardTilesInUse();
        }

        private System.Collections.Generic.IEnumerator<float> RoundEndCardEarned(WordBirdTile targetTile)
        {
            // Earned ending: the word tile rides the cuckoo out, is spoken, and then drops into
            // the next nest on the score tree.
            WorldController.BirdHouse.SetTrigger(
                BirdHouseAnimationNames.DoorsOpenTrigger);

            yield return WaitUntilSoundDone(Settings.SfxKeys.DoorOpen); //0.25f

            // The tile is reset before the cuckoo takes it.
            targetTile.Reset();

            yield return 0;

            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.OpenTrigger);
            targetTile.SetTrigger(TileTrigger.ToCuckoo);

            yield return WaitUntilSoundDone(Settings.SfxKeys.CuckooClock); //0.25f

            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ThatsRight); //0.25f

            PlaySound(Settings.SfxKeys.SingleYay);

            yield return GameCoroutineService.WaitForSeconds(0.25f);

            while (!WorldController.Cuckoo.IsCurrentTag("CuckoAudioReady")) yield return 0;

            // The cuckoo's animator tags are polled here by literal names instead of through
            // GetCuckooAnimString.
            PlaySound(Settings.SfxKeys.CuckooSpring);
            targetTile.SetTrigger(TileTrigger.JumpToCuckoo);
            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.SpringOutTrigger);

            while (!WorldController.Cuckoo.IsCurrentTag("TileAttach"))
                yield return 0;

            // Snaps the tile to the cuckoo's holder once it reaches the attach tag.
            targetTile.transform.SetParent(WorldController.Cuckoo.TileParentGameObject
                .transform);
            targetTile.transform.localPosition = Vector3.zero;
            targetTile.transform.localRotation = Quaternion.identity;
            WorldController.Cuckoo.SetTrigger(CuckooAnimationNames
                .SpringOutFinishTrigger);
            yield return GameCoroutineService.WaitForSeconds(1.5f);

            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, true);
            MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 1);

            yield return WaitUntilSoundDone(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord));

            // Below module 8, the cuckoo flips the tile and flips it back around the chickadee's
            // line; module 8 and up skip the flip.
            if (WorldController.Settings.Module < 8)
            {
                WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.FlipTileTrigger);
                targetTile.SetTrigger(TileTrigger.CuckooFlip);
                PlayDelayedSound(Settings.SfxKeys.TileFlip, 0.5f);
                yield return GameCoroutineService.WaitForSeconds(1f);

                // The extra narrator line plays only in the first round.
                if (PlayerDataService.CurrentRoundIndex == 0)
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TheBirdsGotTheWord); //0.25f

                WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, true);
                MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 2);

                yield return WaitUntilSoundDone(GetChickeePunctuatingAudio());

                WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, false);
                WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);
                WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.FlipTileResetTrigger);
                targetTile.SetTrigger(TileTrigger.CuckooReturn);
                PlayDelayedSound(Settings.SfxKeys.TileFlip, 1.25f);

                // The tile leaves ActiveTiles here, so the DiscardTilesInUse calls below do not
                // destroy the earned card.
                ActiveTiles.Remove(targetTile);
                yield return GameCoroutineService.WaitForSeconds(1.5f);
            }
            else
            {
                if (PlayerDataService.CurrentRoundIndex == 0)
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TheBirdsGotTheWord); //0.25f
                else yield return GameCoroutineService.WaitForSeconds(0.75f);

                WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, true);
                MakeAllTilesLookAt(WorldController.Chickadee.MyTransform, killLookAfterSeconds: 2);

                yield return WaitUntilSoundDone(GetChickeePunctuatingAudio());

                WorldController.Chickadee.SetBool(ChickadeeAnimationNames.SpeakingFlag, false);
                WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);

                ActiveTiles.Remove(targetTile);
                yield return GameCoroutineService.WaitForSeconds(0.5f);
            }

            // Tutorial rounds play the earned-word voice lines in parallel and wait a fixed 2
            // seconds before clearing tiles, then add the fill-the-nests line; other rounds clear
            // at once and await the earned line plus a random congratulation.
            if (PlayerDataService.IsTutorialRound)
            {
                ResetTilesLookAt();
                WorldController.SetScoreCardSceneActive(true);
                WorldController.ScoreTree.MakeAllNestTilesIdle();
                targetTile.DestroyAnimalLetters();
                WorldController.BirdHouse.SetTrigger(
                    BirdHouseAnimationNames.DoorsCloseTrigger);

                // Runs alongside the cuckoo flight instead of being awaited.
                GameCoroutineService.Run(EarnedWordAudioCoroutine(), Settings.CoreGameCoroutineTag);

                WorldController.Cuckoo.MyTransform.SetParent(WorldController.ScoreTree.GetTransform, true);
                WorldController.Cuckoo.MyTransform.localPosition = Vector3.zero;
                WorldController.Cuckoo.MyTransform.localRotation = Quaternion.identity;
                WorldController.Cuckoo.SetDropTileTrigger(WorldController.ScoreTree.GetNumberOfCards());

                PlayDelayedSound(Settings.SfxKeys.BirdSwoop, 0.15f);

                while (
                    !WorldController.Cuckoo.IsCurrentTag(
                        WorldController.Cuckoo.GetCuckooAnimString(
                            CuckooAnimationNames.DropTileTag))
                )
                    yield return 0;

                targetTile.transform.SetParent(WorldController.ScoreTree.GetCurrentNestTransform(), true);
                targetTile.transform.localPosition = Vector3.zero;
                WorldController.SetScoreCameraPushedIn(true);
                targetTile.transform.localRotation = Quaternion.Euler(0, 180, 0);
                targetTile.SetTrigger(WordTileView.GetDropTileTriggerFromInt(WorldController.ScoreTree
                    .GetNumberOfCards()));
                targetTile.SetTrigger(TileTrigger.DropIn);
                PlayDelayedSound(Settings.SfxKeys.TileLand, 0.65f);
                
                // Gives the drop animation time to land before the other tiles are destroyed.
                yield return GameCoroutineService.WaitForSeconds(2.0f);

                DiscardTilesInUse();

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.FillInAllTheNestsBeforeTimesUpToWinTheGame);

                WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.ResetTrigger);
                WorldController.ResetCuckooPosition();
            }
            else
            {
                ResetTilesLookAt();
                WorldController.SetScoreCardSceneActive(true);
                WorldController.ScoreTree.MakeAllNestTilesIdle();
                targetTile.DestroyAnimalLetters();
                WorldController.BirdHouse.SetTrigger(
                    BirdHouseAnimationNames.DoorsCloseTrigger);

                WorldController.Cuckoo.MyTransform.SetParent(WorldController.ScoreTree.GetTransform, true);
                WorldController.Cuckoo.MyTransform.localPosition = Vector3.zero;
                WorldController.Cuckoo.MyTransform.localRotation = Quaternion.identity;
                WorldController.Cuckoo.SetDropTileTrigger(WorldController.ScoreTree.GetNumberOfCards());

                PlayDelayedSound(Settings.SfxKeys.BirdSwoop, 0.15f);

                while (
                    !WorldController.Cuckoo.IsCurrentTag(
                        WorldController.Cuckoo.GetCuckooAnimString(
                            CuckooAnimationNames.DropTileTag))
                )
                    yield return 0;

                WorldController.SetScoreCameraPushedIn(true);
                targetTile.transform.SetParent(WorldController.ScoreTree.GetCurrentNestTransform(), true);
                targetTile.transform.localPosition = Vector3.zero;
                targetTile.transform.localRotation = Quaternion.Euler(0, 180, 0);
                targetTile.SetTrigger(WordTileView.GetDropTileTriggerFromInt(WorldController.ScoreTree
                    .GetNumberOfCards()));
                targetTile.SetTrigger(TileTrigger.DropIn);
                PlayDelayedSound(Settings.SfxKeys.TileLand, 0.65f);
                // Clears leftover tiles right after the drop starts; the card itself is no longer
                // in the list.
                DiscardTilesInUse();

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedThisWord); //0.25f
                // Random.Range with ints excludes the upper bound, so every entry of Congrats can
                // be picked.
                var congratsVO = UnityEngine.Random.Range(0, WorldController.Settings.NarratorVoKeys.Congrats.Length);
                yield return WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.Congrats[congratsVO]); //0.25f
                
                WorldController.Cuckoo.SetTrigger(CuckooAnimationNames.ResetTrigger);
                WorldController.ResetCuckooPosition();
            }

            // Records the card under the current correct word with the round's material and keeps
            // the tile as its visual.
            WorldController.ScoreTree.AddNewCard(PlayerDataService.CurrentCorrectWord, TryToGetTileMaterial());
            WorldController.ScoreTree.AddTileReferenceToList(targetTile);
        }

        protected System.Collections.Generic.IEnumerator<float> EarnedWordAudioCoroutine()
        {
            // Awaits the earned line, then starts a random congratulation without waiting for it.
            yield return WaitUntilSoundDone(Settings.NarratorVoKeys.YouveEarnedAWordForYourTree); //0.25f
            var congratsVO = UnityEngine.Random.Range(0, WorldController.Settings.NarratorVoKeys.Congrats.Length);
            PlaySound(WorldController.Settings.NarratorVoKeys.Congrats[congratsVO]);
        }

        private string GetChickeePunctuatingAudio()
        {
            // Refills and shuffles the bag of indices 0 to 5 when it is empty or missing.
            if (_chickeeRandomPunctuatingAudio == null || _chickeeRandomPunctuatingAudio.Count == 0)
            {
                _chickeeRandomPunctuatingAudio = new System.Collections.Generic.List<int> { 0, 1, 2, 3, 4, 5 };
                CollectionUtilities.Shuffle(_chickeeRandomPunctuatingAudio);
            }

            // Takes a random entry out of the bag. Example: bag [3, 0, 5], with index 1 drawn,
            // gives 0, which is AwesomeAlt, and leaves [3, 5].
            var rand = UnityEngine.Random.Range(0, _chickeeRandomPunctuatingAudio.Count);
            var audioNum = _chickeeRandomPunctuatingAudio[rand];
            _chickeeRandomPunctuatingAudio.RemoveAt(rand);

            switch (audioNum)
            {
                // The default label shares the case 0 line.
                default:
                case 0:
                    return Settings.ChickeeKeys.AwesomeAlt;
                case 1:
                    return Settings.ChickeeKeys.Awesome;
                case 2:
                    return Settings.ChickeeKeys.Alright;
                case 3:
                    return Settings.ChickeeKeys.Yes;
                case 4:
                    return Settings.ChickeeKeys.OhYeahAlt;   
                case 5:
                    return Settings.ChickeeKeys.Nice;
            }
        }

        private string GetChickeeEncouragementAudio()
        {
            // Same bag scheme with four entries; the default label shares the case 3 line.
            if (_chickeeRandomEncouragementAudio == null || _chickeeRandomEncouragementAudio.Count == 0)
            {
                _chickeeRandomEncouragementAudio = new System.Collections.Generic.List<int> {0, 1, 2, 3};
                CollectionUtilities.Shuffle(_chickeeRandomEncouragementAudio);
            }

            var rand = UnityEngine.Random.Range(0, _chickeeRandomEncouragementAudio.Count);
            var audioNum = _chickeeRandomEncouragementAudio[rand];
            _chickeeRandomEncouragementAudio.RemoveAt(rand);

            switch (audioNum)
            {
                case 0:
                    return Settings.ChickeeKeys.AlrightAlt;
                case 1:
                    return Settings.ChickeeKeys.Ok;
                case 2:
                    return Settings.ChickeeKeys.Yeah;
                default:
                case 3:
                    return Settings.ChickeeKeys.Mmhmmm;
            }
        }

        protected void HideElkoninBoxTiles()
        {
            // For every drop target holding a WordBirdTile, the tile is moved to the origin,
            // flagged removed from the game and detached from its target with a Replace change.
            foreach (var dropTarget in WorldController.BirdHouse.AllDropTargets)
            {
                // The as cast gives null for any other tile type, so such tiles are skipped.
                var tile = dropTarget.GetTileInUse() as WordBirdTile;

                if (tile != null)
                {
                    tile.transform.position = Vector3.zero;
                    tile.RemoveFromGame();
                    dropTarget.RemoveTile(AnswerChangeEvent.EventType.Replace, false, true);
                }
            }
        }

        /// <summary>
        /// Central sound call. With fromInactivity it first logs an inactivity prompt whose id is
        /// the sound key prefixed with "IP_", timed by the stored time or by the live idle time
        /// rounded up, for example 4.2 seconds is reported as 5.
        /// </summary>
        protected IPromise PlaySound(string soundToPlay, bool fromInactivity = false, bool useStoredTime = false)
        {
            if (fromInactivity)
            {
                var inactivityPromptEvent = new InactivityPromptEvent("IP_" + soundToPlay,
                    useStoredTime ? StoredInactivityTime : (long) Mathf.Ceil(GameInactivityService.IdleTime));

                _learningAnalyticsService.AddAnalyticsEvent(inactivityPromptEvent);
            }

            // An exception from the audio service is logged and turned into a failed promise, so
            // waiting coroutines end instead of throwing.
            try
            {
                return GameAudioService.Play(soundToPlay);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);

                return Promise.Failed(e);
            }
        }

        /// <summary>
        /// Resolves after the given whole seconds. It also stores the idle time that moment will
        /// reach, rounded up, for example 2.3 idle seconds plus 3 gives 6.
        /// </summary>
        protected IPromise WaitForSecondsPromise(int seconds)
        {
            StoredInactivityTime = (long) Mathf.Ceil(GameInactivityService.IdleTime + seconds);

            var promise = new Promise();

            GameCoroutineService.Run(WaitForSecondsCoroutine(promise, seconds), "WB_WaitforSecondsPromise");

            // Cancelling the promise stops every coroutine under the shared
            // "WB_WaitforSecondsPromise" tag, which ends all waits started by this method, not
            // only this one.
            promise.CancelRequested += (s, t) => { KillWaitForSecondsPromise(); };

            return promise;
        }

        protected System.Collections.Generic.IEnumerator<float> WaitForSecondsCoroutine(IPromise promise, int seconds)
        {
            yield return GameCoroutineService.WaitForSeconds(seconds);

            promise.Resolve();
        }

        private void KillWaitForSecondsPromise()
        {
            GameCoroutineService.KillAll("WB_WaitforSecondsPromise");
        }

        protected void PlayDelayedSound(string soundToPlay, float timeToWait)
        {
            // Fire and forget: the sound plays after the wait and nothing tracks its result.
            GameCoroutineService.Run(PlayDelayedSoundCoroutine(soundToPlay, timeToWait), "WB_DelayedSound");
        }

        private System.Collections.Generic.IEnumerator<float> PlayDelayedSoundCoroutine(string soundToPlay, float timeToWait)
        {
            yield return GameCoroutineService.WaitForSeconds(timeToWait);

            PlaySound(soundToPlay);
        }

        protected override IPromise PlayLevelIntroSequence()
        {
            // Sets ambient lighting from this colour string in flat mode; no intro animation is
            // played here.
            SetAmbientLighting("A8A8A8", UnityEngine.Rendering.AmbientMode.Flat);

            return Promise.Resolved();
        }

        protected override IPromise PlayLevelOutroSequence(bool isSuccess)
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// End of level. Success plays the won lines with all nests celebrating. Failure counts the
        /// cards, reads out the total, and uses group or single sounds by that count. Both paths
        /// end with GameEnd(true).
        /// </summary>
        protected override System.Collections.Generic.IEnumerator<float> LevelOutroSequence(bool isSuccess)
        {
            WorldController.SetScoreCardSceneActive(true);
            WorldController.ScoreTree.MakeAllNestTilesIdle();
            int randomCongrats;

            if (isSuccess)
            {
                randomCongrats = UnityEngine.Random.Range(0, WorldController.Settings.NarratorVoKeys.Congrats.Length);
                yield return WaitUntilSoundDone(Settings.SfxKeys.CaTransition);
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.YouFilledInAllTheNests); //0.25f
                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.AndWonTheGame); //0.25f
                PlaySound(Settings.SfxKeys.GroupYay);
                WorldController.ScoreTree.MakeAllNestTilesCelebrate();
                yield return GameCoroutineService.WaitForSeconds(0.5f);
                yield return WaitUntilSoundDone(WorldController.Settings.NarratorVoKeys.Congrats[randomCongrats]); //0.25f
                GameEnd(true);
            }
            else
            {
                // In the failure path this variable holds the number of cards on the tree, not a
                // random index.
                randomCongrats = WorldController.ScoreTree.GetNumberOfCards();

                // Zero cards uses the no-words line, and otherwise the count and a plural suffix
                // fill the format: 1 gives "" and 3 gives "s".
                yield return WaitUntilSoundDone(randomCongrats == 0
                    ? Settings.NarratorVoKeys.NoWords
                    : string.Format(Settings.NarratorVoKeys.XWordsFormat, randomCongrats, randomCongrats == 1 ? "" : "s")); //0.25f

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.GoodTry); //0.25f

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ButYouDidntWinThisTime); //0.25f

                WorldController.ScoreTree.MakeAllNestTilesDisappointed();

                // Group sounds play for more than one card, the single versions for zero or one.
                if (randomCongrats > 1)
                    yield return WaitUntilSoundDone(Settings.SfxKeys.GroupFail); //0.25f
                else
                    yield return WaitUntilSoundDone(Settings.SfxKeys.SingleFail); //0.25f

                yield return WaitUntilSoundDone(Settings.NarratorVoKeys.KeepPracticingYoullGetBetter); //0.25f

                WorldController.ScoreTree.MakeAllNestTilesGiggle();

                if (randomCongrats > 1)
                    yield return WaitUntilSoundDone(Settings.SfxKeys.GroupGiggle); //0.25f
                else
                    yield return WaitUntilSoundDone(Settings.SfxKeys.SingleLaugh); //0.25f

                GameEnd(true);
            }
        }

        protected override IPromise ResetForRound()
        {
            // Per-round reset: player data, score and material are renewed, drop colliders are
            // set, and the pendulum and checkmark lock until the intro unlocks them.
            PlayerDataService.ResetForRound();
            ScoreService.ResetForRound();
            SetCurrentRoundMaterial();

            WorldController.BirdHouse.SetTileDropTargetColliders();
            PendulumLocked = true;
            DoneButtonLocked = true;

            // Read games start with the slider counted as used, which keeps the blend attract
            // effect and the blend prompt from appearing in those rounds.
            WorldController.SliderUsedAtLeastOnce = false;
            if (PlayerDataService.IsReadGame)
                WorldController.SliderUsedAtLeastOnce = true;

            // Every round starts with no failures.
            ResetWALevel();

            WorldController.CameraOut();

            WorldController.Chickadee.SetBool(ChickadeeAnimationNames.OpenFlag, false);

            return Promise.Resolved();
        }

        protected override IPromise PlayRoundIntroSequence()
        {
            // Starts the intro in the background and resolves at once, so the caller does not wait
            // for the intro to finish.
            GameCoroutineService.Run(RoundIntroSequence(), Settings.CoreGameCoroutineTag);

            return Promise.Resolved();
        }

        private System.Collections.Generic.IEnumerator<float> RoundIntroSequence()
        {
            // Hides the score card, locks the slider, closes the hatch, resets the spotlights and
            // disables the checkmark before any tiles appear.
            WorldController.SetScoreCardSceneActive(false);
            SliderLocked = true;
            WorldController.BirdHouse.SetBool(BirdHouseAnimationNames.HatchOpenFlag,
                false);

            WorldController.BirdHouse.ResetSpotLightPositions();

            WorldController.BirdHouse.SetButtonEnabled(false);

            //Intro VO for the first round
            if (PlayerDataService.CurrentRoundIndex == 0)
            {
                // The first round adds the camera intro, one of two randomly chosen greeting pairs
                // and the chickadee hatching, then starts the music.
                WorldController.CameraStartIntro();
                yield return GameCoroutineService.WaitForSeconds(1.0f);
                // An integer range with an excluded upper bound gives 0 or 1, and the same value
                // later picks the matching chickadee reply.
                var randomInt = UnityEngine.Random.Range(0, 2);

                if (randomInt == 0)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.HeyBird);
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.ReadyToPlay);
                }
                else
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.LetsMakeWordsForTheBird);
                }

                WorldController.Chickadee.SetTrigger(ChickadeeAnimationNames.IntroTrigger);

                // The chickadee's reply waits for its audio-cue animator tag, and the intro
                // continues only after the intro-finished tag.
                while (!WorldController.Chickadee.IsCurrentTag(
                    WorldController.Chickadee.GetChickeeAnimString(ChickadeeAnimationNames.AudioCueAnimatorTag))) yield return 0;

                if (randomInt == 0)
                    PlaySound(Settings.ChickeeKeys.Alright);
                else
                    PlaySound(Settings.ChickeeKeys.Awesome);

                PlaySound(Settings.SfxKeys.ChickeeEggOpen);

                PlayDelayedSound(Settings.SfxKeys.ChickeeEggClose, 1.5f);

                while (!WorldController.Chickadee.IsCurrentTag(
                    WorldController.Chickadee.GetChickeeAnimString(ChickadeeAnimationNames
                        .IntroFinishedAnimatorTag))) yield return 0;

                WorldController.CameraIntroPullOut();
                yield return GameCoroutineService.WaitForSeconds(2f);
                PlaySound(Settings.SfxKeys.BackgroundMusic);
            }
            else
            {
                yield return GameCoroutineService.WaitForSeconds(1.0f);
            }

            // Bonus rounds build no tiles here; StartBonusSequence creates the bonus tile.
            if (!PlayerDataService.IsBonusRound) SetupCurrentRoundTiles();

            // The round start event carries the round type, a fresh id, the round index, the
            // target word and the tile choices.
            var roundStartEvent =
                new RoundStartEvent(PlayerDataService.IsTutorialRound ? "tutorial_round" : "gameplay_round",
                    Guid.NewGuid().ToString(), PlayerDataService.CurrentRoundIndex);
            roundStartEvent.SetTargetValue(PlayerDataService.CurrentCorrectWord);
            // GetPossibleChoices reads the tiles built just above, so it must run after
            // SetupCurrentRoundTiles.
            roundStartEvent.SetPossibleChoices(GetPossibleChoices());

            // Isolate rounds also report what the boxes already show.
            if (PlayerDataService.IsIsolateGame) roundStartEvent.SetShownValue(WorldController.BirdHouse.GetCombinedTileStringArray());

            _learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
            
            // Start of the round time measured by CorrectAnswerSequence.
            _roundStartTime = Time.time;
            yield return GameCoroutineService.WaitForSeconds(0.25f);

            if (!PlayerDataService.IsBonusRound)
            {
                // The first round adds two voice lines and the initial pendulum prompt; later
                // rounds only unlock the pendulum and use the subsequent prompt. Both show the
                // hand tweening over the pendulum.
                if (PlayerDataService.CurrentRoundIndex == 0)
                {
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TimeToPlayWordBird); //0.25f
                    yield return WaitUntilSoundDone(Settings.NarratorVoKeys.TapHereToGetStarted); //0.25f
                    PendulumLocked = false;
                    GameInactivityService.State = InactivityState.PendulumInitial;
                }
                else
                {
                    PendulumLocked = false;
                    GameInactivityService.State = InactivityState.PendulumSubsequent;
                }

                WorldController.HelpingHand.TweenFromTo(WorldController.BirdHouse.PendulumLocator.position,
                    WorldController.BirdHouse.PendulumUpperRightLocator.position, 0.5f, true, true);
            }
            else
            {
                // The bonus round skips the pendulum and goes straight to the bonus tile.
                GameCoroutineService.Run(StartBonusSequence(), Settings.CoreGameCoroutineTag);
            }
        }

        private string[] GetPossibleChoices()
        {
            // The first 3 tiles in a read game and the first 4 otherwise, taken from the shuffled
            // slot order; bonus rounds give an empty array. Isolate prefilled tiles sit after
            // index 3, so they are not included.
            string[] choices;
            if (!PlayerDataService.IsBonusRound)
            {
                int length;
                if (PlayerDataService.IsReadGame) length = 3;
                else length = 4;
                choices = new string[length];
                for(int i = 0; i < choices.Length; i++)
                {
                    choices[i] = ActiveTiles[i].SoundId;
                }
            }
            else
            {
                choices = new string[0];
            }

            return choices;
        }

        protected override IPromise PlayQuestionSequence()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise PlayCaSequence()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise CompleteCaSequence()
        {
            return Promise.Resolved();
        }

        protected virtual IPromise PlayWaSequence()
        {
            return Promise.Resolved();
        }

        protected void OnDestroy()
        {
            // Stops core-tag coroutines and all audio, then disposes the controller.
            GameCoroutineService.KillAll(Settings.CoreGameCoroutineTag);
            GameAudioService.StopAll();

            Dispose();
        }

        protected override IPromise SetupInactivityService()
        {
            // The base setup runs first, then each inactivity state is bound to the prompt it
            // plays; its response is returned unchanged.
            var response = base.SetupInactivityService();
            GameInactivityService.SetStateSequence(InactivityState.DoneButton, SubmitButtonSequence);
            GameInactivityService.SetStateSequence(InactivityState.PendulumInitial, DragPendulumSequenceInitial);
            GameInactivityService.SetStateSequence(InactivityState.PendulumSubsequent, DragPendulumSequenceSubsequent);
            // Both checkmark states share one prompt.
            GameInactivityService.SetStateSequence(InactivityState.TapTheCheckMark, TapTheCheckmarkSequence);
            GameInactivityService.SetStateSequence(InactivityState.TutorialTapCheckMark, TapTheCheckmarkSequence);
            GameInactivityService.SetStateSequence(InactivityState.WA0Idle, WA0InactivitySequence);
            GameInactivityService.SetStateSequence(InactivityState.WA1Idle, WA1InactivitySequence);
            GameInactivityService.SetStateSequence(InactivityState.WA2Idle, WA2InactivitySequence);
            GameInactivityService.SetStateSequence(InactivityState.DragLetterXToTheBox, DragLetterXToTheBox);
            GameInactivityService.SetStateSequence(InactivityState.DragLetterXHere, DragLetterXHere);
            GameInactivityService.SetStateSequence(InactivityState.DragTheSlider, DragTheSlider);
            GameInactivityService.SetStateSequence(InactivityState.DragItToTheXSpot, DragItToTheXSpot);
            GameInactivityService.SetStateSequence(InactivityState.Blend, BlendOutLoud);

            return response;
        }

        /// <summary>
        /// Called by the bird house through DoneButtonActiveFunction. Without kill it sets the idle
        /// prompt to Blend while the slider is unused or to DoneButton otherwise, and shows the
        /// attract effect and the read-aloud icon only when the slider is unlocked and unused and
        /// the boxes are filled. With kill it hides both and falls back to the WA0 or WA1 idle
        /// prompt; at WALevel 2 the state is left as it is.
        /// </summary>
        public void SubmitButtonSequenceExecutor(bool kill = false)
        {
            if (!kill)
            {
                if (!WorldController.SliderUsedAtLeastOnce)
                {
                    GameInactivityService.State = InactivityState.Blend;
                }
                else
                {
                    GameInactivityService.State = InactivityState.DoneButton;
                }


                // Any of these conditions keeps the blend hints hidden.
                if (SliderLocked || !WorldController.BirdHouse.HaveNeededNumberOfTiles() || WorldController.SliderUsedAtLeastOnce) return;

                WorldController.BirdHouse.SetTileAttractVFXEnabled(true);
                WorldController.ShowReadOutLoudIcon(true);
                return;
            }

            WorldController.BirdHouse.SetTileAttractVFXEnabled(false);
            WorldController.ShowReadOutLoudIcon(false);

            if (WALevel == 0)
            {
                GameInactivityService.State = InactivityState.WA0Idle;
            }
            else if (WALevel == 1)
            {
                GameInactivityService.State = InactivityState.WA1Idle;
            }
        }

        protected IPromise BlendOutLoud()
        {
            // One blend prompt, logged as an inactivity prompt.
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.Dragthesliderandblendoutloudtocheckyouranswer, true));
        }

        protected virtual IPromise SubmitButtonSequence()
        {
            // Runs four steps in order: the submit prompt, the chickadee animation, the chickadee
            // saying the word, and the checkmark line. Only the first step is marked as an
            // inactivity prompt, so each run logs one prompt event.
            return PromiseUtilities.Sequence(
                () => PlaySound(GetSubmitButtonVO(), true),
                ChickeeTapClosed,
                () => PlaySound(string.Format(Settings.ChickeeKeys.WordFormat, PlayerDataService.CurrentCorrectWord), false, false),
                () => PlaySound(Settings.NarratorVoKeys.TapTheCheckmark));
        }

        protected IPromise DragLetterXHere()
        {
            System.Func<IPromise>[] functions;
            // A one-character letter uses the drag-letter-X format followed by "here". Longer
            // letters use the generic line, then the letter format with the "s" suffix and the
            // letter, then "here": for example "sh" fills the format with "s" and "sh".
            if (PlayerDataService.Letter.Length == 1)
            {
                functions = new System.Func<IPromise>[] {
                    () => PlaySound(string.Format(Settings.NarratorVoKeys.DragLetterXFormat, PlayerDataService.Letter), true),
                    () => PlaySound(Settings.NarratorVoKeys.Here) };
            }
            else
            {
                functions = new System.Func<IPromise>[] {
                    () => PlaySound(Settings.NarratorVoKeys.DragTheLetters, true),
                    () => PlaySound(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, (PlayerDataService.Letter.Length > 1 ? "s" : ""), PlayerDataService.Letter)),
                    () => PlaySound(Settings.NarratorVoKeys.Here) };
            }
            return PromiseUtilities.Sequence(functions);

        }

        protected IPromise DragLetterXToTheBox()
        {
            System.Func<IPromise>[] functions;
            // Same construction as DragLetterXHere, ending with the to-the-box line.
            if (PlayerDataService.Letter.Length == 1)
            {
                functions = new System.Func<IPromise>[] {
                    () => PlaySound(string.Format(Settings.NarratorVoKeys.DragLetterXFormat, PlayerDataService.Letter), true),
                    () => PlaySound(Settings.NarratorVoKeys.ToTheBox) };
            }
            else
            {
                functions = new System.Func<IPromise>[] {
                    () => PlaySound(Settings.NarratorVoKeys.DragTheLetters, true),
                    () => PlaySound(string.Format(Settings.NarratorLetterKeys.NormalLetterFormat, (PlayerDataService.Letter.Length > 1 ? "s" : ""), PlayerDataService.Letter)),
                    () => PlaySound(Settings.NarratorVoKeys.ToTheBox) };
            }
            return PromiseUtilities.Sequence(functions);

        }

        protected IPromise DragTheSlider()
        {
            // One slider prompt, logged as an inactivity prompt.
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.DragTheSliderUnderTheLettersAndBlendTheirSoundsAsYouGo, true));
        }

        protected virtual IPromise TapTheCheckmarkSequence()
        {
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.TapTheCheckmark, true));
        }

        protected virtual IPromise DragPendulumSequenceInitial()
        {
            return PromiseUtilities.Sequence(
                () => PlaySound(Settings.NarratorVoKeys.TapHereToGetStarted, true));
        }

        protected virtual IPromise DragPendulumSequenceSubsequent()
        {
            return PromiseUtilities.Sequence(() => PlaySound(Settings.NarratorVoKeys.DragHere, true));
        }

        protected IPromise HideHelpingHand()
        {
            // These helping-hand helpers act at once and return resolved promises so they can be
            // used as promise sequence steps.
            WorldController.HelpingHand.Hide();
            return Promise.Resolved();
        }

        protected IPromise ShowHelpingHand()
        {
            WorldController.HelpingHand.Show(false);
            return Promise.Resolved();
        }

        protected IPromise DragHelpingHand(Vector3 from, Vector3 to)
        {
            // Shows the hand, then tweens it from one point to the other over 0.5 seconds.
            ShowHelpingHand();
            WorldController.HelpingHand.TweenFromTo(from, to, 0.5f, true, true);
            return Promise.Resolved();
        }
        protected IPromise HoverHelpingHand(Vector3 pos)
        {
            // Shows the hand, then holds it at the given point.
            ShowHelpingHand();
            WorldController.HelpingHand.Show(pos, true);
            return Promise.Resolved();
        }

        protected virtual string GetSubmitButtonVO()
        {
            // The read game's line talks about the word and the other games' line about the
            // letters.
            if(PlayerDataService.IsReadGame)
            {
                return Settings.NarratorVoKeys.IfYouThinkThisIsTheWord;
            }
            else
            {
                return Settings.NarratorVoKeys.IfYouThinkTheseLettersMakeTheWord;
            }
        }

        //VO helper
        protected float WaitUntilSoundDone(string soundId, float delay = 0.25f)
        {
            // Runs WaitForSound under the core tag and returns the wait value, so callers yield it
            // to block until the sound and its trailing pause finish; OnDestroy's kill of the core
            // tag also ends these waits.
            var coroutineHandle = GameCoroutineService.Run(WaitForSound(soundId, delay), Settings.CoreGameCoroutineTag);
            return GameCoroutineService.WaitUntilDone(coroutineHandle);
        }

        protected System.Collections.Generic.IEnumerator<float> WaitForSound(string soundId, float delay)
        {
            GameCoroutineService.WaitForSeconds(delay);
            // The returned promise is polled each frame until it is resolved or rejected; a sound
            // that failed to start returns a failed promise, so the loop ends right away.
            var sound = PlaySound(soundId);

            while (sound.State != PromiseState.Resolved && sound.State != PromiseState.Rejected)
            {
                yield return 0f;
            }

            // A fixed 0.25 second pause after each line spaces out consecutive voice lines.
            yield return GameCoroutineService.WaitForSeconds(0.25f);
        }

        public bool PlayPhonemeSound(string letter, bool playElongated = false)
        {
            // The elongated phoneme plays only when requested and when the letter can be
            // elongated; otherwise the normal phoneme plays. The result says which one played, for
            // example playElongated false always gives false.
            var isElongated = false;
            if (playElongated)
                if (isElongated = WordBirdTile.CanLetterBeElongated(letter))
                    PlaySound(string.Format(Settings.PhonemeKeys.PhonemeElongatedFormat,
                        PhonemeMorphing.MorphPhoneme(letter)));
                else
                    PlaySound(string.Format(Settings.PhonemeKeys.PhonemeFormat,
                        PhonemeMorphing.MorphPhoneme(letter)));
            else
                PlaySound(string.Format(Settings.PhonemeKeys.PhonemeFormat,
                    PhonemeMorphing.MorphPhoneme(letter)));

            return isElongated;
        }

        public System.Collections.Generic.IEnumerator<float> PracticeGamesTutorialSliderSequence()
        {
            // Scripted practice blend: idle prompts stop, the first three boxes are read, the hand
            // is hidden and the slider lights up in its default position.
            GameInactivityService.State = InactivityState.None;

            var dropOne = WorldController.BirdHouse.AllDropTargets[0].GetTileInUse();
            var dropTwo = WorldController.BirdHouse.AllDropTargets[1].GetTileInUse();
            var dropThree = WorldController.BirdHouse.AllDropTargets[2].GetTileInUse();
           
                WorldController.HelpingHand.Hide();

            WorldController.BirdHouse.SetSliderTrigger(SliderAnimationNames.LightOnTrigger);
            WorldController.BirdHouse.SetSliderTrigger(SliderAnimationNames.PositionDefaultTrigger);

            // With a third box filled, all three tiles close up toward it; otherwise only the
            // first two do.
            if (dropThree != null)
            {
                GameCoroutineService.KillAll("SliderLerp");
                // The emphasized word plays immediately, and its clip length, or 3 seconds when no
                // sound name came back, sets how long the slider takes to reach the right edge of
                // the last tile.
                var audioClipLength = 3.0f;
                var fullWord =
                    GameAudioService.PlayImmediately(string.Format(WorldController.Settings.NarratorVoKeys
                        .Narratorwordemphasizedformat, PlayerDataService.CurrentCorrectWord));

                if (fullWord.SoundName != string.Empty) audioClipLength = fullWord.AudioSource.clip.length;

                GameCoroutineService.Run(WorldController.BirdHouse.SliderLerpToEnd(
                    dropThree.CenterPosition + dropThree.ColliderXSizeHalf(), audioClipLength), "SliderLerp");
                // Each earlier tile is moved to abut the next by subtracting half-sizes. If every
                // half-size is 0.5 along x and the third box is centered at x 4, tile two goes to
                // 3 and tile one to 2, over 2.5 seconds.
                dropTwo.LerpToSpecificPosition(
                    dropThree.CenterPosition - dropThree.ColliderXSizeHalf() - dropTwo.ColliderXSizeHalf(), false, 2.5f, false);
                dropOne.LerpToSpecificPosition(
                    dropThree.CenterPosition - dropThree.ColliderXSizeHalf() - dropTwo.ColliderXSizeHalf() -
                    dropTwo.ColliderXSizeHalf() -
                    dropOne.ColliderXSizeHalf(), true, 2.5f, false);
                yield return GameCoroutineService.WaitForSeconds(audioClipLength);
            }
            else
            {
                GameCoroutineService.KillAll("SliderLerp");
                var audioClipLength = 3.0f;
                var fullWord =
                    GameAudioService.PlayImmediately(string.Format(WorldController.Settings.NarratorVoKeys
                        .Narratorwordemphasizedformat, PlayerDataService.CurrentCorrectWord));

                if (fullWord.SoundName != string.Empty) audioClipLength = fullWord.AudioSource.clip.length;

                GameCoroutineService.Run(WorldController.BirdHouse.SliderLerpToEnd(
                    dropTwo.CenterPosition + dropTwo.ColliderXSizeHalf(), audioClipLength), "SliderLerp");
                dropOne.LerpToSpecificPosition(
                    dropTwo.CenterPosition - dropTwo.ColliderXSizeHalf() - dropOne.ColliderXSizeHalf(), true, 2.5f, false);
                yield return GameCoroutineService.WaitForSeconds(audioClipLength);
            }

            // Set once the word has finished, so subclasses can move on from the tutorial step.
            PracticeGamesTutorialSliderFinished = true;
        }

        public float PlayTileLookAt(WordBirdTile tile, float soundLength, bool fromDrag)
        {
            // Cancels any pending face reset and silences other tiles so only this tile speaks.
            // The other tiles then turn toward it; the speaking tile resets its own face.
            GameCoroutineService.KillAll("WB_LookAtKill");
            MakeOtherTilesStopSpeaking(tile);

            tile.ResetFace();
            foreach (var t in ActiveTiles)
            {
                if (t != tile) t.LookAtTarget(tile.CenterTransform);
            }
            

            // Outside drags, faces reset half a second after the sound, for example a 1.2 second
            // sound resets at 1.7 seconds. During drags the faces stay turned; the length is
            // returned unchanged.
            if (!fromDrag)
            {
                GameCoroutineService.Run(KillLookAtAfterDelay(soundLength + 0.5f), "WB_LookAtKill");
            }

            return soundLength;
        }

        public System.Collections.Generic.IEnumerator<float> KillLookAtAfterDelay(float delay)
        {
            // After the delay, every tile still listed resets its face.
            yield return GameCoroutineService.WaitForSeconds(delay);
            foreach (var t in ActiveTiles)
            {
                 t.ResetFace();
            }
        }

        public void MakeAllTilesLookAt(Transform toLookAt, float? waitDelay = null, float? killLookAfterSeconds = null)
        {
            // Shares its tag with ResetTilesLookAt, and neither stops earlier runs, so a run that
            // resets late can undo a newer look.
            GameCoroutineService.Run(MakeAllTilesLookAtCoroutine(toLookAt, waitDelay, killLookAfterSeconds),
                "WB_BlurtGroupLookAt");
        }
        public void ResetTilesLookAt(float? waitDelay = null)
        {
            GameCoroutineService.Run(ResetTilesLookAtCoroutine(waitDelay), "WB_BlurtGroupLookAt");
        }

        private System.Collections.Generic.IEnumerator<float> MakeAllTilesLookAtCoroutine(Transform toLookAt,
            float? waitDelay = null, float? killLookAfterSeconds = null)
        {
            // The optional delay runs first, then every listed tile looks at the target; with a
            // kill time set, faces reset after that many seconds.
            if (waitDelay != null) yield return GameCoroutineService.WaitForSeconds((float)waitDelay);

            foreach (var t in ActiveTiles)
                t.LookAtTarget(toLookAt);

            if (killLookAfterSeconds != null)
            {
                yield return GameCoroutineService.WaitForSeconds((float)killLookAfterSeconds);
                foreach (var t in ActiveTiles)
                     t.ResetFace();
                     
            }
        }

        private System.Collections.Generic.IEnumerator<float> ResetTilesLookAtCoroutine(float? waitDelay = null)
        {
            // The optional delay runs first, then every listed tile's face is reset.
            if (waitDelay != null) yield return GameCoroutineService.WaitForSeconds((float)waitDelay);

            foreach (var t in ActiveTiles)
                t.ResetFace();
        }

        protected void MakeOtherTilesStopSpeaking(IWordBirdTile exceptThisTile)
        {
            // Compared by SoundId, so tiles sharing the excepted tile's text also keep speaking.
            foreach (var t in ActiveTiles)
                if (t.SoundId != exceptThisTile.SoundId)
                    t.StopSpeaking();
        }

        /// <summary>
        /// LINQ Contains checks the current correct word against the listed soft TH words.
        /// </summary>
        public bool IsCurrentWordSoftTHWord()
            => GameWorldData.SoftTHWords.Contains(PlayerDataService.CurrentCorrectWord);

        public OversizedWordData GetOversizedWordData(string wordToCheck)
        {
            // Returns the first entry whose word matches exactly, or null when none does.
            foreach (var oversizedData in GameWorldData.OversizedWords)
            {
                if (wordToCheck == oversizedData.Word)
                    return oversizedData;
            }

            return null;
        }
    }
}
