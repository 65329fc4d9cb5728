/*
 * Builds shadow controllers for owner GameObjects. Setup stores the parent transform that collects
 * every shadow instance. From ShadowSetupInfo it also takes the round and square prefabs and a
 * name-keyed table of ShadowViewData deserialized from JSON. Create gets a model (passed in, or
 * looked up by name with a hard-coded fallback), has the MVC factory build a controller rooted on
 * the owner, then instantiates the chosen prefab under the parent and attaches it. Setup must run
 * before Create, because Create reads the prefabs and the parent transform.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    /// <summary>
    /// A factory to generate UnityMvc Shadow Controllers.
    /// </summary>
    public class ShadowFactory : IShadowFactory
    {
        #region Dependencies

        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;

        [Inject]
        private IMvcFactory _mvcFactory;

        [Inject]
        private IJsonService _jsonService;

        #endregion

        /// <summary>
        /// Starts empty, so after the one-argument Setup every named lookup falls through to the
        /// fallback data.
        /// </summary>
        private Dictionary<string, ShadowViewData> _defaultShadowViewDatas = new Dictionary<string, ShadowViewData>();
        private GameObject _roundPrefab;
        private GameObject _squarePrefab;
        private Transform _shadowsParentTransform;
        
        /// <summary>
        /// Sets only the parent; the prefabs must then come from SetRoundPrefab and SetSquarePrefab
        /// before Create.
        /// </summary>
        public void Setup(Transform shadowsParentTransform)
        {
            _shadowsParentTransform = shadowsParentTransform;
        }

        public void Setup(Transform shadowsParentTransform, ShadowSetupInfo shadowSetupInfo)
        {
            _shadowsParentTransform = shadowsParentTransform;

            if (shadowSetupInfo != null)
            {
                SetRoundPrefab(shadowSetupInfo.RoundPrefab);
                SetSquarePrefab(shadowSetupInfo.SquarePrefab);
                // Replaces the whole table; its keys are the names later passed to Create.
                _defaultShadowViewDatas = _jsonService.Deserialize<Dictionary<string, ShadowViewData>>(shadowSetupInfo.ShadowViewDatas.text);
            }
            else
            {
                // With null setup info, the prefabs and the table keep their previous values.
                Debug.LogError("Game box artwork failed to load.");
            }
        }

        /// <summary>
        /// Deactivating the prefab makes each instance start inactive; ShadowController.SetEnabled
        /// activates it later.
        /// </summary>
        public void SetRoundPrefab(GameObject prefab)
        {
            _roundPrefab = prefab;
            _roundPrefab.SetActive(false);
        }

        public void SetSquarePrefab(GameObject prefab)
        {
            _squarePrefab = prefab;
            _squarePrefab.SetActive(false);
        }

        /// <summary>
        /// Returns the named data when present; a missing name logs an error and drops to the
        /// fallback below.
        /// </summary>
        private ShadowModel GetShadowModel(string shadowViewDataName)
        {
            if (_defaultShadowViewDatas.ContainsKey(shadowViewDataName))
            {
                return new ShadowModel(_defaultShadowViewDatas[shadowViewDataName]);
            }
            else
            {
                Debug.LogError("No ShadowViewData named: " + shadowViewDataName + ". Attempting to create a default one.");
            }

            // Arguments follow the ShadowViewData constructor order: cast straight down, max
            // distance 0.1, standard and max scale, source and hit offsets, rotation, alpha 0.35,
            // both colors, height 0.3, renderer path, fixed update and no ignored layers.
            return new ShadowModel(new ShadowViewData(
                                        new Vector3(0f, -1f, 0f),
                                        0.1f,
                                        new Vector3(0.5f, 0.5f, 0.25f),
                                        new Vector3(0.1f, 0.1f, 0.1f),
                                        new Vector3(0f, 0.1f, 0f), 
                                        new Vector3(0f, 0.0001f, 0f),
                                        new Vector3(0f, 0f, 0f),
                                        0.35f,
                                        "#1E1028",
                                        "#1E1028", 
                                        0.3f,
                                        "ShadowMesh",
                                        Reading.UpdateLoop.UpdateType.Fixed,
                                        new string[0]
                                   ));
        }

        public IShadowController Create(GameObject ownerGo, ShadowModel model, bool isRound)
        {
            var requestGo = ownerGo;

            var request = _unityMvcRequestFactory.Create().WithRootGameObject(requestGo).WithModel(model);
            var controller = _mvcFactory.Create<IShadowController, IShadowModel, IShadowView>(request);
            // isRound picks the round prefab; otherwise the square one is used.
            var shadowTransform = Object.Instantiate(isRound ? _roundPrefab : _squarePrefab).transform;
            // The shadow goes under the shared container, not under the owner, so it does not
            // inherit the owner's rotation or scale; passing true keeps its world pose.
            shadowTransform.SetParent(_shadowsParentTransform.transform, true);
            // Attaching caches the material and starts the shadow fully transparent; it is not
            // updated until enabled.
            controller.SetShadowTransform(shadowTransform);
            return controller;
        }

        /// <summary>
        /// Same steps as the overload above, except the model comes from the named data table.
        /// </summary>
        public IShadowController Create(GameObject ownerGo, string shadowViewDataName, bool isRound)
        {
            var requestGo = ownerGo;
            var model = GetShadowModel(shadowViewDataName);
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(requestGo).WithModel(model);
            var controller = _mvcFactory.Create<IShadowController, IShadowModel, IShadowView>(request);
            var shadowTransform = Object.Instantiate(isRound ? _roundPrefab : _squarePrefab).transform;
            shadowTransform.SetParent(_shadowsParentTransform.transform, true);
            controller.SetShadowTransform(shadowTransform);
            return controller;
        }
    }
}
