/*
 * Runs one round of the Twirly Words game, in which the player drags word-part tiles onto the drop
 * targets of the current carousel mascot and then taps to submit the built word. Setup stores the
 * round's data, subscribes to the carousel's answer events and chains tile creation, mascot setup,
 * an optional robot intro and the round start. It returns a promise that is resolved in EndRound.
 * Subclasses supply those steps and the answer handlers. The base class supplies tile building,
 * guided and free dragging, drop checking, the submit sequence of voice-overs and animations, and
 * the disco light patterns. Shared state is the Tiles list, ForcedDropzoneIndex, ForcedTileIndex
 * and the recorded slips, and Reset undoes the event subscriptions and clears the lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal abstract class TwirlyWordsBaseRound : ITwirlyWordsRound
    {
        [Inject]
        protected ITileFactory TileFactory { get; private set; }

        [Inject]
        protected IInjector Injector { get; private set; }

        [Inject]
        protected IGameAudioService AudioManager { get; private set; }

        [Inject]
        protected IHelpingHandService HelpingHand { get; private set; }

        [Inject]
        protected IWaitPromiseService WaitPromiseService { get; private set; }
        
        [Inject]
        protected ITwirlyWordsInactivityService InactivityService { get; private set; }

        [Inject]
        protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }
        
        [Inject]
        protected IDiscoLightUpdateService DiscoService { get; private set; }

        [Inject]
        protected IGameCoroutineService GameCoroutineService { get; private set; }

        [Inject] 
        private ILookAtService _lookAtService;

        protected TwirlyWordsRoundDataPayload RoundDataPayload { get; private set; }

        /// <summary>
        /// Holds the tiles not yet correctly placed, because a correct drop removes its tile from
        /// this list. Analytics labels such as word_part_tile_{index} use positions in this list,
        /// so the same tile can report a different index after earlier tiles are removed.
        /// </summary>
        protected List<ITwirlyWordsTile> Tiles = new List<ITwirlyWordsTile>();
        /// <summary>
        /// One entry per call to AddSlip. The count drives GetScore, and the list is handed to
        /// GetSummary.
        /// </summary>
        private List<TwirlyWordsAttemptData> _slips = new List<TwirlyWordsAttemptData>();
        protected List<ITwirlyWordsTile> GhostTiles = new List<ITwirlyWordsTile>();
        protected Carousel Carousel { get; private set; }
        protected Camera Camera { get; private set; }

        protected int RoundNumber { get; private set; }
        protected bool IsLastRound { get; private set; }
        protected int NumOfWAs { get; set; }
        protected int NumOfSlips { get { return _slips.Count; } }
        protected GameAudioData GameAudioData { get; private set; }
        /// <summary>
        /// Index into Tiles of the tile that guided play makes draggable and that the helping hand
        /// points from.
        /// </summary>
        protected int ForcedTileIndex { get; private set; }
        /// <summary>
        /// Index into the current mascot's targets of the one target that accepts a drop. It
        /// advances by one on each correct drop and returns to 0 when the word is complete.
        /// </summary>
        protected int ForcedDropzoneIndex { get; private set; }
        protected bool IsGuidedGameplay { get; set; }
        protected string CurrentWord { get; set; }
        protected ITwirlyWordsTile FinalWordTile { get; set; }
        protected ITwirlyWordsLearningAnalyticsReporter GameAnalyticsReporter { get; private set; }
                
        /// <summary>
        /// Created anew in each Setup and resolved in EndRound, so the caller of Setup waits on it
        /// for the whole round.
        /// </summary>
        private IPromise _roundPromise;
        /// <summary>
        /// True while guided play is pointing at a forced tile. A tile dropped back home then
        /// replays the hand animation instead of re-enabling every tile.
        /// </summary>
        private bool _showDragHelpingHand;
        /// <summary>
        /// Gates the build-submit analytics events sent from CheckIfAllTilesDragged.
        /// </summary>
        protected bool LogBuildSubmit;
        /// <summary>
        /// Set on pick-up and read when the drop is logged, so the drag-end event names the tile
        /// that was actually held.
        /// </summary>
        private ITwirlyWordsTile _currentlyDraggedTile;
        private int _currentlyDraggedTileIndex;

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so intro and celebration patterns
        /// are picked from 0 or 1 and idle patterns from 0 to 2.
        /// </summary>
        private const int _onPatternCount = 2;
        private const int _celebrationPatternCount = 2;
        private const int _idlePatternCount = 3;

        public IPromise Setup(
            TwirlyWordsRoundDataPayload roundDataPayload, 
            GameAudioData gameAudioData, 
            int roundNumber,
            bool isLastRound, 
            Carousel carousel, 
            TileSetupInfo tileSetupInfo,
            string tileColor,
            Camera camera,
            ITwirlyWordsLearningAnalyticsReporter gameAnalyticsReporter)
        {
            _roundPromise = new Promise();

            RoundDataPayload = roundDataPayload;
            GameAudioData = gameAudioData;
            RoundNumber = roundNumber;
            IsLastRound = isLastRound;
            Carousel = carousel;
            Camera = camera;
            GameAnalyticsReporter = gameAnalyticsReporter;
            
            // Removed again in Reset. Calling Setup twice without Reset would deliver each
            // carousel answer to the handlers twice.
            Carousel.OnCorrectAnswer += OnCorrectAnswer;
            Carousel.OnWrongAnswer += OnWrongAnswer;

            // Setup, then show mascots, then play bot intro, then start the round.
            CreateTiles(tileSetupInfo, tileColor)
                .Then(SetupMascots)
                .Then(PlayRobotIntro)
                .Then(StartRound);

            // Returned before the chain above has finished, because the chain runs as its promises
            // resolve.
            return _roundPromise;
        }

        protected abstract IPromise CreateTiles(TileSetupInfo tileSetupInfo, string tileColor);

        protected abstract IPromise SetupMascots();
        
        /// <summary>
        /// The default resolves at once, so the Setup chain moves straight from mascots to
        /// StartRound.
        /// </summary>
        protected virtual IPromise PlayRobotIntro()
        {
            return Promise.Resolved();
        }

        protected abstract void StartRound();

        protected void AddSlip(string selectedWord)
        {
            _slips.Add(new TwirlyWordsAttemptData(selectedWord));
        }

        protected abstract void OnCorrectAnswer();

        protected abstract void OnWrongAnswer();

        protected virtual void EndRound()
        {
            // Reset runs before the promise resolves, so the carousel handlers are detached before
            // the caller moves on to the next round.
            Reset();
            _roundPromise.Resolve();
        }

        public virtual int GetScore()
        {
            // With 0, 1 or 2 slips the round scores 1, and with 3 or more it scores 0.
            return NumOfSlips >= 3 ? 0 : 1;
        }
        
        public TwirlyWordsRoundSummary GetSummary()
        {
            // Joins the keys of Words with commas and no spaces, for example keys "cat" and "hat"
            // give "cat,hat". An empty Words gives an empty string.
            var wordsString = string.Empty;
            foreach (var kvp in RoundDataPayload.Words)
            {
                if (!string.IsNullOrEmpty(wordsString))
                {
                    wordsString += ",";
                }

                wordsString += kvp.Key;
            }

            return new TwirlyWordsRoundSummary(wordsString, _slips);
        }
        
        protected void EnableAllTiles(bool toEnable)
        {
            for (var i = 0; i < Tiles.Count; i++)
            {
                Tiles[i].IsDraggableEnabled = toEnable;
            }
        }

        protected void LogTileTap(ITwirlyWordsTile tile)
        {
            // Stays -1 when the tile is not in Tiles, for example after it has been placed, so the
            // label becomes word_part_tile_-1.
            var index = -1;
            for (int i = 0; i < Tiles.Count; ++i)
            {
                if (Tiles[i] == tile)
                {
                    index = i;
                    break;
                }
            }
            GameAnalyticsReporter.LogTapEvent(tile.CenterPosition, $"word_part_tile_{index}", tile.Text);
        }

        /// <summary>
        /// Runs when a tile is picked up. It records the tile and its index, turns the other tiles
        /// to look at it, logs the drag start and hides the helping hand.
        /// </summary>
        protected virtual void OnTilePickedUp(ITwirlyWordsTile tile)
        {
            _currentlyDraggedTile = tile;
            int newIndex = -1;
            for (int i = 0; i < Tiles.Count; ++i)
            {
                if (Tiles[i] == tile)
                {
                    newIndex = i;
                    break;
                }
            }
            
            for (int i = 0; i < Tiles.Count; ++i)
            {
                if(Tiles[i] != tile)
                    Tiles[i].LookAt(tile.Transform);
            }

            _currentlyDraggedTileIndex = newIndex;
            GameAnalyticsReporter.LogDragBeginEvent(tile.CenterPosition, $"word_part_tile_{_currentlyDraggedTileIndex}", tile.Text);

            HelpingHand.Hide();
            // Disabling all tiles before re-enabling the held one leaves it as the only draggable
            // tile until the drop is handled.
            EnableAllTiles(false);
            tile.IsDraggableEnabled = true;
        }

        /// <summary>
        /// Builds one tile from letter data. Size follows text length: 1 character gives Small, 2
        /// gives Medium, and anything else, including 0, gives Large.
        /// </summary>
        protected ITwirlyWordsTile SetupTileUsingLetterData(LetterData letterData, string color)
        {
            Tile.Size tileSize;

            // Set size of the tile
            switch (letterData.Text.Length)
            {
                case 1:
                    tileSize = Tile.Size.Small;
                    break;
                case 2:
                    tileSize = Tile.Size.Medium;
                    break;
                default:
                    tileSize = Tile.Size.Large;
                    break;
            }

            // Set whichever property is defined
            var isWordTile = false;
            var soundId = "";
            var willPlayVO = true;

            // If the data doesn't have a phoneme, we use the word
            // This is for continue and word tiles
            if (string.IsNullOrEmpty(letterData.Phoneme))
            {
                // Word and continue tiles are voiced by the whole word and flagged as word tiles.
                soundId = letterData.Word;
                isWordTile = true;
            }
            else
            {
                // A "*" in the phoneme turns off the tile's voice-over and is stripped from the
                // sound id. For example, "a*" gives sound id "a" with CanPlayVO false.
                if (letterData.Phoneme.Contains("*"))
                {
                    willPlayVO = false;
                }
                soundId = letterData.Phoneme.Replace("*", "");
            }

            var tile = TileFactory.Create<TwirlyWordsTile>(Vector3.zero, tileSize, null, color);
            tile.CanPlayVO = willPlayVO;

            var tileText = letterData.Text;
            // Capitalises the tile only when both the current word and the tile text are a lone
            // "i".
            if (CurrentWord == "i" && letterData.Text == "i")
            {
                tileText = "I";
            }
            tile.Setup(soundId, tileText, Camera, isWordTile);
            // New tiles start locked; AllowDragTiles or ForceDragNextTile later enables dragging.
            tile.IsDraggableEnabled = false;

            return tile;
        }

        /// <summary>
        /// Guided step. Only the target at ForcedDropzoneIndex accepts a drop, and the tile to drag
        /// is the first in Tiles whose text matches that target's text, ignoring case. If no tile
        /// matches, ForcedTileIndex keeps its previous value.
        /// </summary>
        protected void ForceDragNextTile()
        {
            Carousel.EnableCurrentMascotTargets(false);
            Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].CanDrop = true;

            for (int i = 0; i < Tiles.Count; i++)
            {
                if (Tiles[i].Text.ToLower() == Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].Text.ToLower())
                {
                    ForcedTileIndex = i;
                    break;
                }
            }

            Tiles[ForcedTileIndex].IsDraggableEnabled = true;
            // The pick-up handler is removed first, as in AllowDragTiles, so it does not stack on a
            // tile that unguided play already made draggable; the correct-drop path removes the
            // handlers from the placed tile before it leaves Tiles.
            Tiles[ForcedTileIndex].TilePickedUpEvent -= OnTilePickedUp;
            Tiles[ForcedTileIndex].TilePickedUpEvent += OnTilePickedUp;
            Tiles[ForcedTileIndex].TileDroppedEvent += CheckIfAllTilesDragged;
            // Set before the hand is shown so that dropping the tile back home replays the hand.
            _showDragHelpingHand = true;
            ShowHelpingHandDrag();
        }

        private void ShowHelpingHandDrag()
        {
            HelpingHand.TweenFromTo(Tiles[ForcedTileIndex].CenterPosition, Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].transform.position,1.5f, true );
        }

        /// <summary>
        /// Handler for a tile drop. It clears every tile's look-at target and judges the drop only
        /// by the target at ForcedDropzoneIndex. The drag end is logged as "tile_shelf" when that
        /// target holds a tile and as "home" otherwise.
        /// </summary>
        protected void CheckIfAllTilesDragged()
        {
            for (int i = 0; i < Tiles.Count; ++i)
            {
                Tiles[i].LookAt(null);
            }
            var attachedDropZone = Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex];
            GameAnalyticsReporter.LogDragEndEvent(_currentlyDraggedTile.CenterPosition, $"word_part_tile_{_currentlyDraggedTileIndex}", attachedDropZone.HasTile ? "tile_shelf" : "home");
            
            // If tile was dropped on the shelf
            if (attachedDropZone.HasTile)
            {
                // Check if label is attached
                string attachedLetters = string.Empty;
                foreach (var shelf in Carousel.GetCurrentMascotTargets())
                {
                    if (shelf.Tile != null)
                    {
                        attachedLetters += shelf.Tile.Text;
                    }
                }

                // If tile was dropped on shelf,and we are correct
                if (attachedDropZone.HasCorrectAnswer())
                {
                    if(LogBuildSubmit)
                        GameAnalyticsReporter.LogSubmitEvent_Build(true,  IsGuidedGameplay ? SubmitEvent.EventType.Guided : SubmitEvent.EventType.Unguided, attachedDropZone.Tile.Text, attachedDropZone.Tile.Text);
                    
                    // A correct tile is locked in place and loses its pick-up handler. The drop
                    // handler is removed from every remaining tile, so the next ForceDragNextTile
                    // or AllowDragTiles call subscribes each tile once instead of stacking
                    // handlers. The tile then leaves Tiles.
                    attachedDropZone.Tile.IsDraggableEnabled = false;
                    attachedDropZone.Tile.TilePickedUpEvent -= OnTilePickedUp;
                    for (int i = 0; i < Tiles.Count; i++)
                    {
                        Tiles[i].TileDroppedEvent -= CheckIfAllTilesDragged;
                    }
                    Tiles.Remove(attachedDropZone.Tile);
                    if (!IsGuidedGameplay)
                    {
                        for (int i = 0; i < Carousel.GetCurrentMascotTargets().Length; i++)
                        {
                            Carousel.GetCurrentMascotTargets()[i].ShowGhostTile(false);
                        }
                    }

                    var tileIndex = ForcedDropzoneIndex + 1;
                    ForcedDropzoneIndex = tileIndex;

                    // We've completed the word, proceed to next stage
                    if (tileIndex == RoundDataPayload.Phonemes[CurrentWord].Length)
                    {
                        // Both indexes are reset here so the next word starts from its first
                        // target and first tile.
                        ForcedTileIndex = 0;
                        ForcedDropzoneIndex = 0;

                        InactivityService.CancelTimer();
                        PlaySubmitPrompt();
                    }
                    else
                    {
                        // We are completing tiles in a guided way, so directed the dragging to the next tile to complete.
                        if (IsGuidedGameplay)
                        {
                            ForceDragNextTile();
                        }
                        else
                        {
                            // Unguided play clears NumOfWAs, stops the hand replay and opens the
                            // next target to free dragging.
                            NumOfWAs = 0;
                            _showDragHelpingHand = false;
                            AllowDragTiles();
                        }
                    }
                }
                // IF tile was dropped on shelf, but we are wrong
                else
                {
                    if(LogBuildSubmit)
                        GameAnalyticsReporter.LogSubmitEvent_Build(false,  IsGuidedGameplay ? SubmitEvent.EventType.Guided : SubmitEvent.EventType.Unguided, attachedDropZone.Tile.Text, attachedDropZone.Text);
                    
                    // We are not completing tiles in a guided way, so we just call our on wrong answer method.
                    // Otherwise guided logic has already determined what we should drag next.
                    if (!IsGuidedGameplay)
                    {                        
                        OnWrongAnswer();
                    }
                }
            }
            else // If tile was dropped in home base
            {
                // A tile returned home either gets the guiding hand again in guided play, or all
                // tiles become draggable again in free play.
                if (_showDragHelpingHand)
                {
                    ShowHelpingHandDrag();
                }
                else
                {
                    EnableAllTiles(true);
                }
            }
        }

        /// <summary>
        /// Free-drag step. Only the target at ForcedDropzoneIndex accepts a drop. Tiles already
        /// sitting on a target get no handlers, while every other tile is made draggable and
        /// subscribed once to pick-up and drop.
        /// </summary>
        protected void AllowDragTiles()
        {
            Carousel.EnableCurrentMascotTargets(false);
            Carousel.GetCurrentMascotTargets()[ForcedDropzoneIndex].CanDrop = true;

            for (int i = 0; i < Tiles.Count; i++)
            {
                // if tile is attached to a target (ie: it is already in the dropzone) remove dragging from it
                if (Tiles[i].CurrentTarget != null)
                    continue;

                Tiles[i].IsDraggableEnabled = true;
                Tiles[i].TilePickedUpEvent -= OnTilePickedUp;
                Tiles[i].TilePickedUpEvent += OnTilePickedUp;
                Tiles[i].TileDroppedEvent += CheckIfAllTilesDragged;
            }

            EnableAllTiles(true);
        }

        private void PlaySubmitPrompt()
        {
            // Ends the hand replay, points at the submit button and enables it. The inactivity
            // state is set only after the prompt voice-over finishes.
            _showDragHelpingHand = false;
            Carousel.PointAtSubmitButton();
            Carousel.EnableSubmitButton(true);
            AudioManager.Play(GameAudioData.NarratorVOBAWKeys.NarrBawThatsRightNowTapHere).Then(() => InactivityService.SetState(InactivityState.NarrBawThatsRightNowTapHere));
        }

        /// <summary>
        /// Submit handler. It silences the pending prompt and timer, locks the submit button and
        /// attaches the tiles to their targets. It then runs the phoneme voice-overs, tile combine,
        /// word voice-over and continue voice-over through PromiseUtilities.Sequence in that listed
        /// order.
        /// </summary>
        protected void PlayMascotTapSequence()
        {
            HelpingHand.Hide();
            InactivityService.CancelTimer();
            AudioManager.Stop(GameAudioData.NarratorVOBAWKeys.NarrBawThatsRightNowTapHere, true);
            AudioManager.Play(GameAudioData.SFXKeys.SfxMascotTap);

            var currentMascot = Carousel.GetCurrentMascot();
            currentMascot.PlayAnimation(Mascot.AnimationState.Submit);
            Carousel.EnableSubmitButton(false);
            // Attach final tiles
            for (int i = 0; i < Carousel.GetCurrentMascotTargets().Length; i++)
            {
                Carousel.GetCurrentMascotTargets()[i].AttachTile();
            }

            var sequence = new List<System.Func<IPromise>>
            {
                PlayBlurtVOSequence,
                PlayTileCombineAnimation,
                PlayWordVO,
                PlayContinueVO
            };

            // The sequence's promise is not kept, so callers of this method are not told when the
            // sequence finishes.
            PromiseUtilities.Sequence(sequence);
        }

        /// <summary>
        /// Builds one step per current target. Each step plays the target tile's voice-over and
        /// phoneme animation, then waits 0.5. For example, three targets give three steps.
        /// </summary>
        protected IPromise PlayBlurtVOSequence()
        {
            DiscoService.IsActive = true;

            var promiseList = new List<System.Func<IPromise>>();

            // We want to say each individual phoneme
            for (int i = 0; i < Carousel.GetCurrentMascotTargets().Length; i++)
            {
                // These variables are declared here so we don't attach the final one of the list, when we run this method
                var targetPos = i;
                // The tile is read when the list is built, not when the step runs, so each step
                // voices the tile that was on its target at that moment.
                var currentTile = Carousel.GetCurrentMascotTargets()[targetPos].Tile;
                promiseList.Add(() =>
                {
                    currentTile.PlayTileVO();
                    return currentTile.PlayPhonemeAnimation(currentTile.SoundId)
                        .Then(() => WaitPromiseService.Run(0.5f));
                });
            }

            return PromiseUtilities.Sequence(promiseList);
        }

        protected IPromise PlayTileCombineAnimation()
        {
            var promise = new List<System.Func<IPromise>>();

            promise.Add(() =>
            {
                // The correct-answer sound is scheduled 0.5 after this step starts without being
                // waited on, so it plays during the CA animation. The step then waits 0.65 before
                // the tiles combine.
                WaitPromiseService.Run(0.5f).Then( () =>
                {
                    AudioManager.Play(GameAudioData.SFXKeys.SfxCorrectBaw);
                });

                Carousel.GetCurrentMascot().PlayAnimation(Mascot.AnimationState.CA);
                return WaitPromiseService.Run(0.65f);
            });

            promise.Add(() => Carousel.GetCurrentMascot().CombineTiles());

            return PromiseUtilities.Sequence(promise);
        }

        /// <summary>
        /// Starts the celebration lights, expression, animation and sound together. The returned
        /// promise resolves after a fixed wait of 3.
        /// </summary>
        protected IPromise PlayCelebrationAnimation()
        {
            DiscoService.IsActive = true;
            FinalWordTile.PlayExpression(TwirlyWordsTile.Expression.Celebrate);            
            Carousel.GetCurrentMascot().PlayAnimation(Mascot.AnimationState.Celebrate);
            AudioManager.Play(GameAudioData.SFXKeys.SfxAnimalCelebration);

            StartCelebrationPattern();
            return WaitPromiseService.Run(3f);
        }
        
        /// <summary>
        /// Starts a random intro light pattern and yields its returned value, then switches to an
        /// idle pattern. StartOnPatternEnum below has the same body.
        /// </summary>
        protected IEnumerator<float> StartOnPattern()
        {
            var randomOnPattern = Random.Range(0, _onPatternCount);
            var t = DiscoService.StartTargetGroupWithNewIntroPattern(0, randomOnPattern);
            yield return t;
            StartIdlePattern();
        }

        protected void StartCelebrationPattern()
        {
            var randomCelebrationPattern = Random.Range(0, _celebrationPatternCount);
            DiscoService.StartTargetGroupWithNewOutroPattern(0, randomCelebrationPattern);
        }

        /// <summary>
        /// Picks a random idle pattern and then sets the light service inactive, after celebration
        /// or blurt steps had set it active.
        /// </summary>
        protected virtual void StartIdlePattern()
        {
            var randomIdlePattern = Random.Range(0, _idlePatternCount);
            DiscoService.StartTargetGroupWithNewGameplayPattern(0, randomIdlePattern);
            DiscoService.IsActive = false;
        }
        
        protected IEnumerator<float> StartOnPatternEnum()
        {
            var randomOnPattern = Random.Range(0, _onPatternCount);
            var t = DiscoService.StartTargetGroupWithNewIntroPattern(0, randomOnPattern);
            yield return t;
            StartIdlePattern();
        }
        
        /// <summary>
        /// Asks for the word, waits 0.5, then plays FinalWordTile's voice-over and word animation.
        /// FinalWordTile must be set before this runs, since ResetAllWAFValues leaves it null.
        /// </summary>
        protected IPromise PlayWordVO()
        {
            var promise = new List<System.Func<IPromise>>();

            // 'Whats that word?' VO
            promise.Add(() => AudioManager.Play(GameAudioData.NarratorVOBAWKeys.NarrBawWhatsThatWord));
            promise.Add(() => WaitPromiseService.Run(0.5f));
            // Play the word VO and its animation
            promise.Add(() =>
            {
                FinalWordTile.PlayTileVO();
                return FinalWordTile.PlayWordAnimation(FinalWordTile.SoundId);
            });

            return PromiseUtilities.Sequence(promise);
        }

        /// <summary>
        /// The default resolves at once, so the submit sequence ends after the word voice-over.
        /// </summary>
        protected virtual IPromise PlayContinueVO()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Clears per-word guided state and the slip list, which also puts GetScore back to 1.
        /// Reset does not call this.
        /// </summary>
        protected void ResetAllWAFValues()
        {
            FinalWordTile = null;
            ForcedTileIndex = 0;
            ForcedDropzoneIndex = 0;
            NumOfWAs = 0;
            _slips.Clear();
        }

        /// <summary>
        /// Detaches the carousel answer handlers, resets the carousel and empties both tile lists.
        /// The round promise is left unresolved here; only EndRound resolves it.
        /// </summary>
        protected virtual void Reset()
        {
            Carousel.OnCorrectAnswer -= OnCorrectAnswer;
            Carousel.OnWrongAnswer -= OnWrongAnswer;
            Carousel.Reset();

            Tiles.Clear();
            GhostTiles.Clear();
        }
    

        /// <summary>
        /// Does the same as Reset, so disposing of a round mid-play detaches it from the carousel
        /// without resolving the round promise.
        /// </summary>
        public void Dispose()
        {
            Reset();
        }
    }
}
