/*
 * Builds the game world from a content set and later swaps or toggles parts of it. SetupWorld
 * stores the payload and round count, then runs bird house, cuckoo and score tree setup as one
 * sequence. Each step loads a prefab, instantiates it at a spawn point from the view and wraps it
 * in a new MVC controller. SwapBirdHouse repeats the bird house step for another tileset, while
 * the toggle methods flip visibility and animator state on objects already built.
 */
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld
{
    internal class WordBirdWorldController : Controller<IWordBirdWorldView>, IWordBirdWorldController
    {
        [Inject] private IContentLoadingService _contentLoadingService;
        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private ITilesetService _tilesetService;
        [Inject] private IBirdHouseController _birdHouseController;
        [Inject] private IWordBirdRoundManager _roundManager;

        private IContentSetPayload _contentSetPayload;
        /// <summary>
        /// Kept for SetupScoreTree, which hands it to the score tree controller's Setup.
        /// </summary>
        private int _numRounds;
        
        public IPromise SetupWorld(IContentSetPayload contentSetPayload, int numRounds)
        {
            _contentSetPayload = contentSetPayload;
            _numRounds = numRounds;
            
            // Method groups rather than started promises, so each step begins only when Sequence
            // invokes it, in the listed order.
            var setupList = new List<System.Func<IPromise>>
            {
                SetupBirdHouse,
                SetupCuckoo,
                SetupScoreTree
            };
            
            return PromiseUtilities.Sequence(setupList);
        }
        
        private IPromise SetupBirdHouse()
        {
            // Loads the prefab named by _tilesetService.GetAssetName; the lambda returns
            // SetupHouse's promise, so house setup is chained into this step's promise.
            return new Promise().All(
                _contentLoadingService.LoadContentItem<GameObject>(_contentSetPayload, _tilesetService.GetAssetName).Then(house =>
                {
                    GameObject houseStructure = UnityEngine.Object.Instantiate(house.gameObject, View.BirdHouseSpawnLocation);
                    houseStructure.transform.localPosition = Vector3.zero;
                    // Only the position is local; rotation is set in world space, so the house
                    // ignores the spawn point's rotation.
                    houseStructure.transform.rotation = Quaternion.identity;

                    IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(houseStructure);
                    var birdHouseController = _mvcFactory.Create<IBirdHouseController, IBirdHouseView>(mvcRequest);
                    // The controller created here is a local; ToggleScoreTree and SwapBirdHouse
                    // act on the injected _birdHouseController.
                    return birdHouseController.SetupHouse(_contentSetPayload);
                })
            );
        }
        
        private IPromise SetupCuckoo()
        {
            var promises = new List<IPromise>();

            var cuckooPromise = _contentLoadingService.LoadContentItem<GameObject>(_contentSetPayload, "CuckooPrefab")
                .Then(cuckoo =>
                {
                    GameObject cuckooPrefab = UnityEngine.Object.Instantiate(cuckoo.gameObject, View.CuckooSpawnLocation);
                    cuckooPrefab.transform.localPosition = Vector3.zero;
                    cuckooPrefab.transform.localRotation = Quaternion.identity;

                    IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(cuckooPrefab);
                    var cuckooController = _mvcFactory.Create<ICuckooController, ICuckooView>(mvcRequest);
                    // SetupUpCuckoo starts its own texture load and returns nothing, so that load
                    // is not part of this step's promise.
                    cuckooController.SetupUpCuckoo(_contentSetPayload);
                });
            
            promises.Add(cuckooPromise);
            
            // A one-item list passed to All; the step finishes once the cuckoo prefab is loaded
            // and set up.
            return PromiseUtilities.All(promises);
        }

        private IPromise SetupScoreTree()
        {
            // The score tree and swing load side by side, and the step completes when both have.
            return new Promise().All(
                _contentLoadingService.LoadContentItem<GameObject>(_contentSetPayload, "ScoreTreePrefab").Then(scoreTree =>
                {
                    GameObject scoreTreePrefab = UnityEngine.Object.Instantiate(scoreTree.gameObject, View.ScoreTreeSceneParent);
                    // Parented under the score tree scene but placed at the spawn point's world
                    // position and rotation.
                    scoreTreePrefab.transform.position = View.ScoreTreeSpawnLocation.position;
                    scoreTreePrefab.transform.rotation = View.ScoreTreeSpawnLocation.rotation;
                    
                    IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(scoreTreePrefab);
                    var scoreTreeController = _mvcFactory.Create<IScoreTreeController, IScoreTreeView>(mvcRequest);
                    scoreTreeController.Setup(_numRounds);
                }),
                _contentLoadingService.LoadContentItem<GameObject>(_contentSetPayload, "Swing_Prefab")
                .Then(swing =>
                {
                    GameObject swingObject = UnityEngine.Object.Instantiate(swing.gameObject, View.OutOfSightTransform);
                    // Renamed so the instance carries the prefab's name instead of the (Clone)
                    // suffix that Instantiate adds.
                    swingObject.name = "Swing_Prefab";
                    swingObject.transform.localPosition = Vector3.zero;
                    swingObject.transform.localRotation = Quaternion.identity;
                    IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(swingObject);
                    // The swing controller is created and not kept; the swing waits under the
                    // out-of-sight transform.
                    _mvcFactory.Create<IScoreTreeSwingController, IScoreTreeSwingView>(mvcRequest);
                })
            );
        }

        public void ToggleReadAloudUi(bool active)
        {
            Animator readOutLoudAnimator = View.ReadOutLoudAnimator;
            string readAloudTrigger = WordBirdAnimationData.WorldReadAloudAnimationTriggers.Active.ToString();
            bool toggleReadAloudUiState = readOutLoudAnimator.GetBool(readAloudTrigger);
            // Returns only when the bool is already false and false is requested. Otherwise the
            // object is activated and the bool set: true to false sets false, false to true
            // activates and sets true, and true to true sets it again.
            if (toggleReadAloudUiState == active && toggleReadAloudUiState == false)
            {
                return;
            }
            
            readOutLoudAnimator.gameObject.SetActive(true);
            readOutLoudAnimator.SetBool(readAloudTrigger, active);
        }

        public void ToggleScoreTree(bool active)
        {
            // Showing the score tree hides the hub lights and the bird house root, and hiding it
            // restores both.
            View.ScoreTreeSceneParent.gameObject.SetActive(active);
            View.HubRoomLights.gameObject.SetActive(!active);
            _birdHouseController.View.RootObject.SetActive(!active);
        }

        public IPromise SwapBirdHouse(TilesetEnum tileset)
        {
            // For the same tileset nothing is rebuilt, and an already resolved promise is
            // returned.
            if (_tilesetService.ActiveTileset != tileset)
            {
                Debug.LogError($"Current house theme: {_tilesetService.ActiveTileset}. Setting to: {tileset}");
                // The tileset changes before the load, so _tilesetService.GetAssetName is read
                // after the switch.
                _tilesetService.ActiveTileset = tileset;
                // The old house controller is disposed before the new house is built.
                _birdHouseController.Dispose();
                // Refills and reshuffles the round manager's remaining tile colors from the new
                // tileset's list, dropping any colors left from the old one.
                _roundManager.SetupTileColorsForBirdHouseConfiguration(tileset);

                return new Promise().All(
                    _contentLoadingService.LoadContentItem<GameObject>(_contentSetPayload, _tilesetService.GetAssetName).Then(house =>
                    {
                        GameObject houseStructure = UnityEngine.Object.Instantiate(house.gameObject, View.BirdHouseSpawnLocation);
                        houseStructure.transform.localPosition = Vector3.zero;
                        houseStructure.transform.rotation = Quaternion.identity;

                        IMvcRequest mvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(houseStructure);
                        var birdHouseController = _mvcFactory.Create<IBirdHouseController, IBirdHouseView>(mvcRequest);
                        // Same build as SetupBirdHouse; the step's promise includes the new
                        // house's SetupHouse.
                        return birdHouseController.SetupHouse(_contentSetPayload);
                    })
                );
            }
            
            return Promise.Resolved();
        }
    }
}
