/*
 * Builds and tears down the play area. It instantiates the taxi toy, initialises the scoreboard
 * and every lane against that toy, and forwards tile clicks through OnWordTileClicked. Launches,
 * scoreboard lights and tile lookups go straight to the lane and scoreboard views by index. Init
 * must finish before any of these, because the toy root and the lane tiles are created there.
 * Deinit releases the scoreboard and lanes before destroying the toy they refer to.
 */
using System;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.ReadingTaxiToyTheme;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.Lane;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.Scoreboard;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Workspace
{
    public sealed class TimedWordIDWorkspaceView : MonoBehaviour
    {
        [SerializeField]
        private ThemedCharacterResolver _themedCharacterResolver;

        [SerializeField]
        private GameObject _3DRootGameObject;

        [SerializeField]
        private GameObject _wordTilesGameObject;

        [SerializeField]
        private ScoreboardView _scoreboardView;

        [SerializeField]
        private LaneView[] _laneViews;

        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private ITemplatesAudioService _audioService;
        private IManipulativeRegistrationService _manipulativeRegistrationService;
        private AnimatedCharactersService _animatedCharactersService;
        private Transform _taxiToyRootTransform;
        private TaxiToyDirector _taxiToyDirector;

        public Action<WordTileView> OnWordTileClicked { get; set; }
        public Scoreboard.Scoreboard Scoreboard => _scoreboardView.Scoreboard;
        public float LastLaunchTime { get; private set; }

        [Inject]
        public void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            ITemplatesAudioService audioService,
            IManipulativeRegistrationService manipulativeRegistrationService,
            AnimatedCharactersService animatedCharactersService)
        {
            _cameraUtilities = cameraUtilitiesProvider;
            _audioService = audioService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _animatedCharactersService = animatedCharactersService;
        }

        public void UpdateLastLaunchTime()
        {
            // Stores Time.time, the seconds since startup at the start of this frame.
            LastLaunchTime = Time.time;
        }

        public async UniTask Init()
        {
            // The toy must exist first, because the scoreboard and lanes look up components on its
            // root transform.
            await LoadToy();

            await _scoreboardView.Init(_taxiToyRootTransform);

            for (var i = 0; i < _laneViews.Length; i++)
            {
                var laneView = _laneViews[i];

                // Each lane gets its array position as its index, and its tile later passes that
                // index to the toy director.
                await laneView.Init(_taxiToyRootTransform, i);

                var wordTileView = laneView.WordTileView;

                // Removing the handler before adding it keeps a repeated Init from subscribing it
                // twice.
                wordTileView.OnClicked -= OnInternalWordTileClicked;
                wordTileView.OnClicked += OnInternalWordTileClicked;
            }

            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer("Activity3DPerspective",
                PhysicsRaycasterType.Raycaster3D);
            _cameraUtilities.AddGameObjectToRootParentTransformForCameraLayer("Activity3DPerspective",
                _3DRootGameObject);
        }

        public async UniTask Deinit()
        {
            await _scoreboardView.Deinit();

            for (var i = 0; i < _laneViews.Length; i++)
            {
                await _laneViews[i].Deinit();
            }

            // The toy goes last because the lanes and scoreboard hold references into it until
            // their own Deinit.
            await DestroyToy();
        }

        private void OnInternalWordTileClicked(WordTileView wordTileView)
        {
            OnWordTileClicked?.Invoke(wordTileView);
        }

        public WordTileView GetWordTileView(int laneIndex) => _laneViews[laneIndex].WordTileView;

        public async UniTask LaunchWordTile(int laneIndex, LaunchData launchData)
        {
            await _laneViews[laneIndex].Launch(launchData);
        }

        public void ToggleScoreboardLight(int index, bool isCorrect)
        {
            // Also counts the answer on the Scoreboard model.
            _scoreboardView.ToggleLight(index, isCorrect);
        }

        private async UniTask LoadToy()
        {
            await _themedCharacterResolver.LoadAsset();

            // The resolver's loaded character is copied, and the original is detached and
            // deactivated so only the copy stays active.
            var baseCharacterDirector = _themedCharacterResolver.Character as BaseCharacterDirector;
            var taxiToyGameObject = Instantiate(baseCharacterDirector.gameObject);

            baseCharacterDirector.transform.SetParent(null);
            baseCharacterDirector.gameObject.SetActive(false);

            await UniTask.WaitForEndOfFrame();

            _taxiToyDirector = taxiToyGameObject?.GetComponent<TaxiToyDirector>();
            _taxiToyRootTransform = _taxiToyDirector.transform;

            // Only the resolver component is destroyed; the field is cleared so it is not used
            // again.
            Destroy(_themedCharacterResolver);

            _themedCharacterResolver = null;

            await UniTask.WaitForEndOfFrame();

            await _taxiToyDirector.Initialize();
        }

        private async UniTask DestroyToy()
        {
            if (_taxiToyDirector != null)
            {
                // Returns the allocated taxis and tile frames to the director before it
                // deinitialises and its root object is destroyed.
                _taxiToyDirector.FreeTaxiBuicks();
                _taxiToyDirector.FreeTileFrames();

                await _taxiToyDirector.Deinitialize();

                Destroy(_taxiToyRootTransform.gameObject);
            }

            // Cleared in both cases, so a second call does nothing beyond this.
            _taxiToyDirector = null;
            _taxiToyRootTransform = null;
        }
    }
}
