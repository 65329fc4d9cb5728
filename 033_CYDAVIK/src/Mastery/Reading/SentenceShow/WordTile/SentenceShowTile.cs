/*
 * Drives one word tile in a sentence-building game: it turns pointer events into tap and drag
 * behaviour, drops the tile into a row of bench slots on the stage, and sends it back to its
 * parent spot when it misses. Setup must run before any input, and SetParent must have given a
 * parent before a drag, since drops and returns read the camera, bench targets, animator and
 * parent height they store. Occupied bench slots are kept packed from the left: dropping onto a
 * taken slot pushes tiles right, lifting a tile pulls the others left, and slot positions are
 * rebuilt after each change. The first and last slots get an animated capital letter and trailing
 * punctuation, background coroutines keep other tiles' text plain and run random idle animations,
 * and taps, drags and answer changes are reported to the learning analytics service.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using CYDAVIK.Mastery.Reading.SentenceShow.PlayerData;
using CYDAVIK.Mastery.Reading.SentenceShow.Touches;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Builds on Tile, which supplies the Draggable, Shadow, OnDragged and base JumpToPosition
    /// members used throughout; this class adds the word text, bench logic and animation.
    /// </summary>
    internal class SentenceShowTile : Tile, ISentenceShowTile
    {
        [Inject] private ICameraVectorResolver _cameraVectorResolver;
        [Inject] private IGameAudioService _audioManager;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IInactivityService InactivityService;
        [Inject] private IGameCoroutineService GameCoroutineService { get; set; }
        [Inject] private IPlayerDataService PlayerDataService;
        [Inject] private ILookAtTargetFactory _lookAtTargetFactory;
        [Inject] private ILookAtService _lookAtService;
        [Inject] protected ILearningAnalyticsService LearningAnalyticsService { get; private set; }
        
        public TileSize Size => _tileSize;
        /// <summary>
        /// When true, taps skip the Tap animation and every drag stage returns early; the
        /// force-correct paths set it so a placed tile stays put.
        /// </summary>
        public bool InputBlocked { get; set; }
        /// <summary>
        /// Chooses which idle-break trigger StartRandomIdleBreak fires.
        /// </summary>
        public bool LookingAtStage { get; set; }
        public Transform TileTransform { get; set; }
        /// <summary>
        /// The drop target holding this tile, or null when it sits at its parent spot; cleared when
        /// a drag begins.
        /// </summary>
        public TileDropTarget CurrentTarget { get; set; }
        public IGameWorldController WorldController { get; private set; }
        /// <summary>
        /// Lets taps through but stops drag begin, drag and drop handling.
        /// </summary>
        public bool OnlyAllowTapping { get; set; }

        public BoxCollider Collider { get; set; }
        public string TileText { get; set; }

        /// <summary>
        /// Pointer position at drag start, compared with PullThreshold in OnDragging.
        /// </summary>
        private Vector2 _startPos;
        /// <summary>
        /// Position LerpToPosition eases toward; CalculateFreeDrag updates it on each drag frame.
        /// </summary>
        private Vector3 _targetPos = Vector3.zero;
        private const float PullThreshold = 0.2f;
        /// <summary>
        /// _defaultY is set from the parent's height in SetParent and is the lowest height a
        /// dragged tile may reach; _maxY is the highest.
        /// </summary>
        private float _defaultY, _maxY = 0.058f;
        /// <summary>
        /// True while a drag is under way; OnEndDrag ignores drops that never set it, and the text
        /// coroutines give up when it is set.
        /// </summary>
        private bool _dragging;
        private ICoroutineHandle _lerpCoroutine;
        private Camera _camera;
        private TileDropTarget[] _targets;
        private Transform _parent;
        private Animator _animator;
        private TextMeshPro _tmpText;
        /// <summary>
        /// Whether the animator was in an Idle-tagged state on the previous frame, so
        /// IdleBreakRoutine acts only when that changes.
        /// </summary>
        private bool _lastWasIdle;
        private TileSize _tileSize;
        /// <summary>
        /// Appears only in the analytics object names, so 3 gives word_tile_3.
        /// </summary>
        public int TilePosition;
        private bool _removedFromGame;
        private TileDropTarget[] _benchTargets;
        /// <summary>
        /// Cached length of _benchTargets; the bench counts as full when this many targets hold a
        /// tile.
        /// </summary>
        private int _benchCount;
        private ParticleSystem _capitalizationParticleL;
        private ParticleSystem _capitalizationParticleR;
        private ICoroutineHandle _idleBreakCoroutine;
        private ICoroutineHandle _idleBreakMainCoroutine;
        private ILookAtTargetController _lookAtTargetController;
        private Vector3 _originalFacePosition;
        private Transform _faceTransform;
        private float _dragStartTime;
        
        /// <summary>
        /// Shadow mesh scales picked by SetShadowSize.
        /// </summary>
        private static Vector3 LargeShadowSize = new Vector3(2f, 1f, 1.3f);
        private static Vector3 MediumShadowSize = new Vector3(1.5f, 1f, 1.2f);

        public void SetTargets(TileDropTarget[] targets)
        {
            _targets = targets;
        }

        /// <summary>
        /// Also records the parent's world height as the drag floor, so it must be called again
        /// whenever the tile gets a new resting spot; ReturnToStart jumps back to _parent.
        /// </summary>
        public void SetParent(Transform parent, bool zeroLocalPosition = false, bool zeroLocalRotation = false)
        {
            transform.SetParent(parent);
            _parent = parent;
            _defaultY = parent.position.y;
            if (zeroLocalPosition)
                transform.localPosition = Vector3.zero;
            if (zeroLocalRotation)
                transform.localRotation = Quaternion.identity;
        }

        public void SetTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        public void SetInt(string name, int integer)
        {
            _animator.SetInteger(name, integer);
        }

        /// <summary>
        /// The enum member's name is used as the animator parameter name, so the two must match.
        /// </summary>
        public void SetBool(TileBool name, bool isOn)
        {
            _animator.SetBool(name.ToString(), isOn);
        }

        /// <summary>
        /// Caches components and starts the idle-break and text-correcting coroutines, so it should
        /// run once per tile. The particle picks take entries 0 and 2 of GetComponentsInChildren,
        /// which needs at least three particle systems under the tile in hierarchy order, and the
        /// face path must exist in the rig.
        /// </summary>
        public void Setup(string phrase, Camera cam, IGameWorldController worldController, TileDropTarget[] benchTargets, TileSize tileSize, bool usePhraseAsText = false, bool isBonusCard = false)
        {
            _benchTargets = benchTargets;
            _benchCount = _benchTargets.Length;
            _camera = cam;
            _animator = GetComponentInChildren<Animator>();
            _tmpText = GetComponentInChildren<TextMeshPro>();
            Collider = GetComponentInChildren<BoxCollider>();
            var capitalizeParticles = GetComponentsInChildren<ParticleSystem>();
            _capitalizationParticleL = capitalizeParticles[0];
            _capitalizationParticleR = capitalizeParticles[2];
            _tileSize = tileSize;
            TileTransform = transform;
            WorldController = worldController;

            TileText = phrase;
            _tmpText.text = phrase;
            
            // Runs for the life of the tile, polling the animator on each yield.
            _idleBreakMainCoroutine = GameCoroutineService.Run(IdleBreakRoutine());
            GameCoroutineService.Run(ForceCorrectTextOnTile());

            _lookAtTargetController = _lookAtTargetFactory.Create(gameObject);
            _lookAtTargetController.Init(transform);
            
            // Look-at starts off; LookAtTarget turns it on when given a transform.
            _lookAtTargetController.IsEnabled = false;

            _faceTransform = TransformUtilities.GetChildGameObject(transform, "Scaler/Tile_Rig/grp_master/ctrl_master/grp_root/ctrl_root/drty_body/ctrl_body/drty_face/ctrl_face", true).transform;
            // Stored so ResetFace can put the face back after look-at has moved it.
            _originalFacePosition = _faceTransform.localPosition;

            SetShadowSize(tileSize);
        }

        /// <summary>
        /// A null transform turns look-at off and unregisters this tile from the look-at service;
        /// any other transform turns the look animation on and registers this tile as a viewer.
        /// </summary>
        public void LookAtTarget(Transform transformToLookAt)
        {
            //Reset
            if (transformToLookAt == null)
            {
                _lookAtTargetController.TargetTransform = null;
                _lookAtTargetController.IsEnabled = false;
                _lookAtService.RemoveViewer(_lookAtTargetController);
            }
            //Enable
            else
            {
                _lookAtTargetController.View.EnableLookAnimation(true);
                _lookAtTargetController.TargetTransform = transformToLookAt;
                _lookAtTargetController.IsEnabled = true;
                _lookAtService.AddViewer(_lookAtTargetController);
            }            
        }

        /// <summary>
        /// Turns look-at off and puts the face back at the position recorded in Setup.
        /// </summary>
        public void ResetFace()
        {
            LookAtTarget(null);
            _faceTransform.localPosition = _originalFacePosition;
        }

        /// <summary>
        /// Routes each drag event to its handler after the base class has handled it; other event
        /// types are ignored here.
        /// </summary>
        protected override void OnDragged(object sender, DraggableEventArgs args)
        {
            base.OnDragged(sender, args);
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.OnPress: OnDown(args); break;
                case DraggableEventArgs.EventType.DragBegin: OnBeginDrag(args); break;
                case DraggableEventArgs.EventType.Dragging: OnDragging(args); break;
                case DraggableEventArgs.EventType.Drop: OnEndDrag(args); break;
            }
        }

        /// <summary>
        /// The tap event is recorded before any checks, so multi-touch or blocked taps are still
        /// logged, with the blocked state in its last argument. Only then do the guards decide
        /// whether the Tap animation plays.
        /// </summary>
        private void OnDown(DraggableEventArgs args)
        {
            //Analytics
            TapInteractionEvent analyticsEvent = new TapInteractionEvent(new Vector2(args.PointerEventData.position.x, args.PointerEventData.position.y), $"word_tile_{TilePosition}", !InputBlocked);
            LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

            // Multi-touch presses are ignored.
            if (Input.touchCount > 1)
            {
                return;
            }

            if (!Draggable.IsEnabled)
            {
                return;
            }

            if (InputBlocked)
            {
                return;
            }

            if (_removedFromGame)
            {
                return;
            }

            SetTrigger("Tap");
        }

        /// <summary>
        /// Starts a drag only when one finger is down and the tile is enabled, not blocked, not
        /// removed and not tap-only. It stops audio and the helping hand, lifts the tile out of its
        /// slot, rebuilds slot positions and packs the other bench tiles left before all tiles turn
        /// to look at this one.
        /// </summary>
        private void OnBeginDrag(DraggableEventArgs args)
        {
            if (Input.touchCount > 1)
            {
                return;
            }

            if (!Draggable.IsEnabled)
            {
                return;
            }

            if (InputBlocked)
            {
                return;
            }

            if (_removedFromGame)
            {
                return;
            }

            if (OnlyAllowTapping)
            {
                return;
            }

            //Analytics
            DragBeginInteractionEvent analyticsEvent = new DragBeginInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), $"word_tile_{TilePosition}", !InputBlocked);
            analyticsEvent.AddField("object_value", TileText);
            // OnEndDrag turns the elapsed time into milliseconds for analytics, so a 1.25 second
            // drag is logged as 1250.
            _dragStartTime = Time.time;
            LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

            WorldController.StopAllAudio();
            WorldController.HelpingHand.Hide();

            _audioManager.Play("DSA_Tile_Pickup_SFX");

            _startPos = args.DragPosition;
            SetBool(TileBool.Drag, true);

            if (CurrentTarget != null)
            {
                // Freed first so PushTilesTogether sees this slot as empty.
                CurrentTarget.RemoveTile(false);
                RepositionColliders();
                CurrentTarget = null;
            }

            // Drops any capital or punctuation shown while the tile sat in the first or last slot.
            _tmpText.text = TileText;

            PushTilesTogether();
            
            // Makes the tiles look at the one being dragged; OnEndDrag resets this.
            WorldController.PracticeGameplayController.AllTilesLookAt(this);

        }

        /// <summary>
        /// Enables the submit button only when every bench target holds a tile and disables it
        /// otherwise; in force-correct mode the button is left alone. With five targets, four
        /// filled gives false and five filled gives true.
        /// </summary>
        private void CheckMaxTiles()
        {
            if (WorldController.ForceCorrectAnswer)
            {
                return;
            }
            
            int usedTargets = 0;
            foreach (TileDropTarget target in _benchTargets)
            {
                if (target.HasTile)
                {
                    usedTargets++;
                }
            }

            if (usedTargets >= _benchCount)
            { 
                Debug.Log($"Bench is full.");
                WorldController.ToggleSubmitButton(true,false);
            }
            else
            {
                WorldController.ToggleSubmitButton(false,false);
            }


        }

        /// <summary>
        /// Same count as in CheckMaxTiles, returned for the room checks in HandleTileDrop.
        /// </summary>
        private int GetBenchCount()
        {
            int usedTargets = 0;
            foreach (TileDropTarget target in _benchTargets)
            {
                if (target.HasTile)
                {
                    usedTargets++;
                }
            }

            return usedTargets;
        }

        private void OnDragging(DraggableEventArgs args)
        {
            // The inactivity timer restarts on every drag frame, even when the rest of the frame
            // is then ignored.
            InactivityService.RestartTimer();

            if (OnlyAllowTapping)
            {
                return;
            }

            if (InputBlocked)
            {
                return;
            }

            if (_removedFromGame)
            {
                return;
            }

            // While the pointer is still within PullThreshold of where the drag began, each frame
            // marks the drag active and restarts the easing coroutine from the tile's current
            // position. For a start of (0, 0), a pointer at (0.1, 0.1) is 0.14 away and restarts
            // it; at (0.3, 0) it is 0.3 away, so only the free drag below runs.
            if ((args.DragPosition - _startPos).magnitude < PullThreshold)
            {
                _dragging = true;
                
                // Killing the old coroutine first keeps a single easing loop writing the position.
                if (_lerpCoroutine != null)
                    GameCoroutineService.KillCoroutine(_lerpCoroutine);
                _targetPos = transform.position;
                _lerpCoroutine =
                    GameCoroutineService.Run(LerpToPosition());
            }

            if (_dragging)
            {
                CalculateFreeDrag(args);
            }
        }

        /// <summary>
        /// Projects the pointer onto a plane facing the z axis through the parent's position and
        /// makes that the easing goal; if the projection fails, the tile's current position is
        /// kept. Height is clamped between _defaultY and _maxY: with _defaultY at 0, a projected y
        /// of 0.1 becomes 0.058 and -0.02 becomes 0.
        /// </summary>
        private void CalculateFreeDrag(DraggableEventArgs args)
        {
            Vector3 result = transform.position;
            Plane targetPlane = new Plane(Vector3.forward, transform.parent.position);
            KeyValuePair<bool, Vector3> moveTo = _cameraVectorResolver.GetScreenPointProjectionOnPlane(_camera, args.DragPosition, targetPlane);
            if (moveTo.Key)
            {
                result = moveTo.Value;
            }
            if (result.y < _defaultY)
                result.y = _defaultY;
            if (result.y > _maxY)
                result.y = _maxY;

            // The shadow shows only while the tile is at or above the shadow's height.
            Shadow.IsEnabled = transform.position.y >= Shadow.View.ShadowTransform.position.y;
            
            _targetPos = result;
        }

        /// <summary>
        /// Handles a drop: stops easing, resets look-at, updates the submit button, then casts a
        /// ray from the camera through the tile's centre and passes the first target whose bounds
        /// it hits to HandleTileDrop. A drop that hits no target is logged as landing on the floor,
        /// and the tile goes back.
        /// </summary>
        private void OnEndDrag(DraggableEventArgs args)
        {
            if (!_dragging)
            {
                return;
            }

            if (OnlyAllowTapping)
            {
                return;
            }

            if (InputBlocked)
            {
                return;
            }

            if(_removedFromGame)
            {
                return;
            }

            SetBool(TileBool.Drag, false);
            
            _dragging = false;
            GameCoroutineService.KillCoroutine(_lerpCoroutine);
            
            WorldController.PracticeGameplayController.ResetLookAtTiles();
            
            CheckMaxTiles();
            
            // Aiming through the tile's centre on screen makes the drop depend on where the tile
            // is drawn rather than exactly where the finger is.
            var ray = _camera.ScreenPointToRay(_camera.WorldToScreenPoint(CenterPosition));
            Debug.Log(_targets);
            // Targets are tried in array order and the loop returns on the first hit, so
            // overlapping bounds favour the earlier target.
            for (int i = 0; i < _targets.Length; i++)
            {
                if (_cameraVectorResolver.IsRayIntersectingBounds(ray, _targets[i].Bounds))
                {
                    Debug.Log($"Found target.");
                    HandleTileDrop(_targets[i]);

                    //Analytics
                    DragEndInteractionEvent analyticsEvent = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), $"word_tile_{TilePosition}", (long)((Time.time - _dragStartTime) * 1000f));
                    GameCoroutineService.Run(WorldController.PracticeGameplayController.HandleLookAtBenchTiles(this));
                    analyticsEvent.SetObjectValue(TileText);
                    analyticsEvent.SetDestinationObjectName("answer_tray");
                    analyticsEvent.SetDestinationValueName(WorldController.PracticeGameplayController.GetCurrentAnswer());
                    LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

                    return;
                }
            }

            // Stays disabled until ReturnToStart's jump back finishes, so the tile can't be
            // grabbed mid-flight.
            Draggable.IsEnabled = false;

            //Analytics
            DragEndInteractionEvent analyticsEvent2 = new DragEndInteractionEvent(new Vector2(args.DragPosition[0], args.DragPosition[1]), new Vector2(args.DragPosition[0] - args.DragDelta[0], args.DragPosition[1] - args.DragDelta[1]), $"word_tile_{TilePosition}", (long)((Time.time - _dragStartTime) * 1000f));
            analyticsEvent2.SetObjectValue(TileText);
            analyticsEvent2.SetDestinationObjectName("floor");
            LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent2);
            ReturnToStart();
        }

        /// <summary>
        /// In force-correct mode the hit target is ignored: the tile goes to the first empty bench
        /// slot, is locked, and the controller's feedback step runs. Otherwise only stage targets
        /// accept the tile; any other target sends it back.
        /// </summary>
        private void HandleTileDrop(TileDropTarget foundTarget)
        {
            if (WorldController.ForceCorrectAnswer)
            {
                foundTarget = GetFirstEmptyPosition();
                foundTarget.AddTile(this, true);
                RepositionColliders();
                base.JumpToPosition(foundTarget.transform.position, 0.003f, 0.5f);
                HandlePunctuationAndGrammar(foundTarget);
                InputBlocked = true;
                CheckMaxTiles();

                GameCoroutineService.Run(WorldController.PracticeGameplayController.PlayWAFeedbackTwoStepTwo());
                
                return;
            }

            //Stage/Sentence Tray
            if (foundTarget.isStageTarget)
            {
                //Items on stage and there are still free spots in the target rows (can fit in between items)
                if (foundTarget.HasTile && GetBenchCount() < _benchTargets.Length)
                {
                    //Unless it's the last target we can just push items along
                    if (foundTarget != _benchTargets[_benchTargets.Length - 1])
                        PushTileToRight(foundTarget.TargetIndex);
                    
                    //Analytics
                    AnswerChangeEvent analyticsEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.UnorderedAdd, TileText, WorldController.PracticeGameplayController.GetCurrentAnswer());
                    analyticsEvent.SetAnswerDropzone("answer_tray");
                    // Records the index of the slot the tile was dropped on.
                    analyticsEvent.AddField("position", foundTarget.TargetIndex);
                    LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);
                }
                //No items on stage or there's a spot available at the end
                else if (GetBenchCount() < _benchTargets.Length)
                {
                    // With room on the bench, the tile goes to the leftmost empty slot, not where
                    // it landed, which keeps the bench packed from the left.
                    foundTarget = GetFirstEmptyPosition();
                    foundTarget.AddTile(this, true);
                    RepositionColliders();
                    base.JumpToPosition(foundTarget.transform.position, 0.003f, 0.5f);
                    HandlePunctuationAndGrammar(foundTarget);
                    CheckMaxTiles();
                    
                    //Analytics
                    AnswerChangeEvent analyticsEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.Add, TileText, WorldController.PracticeGameplayController.GetCurrentAnswer());
                    analyticsEvent.SetAnswerDropzone("answer_tray");
                    analyticsEvent.AddField("position", foundTarget.TargetIndex);
                    LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);
                }
                //Sentence tray is full where one object cannot be inbetween, so we simply move the item away from where it was.
                else
                {
                    // The bench is full, so the tile cannot be inserted and goes back.
                    ReturnToStart();
                }
            }
            else
            {
                ReturnToStart();
            }
        }

        /// <summary>
        /// Polls the animator's base layer every frame. On entering an Idle-tagged state it cancels
        /// any pending break, clears both break triggers and schedules a new one 6 to 8 seconds
        /// out; on leaving idle it cancels the pending break and clears the triggers so a trigger
        /// set just before leaving can't fire later. Staying in the same kind of state does
        /// nothing.
        /// </summary>
        private IEnumerator<float> IdleBreakRoutine()
        {
            while (true)
            {
                // A missing animator skips the check for that frame.
                if (_animator != null)
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
                    {
                        if (!_lastWasIdle)
                        {
                            if (_idleBreakCoroutine != null)
                                GameCoroutineService.KillCoroutine(_idleBreakCoroutine);
                            _animator.ResetTrigger("IdleBreak");
                            _animator.ResetTrigger("LookToStageIdleBreak");
                            _idleBreakCoroutine = GameCoroutineService.Run(StartRandomIdleBreak(UnityEngine.Random.Range(6f, 8f)), "DSA_Tile_IdleBreak");
                        }

                        _lastWasIdle = true;
                    }
                    else
                    {
                        if (_lastWasIdle)
                        {
                            if (_idleBreakCoroutine != null)
                                GameCoroutineService.KillCoroutine(_idleBreakCoroutine);
                            _animator.ResetTrigger("IdleBreak");
                            _animator.ResetTrigger("LookToStageIdleBreak");
                        }

                        _lastWasIdle = false;
                    }
                }

                yield return 0f;
            }
        }

        /// <summary>
        /// After the wait it picks the animation values and fires one break, then schedules the
        /// next one 6 to 8 seconds later, so breaks repeat until IdleBreakRoutine kills the latest
        /// handle or Destroy kills the tag.
        /// </summary>
        private IEnumerator<float> StartRandomIdleBreak(float timeToWait)
        {
            if (_animator != null)
            {
                yield return GameCoroutineService.WaitForSeconds(timeToWait);
                
                // Unity's integer Random.Range excludes the upper bound, so this is 0 or 1.
                var rng = Random.Range(0,2);
                _animator.SetInteger("RandomInt",rng);

                var rng2 = 0;

                if (CurrentTarget != null)
                {
                    // A tile in a stage slot draws 4 or 5 for the break variant; elsewhere it
                    // draws 0 to 5.
                    if (CurrentTarget.isStageTarget)
                    {
                        //Bonus Idle Breaks
                        rng2 = Random.Range(4, 6);
                    }
                    else
                    {
                        //Regular Idle Breaks
                        rng2 = Random.Range(0,6);
                    }
                }
                else
                {
                    //Regular Idle Breaks
                    rng2 = Random.Range(0,6);
                }
                
                _animator.SetInteger("IdleBreakInt", rng2);
                if (LookingAtStage)
                    _animator.SetTrigger("LookToStageIdleBreak");
                else
                    _animator.SetTrigger("IdleBreak");
                
                _idleBreakCoroutine = GameCoroutineService.Run(StartRandomIdleBreak(UnityEngine.Random.Range(6f, 8f)), "DSA_Tile_IdleBreak");
            }
        }

        /// <summary>
        /// Waits a random 0.01 to 0.1 seconds before firing the trigger, so tiles started together
        /// react at slightly different times.
        /// </summary>
        public IEnumerator<float> PlayDelayedDisappoint()
        {
            yield return GameCoroutineService.WaitForSeconds(Random.Range(0.01f, 0.1f));
            SetTrigger("LoseDisappt");
        }

        public IEnumerator<float> PlayDelayedShocked()
        {
            yield return GameCoroutineService.WaitForSeconds(Random.Range(0.01f, 0.15f));
            SetTrigger("Shocked");
        }

        /// <summary>
        /// Lays bench targets out left to right so each one starts where the previous one's bounds
        /// end; the first target stays put. With the previous max x at 1.0 and the current target
        /// 0.6 wide, its centre moves to 1.3, so targets of different widths sit edge to edge.
        /// Called after each add or remove.
        /// </summary>
        public void RepositionColliders()
        {
            for (int i = 1; i < _benchTargets.Length; i++)
            {
                var previousMax = _benchTargets[i - 1].Bounds.max.x;

                var currentSize = _benchTargets[i].Bounds.size.x/2;

                var moveToPos = previousMax + currentSize;

                _benchTargets[i].transform.localPosition = new Vector3(moveToPos, _benchTargets[i].transform.localPosition.y, _benchTargets[i].transform.localPosition.z);
            }
            
        }

        /// <summary>
        /// Leftmost bench target with no tile, or null when every one is taken.
        /// </summary>
        private TileDropTarget GetFirstEmptyPosition()
        {
            foreach (TileDropTarget target in _benchTargets)
            {
                if (!target.HasTile)
                {
                    return target;
                }
            }

            return null;
        }

        /// <summary>
        /// The first slot gets a capitalize animation and the last a punctuation animation; any
        /// other slot shows the plain word. With a single bench target only the capital applies.
        /// Each run first kills coroutines under the same tag, so a new one replaces a pending one.
        /// </summary>
        public void HandlePunctuationAndGrammar(TileDropTarget target)
        {
            if (target == _benchTargets[0])
            {
                GameCoroutineService.KillAll("capitalize");
                GameCoroutineService.Run(CapitalizeTile(), "capitalize");
            }
            else if (target == _benchTargets[_benchTargets.Length - 1])
            {
                GameCoroutineService.KillAll("punctuation");
                GameCoroutineService.Run(PunctuateTile(), "punctuation");
            }
            else
            {
                _tmpText.text = TileText;
            }
        }

        /// <summary>
        /// Works out the capitalized word, waits 0.35 seconds, and gives up if a drag has begun. If
        /// the first letter is already upper case it only shows the plain word. Otherwise it fires
        /// CapChange, waits for an animator state tagged Peak, then plays the left particle and
        /// shows the new text, so "the" becomes "The" at the peak.
        /// </summary>
        private IEnumerator<float> CapitalizeTile()
        {
            var chars = TileText.ToCharArray();
            var upperCase = chars[0].ToString().ToUpper();
            var finalString = upperCase + TileText.Substring(1);
            yield return GameCoroutineService.WaitForSeconds(0.35f);
            if (_dragging)
            {
                yield break;
            }

            if (chars[0].ToString() != upperCase)
            {
                SetTrigger("CapChange");

                _audioManager.Play("DSA_AutoCaptalization_SFX");
            }
            else
            {
                _tmpText.text = TileText;
                yield break;
            }

            while (!_animator.GetCurrentAnimatorStateInfo(0).IsTag("Peak"))
            {
                yield return 0;
            }
            
            _capitalizationParticleL.Play();
            _tmpText.text = finalString;
        }

        /// <summary>
        /// Same timing as CapitalizeTile, but it always animates, and at the peak it plays the
        /// sound and right particle and shows TileText followed by PlayerDataService.Punctuation.
        /// </summary>
        private IEnumerator<float> PunctuateTile()
        {
            yield return GameCoroutineService.WaitForSeconds(0.35f);
            if (_dragging)
            {
                yield break;
            }

            SetTrigger("CapChange");

            while (!_animator.GetCurrentAnimatorStateInfo(0).IsTag("Peak"))
            {
                yield return 0;
            }
            
            _audioManager.Play("DSA_AutoCaptalization_SFX");
            
            _capitalizationParticleR.Play();
            _tmpText.text = TileText + PlayerDataService.Punctuation;
        }
        
        /// <summary>
        /// Puts this tile into the bench target at the given index and, if another tile was there,
        /// pushes that tile into the next index the same way. The chain ends when a target had no
        /// tile or the index passes the bench end. With A and B at 0 and 1 and slot 2 empty,
        /// pushing at 0 places this tile at 0, A at 1 and B at 2, each jumping to its slot and
        /// getting first or last slot text handling.
        /// </summary>
        public void PushTileToRight(int foundTargetIndex)
        {
            if (foundTargetIndex < _benchTargets.Length)
            {
                var target = _benchTargets[foundTargetIndex];

                // Captured before removal so the displaced tile can be pushed on.
                SentenceShowTile tileInUse = target.GetTileInUse() as SentenceShowTile;
                
                target.RemoveTile(false, false);
                RepositionColliders();

                target.AddTile(this, true);
                RepositionColliders();
                JumpToPosition(CurrentTarget.transform.position, 0.003f, 0.5f);
                CheckMaxTiles();
                if (tileInUse != null) tileInUse.PushTileToRight(foundTargetIndex + 1);

                HandlePunctuationAndGrammar(target);

            }
        }

        /// <summary>
        /// Packs bench tiles left: going through the targets in order, each tile moves to the first
        /// empty target if that one is at or before its own index. Slots [A, empty, B] become [A,
        /// B, empty]; a full or already packed bench is unchanged. The submit button state is
        /// refreshed at the end.
        /// </summary>
        private void PushTilesTogether()
        {
            foreach (TileDropTarget thisTarget in _benchTargets)
            {
                if (thisTarget.HasTile)
                {
                    SentenceShowTile tileInThere = thisTarget.GetTileInUse() as SentenceShowTile;
                    
                    // Asks the tile in the slot for its first empty position, which searches that
                    // tile's own bench target array.
                    TileDropTarget emptyTarget = tileInThere.GetFirstEmptyPosition();

                    if (emptyTarget != null && emptyTarget.TargetIndex <= thisTarget.TargetIndex)
                    {
                        thisTarget.RemoveTile(false);
                        emptyTarget.AddTile(tileInThere, true);
                        RepositionColliders();
                        tileInThere.JumpToPosition(emptyTarget.transform.position, 0.003f, 0.5f);
                        tileInThere.HandlePunctuationAndGrammar(emptyTarget);
                    }
                }
            }
            
            CheckMaxTiles();
        }

        /// <summary>
        /// The Func wrappers mean the jump is only started once the wait promise resolves, so the
        /// delay really comes first; the returned promise covers both steps.
        /// </summary>
        public IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration, float delay)
        {
            var promises = new List<Func<IPromise>>();
            
            promises.Add(() => _waitPromiseService.Run(delay));
            promises.Add(() => base.JumpToPosition(position, jumpPower, jumpDuration));
            return PromiseUtilities.Sequence(promises);
        }
     
        /// <summary>
        /// Loops for the tile's life, rewriting the plain word whenever the tile is not in the
        /// first or last bench slot, which clears a stale capital or punctuation after the tile
        /// moves. It yields 1f between checks.
        /// </summary>
        private IEnumerator<float> ForceCorrectTextOnTile()
        {
            while (true)
            {
                if (CurrentTarget != _benchTargets[0] && CurrentTarget != _benchTargets[_benchTargets.Length - 1])
                {
                    _tmpText.text = TileText;
                }

                yield return 1f;
            }
        }

        /// <summary>
        /// Each frame moves the tile by 15 * deltaTime of the remaining gap, about a quarter at 60
        /// fps. It stops only after the drag has ended and the gap measured before the step is
        /// under 0.001, then snaps exactly onto the target.
        /// </summary>
        private IEnumerator<float> LerpToPosition()
        {
            while (true)
            {
                Vector3 currentPos = transform.position;
                Vector3 delta = currentPos - _targetPos;
                currentPos = Vector3.Lerp(currentPos, _targetPos, 15f * Time.deltaTime);
                transform.position = currentPos;
                if (!_dragging && delta.magnitude < 0.001f)
                {
                    transform.position = _targetPos;
                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Sets the layer on the object and all its descendants, depth first.
        /// </summary>
        private void SetLayerRecursively(GameObject obj, int layer)
        {
            obj.layer = layer;
            foreach (Transform child in obj.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }

        /// <summary>
        /// Sends the tile back to its parent spot and clears the tray-filled flag. In force-correct
        /// mode it instead places the tile in the first empty bench slot, locks it, logs an
        /// automatic removal and returns an already resolved promise. Otherwise the returned
        /// promise resolves, and dragging is re-enabled, only when the jump back ends.
        /// </summary>
        public IPromise ReturnToStart(bool autoRemoved = false)
        {
            WorldController.TrayHasBeenFilled = false;
            
            if (WorldController.ForceCorrectAnswer)
            {
                TileDropTarget target = GetFirstEmptyPosition();
                target.AddTile(this, true);
                RepositionColliders();
                base.JumpToPosition(target.transform.position, 0.003f, 0.5f);
                HandlePunctuationAndGrammar(target);
                InputBlocked = true;
                CheckMaxTiles();
                
                //Analytics
                AnswerChangeEvent analyticsEvent = new AnswerChangeEvent(AnswerChangeEvent.EventType.AutoRemove, TileText, WorldController.PracticeGameplayController.GetCurrentAnswer());
                analyticsEvent.SetAnswerDropzone("floor");
                analyticsEvent.AddField("position", null);
                LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);

                GameCoroutineService.Run(WorldController.PracticeGameplayController.PlayWAFeedbackTwoStepTwo());
                
                return Promise.Resolved();
            }

            var returnPromise = new Promise();

            if (CurrentTarget != null)
            {
                Debug.Log($"Current target wasn't null on reset.");
                // Only a stage target gives up the tile here.
                if (CurrentTarget.isStageTarget)
                {
                    CurrentTarget.RemoveTile(this);
                    RepositionColliders();
                }
            }

            // Slot positions are rebuilt even when the tile had no target.
            RepositionColliders();
            
            base.JumpToPosition(_parent.position, 0.003f, 0.5f).Then(() =>
            {
                Draggable.IsEnabled = true;
                returnPromise.Resolve();
            });

            // Text and submit button update at once, without waiting for the jump.
            _tmpText.text = TileText;

            CheckMaxTiles();
            
            //Analytics
            AnswerChangeEvent analyticsEvent2 = new AnswerChangeEvent(autoRemoved ? AnswerChangeEvent.EventType.AutoRemove : AnswerChangeEvent.EventType.UnorderedRemove, TileText, WorldController.PracticeGameplayController.GetCurrentAnswer());
            // The event above is an AutoRemove when autoRemoved is set and an UnorderedRemove
            // otherwise.
            analyticsEvent2.SetAnswerDropzone("floor");
            analyticsEvent2.AddField("position", null);
            LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent2);

            return returnPromise;
        }

        /// <summary>
        /// Large and Bonus tiles share the large shadow scale and Medium gets its own; other sizes
        /// keep the mesh's current scale.
        /// </summary>
        public void SetShadowSize(TileSize size)
        {
            if (size == TileSize.Large || size == TileSize.Bonus)
            {
                TransformUtilities.GetChildGameObject(Shadow.View.ShadowTransform, "ShadowMesh", true).transform.localScale = LargeShadowSize;
            }
            else if (size == TileSize.Medium)
            {
                TransformUtilities.GetChildGameObject(Shadow.View.ShadowTransform, "ShadowMesh", true).transform.localScale = MediumShadowSize;
            }
        }

        /// <summary>
        /// Stops the tagged idle-break coroutines, then destroys the tile and, in a separate call,
        /// its shadow object.
        /// </summary>
        public void Destroy()
        {
            GameCoroutineService.KillAll("DSA_Tile_IdleBreak");
            Destroy(gameObject);
            Destroy(Shadow.View.ShadowTransform.gameObject);
        }
    }
}
