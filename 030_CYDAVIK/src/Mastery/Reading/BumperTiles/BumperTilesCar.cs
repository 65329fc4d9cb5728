/*
 * Simulates letter tiles riding cars around a bounded arena. DrivingDirection stores a heading
 * both as a unit XZ vector and as a Y rotation in degrees. Init binds a car to its tile once;
 * Setup resets it for a round and, for the first car only, measures a screen-space collision size
 * that all cars share; then outside code calls ManualUpdate every frame with the full car list.
 * Each update accelerates the car, clamps it to the arena, pushes it apart from overlapping active
 * cars, and turns or spins it. Tap handlers stop the car and play tile reactions, and OnWrongTap
 * lets it drive again once its audio ends.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Core.Exceptions;
using DG.Tweening;
using UnityEngine;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
public class DrivingDirection
{
    public Vector3 Direction { get; private set; }
    public float Rotation { get; private set; }

    /// <summary>
    /// Scales x and z by the sum of their absolute values, then to unit length. For (2, 0, -2):
    /// (0.5, 0, -0.5), then (0.707, 0, -0.707), then Rotation = Atan2(-0.707, -0.707) = -135. A
    /// zero x and z divides 0 by 0.
    /// </summary>
    public void Set(Vector3 newDirection)
    {
        float xPercent = newDirection.x / (Mathf.Abs(newDirection.x) + Mathf.Abs(newDirection.z));
        float zPercent = newDirection.z / (Mathf.Abs(newDirection.x) + Mathf.Abs(newDirection.z));
        Direction = new Vector3(xPercent, 0f, zPercent);
        Direction *= 1f / Direction.magnitude;
        // Atan2(z, -x) makes a rotation of 0 point along -x, the same convention Set(float) uses.
        Rotation = Mathf.Atan2(Direction.z, -Direction.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Inverse of the vector overload: rotation 0 gives angle 180 and direction (-1, 0, 0), and
    /// rotation 90 gives (0, 0, 1). The rotation is stored as passed, so 400 stays 400.
    /// </summary>
    public void Set(float newRotation)
    {
        Rotation = newRotation;
        float angle = Rotation + 180f;
        Vector3 fudgedDirection = new Vector3(Mathf.Cos(angle* Mathf.Deg2Rad), 0f, -Mathf.Sin(angle* Mathf.Deg2Rad));

        float xPercent = fudgedDirection.x / (Mathf.Abs(fudgedDirection.x) + Mathf.Abs(fudgedDirection.z));
        float zPercent = fudgedDirection.z / (Mathf.Abs(fudgedDirection.x) + Mathf.Abs(fudgedDirection.z));
        Direction = new Vector3(xPercent, 0f, zPercent);
        Direction *= 1f / Direction.magnitude;
    }
}

    public class BumperTilesCar : MonoBehaviour
    {
        //Dependencies
        [Inject]
        private IDraggableFactory _draggableFactory;
        [Inject]
        private IBumperTilesAudioManager _audioManager;
        [Inject]
        private BumperTilesAudio _audioKeys;
        [Inject]
        private IShadowFactory _shadowFactory;
        [Inject]
        private IBumperTilesLearningAnalyticsReporter _analyticsService;

        //Serialized References
        [SerializeField]
        private Transform _tileNode;
        [SerializeField]
        private GameObject _vehicle;
        [SerializeField]
        private Transform _centerNode;
        [SerializeField]
        private Transform _widthNode;
        [SerializeField]
        private Transform _heightNode;
        [SerializeField]
        private SpinType _spinType = SpinType.Normal;
        [SerializeField]
        private Transform _spinTransform;

        //Internal State
        private readonly float _acceleration = 0.1f;
        private readonly float _slowRotationSpeed = 60f;
        private readonly float _quickRotationSpeed = 190f;
        /// <summary>
        /// Half extents of the arena in local X and Z that HandleEdgeCollisions clamps the car to.
        /// </summary>
        private readonly float _arenaXBounds = 0.15f;
        private readonly float _arenaZBounds = 0.095f;
        /// <summary>
        /// Degrees added to the heading on each edge hit or car bump.
        /// </summary>
        private readonly float _bumpRotation = 30f;
        /// <summary>
        /// A heading gap above this many degrees switches to the quick rotation speed, and
        /// ManualUpdate stops moving the car until the turn completes.
        /// </summary>
        private readonly float _quickTurnThreshold = 35f;
        private bool _active = true;
        private float _maxSpeed = 0.05f;
        private float _spinDirection = 1f;
        /// <summary>
        /// Static, so the size measured by the first Setup is shared by every car and kept across
        /// rounds; 0 means not measured yet.
        /// </summary>
        private static float _collisionWidth = 0f;
        private static float _collisionHeight = 0f;
        private Animator _vehicleAnim;
        private BoxCollider _collider;
        private IDraggableController _draggable;
        private Camera _gameCamera;

        //Driving Control
        private float _currentSpeed;
        private float _currentRotation;
        /// <summary>
        /// Steps toward the target heading at a fixed rate; _currentRotation then eases toward it.
        /// </summary>
        private float _lerpRotation;
        private Vector3 _targetPosition;
        private bool _isQuickTurning;
        private float _animTurnAmount;
        private Renderer[] _vehicleMats;
        /// <summary>
        /// Seconds left during which another bump will not retrigger the Bumped animation or zero
        /// the speed again.
        /// </summary>
        private float _bumpedTimer;

        //Shadow
        private IShadowController _shadow;

        internal BumperTilesTile Tile { get; private set; }
        public bool AllowInteractions { get; set; }
        public bool Active { get { return _active; } set { _active = value; } }
        public bool IsDriving { get; set; }
        public bool LookingAtCamera { get; set; }
        public DrivingDirection TargetDirection { get; private set; }

        public bool IsGameplayReady { get; set; } = false;

        public delegate void OnCarTapped(BumperTilesCar car);

        public event OnCarTapped OnTapped;

        /// <summary>
        /// Tile is assigned before ResetTilePos, which uses it; Setup relies on the collider,
        /// shadow and direction created here.
        /// </summary>
        internal void Init(BumperTilesTile tile, string letter)
        {
            Tile = tile;

            ResetTilePos();

            Tile.IsDraggableEnabled = false;
            Tile.Init();
            Tile.Setup(letter);
            _collider = GetComponent<BoxCollider>();
            TargetDirection = new DrivingDirection();
            _vehicleAnim = _vehicle.GetComponent<Animator>();
            _vehicleMats = _vehicle.GetComponentsInChildren<Renderer>();

            _draggable = _draggableFactory.CreateDefault(gameObject);
            _draggable.Dragged += OnDragged;
            _draggable.IsEnabled = true;

            IsGameplayReady = false;

            _shadow = _shadowFactory.Create(_vehicle, "Car", true);
            _shadow.IsEnabled = true;
        }

        public void ResetTilePos()
        {
            // Detach and reattach to the tile node, then zero the local transform so the tile sits
            // at the node's origin.
            Tile.transform.SetParent(null);
            Tile.transform.SetParent(_tileNode);
            Tile.transform.localPosition = Vector3.zero;
            Tile.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            Tile.transform.localScale = Vector3.one;
        }

        public void Setup(string letter, Camera camera, Vector3 startingPosition, float speed)
        {
            _gameCamera = camera;

            Tile.Setup(letter);
            Tile.transform.localEulerAngles = new Vector3(0f, 180f, 0f);

            AllowInteractions = false;
            Active = true;
            IsDriving = false;
            LookingAtCamera = true;
            _collider.enabled = true;
            _shadow.IsEnabled = true;
            _maxSpeed = speed;
            // Takes the absolute y so the height node sits on the positive side whatever its
            // earlier position.
            _heightNode.localPosition = new Vector3(0f, Mathf.Abs(_heightNode.localPosition.y), 0f);

            if (_collisionWidth == 0f)
            {
                // The root rotation is zeroed before measuring so width and height come from an
                // unrotated car, as pixel distances from the center node.
                transform.localEulerAngles = Vector3.zero;
                var boundsCenter = (Vector2)camera.WorldToScreenPoint(_centerNode.position);
                var boundsEdge = (Vector2)camera.WorldToScreenPoint(_widthNode.position);
                var boundsEdgeY = (Vector2)camera.WorldToScreenPoint(_heightNode.position);
                _collisionWidth = (boundsEdge - boundsCenter).magnitude;
                _collisionHeight = (boundsEdgeY - boundsCenter).magnitude;
            }

            transform.localPosition = startingPosition;

            _targetPosition = startingPosition;

            // A random starting heading; SpinType.Always cars then start their rotation at 0
            // instead.
            TargetDirection.Set(UnityEngine.Random.Range(-360f, 360f));
            _currentRotation = TargetDirection.Rotation;
            _lerpRotation = TargetDirection.Rotation;

            if (_spinType == SpinType.Always)
            {
                _currentRotation = 0f;
                _lerpRotation = 0f;
            }

            transform.localEulerAngles = new Vector3(0f, _currentRotation, 0f);

            SetAnimTrigger("Reset");

            _animTurnAmount = 0f;

            // Random spin sense, -1 or 1, used by HandleSpinning.
            _spinDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1f : 1f;
        }

        protected virtual void OnDragged(object sender, DraggableEventArgs args)
        {
            if (args.DragType == DraggableEventArgs.EventType.TAPPED)
            {
                // Every tap is logged; it counts only when interactions are allowed and the car is
                // driving.
                _analyticsService.Tap(args.PointerEventData.position, "tile", AllowInteractions && IsDriving, Tile.Letter);

                if (AllowInteractions && IsDriving)
                    OnTapped(this);
            }
        }

        public void SetMats(Material newMat)
        {
            for (int i = 0; i < _vehicleMats.Length; i++)
            {
                _vehicleMats[i].material = newMat;
            }
        }

        /// <summary>
        /// Order per frame: count down the bump timer, move only while driving and not quick
        /// turning, turn or spin, turn the tile node to the camera, then update wheel speed.
        /// </summary>
        public void ManualUpdate(List<BumperTilesCar> cars)
        {
            if (_bumpedTimer > 0f)
            {
                _bumpedTimer -= Time.deltaTime;
            }

            if (IsDriving && !_isQuickTurning)
            {
                // Clamp's lower bound is the current speed, so speed only rises, capped at
                // _maxSpeed; at speed 0.02 with a 0.1 s frame it becomes 0.03, and it never passes
                // 0.05 at the default maximum.
                _currentSpeed = Mathf.Clamp(_currentSpeed + _acceleration * Time.deltaTime, _currentSpeed, _maxSpeed);
                // Edge and car handling adjust this target before it is applied to the transform.
                _targetPosition = transform.localPosition + TargetDirection.Direction * _currentSpeed * Time.deltaTime;
                HandleEdgeCollisions();
                HandleCarCollisions(cars);
                transform.localPosition = _targetPosition;
            }

            HandleTurning();

            if (LookingAtCamera)
            {
                _tileNode.LookAt(_gameCamera.transform.position, Vector3.up);
            }

            _vehicleAnim.SetFloat("WheelSpeed", _currentSpeed);
        }

        /// <summary>
        /// X and Z are checked separately, so a corner hit clamps both axes, adds the bump rotation
        /// twice and zeroes speed, which then builds up again through acceleration.
        /// </summary>
        private void HandleEdgeCollisions()
        {
            if (_targetPosition.x < -_arenaXBounds)
            {
                _targetPosition.x = -_arenaXBounds;
                TargetDirection.Set(TargetDirection.Rotation + _bumpRotation);
                _currentSpeed = 0f;
            }
            else if (_targetPosition.x > _arenaXBounds)
            {
                _targetPosition.x = _arenaXBounds;
                TargetDirection.Set(TargetDirection.Rotation + _bumpRotation);
                _currentSpeed = 0f;
            }

            if (_targetPosition.z < -_arenaZBounds)
            {
                _targetPosition.z = -_arenaZBounds;
                TargetDirection.Set(TargetDirection.Rotation + _bumpRotation);
                _currentSpeed = 0f;
            }
            else if (_targetPosition.z > _arenaZBounds)
            {
                _targetPosition.z = _arenaZBounds;
                TargetDirection.Set(TargetDirection.Rotation + _bumpRotation);
                _currentSpeed = 0f;
            }
        }

        private void HandleCarCollisions(List<BumperTilesCar> cars)
        {
            // Overlap is tested in screen pixels between center nodes, using the shared width and
            // height.
            var myScreenPos = (Vector2)_gameCamera.WorldToScreenPoint(_centerNode.position);

            foreach (var otherCar in cars)
            {
                if (otherCar.Active && otherCar != this)
                {
                    var posDiff = (Vector2)_gameCamera.WorldToScreenPoint(otherCar._centerNode.position) - myScreenPos;
                    float xPercent = Mathf.Abs(posDiff.x) / (Mathf.Abs(posDiff.x) + Mathf.Abs(posDiff.y));
                    float yPercent = 1f - xPercent;
                    // Weights width and height by how horizontal the offset is: for an offset of
                    // (30, 10) px, xPercent is 0.75; with width 40 and height 20 the distance is
                    // 35, and a hit needs magnitude 70 or less. Coincident centers give 0/0, so
                    // the test fails.
                    float collideDistance = xPercent * _collisionWidth + yPercent * _collisionHeight;

                    if (posDiff.magnitude <= collideDistance * 2f)
                    {
                        // The push is 0.001 in local XZ, split so each car moves half of it.
                        var target3DPos = otherCar.transform.localPosition - transform.localPosition;
                        target3DPos.y = 0f;
                        target3DPos = target3DPos.normalized * 0.001f;
                        _targetPosition -= target3DPos / 2f;

                        if(!_isQuickTurning)
                        {
                            // Averages the heading with the direction away from the other car,
                            // then adds the bump rotation.
                            TargetDirection.Set(TargetDirection.Direction * 0.5f + (-target3DPos.normalized) * 0.5f);
                            TargetDirection.Set(TargetDirection.Rotation + _bumpRotation);

                            if(_bumpedTimer <= 0)
                            {
                                SetAnimTrigger("Bumped");
                                _bumpedTimer = 1f;
                                _currentSpeed = 0f;
                                if (_spinType == SpinType.ReverseOnCarBump)
                                    _spinDirection *= -1f;
                            }
                        }
                        // The other car is pushed directly on its transform only when it is
                        // driving and not quick turning.
                        if (!otherCar._isQuickTurning && otherCar.IsDriving)
                        {
                            otherCar.transform.localPosition += target3DPos / 2f;

                            if(otherCar._bumpedTimer <= 0)
                            {
                                otherCar.SetAnimTrigger("Bumped");
                                otherCar._bumpedTimer = 1f;
                                otherCar._currentSpeed = 0f;
                                if (otherCar._spinType == SpinType.ReverseOnCarBump)
                                    otherCar._spinDirection *= -1f;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same blended test as HandleCarCollisions, but from this car's pivot to the
        /// other car's height node; inactive cars and this car itself return false.
        /// </summary>
        public bool IsOtherCarBelow(BumperTilesCar otherCar)
        {
            if (otherCar.Active && otherCar != this)
            {
                var myScreenPos = (Vector2)_gameCamera.WorldToScreenPoint(transform.position);
                var posDiff = (Vector2)_gameCamera.WorldToScreenPoint(otherCar._heightNode.position) - myScreenPos;
                float xPercent = Mathf.Abs(posDiff.x) / (Mathf.Abs(posDiff.x) + Mathf.Abs(posDiff.y));
                float yPercent = 1f - xPercent;
                float collideDistance = xPercent * _collisionWidth + yPercent * _collisionHeight;

                if (posDiff.magnitude <= collideDistance * 2f)
                {
                    return true;
                }
            }
            return false;
        }

        private void HandleTurning()
        {
            if (_spinType == SpinType.Normal)
                HandleNormalTurning();
            else
                HandleSpinning();
        }

        private void HandleNormalTurning()
        {
            if (IsDriving)
            {
                float diff = TargetDirection.Rotation - _currentRotation;
                float currentRotationSpeed = _slowRotationSpeed;

                // Brings the target within 180 degrees of the current rotation: current 170 with
                // target -170 gives diff -340, so the target becomes 190 and diff 20.
                if (Mathf.Abs(diff) > 180f)
                {
                    if (TargetDirection.Rotation < 0)
                    {
                        TargetDirection.Set(TargetDirection.Rotation + 360f);
                    }
                    else
                    {
                        TargetDirection.Set(TargetDirection.Rotation - 360f);
                    }

                    diff = TargetDirection.Rotation - _currentRotation;
                }

                // Once set, quick turning lasts until _lerpRotation reaches the target, even if
                // the gap later falls below the threshold.
                if (_isQuickTurning || Mathf.Abs(diff) > _quickTurnThreshold)
                {
                    _isQuickTurning = true;
                    currentRotationSpeed = _quickRotationSpeed;
                }

                if (diff < 0f)
                {
                    _lerpRotation -= currentRotationSpeed * Time.deltaTime;
                    if (_lerpRotation <= TargetDirection.Rotation)
                    {
                        _lerpRotation = TargetDirection.Rotation;
                        _isQuickTurning = false;
                    }
                }
                else
                {
                    _lerpRotation += currentRotationSpeed * Time.deltaTime;
                    if (_lerpRotation >= TargetDirection.Rotation)
                    {
                        _lerpRotation = TargetDirection.Rotation;
                        _isQuickTurning = false;
                    }
                }

                // Eases the shown rotation toward the stepped value, so turns slow as they near
                // it.
                _currentRotation = Mathf.Lerp(_currentRotation, _lerpRotation, 10f * Time.deltaTime);
                transform.localEulerAngles = new Vector3(0f, _currentRotation, 0f);

                // Under 10 degrees the turn amount decays to 0; otherwise it ramps toward -1 or 1
                // at 2 per second.
                if (Mathf.Abs(diff) < 10f)
                    _animTurnAmount = Mathf.Lerp(_animTurnAmount, 0f, 10f * Time.deltaTime);
                else if (diff < 0)
                    _animTurnAmount = Mathf.Clamp(_animTurnAmount - Time.deltaTime * 2f, -1f, 1f);
                else
                    _animTurnAmount = Mathf.Clamp(_animTurnAmount + Time.deltaTime * 2f, -1f, 1f);

                _vehicleAnim.SetBool("Moving", IsDriving && !_isQuickTurning);
            }
        }

        /// <summary>
        /// Rotates _spinTransform, not the root, so the root heading used for driving stays apart.
        /// With the Always multiplier of 3.5 the step is 190 * 3.5 = 665 degrees per second times
        /// the spin sense, eased by 10 * deltaTime; _currentRotation is not wrapped.
        /// </summary>
        private void HandleSpinning()
        {
            float speedMult = 3.5f;

            if (_spinType == SpinType.ReverseOnCarBump)
                speedMult = 2f;

            float newRot = _currentRotation + (_quickRotationSpeed * speedMult * Time.deltaTime * _spinDirection);
            _currentRotation = Mathf.Lerp(_currentRotation, newRot, 10f * Time.deltaTime);
            _spinTransform.localEulerAngles = new Vector3(0f, _currentRotation, 0f);
        }

        public void OnCorrectTap(bool shouldSayLetter)
        {
            if (shouldSayLetter)
            {
                Tile.SetAnimatorTrigger("Bumped");
                // The Tapped trigger waits for the letter audio to finish.
                _audioManager.Play(_audioKeys.TileX, Tile.Letter.ToLower()).Then(() => { SetTileAnimTrigger("Tapped"); });
                Tile.PlayPhonemeAnimation(Tile.Letter.ToLower());
            }
            else
            {
                _audioManager.PlayExcitedSFX();
                SetTileAnimTrigger("Tapped");
            }

            // Stops driving and interactions; Setup is what turns the collider, driving flag and
            // interactions back on.
            _collider.enabled = false;
            ResetWheels();
            transform.PopOpen(Vector3.one, 1.2f, 0.22f);
            IsDriving = false;
            AllowInteractions = false;
        }

        public IPromise OnWrongTap(DifficultySetting difficulty)
        {
            transform.DOShakeRotation(0.6f, 10f, 10, 90f);
            _currentSpeed = 0f;
            ResetWheels();
            IsDriving = false;
            _audioManager.Play(_audioKeys.SFX_WrongAnswer);
            // The returned promise resolves when the reaction audio ends, or fails with
            // PromiseCanceledException if cancellation is requested.
            IPromise promise = new Promise();
            promise.CancelRequested += (object sender, PromiseCancelRequestedEventArgs args)=>
            {
                promise.Fail(new PromiseCanceledException());
            };
            IPromise onWrongTapPromise;

            // Boss difficulty plays one of two disappointed clips at random; otherwise the tile
            // says its letter with delays and plays WA afterwards.
            if (difficulty == DifficultySetting.Boss)
            {
                SetTileAnimTrigger("WA");
                if (UnityEngine.Random.Range(0, 2) == 0)
                    onWrongTapPromise = _audioManager.Play(_audioKeys.TileDisappointed1);
                else
                    onWrongTapPromise = _audioManager.Play(_audioKeys.TileDisappointed2);
            }
            else
            {
                Tile.SetAnimatorTrigger("Bumped");
                Tile.PlayPhonemeAnimation(Tile.Letter.ToLower());
                onWrongTapPromise = _audioManager.PlayWithDelays(_audioKeys.TileConfusedX, Tile.Letter.ToLower(), 0f, 0.25f);

                onWrongTapPromise.Then(() => { SetTileAnimTrigger("WA"); });
            }

            // Driving resumes whether the audio succeeds or fails; the Pending check stops a
            // cancelled promise from being resolved again.
            onWrongTapPromise.Then(() => 
                                { 
                                    IsDriving = true;
                                    if (promise.State == PromiseState.Pending)
                                        promise.Resolve();
                                })
                                .Catch((Exception e) => { IsDriving = true; });

            return promise;
        }

        /// <summary>
        /// Sends the trigger to both the vehicle and the tile animators.
        /// </summary>
        public void SetAnimTrigger(string trigger)
        {
            _vehicleAnim.SetTrigger(trigger);
            Tile.SetAnimatorTrigger(trigger);
        }
        public void SetCarAnimTrigger(string trigger)
        {
            _vehicleAnim.SetTrigger(trigger);
        }

        public void SetTileAnimTrigger(string trigger)
        {
            Tile.SetAnimatorTrigger(trigger);
        }

        public void SetAnimatorFloat(string param, float value)
        {
            _vehicleAnim.SetFloat(param, value);
        }

        public void ResetWheels()
        {
            _currentSpeed = 0f;
            _vehicleAnim.SetBool("Moving", false);
            _vehicleAnim.SetFloat("WheelSpeed", 0f);
        }

        /// <summary>
        /// Normal turns toward the heading; Always spins continuously; ReverseOnCarBump spins and
        /// flips its spin sense when it takes a car bump.
        /// </summary>
        public enum SpinType
        {
            Normal,
            Always,
            ReverseOnCarBump
        }
    }
}
