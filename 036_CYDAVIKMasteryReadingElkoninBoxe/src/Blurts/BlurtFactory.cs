/*
 * Spawns Blurt game objects from a prefab set and wires each one into an MVC controller, with a
 * new BlurtModel and a random material not on the blacklist. Setup must be called first. It stores
 * the prefabs, container, material map and blacklist, and appends a suffix to each prefab's name,
 * which both create methods strip from the instance names. Create picks a prefab and a material
 * independently for a single Blurt. CreateDistinctBlurts gives each Blurt a different prefab and a
 * different material, and returns null after a fatal log when the input counts do not fit.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScriptableDictionaries;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    /// <summary>
    ///     A factory that generates game object controllers that represent the animating Blurts.
    /// </summary>
    internal class BlurtFactory : IBlurtFactory
    {
        /// <summary>
        /// Handed to every BlurtModel built here, so it should be set before the first create call.
        /// </summary>
        public BlurtJumpCurve DefaultJumpCurve { get; set; }

        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private ILogService _logService;

        private const string _prefabSuffix = ".InactivePrefab";

        private GameObject[] _prefabs;
        private Transform _containerTransform;
        private MaterialDictionary _materialsMap;
        private HashSet<string> _materialsBlacklist;

        public void Setup(
            GameObject[] prefabs,
            Transform containerTransform,
            MaterialDictionary materialsMap,
            string[] materialsBlacklist)
        {
            _prefabs = prefabs;
            for (var i = 0; i < _prefabs.Length; i++)
            {
                var prefab = _prefabs[i];
                // This renames the prefab objects themselves, not copies.
                prefab.name += _prefabSuffix;
            }

            _containerTransform = containerTransform;
            _materialsMap = materialsMap;
            // The array is copied into a set for the lookups in IsMaterialAllowed; a null array
            // makes the HashSet constructor throw ArgumentNullException.
            _materialsBlacklist = new HashSet<string>(materialsBlacklist);
        }

        public IBlurtController Create(BlurtViewData viewData, Vector3 spawnPosition)
        {
            var prefab = _prefabs.RandomElement();
            // The instance is placed at the spawn position with no rotation, under the container.
            var blurtGameObject = GameObject.Instantiate(prefab, spawnPosition, Quaternion.identity, _containerTransform);
            // Replace removes every occurrence, so a clone named "Name.InactivePrefab(Clone)"
            // becomes "Name(Clone)".
            blurtGameObject.name = blurtGameObject.name.Replace(_prefabSuffix, string.Empty);
            blurtGameObject.SetActive(true);

            var blurtModel = new BlurtModel(viewData, DefaultJumpCurve);

            var request = _unityMvcRequestFactory.Create().WithRootGameObject(blurtGameObject).WithModel(blurtModel);
            var blurtController = _mvcFactory.Create<IBlurtController, IBlurtModel, IBlurtView>(request);

            // Any material whose key is not blacklisted can be chosen, including one already used
            // by another Blurt.
            var materialInfo = _materialsMap.GetRandomWhich(IsMaterialAllowed);
            blurtController.SetMaterial(materialInfo.Value);

            return blurtController;
        }

        bool IsMaterialAllowed(MaterialInfo materialInfo)
        {
            return !_materialsBlacklist.Contains(materialInfo.Key);
        }

        public IBlurtController[] CreateDistinctBlurts(BlurtViewData[] viewDatas, Vector3[] spawnPositions)
        {
            // Error handling

            if (viewDatas.Length > _prefabs.Length)
            {
                _logService.Fatal("Blurt factory cannot create more blurts than the available number of prefabs. Exiting...");
                return null;
            }

            // View datas and spawn positions are paired by index, so the two arrays must have
            // equal length.
            if (viewDatas.Length != spawnPositions.Length)
            {
                _logService.Fatal("Blurt factory cannot create blurts with a mismatching number of spawn areas. Exiting...");
                return null;
            }

            //
            // Setup
            //

            var remainingPrefabs = new List<GameObject>(_prefabs);

            //
            // Get and validate material combination
            //

            var blurtMaterialInfos = new List<MaterialInfo>();

            for (var i = 0; i < viewDatas.Length; i++)
            {
                // Each pick excludes blacklisted materials and those already chosen, so the map
                // needs at least as many allowed materials as there are view datas.
                var materialInfo = _materialsMap.GetRandomWhich(materialInfoLocal => 
                    IsMaterialAllowed(materialInfoLocal) && !blurtMaterialInfos.Contains(materialInfoLocal));

                blurtMaterialInfos.Add(materialInfo);
            }

            var blurtControllers = new IBlurtController[viewDatas.Length];

            for (var i = 0; i < viewDatas.Length; i++)
            {
                var viewData = viewDatas[i];

                var prefab = remainingPrefabs.PopRandomElement();
                // The true argument keeps the world position while parenting; the position is then
                // set explicitly to this Blurt's spawn point.
                var blurtGameObject = GameObject.Instantiate(prefab, _containerTransform, true);
                blurtGameObject.name = blurtGameObject.name.Replace(_prefabSuffix, string.Empty);
                blurtGameObject.SetActive(true);
                blurtGameObject.transform.position = spawnPositions[i];

                var blurtModel = new BlurtModel(viewData, DefaultJumpCurve);

                var request = _unityMvcRequestFactory.Create().WithRootGameObject(blurtGameObject).WithModel(blurtModel);
                var blurtController = _mvcFactory.Create<IBlurtController, IBlurtModel, IBlurtView>(request);

                // Materials were chosen in the same order as the view datas, so index i pairs each
                // Blurt with its own distinct material.
                blurtController.SetMaterial(blurtMaterialInfos[i].Value);

                blurtControllers[i] = blurtController;
            }

            return blurtControllers;
        }
    }
}
