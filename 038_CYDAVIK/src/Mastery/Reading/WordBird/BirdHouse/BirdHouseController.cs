/*
 * Wires the bird house's input and tracks which tiles sit in its slots. OnReady creates clickable
 * and draggable wrappers through the factories and relays their events through this controller's
 * own events. It also gives each slot collider a numbered TileDropTarget. Most round logic goes
 * through GetCurrentRoundTileTargets, which reads player data, so the done button, the combined
 * strings, the recital and the tweens all see the same set of slots. The timed sequences run
 * through the injected coroutine service and use SliderLerpToEnd to move the slider. OnReady must
 * run before anything that reads AllDropTargets or the spotlight homes.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
    /// <summary>
    /// The bird house: its slots (one TileDropTarget per slot collider), the done button, pendulum,
    /// slider and ground input, box lights, and the sequences that say and blend the sounds of the
    /// tiles in the slots. The current round uses the first NumOfTilesNeededThisRound slots.
    /// </summary>
    internal class BirdHouseController : Controller<IBirdHouseModel, IBirdHouseView>, IBirdHouseController
    {
        // Seconds between two sounds when the tiles in the box are said one by one.
        private const float PhonemeStep = 0.8f;

        [Inject] private IClickableFactory _clickableFactory;
        [Inject] private IDraggableFactory _draggableFactory;
        [Inject] private IGameCoroutineService _coroutines;
        /// <summary>
        /// Player data decides which slots count: the read-game flag, the round's tile count and
        /// the correct letters used for snap arrangements.
        /// </summary>
        [Inject] private IPlayerDataService _playerData;
        [Inject] private ILearningAnalyticsService _analytics;

        /// <summary>
        /// Every input wrapper created in OnReady is kept here, so SetInputEnabled can switch them
        /// all at once.
        /// </summary>
        private readonly List<IClickableController> _clickables = new List<IClickableController>();
        private readonly List<IDraggableController> _draggables = new List<IDraggableController>();
        /// <summary>
        /// Spotlight world positions captured in OnReady, in the same order as View.Spotlights, so
        /// ResetSpotLightPositions can undo UpdateSpotlightsToCurrentTilePositions.
        /// </summary>
        private Vector3[] _spotlightHomes;

        public IGameWorldController WorldController { get; set; }
        public DoneButtonUpdateFunctionToCall DoneButtonActiveFunction { get; set; }
        public bool DoneButtonEnabled { get; private set; }
        /// <summary>
        /// Clickability has no state of its own and reports the flag last set by SetButtonEnabled.
        /// </summary>
        public bool DoneButtonClickable => DoneButtonEnabled;
        public TileDropTarget[] AllDropTargets { get; private set; }

        /// <summary>
        /// Each event starts with an empty handler, so the relay lambdas in OnReady can raise it
        /// when nobody has subscribed.
        /// </summary>
        public event ClickableEventHandler DoneButtonClicked = (s, a) => { };
        public event ClickableEventHandler PendulumClicked = (s, a) => { };
        public event DraggableEventHandler PendulumDragged = (s, a) => { };
        public event DraggableEventHandler SliderDragged = (s, a) => { };
        public event ClickableEventHandler GroundClicked = (s, a) => { };
        public event ClickableEventHandler Slot1Clicked = (s, a) => { };
        public event ClickableEventHandler Slot2Clicked = (s, a) => { };
        public event ClickableEventHandler Slot3Clicked = (s, a) => { };

        /// <summary>
        /// These locators are read from the view on every call rather than cached.
        /// </summary>
        public Transform TileDragLocatorZ => View.TileDragLocatorZ;
        public Transform ChickeeTransform => View.ChickeeLocator;
        public Transform CuckooTransform => View.CuckooLocator;
        public Transform PendulumLocator => View.PendulumLocator;
        public Transform PendulumUpperRightLocator => View.PendulumUpperRightLocator;
        public Transform DoneButtonLocator => View.DoneButtonLocator;
        public Transform SliderLocator => View.SliderGameObject.transform;
        public Transform SliderLeftExtreme => View.SliderLeftExtreme;
        public Transform SliderRightExtreme => View.SliderRightExtreme;
        public Transform LeftStartLocator => View.LeftStartLocator;
        public Transform LeftToMidSmallLocator => View.LeftToMidSmallLocator;
        public Transform LeftToMidMediumLocator => View.LeftToMidMediumLocator;

        public override void OnReady()
        {
            base.OnReady();
            // The lambda reads the event when the click arrives rather than copying its handlers
            // now, so subscribers added after OnReady are still called.
            AddClickable(View.DoneButtonClickableGo, (s, a) => DoneButtonClicked(s, a));
            AddClickable(View.PendulumGameObject, (s, a) => PendulumClicked(s, a));
            // The pendulum object gets both a clickable and a draggable.
            AddDraggable(View.PendulumGameObject, (s, a) => PendulumDragged(s, a));
            AddDraggable(View.SliderGameObject, (s, a) => SliderDragged(s, a));
            AddClickable(View.GroundCollider, (s, a) => GroundClicked(s, a));
            // Only the first three slots get click events; a slot at index 3 or higher still
            // becomes a drop target but raises no click.
            ClickableEventHandler[] slotClicks = { (s, a) => Slot1Clicked(s, a), (s, a) => Slot2Clicked(s, a), (s, a) => Slot3Clicked(s, a) };

            AllDropTargets = new TileDropTarget[View.SlotColliders.Length];
            for (var i = 0; i < AllDropTargets.Length; i++)
            {
                var slot = View.SlotColliders[i];
                if (i < slotClicks.Length) AddClickable(slot, slotClicks[i]);
                var target = slot.GetComponent<TileDropTarget>();
                // An existing TileDropTarget on the slot is reused, and one is added only when
                // missing.
                if (target == null) target = slot.AddComponent<TileDropTarget>();
                target.Init("");
                target.BirdHouse = this;
                // The drop target number equals the slot's index in AllDropTargets.
                target.SetDropTargetNumber(i);
                AllDropTargets[i] = target;
            }

            _spotlightHomes = View.Spotlights.Select(s => s.transform.position).ToArray();
        }

        /// <summary>
        /// Creates the factory's default clickable on go, subscribes the handler and records the
        /// wrapper for pausing.
        /// </summary>
        private void AddClickable(GameObject go, ClickableEventHandler handler)
        {
            var clickable = _clickableFactory.CreateDefault(go);
            clickable.ButtonClicked += handler;
            _clickables.Add(clickable);
        }

        private void AddDraggable(GameObject go, DraggableEventHandler handler)
        {
            var draggable = _draggableFactory.CreateDefault(go);
            draggable.Dragged += handler;
            _draggables.Add(draggable);
        }

        public void SetTrigger(BirdHouseAnimationNames name) => View.SetTrigger(name);
        public void SetFloat(BirdHouseAnimationNames name, float value) => View.SetFloat(name, value);
        public void SetBool(BirdHouseAnimationNames name, bool isOn) => View.SetBool(name, isOn);
        public void SetInt(BirdHouseAnimationNames name, int value) => View.SetInt(name, value);
        public void SetSliderTrigger(SliderAnimationNames name) => View.SetSliderTrigger(name);
        public void Reset() => View.Reset();
        public void DisableBoxLight(int light) => View.DisableBoxLight(light);
        public void EnableBoxLight(int light) => View.EnableBoxLight(light);
        public void DisableAllBoxLights() => View.DisableAllBoxLights();
        public void EnableAllBoxLights() => View.EnableAllBoxLights();
        public void PlayTileMorphVFX() => View.PlayTileMorphVFX();
        public bool IsCurrentPendulumTag(string tag) => View.IsCurrentPendulumTag(tag);
        public string GetBirdHouseAnimString(BirdHouseAnimationNames animName) => View.GetBirdHouseAnimString(animName);
        public void SetTileAttractVFXEnabled(bool isEnabled) => View.SetTileAttractVFXEnabled(isEnabled);
        public Transform GetTileDefaultPositionTransform(int index) => View.GetTileDefaultPositionTransform(index);
        public void SetActive(bool isActive) => View.MyTransform.gameObject.SetActive(isActive);

        /// <summary>
        /// The default GetComponentInChildren overload searches only active objects, including the
        /// root. The method returns null instead of throwing when no AnimalSprites is found.
        /// </summary>
        public GameObject GetAnimalLetter(string letter)
        {
            var sprites = View.MyTransform.GetComponentInChildren<AnimalSprites>();
            return sprites == null ? null : sprites.GetAnimalLetter(letter);
        }

        /// <summary>
        /// The snap places depend on how many tiles the box holds and how wide each is: the
        /// arrangement names the letter count of each tile, e.g. "211" for sh-i-p.
        /// </summary>
        public Transform GetWordTileSnapTransform(int index, bool getNormalTransform = false)
            => View.GetWordTileSnapTransform(index, _playerData.NumOfTilesNeededThisRound(), string.Concat(_playerData.CorrectLetters.Select(l => l.Length)), getNormalTransform);

        /// <summary>
        /// Same as the overload above, but the count and arrangement come from the given tiles'
        /// SoundId lengths: tiles "sh", "i", "p" give a count of 3 and "211".
        /// </summary>
        public Transform GetWordTileSnapTransform(int index, List<WordBirdTile> tiles, bool getNormalTransform = false)
            => View.GetWordTileSnapTransform(index, tiles.Count, string.Concat(tiles.Select(t => t.SoundId.Length)), getNormalTransform);

        // A read round's word tile goes to the middle box, where its word tile snaps.
        public TileDropTarget[] GetCurrentRoundTileTargets()
            => _playerData.IsReadGame ? GetTargetTileDropTarget(1) : AllDropTargets.Take(_playerData.NumOfTilesNeededThisRound()).ToArray();
        /// <summary>
        /// Wraps one slot in an array to match the round-targets shape; a position outside
        /// AllDropTargets throws IndexOutOfRangeException.
        /// </summary>
        public TileDropTarget[] GetTargetTileDropTarget(int position) => new[] { AllDropTargets[position] };
        public TileDropTarget GetSingleTargetTileDropTarget(int position) => AllDropTargets[position];
        /// <summary>
        /// All is true on an empty sequence, so a round of zero slots counts as full.
        /// </summary>
        public bool HaveNeededNumberOfTiles() => GetCurrentRoundTileTargets().All(t => t.HasTile);

        /// <summary>
        /// Gives the tiles in round slots in slot order; empty slots are skipped, so a tile's
        /// position here can differ from its slot index.
        /// </summary>
        private IEnumerable<IWordBirdTile> RoundTiles() => GetCurrentRoundTileTargets().Where(t => t.HasTile).Select(t => t.GetTileInUse());

        /// <summary>
        /// Gaps vanish: slots holding "sh", nothing, "p" give "shp".
        /// </summary>
        public string GetCombinedTileString() => string.Concat(RoundTiles().Select(t => t.SoundId));

        /// <summary>
        /// Unlike GetCombinedTileString, this keeps one entry per round slot and uses "" for an
        /// empty one, so "sh", empty, "p" gives ["sh","","p"] and indices stay aligned with the
        /// slots.
        /// </summary>
        public string[] GetCombinedTileStringArray()
            => GetCurrentRoundTileTargets().Select(t => t.HasTile ? t.GetTileInUse().SoundId : "").ToArray();

        /// <summary>
        /// Only the slots of this round take drops.
        /// </summary>
        public void SetTileDropTargetColliders()
        {
            // The round set is computed once, and every slot is switched against it. Whole slot
            // objects are toggled, so a slot left out stays off until this is called again with a
            // round that includes it.
            var round = GetCurrentRoundTileTargets();
            foreach (var target in AllDropTargets)
                target.gameObject.SetActive(round.Contains(target));
        }

        public void ReleaseDropZones()
        {
            // Clears every slot, not only this round's, then re-evaluates the done button against
            // the cleared slots.
            foreach (var target in AllDropTargets) target.Reset();
            UpdateDoneButton();
        }

        public void ReturnElkoninBoxTilesBackToHome()
        {
            // Every slot, in or out of the round, is asked to remove its tile, with AutoRemove as
            // the reason.
            foreach (var target in AllDropTargets) target.RemoveTile(AnswerChangeEvent.EventType.AutoRemove);
        }

        /// <summary>
        /// After a wrong answer the tiles the player placed leave the box for their home slots;
        /// prefilled (tap-only) tiles stay. True when any tile left.
        /// </summary>
        public bool ExitWATiles()
        {
            var exited = false;
            // Scans all slots, not just the round's; a tile that only allows tapping is left in
            // place.
            foreach (var target in AllDropTargets.Where(t => t.HasTile && !t.GetTileInUse().OnlyAllowTapping))
            {
                target.RemoveTile(AnswerChangeEvent.EventType.AutoRemove);
                exited = true;
            }

            return exited;
        }

        public void SetButtonEnabled(bool toEnable)
        {
            // This stored flag is what DoneButtonEnabled and DoneButtonClickable report.
            DoneButtonEnabled = toEnable;
            View.SetButtonEnabled(toEnable, toEnable);
        }

        /// <summary>
        /// The done button is on exactly when every slot of the round holds a tile; the registered
        /// function hears of it (kill when it goes off).
        /// </summary>
        public void UpdateDoneButton()
        {
            var full = HaveNeededNumberOfTiles();
            SetButtonEnabled(full);
            // The callback receives the inverse, true while the round is incomplete; nothing is
            // called when no function is registered.
            DoneButtonActiveFunction?.Invoke(!full);
        }

        public void AnswerChanged(AnswerChangeEvent.EventType eventType, string tileText, bool fireEvent = true, int targetSlot = -1)
        {
            // With fireEvent false, nothing reaches analytics.
            if (!fireEvent) return;
            // The slot snapshot is taken at call time, so it shows the slots as they stand when
            // the caller reports the change.
            var analyticsEvent = new AnswerChangeEvent(eventType, tileText, GetCombinedTileStringArray());
            // A position is added only for a real slot index; the default -1 means none was given.
            if (targetSlot >= 0) analyticsEvent.AddField("position", targetSlot);
            _analytics.AddAnalyticsEvent(analyticsEvent);
        }

        /// <summary>
        /// Says the tiles in the box left to right, lighting each box; with moveSlider the slider
        /// travels under the tile that speaks.
        /// </summary>
        public IEnumerator<float> RecitePhonemes(bool elongated = false, bool moveSlider = true)
        {
            // The index i counts within the round's targets and picks the box light, so in a read
            // round the single middle target lights box 0.
            var targets = GetCurrentRoundTileTargets();
            for (var i = 0; i < targets.Length; i++)
            {
                // An empty slot is skipped with no pause, so a gap adds no silent beat.
                if (!targets[i].HasTile) continue;
                var tile = targets[i].GetTileInUse();
                EnableBoxLight(i);
                // The slider move is started but not awaited and takes half the step. It arrives
                // with 0.4 s of the 0.8 s step still left.
                if (moveSlider) _coroutines.Run(SliderLerpToEnd(tile.CenterPosition, PhonemeStep / 2f));
                tile.PlayPhoneme(elongated);
                // Each filled slot takes the full step, so three tiles take 2.4 s.
                yield return _coroutines.WaitForSeconds(PhonemeStep);
                // The light goes off only after the wait, so one box is lit at a time.
                DisableBoxLight(i);
            }
        }

        /// <summary>
        /// The plain blending call plays the elongated version.
        /// </summary>
        public IEnumerator<float> SoundBlending() => LongSoundBlending();
        public IEnumerator<float> LongSoundBlending() => RecitePhonemes(true, true);
        public IEnumerator<float> ShortSoundBlending() => RecitePhonemes(false, true);

        /// <summary>
        /// The slider sweeps under the tiles; each tile says its sound and slides against the one
        /// before it, so the sounds run together.
        /// </summary>
        public IEnumerator<float> AutomaticTileSlidingSequence()
        {
            IWordBirdTile previous = null;
            // The tile list is fixed before the first yield, so slot changes during the sequence
            // do not change which tiles are visited.
            foreach (var tile in RoundTiles().ToList())
            {
                // Unlike RecitePhonemes, the slider's arrival is awaited before the tile speaks.
                yield return _coroutines.WaitUntilDone(SliderLerpToEnd(tile.CenterPosition, PhonemeStep / 2f));
                tile.PlayPhoneme(true, ignoreLookAt: true);
                if (previous != null)
                    tile.LerpToSpecificPosition(previous.CenterPosition + previous.ColliderXSizeHalf() + tile.ColliderXSizeHalf(), true, 2.5f);
                previous = tile;
                yield return _coroutines.WaitForSeconds(PhonemeStep / 2f);
            }

            // The sweep ends with the slider at its right extreme.
            yield return _coroutines.WaitUntilDone(SliderLerpToEnd(SliderRightExtreme.position, PhonemeStep / 2f));
        }

        public void TweenElkoninTilesBackToSlots()
        {
            var targets = GetCurrentRoundTileTargets();
            // The index i serves as both slot position and snap index, so each tile returns to its
            // own slot's snap point.
            for (var i = 0; i < targets.Length; i++)
                if (targets[i].HasTile)
                    targets[i].GetTileInUse().LerpToSpecificPosition(GetWordTileSnapTransform(i).position, false, 15f, true);
        }

        /// <summary>
        /// Lines the tiles up edge to edge from the left start locator.
        /// </summary>
        public void TweenTilesToSpecialLocators(List<WordBirdTile> tiles)
        {
            // The position moves by a half width before and after each tile. Widths 1 and 2 put
            // the centres 0.5 and 2 from the start, and the row ends at 3.
            var position = LeftStartLocator.position;
            foreach (var tile in tiles)
            {
                position += tile.ColliderXSizeHalf();
                tile.LerpToSpecificPosition(position, false, 15f, true);
                position += tile.ColliderXSizeHalf();
            }
        }

        /// <summary>
        /// OfType drops any round tile that is not a WordBirdTile, because the list overload needs
        /// that type.
        /// </summary>
        public void TweenTilesToSpecialLocators() => TweenTilesToSpecialLocators(RoundTiles().OfType<WordBirdTile>().ToList());

        public void ResetSpotLightPositions()
        {
            // Restores each light to the position captured in OnReady.
            for (var i = 0; i < _spotlightHomes.Length; i++) View.Spotlights[i].transform.position = _spotlightHomes[i];
        }

        public void UpdateSpotlightsToCurrentTilePositions()
        {
            // Min keeps the loop inside both the lights and the round: 4 lights and a 3-tile round
            // move lights 0 to 2.
            var count = Mathf.Min(View.Spotlights.Length, _playerData.NumOfTilesNeededThisRound());
            for (var i = 0; i < count; i++)
            {
                var light = View.Spotlights[i].transform;
                // Only x follows the snap point; the light's height and depth are kept.
                light.position = new Vector3(GetWordTileSnapTransform(i).position.x, light.position.y, light.position.z);
            }
        }

        public IEnumerator<float> OpenAndCloseHatch()
        {
            SetBool(BirdHouseAnimationNames.HatchOpenFlag, true);
            // The hatch flag stays on for 1.5 s, and a caller waiting on this coroutine resumes
            // only after the flag is cleared.
            yield return _coroutines.WaitForSeconds(1.5f);
            SetBool(BirdHouseAnimationNames.HatchOpenFlag, false);
        }

        /// <summary>
        /// Moves the slider along x only, reaching toPosition.x after timeToTake seconds.
        /// </summary>
        public IEnumerator<float> SliderLerpToEnd(Vector3 toPosition, float timeToTake)
        {
            var slider = SliderLocator;
            var start = slider.position;
            // The y and z values stay as they were at the start, so only x is interpolated.
            var end = new Vector3(toPosition.x, start.y, start.z);
            // The value t advances by each frame's delta time; a timeToTake of 0 or less skips the
            // loop and the slider jumps straight to the end.
            for (var t = 0f; t < timeToTake; t += Time.deltaTime)
            {
                slider.position = Vector3.Lerp(start, end, t / timeToTake);
                yield return 0f;
            }

            // The loop exits before t / timeToTake reaches 1, so the final position is set
            // explicitly.
            slider.position = end;
        }

        public void MakeElkoninBoxTilesLookAt(Transform toLookAt, WordBirdTile exceptThisTile)
        {
            foreach (var tile in RoundTiles())
                if (tile != (IWordBirdTile)exceptThisTile) tile.LookAt(toLookAt);
        }

        public Transform FindNextElkoninBoxTransform(WordBirdTile notThisTile)
        {
            // Returns the first round slot that is empty or already holds notThisTile, in slot
            // order; the result is null when every round slot holds some other tile.
            var next = GetCurrentRoundTileTargets().FirstOrDefault(t => !t.HasTile || t.GetTileInUse() == (IWordBirdTile)notThisTile);
            return next == null ? null : next.transform;
        }

        public void Pause() => SetInputEnabled(false);
        public void Resume() => SetInputEnabled(true);

        private void SetInputEnabled(bool isEnabled)
        {
            // Affects every wrapper from OnReady, including the done button, ground and slot
            // clicks.
            foreach (var clickable in _clickables) clickable.IsEnabled = isEnabled;
            foreach (var draggable in _draggables) draggable.IsEnabled = isEnabled;
        }
    }
}
