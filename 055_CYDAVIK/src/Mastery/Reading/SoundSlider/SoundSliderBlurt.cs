/*
 * Runs the draggable blurt character that the player pulls from its first slot onto one of the
 * board's lane tokens. The blurt then slides down that lane, and the OnSlide event reports the
 * token it reached. Setup builds and hides it, and DropIn plays its intro. SetAsPlayableBlurt and
 * SetAnchors prepare it for play. Drag input goes through OnDragged into begin, dragging and end
 * handlers. While the blurt is carried, the LerpToPosition coroutine eases it toward _targetPos
 * and keeps _focusedToken up to date through the GetClosestToken event. On release, the blurt
 * either drops onto the board and slides, or goes back to its first slot. ForceCorrectAnswer and
 * ForceTap drive the helping-hand guidance through _forcedToken and _forceTapPromise.
 */
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using System.Collections.Generic;

using CYDAVIK.CoroutineServices.V1.Interfaces;
using UnityEngine;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderBlurt : Blurt, ISoundSliderBlurt
    {
        [Inject] private ISoundSliderAudioManager _audioManager;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IHelpingHandService _helpingHand;
        [Inject] private IGameCoroutineService _coroutineService;
        [Inject] private ISoundSliderInactivityService _inactivityService;
        [Inject] private IDiscoLightUpdateService _discoService;

        [Inject] private ITileFactory _tileFactory;
        [Inject] private ISoundSliderLearningAnalyticsReporter _analyticsService;
        /// <summary>
        /// Supplies the sound keys used here: a format string for phonemes and the names of the
        /// sound effects.
        /// </summary>
        [Inject] private SoundSliderAudio _audioKeys;

        /// <summary>
        /// OnSlide is raised at the end of Slide with the token the blurt slid toward. It is
        /// invoked without a null check, so a handler must be attached before any slide finishes.
        /// </summary>
        public delegate void OnFlickDelegate(SoundSliderToken token);
        public event OnFlickDelegate OnSlide;

        /// <summary>
        /// The owner supplies this handler, which maps a point on the board to the nearest lane
        /// token. It is called without a null check, and its result is dereferenced, both while
        /// focusing and when dropping.
        /// </summary>
        public delegate SoundSliderToken GetClosestTokenDelegate(Vector3 worldPos);
        public event GetClosestTokenDelegate GetClosestToken;

        public string Letter { get; private set; }
        public bool AllowInteractions { get; set; }
        private string _colorName { get; set; }
        public SoundSliderTile Tile { get; private set; }

        /// <summary>
        /// The drag point projected onto the tilted board plane. It is used only to pick the
        /// closest token, and it keeps the last successful projection when a raycast misses.
        /// </summary>
        private Vector3 _boardRaycastPos = Vector3.zero;
        /// <summary>
        /// The point LerpToPosition eases toward. It is set from the drag, reset to the first slot
        /// when the blurt is released off the board, and given the token's x when the blurt drops.
        /// </summary>
        private Vector3 _targetPos = Vector3.zero;
        /// <summary>
        /// While this is set, only this token may become focused. It is set by ForceCorrectAnswer
        /// and cleared by Setup and DropOnBoard.
        /// </summary>
        private SoundSliderToken _forcedToken;

        /// <summary>
        /// Screen position at the start of the drag. OnDragging measures movement from it, and
        /// CalculateFreeDrag uses it as the lower clamp for screen y.
        /// </summary>
        private Vector2 _startPos;
        private const float _pullThreshold = 1.2f;
        /// <summary>
        /// World-unit offsets from the board centre that bound where a token can be focused. The y
        /// limit is also reused as the jump power of the wrong-answer dodge.
        /// </summary>
        private const float _xBoardLimit = 0.11f;
        private const float _yBoardLimit = 0.03f;

        /// <summary>
        /// Stays true from the first pick-up in OnDragging until OnEndDrag. While it is set, the
        /// lerp coroutine keeps updating focus and does not stop.
        /// </summary>
        private bool _dragging;
        private ICoroutineHandle _lerpCoroutine;
        private Camera _camera;

        private Transform _firstSlot;
        private Transform _boardCenterAnchor;
        private Transform _gutterAnchor;

        /// <summary>
        /// _forceTapPromise stays pending while ForceTap waits for a touch, and OnBeginDrag
        /// resolves it. _walkingPromise comes from WalkToTarget, and ReturnSlideToStart waits on
        /// it.
        /// </summary>
        private IPromise _forceTapPromise;
        private IPromise _walkingPromise;

        private SoundSliderToken _focusedToken;

        /// <summary>
        /// These two flags let SetAsPlayableBlurt and DropIn run in either order. If the blurt is
        /// marked playable during the drop-in delay, enabling it is deferred to 3.35 s after its
        /// intro starts.
        /// </summary>
        private bool _isDroppingIn;
        private bool _toSetAsPlayableBlurt;

        private Transform _skinnedMeshTransform;
        private ParticleSystem _trailParticle;
        /// <summary>
        /// Set when a drag begins and cleared on pick-up. If it is still set at drag end, a tap is
        /// reported instead of a drag.
        /// </summary>
        private bool _toRecordTap;

        public override void Init(BlurtSetupData data, PhonemeToTextData phonemeToTextData, BlendData phonemeBlendData, string blurtGameData)
        {
            base.Init(data, phonemeToTextData, phonemeBlendData, blurtGameData);
            // The skinned-mesh child found here later becomes the parent of the trail particle.
            _skinnedMeshTransform = TransformUtilities.GetChild(transform, data.SkinnedMeshParentPath);
            _helpingHand.SetScaleOffset(new Vector3(0.45f, 0.45f, 0.45f));
        }

        /// <summary>
        /// Marks the blurt as the one the player controls. If it is not mid drop-in, interaction is
        /// enabled now; otherwise DropIn enables it after the intro. The trail particle is parented
        /// under the skinned mesh with an identity local transform, so it follows the animated
        /// body.
        /// </summary>
        public void SetAsPlayableBlurt(ParticleSystem trailParticle)
        {
            _toSetAsPlayableBlurt = true;

            if (!_isDroppingIn)
            {
                AllowInteractions = true;
                SetParent(_boardCenterAnchor);
            }

            _trailParticle = trailParticle;
            _trailParticle.transform.SetParent(_skinnedMeshTransform);
            _trailParticle.transform.localPosition = Vector3.zero;
            _trailParticle.transform.localEulerAngles = Vector3.zero;
            _trailParticle.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// All three anchors are dereferenced by dragging, dropping, force-answer and return code,
        /// so this must run before any of those.
        /// </summary>
        public void SetAnchors(Transform firstSlot, Transform boardCenterAnchor, Transform gutterAnchor)
        {
            _firstSlot = firstSlot;
            _boardCenterAnchor = boardCenterAnchor;
            _gutterAnchor = gutterAnchor;
        }

        /// <summary>
        /// By default Transform.SetParent keeps the world position. Pass zeroLocalPosition to snap
        /// onto the parent's origin instead.
        /// </summary>
        public void SetParent(Transform parent, bool zeroLocalPosition = false)
        {
            // attach the draggable to the parent
            transform.SetParent(parent);
            if (zeroLocalPosition)
            {
                transform.localPosition = Vector3.zero;
            }
        }

        public void Setup(LetterData letterData, Camera camera, string colorName)
        {
            SoundId = letterData.Phoneme;
            Letter = letterData.Letter;
            _colorName = colorName;

            _camera = camera;

            // this controls which axes the draggable is locked into
            Draggable.Model.SetFreezeAxes(DraggableAxisFreeze.Z);

            AllowInteractions = true;
            _forcedToken = null;

            // The tile is created at the blurt's current position with the same material, and
            // TurnIntoTile later hands it out.
            Tile = _tileFactory.Create<SoundSliderTile>(transform.position, CYDAVIK.Mastery.Reading.Shared.V1.Tiles.Tile.Size.Medium);
            Tile.Setup(letterData, Material);

            // make sure to setup the tile before hiding
            gameObject.SetActive(false);

            Shadow.IsEnabled = false;
        }

        /// <summary>
        /// Example: with delay 0.5 the blurt appears at 0.5 s and plays intro animation number
        /// index. If it was marked playable, it becomes draggable and is parented to the board
        /// centre at 3.85 s. Nothing is returned, so callers cannot await the drop.
        /// </summary>
        public void DropIn(int index, float delay)
        {
            _isDroppingIn = true;

            _waitPromiseService.Run(delay).Then(() =>
            {
                _isDroppingIn = false;

                gameObject.SetActive(true);
                Shadow.IsEnabled = true;

                // Resets the position relative to the current parent before the intro animation
                // starts.
                transform.localPosition = Vector3.zero;

                Animator.SetInteger("IntroIndex", index);
                Animator.SetTrigger("Intro");

                if (_toSetAsPlayableBlurt)
                {
                    _waitPromiseService.Run(3.35f).Then(() =>
                    {
                        _inactivityService.RestartTimer();
                        AllowInteractions = true;
                        SetParent(_boardCenterAnchor);
                    });
                }
            });
        }

        public void ForceCorrectAnswer(SoundSliderToken targetToken)
        {
            _forcedToken = targetToken;

            // position the met point sligtly above and in front of the lane token
            var targetPos = targetToken.transform.position;
            targetPos.y = _boardCenterAnchor.position.y;
            // Moves z halfway between the token and the board centre. For example, a token at z
            // 0.30 and a centre at z 0.10 give z 0.20, with y taken from the centre.
            targetPos.z += (_boardCenterAnchor.transform.position.z - targetToken.transform.position.z) / 2;

            // The hand starts 0.01 units above the first slot, tweens over 1.5 s to the meet
            // point, and the inactivity prompt switches to the drag-to-lane hint.
            var firstSlotPos = _firstSlot.position + new Vector3(0, 0.01f, 0);
            var endPos = targetPos;

            _helpingHand.TweenFromTo(firstSlotPos, endPos, 1.5f, true, true);
            _inactivityService.SetState(InactivityState.DragTheSoundToThisLane);
        }

        protected override void OnDragged(object sender, DraggableEventArgs args)
        {
            // While interactions are off, every drag event is dropped, including the base class
            // handling. This is why turning AllowInteractions off mid-drag ends the current
            // gesture.
            if (!AllowInteractions)
            {
                return;
            }

            // do what the base class does after the input is filtered
            base.OnDragged(sender, args);

            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.DragBegin:
                    OnBeginDrag(args);
                    break;

                case DraggableEventArgs.EventType.Dragging:
                    OnDragging(args);
                    break;

                case DraggableEventArgs.EventType.DragEnd:
                    OnEndDrag(args);
                    break;
            }
        }

        /// <summary>
        /// Restarts the inactivity timer, plays the phoneme animation, and plays the phoneme sound
        /// by formatting BlurtPhonemeX with SoundId. With delayAfter 0 the promise has no trailing
        /// wait.
        /// </summary>
        public IPromise PlayPhoneme(float delayAfter = 0)
        {
            _inactivityService.RestartTimer();

            base.PlayPhonemeAnimation(SoundId);
            return _audioManager.PlayWithDelays(string.Format(_audioKeys.BlurtPhonemeX, SoundId), 0, delayAfter);
        }

        private void OnBeginDrag(DraggableEventArgs args)
        {
            _toRecordTap = true;

            if (AllowInteractions)
            {
                _startPos = args.DragPosition;

                if (args.DragType == DraggableEventArgs.EventType.DragBeginInBounds)
                {
                    PlayPhoneme();
                }
            }

            // resolve the finger wiggle unconditional of whether you're first or all over again
            if (_forceTapPromise != null && _forceTapPromise.State == PromiseState.Pending)
            {
                _forceTapPromise.Resolve();
                // Turning interactions off here makes OnDragged ignore the rest of this gesture,
                // so the forced tap cannot turn into a drag.
                AllowInteractions = false;
            }
        }

        /// <summary>
        /// The pick-up branch runs while movement from _startPos is under _pullThreshold. For
        /// example, a start of (100, 200) and a current point of (100.5, 200) give 0.5 &lt; 1.2.
        /// Its first entry sets _dragging, reports the drag, raises the blurt to the front layer,
        /// hides the hand and plays the pickup sound. After that, every event while dragging goes
        /// through CalculateFreeDrag, whatever the distance.
        /// </summary>
        private void OnDragging(DraggableEventArgs args)
        {
            if (AllowInteractions)
            {
                if ((args.DragPosition - _startPos).magnitude < _pullThreshold)
                {
                    if (!_dragging)
                    {
                        _toRecordTap = false;

                        _analyticsService.DragBegin(args.DragPosition, "blurt_" + Letter, SoundId, AllowInteractions);

                        ToggleFrontLayer(true);
                        _dragging = true;
                        _helpingHand.Hide();

                        _audioManager.Play(_audioKeys.SFX_BlurtPickup);
                    }

                    if (_lerpCoroutine != null)
                    {
                        // Killing the previous coroutine keeps a single LerpToPosition running.
                        // Resetting _targetPos to the current position stops the blurt jumping
                        // before CalculateFreeDrag sets a new target.
                        _coroutineService.KillCoroutine(_lerpCoroutine);
                    }

                    _targetPos = transform.position;
                    _lerpCoroutine = _coroutineService.Run(LerpToPosition());

                    SetAnimatorTrigger("PickUp");
                    SetAnimatorBool("IsCarried", true);
                }

                if (_dragging)
                {
                    CalculateFreeDrag(args);
                }
            }
        }

        /// <summary>
        /// Makes two projections. The clamped drag point hits a plane through the board centre
        /// whose normal (0, -15, 1) is mostly vertical, which gives the board point used for token
        /// picking. The raw drag point hits a plane facing forward through the parent, which gives
        /// the carry position, and its z is then pinned to the board centre.
        /// </summary>
        private void CalculateFreeDrag(DraggableEventArgs args)
        {
            // calculate where to move
            Plane plane = new Plane(new Vector3(0, -15, 1), _boardCenterAnchor.position);

            // clamp the board raycast end drag position necessary because with some devices, 
            // the drag positions were too high and low on the screen
            var dragPos = (Vector3)args.DragPosition;
            var top = _startPos.y;
            var bottom = _camera.WorldToScreenPoint(_gutterAnchor.transform.position).y;
            // Example: a start y of 300 and a gutter at screen y 800 turn a drag y of 900 into
            // 800.
            dragPos.y = Mathf.Clamp(dragPos.y, top, bottom);

            var rayCastResult = CameraVectorUtilities.GetScreenPointProjectionOnPlane(_camera, dragPos, plane);
            if (rayCastResult.Key)
            {
                _boardRaycastPos = rayCastResult.Value;
            }

            // calculate how to move.  keep it with the same z over the table surface
            _targetPos = transform.position;
            plane = new Plane(Vector3.forward, transform.parent.position);
            rayCastResult = CameraVectorUtilities.GetScreenPointProjectionOnPlane(_camera, args.DragPosition, plane);
            if (rayCastResult.Key)
            {
                _targetPos = rayCastResult.Value;
            }
            _targetPos.z = _boardCenterAnchor.position.z;

            // The shadow shows only while the blurt is at or above the shadow's height.
            Shadow.IsEnabled = transform.position.y >= Shadow.View.ShadowTransform.position.y;
        }

        /// <summary>
        /// Analytics gets "home" or "lane_" plus the focused letter as the target. Releasing over a
        /// focused token drops onto the board. Otherwise the forced hint is shown again and the
        /// target goes back to the first slot; the running lerp eases there, and because _dragging
        /// is now false it stops within 0.001 units. An end without a drag is reported as a tap
        /// only if no pick-up happened.
        /// </summary>
        private void OnEndDrag(DraggableEventArgs args)
        {
            if (_dragging)
            {
                var targetName = "home";
                if (_focusedToken != null)
                {
                    targetName = "lane_" + _focusedToken.Letter;
                }
                _analyticsService.DragEnd(args.DragPosition, "blurt_" + Letter, SoundId, targetName);

                _dragging = false;
                _audioManager.Play(_audioKeys.SFX_BlurtDrop);

                if (_focusedToken != null)
                {
                    Shadow.IsEnabled = true;
                    DropOnBoard();
                }
                else
                {
                    if (_forcedToken != null)
                    {
                        ForceCorrectAnswer(_forcedToken);
                    }

                    _targetPos = _firstSlot.position;
                }
            }
            else
            {
                if (_toRecordTap)
                {
                    _analyticsService.Tap(args.DragPosition, "blurt_" + Letter, SoundId, AllowInteractions);
                }
            }
        }

        /// <summary>
        /// Example: with the board centre at x 0, y 0.5, a token can be focused only for a target x
        /// strictly between -0.11 and 0.11 and a y of at least 0.47.
        /// </summary>
        private void UpdateFocusedToken()
        {
            // only if inside board x range, and in front of the gutter by a little, then show the booster on the token corresponding to our boardRaycast point
            var xLeft = _boardCenterAnchor.position.x - _xBoardLimit;
            var xRight = _boardCenterAnchor.position.x + _xBoardLimit;
            var yTop = _boardCenterAnchor.position.y - _yBoardLimit;

            // is outside the board x range
            if (_targetPos.x <= xLeft || _targetPos.x >= xRight || _targetPos.y < yTop)
            {
                // turn off the last slot on the board
                if (_focusedToken != null)
                {
                    _focusedToken.ToggleBooster(false);
                    _focusedToken = null;
                    _audioManager.Stop(_audioKeys.SFX_BoosterLoop);
                }
            }
            else // is inside board law bounds
            {
                // The result is dereferenced below when focus changes, so inside the bounds the
                // handler must return a token.
                var focusedToken = GetClosestToken(_boardRaycastPos);

                // force booster on target, but if you'll miss the target because it's slipping away, just stay where you are
                if (_forcedToken != null && _forcedToken != focusedToken)
                {
                    if (_focusedToken != null)
                    {
                        _focusedToken.ToggleBooster(false);
                        _focusedToken = null;
                        _audioManager.Stop(_audioKeys.SFX_BoosterLoop);
                    }
                    return;
                }

                // only change it if it actually changed
                if (focusedToken != _focusedToken)
                {
                    // turn off the old and turn on the new.  happens continuously until you release
                    if (_focusedToken != null)
                    {
                        _focusedToken.ToggleBooster(false);
                    }
                    else
                    {
                        // The booster loop starts only when moving from no token to a token, and
                        // stops whenever focus is cleared. Switching between tokens keeps the one
                        // loop playing.
                        _audioManager.Play(_audioKeys.SFX_BoosterLoop);
                    }

                    _focusedToken = focusedToken;
                    _focusedToken.ToggleBooster(true);
                }
            }
        }

        /// <summary>
        /// Waits delay (the wait step is present even when delay is 0), triggers SlideRight, and
        /// DOTweens to position over 1 s. It resolves after a 1 s wait that matches the tween
        /// length.
        /// </summary>
        public IPromise ShiftToSlot(Vector3 position, float jumpPower, float jumpDuration, float delay)
        {
            const float transTime = 1f;

            var sequence = new List<System.Func<IPromise>>();
            sequence.Add(() => _waitPromiseService.Run(delay));
            sequence.Add(() =>
            {
                SetAnimatorTrigger("SlideRight");
                transform.DOMove(position, transTime).SetEase(Ease.InOutExpo);

                return _waitPromiseService.Run(transTime);
            });

            return PromiseUtilities.Sequence(sequence);
        }

        /// <summary>
        /// Each frame the blurt moves a fraction 10 × deltaTime of the remaining gap; at 60 fps
        /// that is about 16.7%. The gap is measured before the move, so the stop test uses the
        /// previous frame's distance. The inactivity timer restarts on every iteration while the
        /// coroutine runs.
        /// </summary>
        private IEnumerator<float> LerpToPosition()
        {
            while (true)
            {
                var distance = transform.position - _targetPos;
                transform.position = Vector3.Lerp(transform.position, _targetPos, 10 * Time.deltaTime);

                _inactivityService.RestartTimer();

                // the only way to know when we're over the token is on the Update loop
                if (_dragging)
                {
                    UpdateFocusedToken();
                }

                if (!_dragging && distance.magnitude < 0.001f)
                {
                    transform.position = _targetPos;
                    ToggleFrontLayer(false);

                    // this has to wait until the blurt has dropped
                    Shadow.IsEnabled = true;

                    SetAnimatorBool("IsCarried", false);

                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Clears the forced hint, sets the target x to the token's x, and turns interactions off
        /// until PlayReturnSlide. The lerp is killed so the tweens alone move the blurt, which
        /// drops to local y 0 and to the token's x over 0.3 s before Slide starts.
        /// </summary>
        private void DropOnBoard()
        {
            if (_forcedToken != null)
            {
                _helpingHand.Hide();
                _forcedToken = null;
            }

            var token = GetClosestToken(_boardRaycastPos);
            _targetPos.x = token.transform.position.x;

            AllowInteractions = false;

            if (_lerpCoroutine != null)
            {
                _coroutineService.KillCoroutine(_lerpCoroutine);
            }

            transform.position.Set(token.transform.position.x, transform.position.y, transform.position.z);

            // animator transition isn't valid while in the air
            _waitPromiseService.Run(0.15f).Then(() => { SetAnimatorBool("IsCarried", false); });

            transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.InQuad);
            transform.DOMoveX(_targetPos.x, 0.3f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                _coroutineService.Run(Slide(token));
            });
        }

        /// <summary>
        /// Turns the trail on, swaps the booster loop for the launch sound, picks a toss animation
        /// from 0 to 4 (the upper bound of the int Random.Range is exclusive), and lights the lane
        /// pattern. The lane pattern reads _focusedToken, which is still set from the drag. The
        /// blurt then moves to the gutter's z over 0.6 s.
        /// </summary>
        private IEnumerator<float> Slide(SoundSliderToken token)
        {
            var em = _trailParticle.emission;
            em.enabled = true;

            _audioManager.Stop(_audioKeys.SFX_BoosterLoop);
            _audioManager.Play(_audioKeys.SFX_BlurtLaunch);

            SetAnimatorTrigger("Toss");
            Animator.SetInteger("TossIndex", Random.Range(0, 5));

            token.ToggleBooster(false);

            ToggleFrontLayer(false);

            _discoService.StartTargetGroupWithNewLanePattern(_focusedToken.LaneIndex + 2, _colorName);

            var tokenDodged = false;
            var isCorrect = token.Letter == Letter;
            var tween = transform.DOMoveZ(_gutterAnchor.position.z, 0.6f).SetEase(Ease.Linear);
            while (tween.IsPlaying())
            {
                if (!isCorrect)
                {
                    // A wrong letter plays the error sound once and makes the token hop when the
                    // blurt comes within 0.04 in z, and the blurt carries on to the gutter.
                    if (!tokenDodged && Mathf.Abs(transform.position.z - token.transform.position.z) < 0.04f)
                    {
                        _audioManager.Play(_audioKeys.SFX_WrongAnswer);
                        token.transform.DOLocalJump(Vector3.zero, _yBoardLimit, 1, 1);
                        tokenDodged = true;
                    }
                }
                else if (Mathf.Abs(transform.position.z - token.transform.position.z) < 0.01f)
                {
                    // sets the trail extras inside the lane
                    _trailParticle.transform.SetParent(_focusedToken.transform.parent);

                    // A correct letter stops the blurt within 0.01 of the token. Killing the tween
                    // without completing it leaves the blurt there, and the trail moves into the
                    // lane.
                    tween.Kill(false);
                    break;
                }

                yield return 0;
            }

            em.enabled = false;
            OnSlide(token);
        }

        /// <summary>
        /// Hides the blurt and returns the tile built in Setup. The trail moves up to the blurt's
        /// parent, so it is not lost along with the blurt's own hierarchy.
        /// </summary>
        public SoundSliderTile TurnIntoTile()
        {
            gameObject.SetActive(false);
            AllowInteractions = false;
            Shadow.IsEnabled = false;

            // can't let this get killed when these are destroyed
            _trailParticle.transform.SetParent(transform.parent);

            return Tile;
        }

        /// <summary>
        /// The trail sits under the blurt's skinned mesh, so after the recursive change it is put
        /// back on Default. _trailParticle must already be set by SetAsPlayableBlurt.
        /// </summary>
        public void ToggleFrontLayer(bool renderInFront)
        {
            int newLayer = 0;
            if (renderInFront)
            {
                newLayer = LayerMask.NameToLayer("GeneralUserLayer2");
            }
            else
            {
                newLayer = LayerMask.NameToLayer("GeneralUserLayer1");
            }

            SetLayerRecursively(gameObject, newLayer);
            SetLayerRecursively(_trailParticle.gameObject, LayerMask.NameToLayer("Default"));
        }

        /// <summary>
        /// Walks the whole child hierarchy depth-first, giving each descendant the same layer.
        /// </summary>
        private void SetLayerRecursively(GameObject obj, int layer)
        {
            obj.layer = layer;

            foreach (Transform subTransform in obj.transform)
            {
                SetLayerRecursively(subTransform.gameObject, layer);
            }
        }

        /// <summary>
        /// Hops over 0.25 s to the gutter's y and z while keeping its x, then walks to the gutter
        /// and stores the walk promise for ReturnSlideToStart.
        /// </summary>
        public void TravelGutterToReturnShoot()
        {
            transform.DOJump(new Vector3(transform.position.x, _gutterAnchor.position.y, _gutterAnchor.position.z), 0.01f, 1, 0.25f).OnComplete(() =>
            {
                _walkingPromise = WalkToTarget(_gutterAnchor.position, false);
            });
        }

        public void ReturnSlideToStart()
        {
            // additive animator events like "return slide" fail unless the blends are all the same places
            if (_walkingPromise != null && _walkingPromise.State == PromiseState.Pending)
            {
                _walkingPromise.Then(PlayReturnSlide);
            }
            else
            {
                PlayReturnSlide();
            }
        }

        /// <summary>
        /// Teleports to the first slot and plays the return-slide animation. Interaction and the
        /// normal layer come back after 1.7 s.
        /// </summary>
        private void PlayReturnSlide()
        {
            _audioManager.Play(_audioKeys.SFX_BlurtReturn);
            transform.position = _firstSlot.position;

            SetAnimatorTrigger("ReturnSlide");

            _waitPromiseService.Run(1.7f).Then(() =>
            {
                AllowInteractions = true;
                ToggleFrontLayer(false);
            });
        }

        /// <summary>
        /// Enables interaction and creates a pending _forceTapPromise. The sequence starts a
        /// wiggle, waits until OnBeginDrag resolves the tap promise, then cancels the inactivity
        /// timer, hides the hand, resolves the wiggle promise and plays the phoneme with a 0.35 s
        /// tail. The first step replaces the initial wigglePromise.
        /// </summary>
        public IPromise ForceTap()
        {
            IPromise wigglePromise = new Promise();

            AllowInteractions = true;
            _forceTapPromise = new Promise();

            return PromiseUtilities.Sequence(
                () =>
                {
                    wigglePromise = GameAnimationUtilities.Wiggle(transform, _coroutineService);

                    return Promise.Resolved();
                },
                () => _forceTapPromise,
                () =>
                {
                    _inactivityService.CancelTimer();
                    _helpingHand.Hide();
                    wigglePromise.Resolve();

                    return PlayPhoneme(0.35f);
                }
            );
        }
    }
}
