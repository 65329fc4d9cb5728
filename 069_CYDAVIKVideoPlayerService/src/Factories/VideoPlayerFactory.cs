using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.VideoPlayerService.Data;
using CYDAVIK.VideoPlayerService.Exceptions;
using CYDAVIK.VideoPlayerService.VideoPlayers;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using Zenject;

namespace CYDAVIK.VideoPlayerService.Factories
{
    /// <summary>
    /// Factory that creates either a <see cref="FullScreenVideoPlayer"/> or <see cref="EmbeddedVideoPlayer"/>. Additionally helps 
    /// prepare the video player using <see cref="VideoPlayerPrepareHelper"/>.
    /// <br />
    /// To create one of these prefabs, make sure to first call the <see cref="Initialize"/> method on this factory, and then
    /// create the prefab you need, and continue playback. Factory is injectable in DI. 
    /// </summary>
    public class VideoPlayerFactory
    {
        #region Constructor
        // Injectors for factories that this uses
        private AddressableLoader _addressableLoader;
        /// <summary>
        /// Both injected fields are null until Zenject calls InjectDependencies.
        /// </summary>
        private GameObjectFactory _gameObjectFactory;

        // Init'd Prefabs
        private GameObject _canvasLoadSpinnerPrefab;

        /// <summary>
        /// Injection for this factory that uses the local injectors including 
        /// <see cref="GameObjectFactory"/> and <see cref="AddressableLoader"/>
        /// </summary>
        [Inject]
        private void InjectDependencies(GameObjectFactory gameObjectFactory, AddressableLoader addressableLoader)
        {
            _gameObjectFactory = gameObjectFactory;
            _addressableLoader = addressableLoader;
        }
        #endregion // Constructor

        #region Public Methods
        /// <summary>
        /// Initializes the Video Player Factory so that it is ready to create video players. Passed in is the
        /// <paramref name="canvasLoadSpinnerAddressableKey"/> which is the addressable key for the prefab
        /// that should spawn while buffering. The addressable is loaded here
        /// </summary>
        public async UniTask Initialize(string canvasLoadSpinnerAddressableKey)
        {
            // Rejects a missing key before any load starts, so the caller gets a specific
            // exception.
            if(string.IsNullOrEmpty(canvasLoadSpinnerAddressableKey))
            {
                throw new VideoPlayerNullOrEmptyLoadSpinnerAddressableKeyException();
            }

            try
            {
                // The persisted spinner prefab is reused for every player this factory creates
                // later.
                _canvasLoadSpinnerPrefab = await _addressableLoader.LoadAssetAsyncAndPersist<GameObject>(canvasLoadSpinnerAddressableKey);
            }
            catch(Exception ex)
            {
                // Any load failure is wrapped with the key, and the original message is kept in
                // the new message.
                throw new VideoPlayerLoadSpinnerLoadException(canvasLoadSpinnerAddressableKey, ex);
            }
        }

        /// <summary>
        /// Creates a <see cref="FullScreenVideoPlayer"/>. Accepts a struct that contains the <see cref="VideoPlayerSettings"/>. Accepts a <see cref="Transform"/>
        /// for parenting the Video Player underneath. The Video Player will <b>NOT</b> be automatically fullscreen.
        /// <br />
        /// Note: The parent transform should typically be a <see cref="Canvas"/>
        /// </summary>
        public async UniTask<IVideoPlayer> CreateFullScreenVideoPlayer(VideoPlayerSettings videoPlayerSettings, Transform parentTransform = null)
        {
            // The prefab is looked up by a fixed addressable key, so the asset must be registered
            // under that exact name.
            GameObject prefab = await _addressableLoader.LoadAssetAsync<GameObject>("FullScreenVideoPlayerPrefab");

            // GetComponent returns null if the prefab lacks FullScreenVideoPlayer, and the calls
            // that follow would then fail.
            var player = _gameObjectFactory.Create(prefab, parentTransform).GetComponent<FullScreenVideoPlayer>();
            // The spinner is attached before Setup so the buffer overlay already holds its child
            // when the player is configured.
            CreateCanvasLoadSpinnerInstanceOntoPlayer(player);

            player.Setup(videoPlayerSettings);

            return player;
        }

        /// <summary>
        /// Creates a <see cref="EmbeddedVideoPlayer"/>. Accepts a struct that contains the <see cref="VideoPlayerSettings"/>. Accepts a <see cref="RectTransform"/>
        /// for parenting the Embedded Video Player underneath.
        /// <br />
        /// Note: The parent transform must be a child of a <see cref="Canvas"/>.
        /// </summary>
        public async UniTask<IVideoPlayer> CreateEmbeddedVideoPlayer(VideoPlayerSettings videoPlayerSettings, RectTransform parentTransform)
        {
            GameObject prefab = await _addressableLoader.LoadAssetAsync<GameObject>("EmbeddedVideoPlayerPrefab");

            var player = _gameObjectFactory.Create(prefab, parentTransform).GetComponent<EmbeddedVideoPlayer>();
            // The spinner step and Setup run in the same order for embedded players as for
            // full-screen ones.
            CreateCanvasLoadSpinnerInstanceOntoPlayer(player);
     
            player.Setup(videoPlayerSettings);

            return player;
        }
        
        #endregion // Public Methods

        #region Private Methods
        /// <summary>
        /// Creates a canvas load spinner instance onto the video player
        /// </summary>
        private void CreateCanvasLoadSpinnerInstanceOntoPlayer(VideoPlayerBase videoPlayer)
        {
            // Without Initialize the player is still built, just without a buffering spinner, and
            // only a warning is logged.
            if (_canvasLoadSpinnerPrefab != null)
            {
                _gameObjectFactory.Create(_canvasLoadSpinnerPrefab, videoPlayer.BufferSpinnerBase);
                return;
            }

            Debug.LogWarning(UninitializedWarning);
        }
        #endregion // Private Methods

        private const string UninitializedWarning = "This VideoPlayerFactory was not properly Initialized. Please make sure Initialize() is called. The Buffering Icon will not display properly.";
    }
}
