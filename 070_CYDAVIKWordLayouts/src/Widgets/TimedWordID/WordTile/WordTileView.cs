/*
 * Drives one word tile riding a taxi down its lane. Init creates the tile, takes a tile frame and
 * a taxi model from the toy's TaxiToyDirector, and registers the object for clicks; Deinit undoes
 * this. A round runs MoveToStart to launch, then MoveAndFlip to tween along waypoints, firing the
 * flip, downhill, hide and end callbacks so the owner can react. State is a bit set recording
 * Launched, Flipped, Clicked and Speeding as the round goes on, and Reset clears it. Pause, resume
 * and speed-up all act on the live path tween.
 */
using System;
using System.Collections;
using System.Linq;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.ReadingTaxiToyTheme;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.Lane;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.Scoreboard;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile
{
    public sealed class WordTileView : MonoBehaviour
    {
        /// <summary>
        /// Scales used by SpeedupMove: 4 when the speed-up comes before the path tween starts, 3
        /// when the tween is already running.
        /// </summary>
        private const float _MoveAndFlipTimeScaleAtStart = 4;
        private const float _MoveAndFlipTimeScaleWhileMoving = 3;

        [SerializeField]
        private Transform _tileRootTransform;

        [SerializeField]
        private Transform _tileFrameRootTransform;

        [SerializeField]
        private Transform _meshRootTransform;

        [SerializeField]
        private Transform _handleTransform;

        [SerializeField]
        private Transform _rotateTransform;
        
        [SerializeField] 
        private Transform _pivotTransform;

        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private IManipulativeRegistrationService _manipulativeRegistrationService;
        private ITileFactory _tileFactory;
        /// <summary>
        /// Taxi model taken from the toy director and parented under _meshRootTransform; GoDownHill
        /// tilts it and Reset restores it.
        /// </summary>
        private Transform _taxiBuickTransform;
        /// <summary>
        /// Live path tween from MoveAndFlip; it is null before the move starts and after it
        /// completes, which decides how SpeedupMove applies.
        /// </summary>
        private Tween _moveAndFlipTween;
        private Camera _camera;
        private bool _initialized;
        /// <summary>
        /// Pending delayed resume, kept so a later ResumeMove or Deinit can stop it before it
        /// fires.
        /// </summary>
        private Coroutine _currentResumeAfterDelay;
        private TaxiToyDirector _toyDirector;
        /// <summary>
        /// Original parent of _tileFrameRootTransform, recorded before LoadTile moves it under the
        /// tile body so Deinit can put it back.
        /// </summary>
        private Transform _tileFrameRootParent;
        
        public ITile Tile { get; private set; }
        public LaneView LaneView { get; private set; }
        public WordTileData Data { get; set; }
        public IManipulativeObject ManipulativeObject { get; private set; }

        public Action<WordTileView> OnClicked { get; set; }
        public Action<WordTileView> OnFlipPointReached { get; set; }
        public Action<WordTileView> OnDownHillPointReached { get; set; }
        public Action<WordTileView> OnHidePointReached { get; set; }
        public Action<WordTileView> OnEndPointReached { get; set; }

        public WordTileState State { get; set; }
        /// <summary>
        /// Divisor applied to the next MoveAndFlip duration; it is 1 normally, SpeedupMove raises
        /// it, and Reset sets it back to 1.
        /// </summary>
        private float _moveAndFlipTimeScale = 1;

        [Inject]
        public void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            IManipulativeRegistrationService manipulativeRegistrationService,
            ITileFactory tileFactory)
        {
            _cameraUtilities = cameraUtilitiesProvider;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _tileFactory = tileFactory;
        }

        public async UniTask Init(LaneView laneView)
        {
            LaneView = laneView;
            _camera = _cameraUtilities.GetStackOverlayCameraForCameraLayer("Activity3DPerspective");
            _toyDirector = LaneView.ToyRootTransform.GetComponent<TaxiToyDirector>();

            await ResetAnimation();

            Tile = await LoadTile();

            // Sets _pivotTransform to the taxi's tile_attach child, so every TileLookAtCamera call
            // from here on snaps the handle onto the taxi.
            await LoadTaxiBuick();
            
            ManipulativeObject = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(gameObject);
            // Starts non-interactable and hidden; ToggleInteractivity enables clicks, and
            // MoveToStart shows the tile.
            ManipulativeObject.Interactable = false;
            ManipulativeObject.AddClickListener(OnClick);

            ToggleVisibility(false);

            _initialized = true;
        }

        public async UniTask Deinit()
        {
            if (!_initialized)
            {
                return;
            }

            // Reset needs Tile and the taxi transform, so it runs before they are released.
            await Reset();

            // The frame root has sat under the tile body since LoadTile; moving it back first
            // keeps it from being destroyed along with the tile's GameObject.
            _tileFrameRootTransform.SetParent(_tileFrameRootParent, false);
            Destroy(Tile.GameObject);

            ManipulativeObject = null;
            Tile = null;
            Data = null;
            LaneView = null;
            _initialized = false;

            if (_currentResumeAfterDelay != null)
            {
                StopCoroutine(_currentResumeAfterDelay);

                _currentResumeAfterDelay = null;
            }
        }

        public async UniTask Reset()
        {
            State = WordTileState.None;
            _moveAndFlipTimeScale = 1;

            Tile.GameObject.transform.localRotation = Quaternion.identity;
            _taxiBuickTransform.localRotation = Quaternion.identity;

            ToggleVisibility(false);

            await ResetAnimation();
            await _toyDirector.ResetLaunch(LaneView.Index);
        }

        public async UniTask FlipTile()
        {
            // The flag is read before it is toggled. An unflipped tile turns -180 degrees about Y
            // and a flipped one turns +180, so two calls bring it back to its starting rotation.
            var isFlipped = (State & WordTileState.Flipped) == WordTileState.Flipped;

            State ^= WordTileState.Flipped;

            if (!isFlipped)
            {
                await _rotateTransform.DOLocalRotate(-180 * Vector3.up, 0.5f, RotateMode.Fast)
                    .SetRelative()
                    .SetEase(Ease.InOutBack)
                    .AsyncWaitForCompletion().AsUniTask();
            }
            else
            {
                await _rotateTransform.DOLocalRotate(180 * Vector3.up, 0.5f, RotateMode.Fast)
                    .SetRelative()
                    .SetEase(Ease.InOutBack)
                    .AsyncWaitForCompletion().AsUniTask();
            }
        }

        public async UniTask MoveToStart()
        {
            TileLookAtCamera();

            // Hidden at zero scale here; OnWayResizePointReached grows it back with a bounce once
            // MoveAndFlip starts.
            _handleTransform.localScale = Vector3.zero;
            
            SetText(Data?.Word);

            ToggleVisibility(true);

            await _toyDirector.LaunchTaxiBuick(LaneView.Index, gameObject);

            // Launched is set only after the launch finishes, and it is cleared when the end
            // waypoint is reached.
            State |= WordTileState.Launched;
        }

        public async UniTask MoveAndFlip(Vector3 resizePoint, Vector3 flipPoint, Vector3 downHillPoint,
            Vector3 hidePoint, Vector3 endPointPoint,
            float duration)
        {
            var wayPoints = new[]
                {
                    flipPoint, downHillPoint, hidePoint,
                    endPointPoint
                }
                .ToArray();

            // The duration is divided by the speed-up scale, so a speed-up requested before the
            // move (scale 4) turns a 6 second duration into 1.5 seconds. Ease.OutQuint makes the
            // tile slow down toward the end, and OnUpdate keeps it facing the camera every frame.
            _moveAndFlipTween = transform.DOLocalPath(wayPoints, duration / _moveAndFlipTimeScale, PathType.Linear,
                    PathMode.Full3D, 10,
                    null)
                .OnUpdate(OnWayUpdate)
                .SetEase(Ease.OutQuint)
                .OnWaypointChange(wayPoint =>
                {
                    // Index 0 is the tween's own starting position, reached as the move begins;
                    // indices 1 to 4 are flipPoint, downHillPoint, hidePoint and endPointPoint in
                    // that order.
                    switch (wayPoint)
                    {
                        case 0:
                            OnWayResizePointReached();
                            break;
                        
                        case 1:
                            OnWayFlipPointReached();
                            break;

                        case 2:
                            OnWayDownHillPointReached();
                            break;

                        case 3:
                            OnWayHideReached();
                            break;

                        case 4:
                            OnWayEndPointReached();
                            break;
                    }
                });

            await _moveAndFlipTween.AsyncWaitForCompletion().AsUniTask();
            
            _moveAndFlipTween = null;
        }

        private void SpeedupMove()
        {
            // Only the first speed-up in a round has any effect; the Speeding flag stays set until
            // Reset.
            if (State.HasFlag(WordTileState.Speeding))
                return;
            
            if (_moveAndFlipTween != null && _moveAndFlipTween.IsActive())
            {
                // A running tween is sped up in place by multiplying its timeScale by 3. Otherwise
                // the divisor 4 is stored and applied when MoveAndFlip creates the tween.
                _moveAndFlipTimeScale = _MoveAndFlipTimeScaleWhileMoving;

                _moveAndFlipTween.ElapsedPercentage(true);
                _moveAndFlipTween.timeScale *= _moveAndFlipTimeScale;
            }
            else
            {
                _moveAndFlipTimeScale = _MoveAndFlipTimeScaleAtStart;
            }

            State |= WordTileState.Speeding;
        }

        private void OnWayResizePointReached()
        {
            // Grows back the handle that MoveToStart shrank to zero, over one second.
            _handleTransform.DOScale(Vector3.one, 1).SetEase(Ease.OutBounce);
        }
        
        private void OnWayFlipPointReached()
        {
            OnFlipPointReached?.Invoke(this);
        }

        private void OnWayDownHillPointReached()
        {
            OnDownHillPointReached?.Invoke(this);
        }

        private void OnWayHideReached()
        {
            OnHidePointReached?.Invoke(this);
        }

        private void OnWayEndPointReached()
        {
            // Launched is cleared before the end handler runs, so that handler already sees the
            // tile as no longer in flight.
            State &= ~WordTileState.Launched;
            
            OnEndPointReached?.Invoke(this);
        }

        private void OnWayUpdate()
        {
            TileLookAtCamera();
        }
        
        private void TileLookAtCamera()
        {
            // Looking at a point one unit behind the handle along the camera's forward vector
            // turns the handle's forward axis opposite to the camera's. The tile then faces the
            // view plane head-on wherever it is on screen.
            _handleTransform.LookAt(_handleTransform.position - _camera.transform.forward, Vector3.up);
            
            // When tile_attach was found, this pins the handle onto the moving taxi; otherwise the
            // handle's position is left alone.
            if (_pivotTransform != null)
            {
                _handleTransform.position = _pivotTransform.position;
            }
        }

        public void GoDownHill()
        {
            // Tilts the taxi forward 22.5 degrees about X over 1.125 seconds; Reset sets its
            // rotation back to identity.
            _taxiBuickTransform.DOLocalRotate(-22.5f * Vector3.right, 1.125f, RotateMode.Fast).SetEase(Ease.Linear);
        }

        public async UniTask Move(Vector3 endPoint, float speed)
        {
            // speed is passed as the tween duration in seconds, so larger values move more slowly.
            await transform.DOLocalMove(endPoint, speed).SetEase(Ease.InOutSine).AsyncWaitForCompletion().AsUniTask();
        }

        public async UniTask DropInGutter()
        {
            ToggleInteractivity(false);
            ToggleVisibility(false);
            
            await ResetAnimation();
        }

        public void CancelMove()
        {
            // Delegates to SpeedupMove, so cancelling hurries the tile to the end of its path
            // rather than stopping it.
            SpeedupMove();
        }

        public void PauseMove()
        {
            _moveAndFlipTween?.Pause();
        }

        public void ResumeMove(float delay = 0)
        {
            // Only the newest delayed resume may run, so an earlier pending one is stopped first.
            if (_currentResumeAfterDelay != null)
            {
                StopCoroutine(_currentResumeAfterDelay);
            }

            _currentResumeAfterDelay = StartCoroutine(ResumeMoveAfterSeconds(delay));
        }

        private IEnumerator ResumeMoveAfterSeconds(float delay = 0)
        {
            yield return new WaitForSeconds(delay);

            _moveAndFlipTween?.Play();
        }

        public void ToggleInteractivity(bool active)
        {
            ManipulativeObject.Interactable = active;
        }

        public void ToggleVisibility(bool toggle)
        {
            gameObject.SetActive(toggle);
        }

        public async UniTask PlayTapped()
        {
            if (Tile != null)
            {
                await Tile.PlayAnimation(TilesAnimationType.Tapped);
            }
        }

        public async UniTask PlayCA()
        {
            if (Tile != null)
            {
                await Tile.PlayAnimation(TilesAnimationType.CA);
            }
        }

        public async UniTask PlayWA()
        {
            if (Tile != null)
            {
                await Tile.PlayAnimation(TilesAnimationType.WA);
            }
        }

        public void SetText(string text)
        {
            // Needs a loaded Tile; null text stays null and any other text is trimmed.
            Tile.Text = text?.Trim();
        }

        private void OnClick(GameObject gameObject)
        {
            State |= WordTileState.Clicked;
            OnClicked?.Invoke(this);
        }

        private async UniTask ResetAnimation()
        {
            if (Tile != null)
            {
                await Tile.PlayAnimation(TilesAnimationType.Reset);
            }
        }

        private async UniTask<ITile> LoadTile()
        {
            // Tiles are created blank at the nine-letter size in the wood colour; MoveToStart
            // writes the word later.
            var tileData = new TileData(string.Empty, TileSize.TileNineLetter)
            {
                TileMaterialColor = TileMaterialColor.Wood,
                PhonemeType = PhonemeType.NA
            };

            var tile = await _tileFactory.CreateTile(tileData, _rotateTransform);

            var tileTransform = tile.GameObject.transform;

            tileTransform.localPosition = Vector3.zero;
            tileTransform.localRotation = Quaternion.identity;
            tileTransform.localScale = Vector3.one;

            var toyTaxiBuickDirector = LaneView.ToyRootTransform.GetComponent<TaxiToyDirector>();
            var tileFrameGameObject = toyTaxiBuickDirector.AllocateTileFrame();
            var tileFrameAllocationTransform = tileFrameGameObject.transform;

            tileFrameGameObject.SetActive(true);
            
            tileFrameAllocationTransform.SetParent(_tileFrameRootTransform, false);

            tileFrameAllocationTransform.localPosition = Vector3.zero;
            tileFrameAllocationTransform.localRotation = Quaternion.identity;
            tileFrameAllocationTransform.localScale = Vector3.one;

            var body = FindChild(tileTransform, "ctrl_body");

            // Moves the frame root onto the tile's ctrl_body so the frame follows the tile's
            // animations; the old parent is kept for Deinit.
            _tileFrameRootParent = _tileFrameRootTransform.parent;
            _tileFrameRootTransform.SetParent(body, false);

            _cameraUtilities.ConvertGameObjectToCameraLayer("Activity3DPerspective", tile.GameObject);

            return tile;
        }

        private UniTask LoadTaxiBuick()
        {
            var taxiBuickAllocatedGameObject = _toyDirector.AllocateTaxiBuick();
            
            taxiBuickAllocatedGameObject.SetActive(true);

            _taxiBuickTransform = taxiBuickAllocatedGameObject.transform;
            
            // Null when the taxi has no tile_attach child.
            _pivotTransform = FindChild(_taxiBuickTransform, "tile_attach");

            _taxiBuickTransform.SetParent(_meshRootTransform, false);

            _taxiBuickTransform.localPosition = Vector3.zero;
            _taxiBuickTransform.localRotation = Quaternion.identity;
            _taxiBuickTransform.localScale = Vector3.one;

            return UniTask.CompletedTask;
        }

        private static Transform FindChild(Transform transform, string name)
        {
            var transforms = new System.Collections.Generic.List<Transform>();

            // Collects the whole hierarchy, including inactive objects and the root itself. It
            // returns the first exact, case-sensitive name match in that order, or null when
            // nothing matches.
            transform.GetComponentsInChildren(true, transforms);

            var foundTransform = transforms
                .Where(x => string.Equals(x.name, name))
                .FirstOrDefault();

            return foundTransform;
        }
    }
}
