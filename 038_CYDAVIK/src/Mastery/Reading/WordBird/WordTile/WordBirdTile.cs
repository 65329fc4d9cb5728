/*
 * Drives one draggable letter tile in Word Bird. Setup stores the sound id, camera and world
 * controller, sets the label and spawns animal-letter children. After that, the base Tile's drag
 * events drive the tile: a press speaks, a drag follows the pointer, and a release either drops
 * the tile into a target from SetTargets or sends it hopping back to its parent. A slide coroutine
 * and a jump tween are each tracked in a field, and every new movement kills both first so two
 * motions never fight over the position. PlayPhoneme builds its audio key from the world
 * controller's phoneme formats and hands the clip length to the gameplay controller's look-at.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.Mastery.Reading.WordBird.Inactivity;
using CYDAVIK.Mastery.Reading.WordBird.Touches;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
    /// <summary>
    /// Word Bird letter tile: says its sound when tapped, is dragged into the bird house's drop
    /// targets (dropped elsewhere it hops back home), and carries the animator, face and slide
    /// helpers the gameplay controllers drive. Setup must run after the factory's Init.
    /// </summary>
    internal class WordBirdTile : Tile, IWordBirdTile
    {
        // Sounds that can be held (vowels and continuous consonants); stops like b, t, k cannot.
        private static readonly HashSet<string> ElongatableSounds = new HashSet<string>
            { "a", "e", "i", "o", "u", "f", "l", "m", "n", "r", "s", "v", "z", "sh", "th" };

        [Inject] private IGameAudioService _audio;
        [Inject] private IGameCoroutineService _coroutines;
        [Inject] private IWaitPromiseService _wait;
        [Inject] private ICameraVectorResolver _cameraVectorResolver;

        /// <summary>
        /// Set by Setup and used by Drop and FollowPointer, so Setup has to run before any drag
        /// reaches the tile.
        /// </summary>
        private Camera _camera;
        /// <summary>
        /// Stays empty until SetTargets is called, and with no targets every drop sends the tile
        /// home.
        /// </summary>
        private TileDropTarget[] _targets = new TileDropTarget[0];
        /// <summary>
        /// The slot the current drag started from, or null when the tile was lifted from outside
        /// the house. Drop uses it to pass "came from a slot" to AddTile and to decide whether to
        /// report a removal.
        /// </summary>
        private TileDropTarget _dragStartTarget;
        private IWordBirdInactivityService _inactivity;
        private BoxCollider _collider;
        private Tween _jumpTween;
        /// <summary>
        /// Handle of the slide started by LerpToSpecificPosition, kept so a new slide, a jump, a
        /// drag or Destroy can stop it.
        /// </summary>
        private CYDAVIK.CoroutineServices.V1.Interfaces.ICoroutineHandle _slideCoroutine;
        /// <summary>
        /// Key of the sound this tile is playing, or null when it is silent; StopSpeaking uses it.
        /// </summary>
        private string _speakingKey;
        /// <summary>
        /// Only BeginDrag sets this, so Drag and End events are ignored for a press that never
        /// began a drag, for example under OnlyAllowTapping.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Children spawned by Setup; DestroyAnimalLetters removes them.
        /// </summary>
        private readonly List<GameObject> _animalLetters = new List<GameObject>();

        public TileDropTarget CurrentTarget { get; set; }
        public IGameWorldController WorldController { get; private set; }
        public bool OnlyAllowTapping { get; set; }
        public bool InputBlocked { get; set; }
        public bool RemovedFromGame { get; private set; }
        public int? HomeSlot { get; set; }
        public int Practice1SlotNum { get; set; }
        public bool IsLarge { get; private set; }
        /// <summary>
        /// A tween that has completed or been killed is no longer active, so this is true only
        /// while a hop is running.
        /// </summary>
        public bool JumpTweenActive => _jumpTween != null && _jumpTween.IsActive();
        /// <summary>
        /// Falls back to the tile's own transform when Setup found no child BoxCollider.
        /// </summary>
        public Transform CenterTransform => _collider != null ? _collider.transform : transform;

        /// <summary>
        /// The match is exact and case-sensitive: "sh" returns true, while "b" and "S" return
        /// false.
        /// </summary>
        public static bool CanLetterBeElongated(string letter) => ElongatableSounds.Contains(letter);

        public void Setup(string phrase, Camera cam, IGameWorldController worldController, bool usePhraseAsText = false, bool isBonusCard = false, bool generateAnimalLetters = true)
        {
            // SoundId is what PlayPhoneme speaks by default and what Drop reports through
            // AnswerChanged.
            SoundId = phrase;
            _camera = cam;
            WorldController = worldController;
            _collider = GetComponentInChildren<BoxCollider>();
            var text = GetComponentInChildren<TextMeshPro>();
            if (text != null)
                text.text = usePhraseAsText || isBonusCard ? phrase : PhonemeTextData.GetTextFromPhoneme(phrase);

            if (!generateAnimalLetters || isBonusCard) return;
            // Walks the phrase one character at a time, so "sh" asks for an animal for "s" and one
            // for "h"; characters with no animal are skipped.
            foreach (var letter in phrase)
            {
                var animal = WorldController.BirdHouse.GetAnimalLetter(letter.ToString());
                if (animal != null) _animalLetters.Add(Instantiate(animal, transform));
            }
        }

        public void SetTargets(TileDropTarget[] targets) => _targets = targets;

        /// <summary>
        /// With worldPositionStays false the tile lands on the parent (its slot) itself.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true, bool zeroLocalRotation = false)
        {
            transform.SetParent(parent, worldPositionStays);
            // Unity keeps the old local position when worldPositionStays is false, so it is zeroed
            // here to put the tile on the parent's origin.
            if (!worldPositionStays) transform.localPosition = Vector3.zero;
            if (zeroLocalRotation) transform.localRotation = Quaternion.identity;
        }

        public void SetInactivityService(IWordBirdInactivityService gameInactivityService) => _inactivity = gameInactivityService;

        public void SetTrigger(TileTrigger trigger) => Animator.SetTrigger(trigger.ToString());

        public void SetBool(TileBool name, bool isOn)
        {
            // The IsLarge property mirrors this animator bool so callers can read it back.
            if (name == TileBool.IsLarge) IsLarge = isOn;
            Animator.SetBool(name.ToString(), isOn);
        }

        public void Reset()
        {
            SetTrigger(TileTrigger.Reset);
            ResetFace();
        }

        public void LookAtTarget(Transform target) => LookAt(target);

        public void ResetFace() => LookAt(null);

        public void KillIdleBreaks() => AreIdleBreaksEnabled = false;

        /// <summary>
        /// Hops back to the parent it was given (its home slot).
        /// </summary>
        public IPromise GoHome()
        {
            KillSlideCoroutine();
            KillJumpTween();
            var landed = new Promise();
            // Hops once, 0.003 units high over 0.5 seconds, to where the parent is at this moment.
            // The promise resolves in OnComplete, and DOTween does not call OnComplete for a tween
            // killed before it finishes, so a hop cut short leaves the promise pending.
            _jumpTween = transform.DOJump(transform.parent.position, 0.003f, 1, 0.5f).OnComplete(() => landed.Resolve());
            return landed;
        }

        public IPromise ReturnToStart() => GoHome();

        public IPromise RunToPosition(Vector3 position, float delay)
        {
            // The direction depends on x alone: a target further right runs right, and an equal or
            // smaller x runs left.
            var runBool = position.x > transform.position.x ? TileBool.RunRight : TileBool.RunLeft;
            // Waits out the delay, turns on the run bool, walks to the position (flipped when
            // running left), then turns the bool off.
            return _wait.Run(delay)
                .Then(() => SetBool(runBool, true))
                .Then(() => WalkToTarget(position, false, runBool == TileBool.RunLeft))
                .Then(() => SetBool(runBool, false));
        }

        /// <summary>
        /// Says the tile's sound (or specificPhoneme), elongated when asked and possible, animates the
        /// mouth and makes the other tiles look at it. Returns false when nothing was started.
        /// </summary>
        public bool PlayPhoneme(bool playElongated = false, bool justAnimate = false, string specificPhoneme = "", bool ignoreLookAt = false, bool fromDrag = false)
        {
            // A removed tile stays silent, and the caller gets false.
            if (RemovedFromGame) return false;
            var phoneme = string.IsNullOrEmpty(specificPhoneme) ? SoundId : specificPhoneme;
            // This 0.5-second default is the look-at time when justAnimate is set or no clip was
            // played.
            var length = 0.5f;
            if (!justAnimate)
            {
                // Cuts this tile's previous sound so quick repeated taps don't overlap.
                StopSpeaking();
                var keys = WorldController.Settings.PhonemeKeys;
                // The elongated format is used only when it is asked for and the phoneme is in the
                // set: "m" gets the elongated clip, while "t" falls back to the normal one.
                var format = playElongated && CanLetterBeElongated(phoneme) ? keys.PhonemeElongatedFormat : keys.PhonemeFormat;
                _speakingKey = string.Format(format, PhonemeMorphing.MorphPhoneme(phoneme));
                var sound = _audio.PlayImmediately(_speakingKey);
                // An empty SoundName counts as nothing played, and the 0.5-second default is kept.
                if (sound.SoundName != string.Empty) length = sound.AudioSource.clip.length;
            }

            PlayPhonemeAnimation(phoneme);
            if (!ignoreLookAt)
                WorldController.WordBirdGameplayControllerBase.PlayTileLookAt(this, length, fromDrag);
            return true;
        }

        public void StopSpeaking()
        {
            if (_speakingKey != null) _audio.Stop(_speakingKey, false);
            _speakingKey = null;
        }

        public void RemoveFromGame()
        {
            // Input is blocked as well, so OnDragged ignores the tile from now on; nothing here
            // clears either flag.
            RemovedFromGame = true;
            InputBlocked = true;
        }

        public void LerpToSpecificPosition(Vector3 toPosition, bool playClick = false, float speed = 15f, bool honorYandZ = false)
        {
            KillSlideCoroutine();
            _slideCoroutine = _coroutines.Run(LerpToSpecificPositionCoroutine(toPosition, playClick, speed, honorYandZ));
        }

        public IEnumerator<float> LerpToSpecificPositionCoroutine(Vector3 toPosition, bool playClick = false, float speed = 15f, bool honorYandZ = false)
        {
            // Unless honorYandZ is set, only x moves and the current y and z are kept.
            var target = honorYandZ ? toPosition : new Vector3(toPosition.x, transform.position.y, transform.position.z);
            // Each step covers speed × deltaTime of the remaining gap (15 at 60 fps is 0.25 of
            // it). The loop stops within 0.001 units, and the position is then set exactly.
            while ((transform.position - target).magnitude > 0.001f)
            {
                transform.position = Vector3.Lerp(transform.position, target, speed * Time.deltaTime);
                yield return 0f;
            }

            transform.position = target;
            // The click plays only on arrival; Drop asks for it when the tile lands in a target.
            if (playClick) _audio.Play(WorldController.Settings.SfxKeys.TileClick);
        }

        public void KillSlideCoroutine()
        {
            // Safe to call when nothing is running; the field is cleared either way.
            if (_slideCoroutine != null) _coroutines.KillCoroutine(_slideCoroutine);
            _slideCoroutine = null;
        }

        public void KillJumpTween() => _jumpTween?.Kill();

        /// <summary>
        /// Half-extents in world units from the collider Setup found, so Setup must have found one.
        /// </summary>
        public Vector3 ColliderXSizeHalf() => new Vector3(_collider.bounds.extents.x, 0f, 0f);

        public Vector3 ColliderYSizeHalf() => new Vector3(0f, _collider.bounds.extents.y, 0f);

        public void DestroyAnimalLetters()
        {
            foreach (var animal in _animalLetters) Destroy(animal);
            _animalLetters.Clear();
        }

        public void Destroy()
        {
            KillSlideCoroutine();
            KillJumpTween();
            StopSpeaking();
            // The shadow's object is destroyed explicitly along with the tile.
            if (Shadow != null) Destroy(Shadow.View.ShadowTransform.gameObject);
            Destroy(gameObject);
        }

        protected override void OnDragged(object sender, DraggableEventArgs args)
        {
            // The base handler runs even for blocked or multi-touch input; only this class's
            // handling is skipped.
            base.OnDragged(sender, args);
            if (InputBlocked || RemovedFromGame || Input.touchCount > 1) return;
            // Each accepted touch event restarts the inactivity timer, when a service has been
            // set.
            _inactivity?.Restart();
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Down:
                    // Down comes before any Begin, so a drag also starts by speaking the tile's
                    // sound.
                    PlayPhoneme();
                    break;
                case DraggableEventArgs.EventType.Begin:
                    // Under OnlyAllowTapping no drag starts, so _dragging stays false and the
                    // later Drag and End events do nothing.
                    if (OnlyAllowTapping) return;
                    BeginDrag();
                    break;
                case DraggableEventArgs.EventType.Drag:
                    if (_dragging) FollowPointer(args.DragPosition);
                    break;
                case DraggableEventArgs.EventType.End:
                    if (_dragging) Drop();
                    break;
            }
        }

        private void BeginDrag()
        {
            _dragging = true;
            KillSlideCoroutine();
            KillJumpTween();
            WorldController.HelpingHand.Hide();
            SetBool(TileBool.Drag, true);
            // Lifting a tile out of the house empties its slot; the drop tells whether it moved or left.
            _dragStartTarget = CurrentTarget;
            _dragStartTarget?.RemoveTile(AnswerChangeEvent.EventType.NONE, false);
        }

        private void FollowPointer(Vector2 screenPoint)
        {
            // The pointer is projected onto a plane facing world z through the drag locator, so
            // the tile moves at a fixed depth. When the projection misses (Key false), the tile
            // stays where it is.
            var plane = new Plane(Vector3.forward, WorldController.BirdHouse.TileDragLocatorZ.position);
            var hit = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, screenPoint, plane);
            if (hit.Key) transform.position = hit.Value;
        }

        /// <summary>
        /// The tile lands in the first empty target its centre is over (as seen from the camera);
        /// otherwise it hops home, and a tile that came out of the house counts as removed.
        /// </summary>
        private void Drop()
        {
            _dragging = false;
            SetBool(TileBool.Drag, false);
            // The ray goes through the screen point of the tile's centre, so the hit test matches
            // what the learner sees whatever the target's depth.
            var ray = _camera.ScreenPointToRay(_camera.WorldToScreenPoint(CenterPosition));
            foreach (var target in _targets)
            {
                // Occupied targets are skipped, and the first free one in array order whose bounds
                // the ray crosses wins.
                if (target.HasTile || !_cameraVectorResolver.IsRayIntersectingBounds(ray, target.Bounds)) continue;
                target.AddTile(this, true, false, _dragStartTarget != null);
                // Slides to the target in full x, y and z and clicks on arrival.
                LerpToSpecificPosition(target.transform.position, true, 15f, true);
                return;
            }

            // Only a tile lifted out of a slot reports a removal; a tile dragged from the tray and
            // dropped nowhere just hops back.
            GoHome();
            if (_dragStartTarget != null)
                WorldController.BirdHouse.AnswerChanged(AnswerChangeEvent.EventType.Remove, SoundId);
        }
    }
}
