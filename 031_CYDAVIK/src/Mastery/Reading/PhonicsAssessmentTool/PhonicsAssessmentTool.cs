/*
 * Builds and drives one phonics assessment game. The constructor instantiates the game prefab
 * under the given parent and resets its local transform. Initialize, which must run after this
 * object is injected, creates the Elkonin box controller through the MVC factory, rooted at that
 * instance. It then creates the audio, round and tile interaction managers, injects each and gives
 * each this tool, through which rounds reach the controller. PlayGame then hands control to the
 * round manager.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentTool : IPhonicsAssessmentTool
    {
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private IInjector _injector;
        
        private GameObject _gameObject;
        private Camera _gameCamera;
        
        private IPhonicsAssessmentRoundManager _roundManager;
        private IElkoninBoxController _elkoninBoxController;
        private ITileInteractionManager _tileInteractionManager;
        private IPhonicsAssessmentToolAudioManager _audioManager;
        
        public PhonicsAssessmentTool(
            Transform parent,
            GameObject gamePrefab,
            Camera gameCamera)
        {
            // The [Inject] fields are not yet set while the constructor runs, so factory and
            // injector calls are left to Initialize.
            _gameObject = Object.Instantiate(gamePrefab, parent);
            // Resetting the local position, rotation and scale places the game at the parent's
            // origin at its own unscaled size.
            _gameObject.transform.localPosition = Vector3.zero;
            _gameObject.transform.localRotation = Quaternion.identity;
            _gameObject.transform.localScale = Vector3.one;
            
            _gameCamera = gameCamera;
        }

        public void Initialize(List<PhonicsAssessmentToolRoundData> roundData, List<string> tileMaterialNames, 
            Shared.V1.Tiles.TileSetupInfo tileSetupInfo)
        {
            // Rooting the request at the instantiated prefab lets the view's InjectReference paths
            // resolve inside this instance.
            IUnityMvcRequest request = _unityMvcRequestFactory.Create().WithRootGameObject(_gameObject);
            _elkoninBoxController = _mvcFactory.Create<IElkoninBoxController, IElkoninBoxView>(request);
            _elkoninBoxController.Initialize(this, tileSetupInfo);

            _audioManager = new PhonicsAssessmentToolAudioManager();
            _injector.Inject(_audioManager);
            
            _roundManager = new PhonicsAssessmentRoundManager();
            _injector.Inject(_roundManager);
            // The round manager keeps this tool so each round can reach ElkoninBoxController
            // through it.
            _roundManager.Setup(this, roundData, tileMaterialNames);
            
            _tileInteractionManager = new TileInteractionManager();
            _injector.Inject(_tileInteractionManager);
            _tileInteractionManager.Setup(this, tileSetupInfo);
        }
        
        public IPromise PlayGame()
        {
            // The returned promise resolves after the last round's chain completes.
            return _roundManager.PlayNextRound();
        }

        public Camera GameCamera => _gameCamera;
        public IElkoninBoxController ElkoninBoxController => _elkoninBoxController;
        public IPhonicsAssessmentRoundManager RoundManager => _roundManager;
        public ITileInteractionManager TileInteractionManager => _tileInteractionManager;
        public IPhonicsAssessmentToolAudioManager AudioManager => _audioManager;
    }
}
