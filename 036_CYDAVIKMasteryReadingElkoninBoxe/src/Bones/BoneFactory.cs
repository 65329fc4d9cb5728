/*
 * Spawns bone objects from a prefab and wires each one into the MVC framework as a bone
 * controller. Setup must be called first to store the prefab, parent container, shadow data and
 * material. The single Create clones the prefab under the container, activates it, applies the
 * material and asks IMvcFactory for an IBoneController with a fresh BoneModel. The batch Create
 * builds one deferred action per location, each spawning a bone and then waiting spawnDelay, and
 * returns a promise resolved with the filled array after the Sequence of actions.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class BoneFactory: IBoneFactory
    {
        private const string _prefabSuffix = ".InactivePrefab";

        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;

        [Inject] 
        private IMvcFactory _mvcFactory;

        [Inject] 
        private IWaitPromiseService _waitPromiseService;

        private GameObject _prefab;
        private Transform _containerTransform;
        private ShadowViewData _shadowViewData;
        private Material _boneMaterial;

        public void Setup(GameObject prefab, Transform containerTransform, ShadowViewData shadowViewData, Material material)
        {
            _prefab = prefab;
            // Tags the prefab's name so Create can strip the tag from clones: a prefab named Bone
            // becomes Bone.InactivePrefab, and its clone Bone.InactivePrefab(Clone) is renamed
            // Bone(Clone).
            _prefab.name += _prefabSuffix;
            _containerTransform = containerTransform;
            _shadowViewData = shadowViewData;
            _boneMaterial = material;
        }
        
        public IBoneController Create([NotNull] Vector3 spawnLocation, Quaternion spawnRotation)
        {
            var gameObject = Object.Instantiate(_prefab, spawnLocation, spawnRotation, _containerTransform);
            // Clones are activated explicitly, so the prefab itself can be kept inactive.
            gameObject.SetActive(true);
            gameObject.name = gameObject.name.Replace(_prefabSuffix, string.Empty);
            
            var meshRenderer = gameObject.GetComponent<MeshRenderer>();
            meshRenderer.material = _boneMaterial;
            
            IBoneModel model = new BoneModel(_shadowViewData);
            var unityRequest = _unityMvcRequestFactory.Create()
                .WithRootGameObject(gameObject)
                .WithModel(model);
            
            var bone = _mvcFactory.Create<IBoneController, IBoneModel, IBoneView>(unityRequest);
            
            return bone;
        }

        public IPromise<IBoneController[]> Create([NotNull] Vector3[] spawnLocations, Quaternion[] spawnRotations, float spawnDelay)
        {
            var actions = new List<Func<IPromise>>();
            var bones = new IBoneController[spawnLocations.Length];
            for (int i = 0; i < spawnLocations.Length; i++)
            {
                // Copies the loop index so each closure keeps its own value; the for variable is
                // shared, and by the time the actions run it would equal the array length.
                var iLocal = i;
                actions.Add(() =>
                {
                    // spawnRotations must have at least as many entries as spawnLocations, or this
                    // throws IndexOutOfRangeException.
                    bones[iLocal] = Create(spawnLocations[iLocal], spawnRotations[iLocal]);
                    return _waitPromiseService.Run(spawnDelay, "soundhound.coroutines");
                });
            }

            var created = new Promise<IBoneController[]>();
            actions.Sequence()
                .Then(() =>
                {
                    created.Resolve(bones);
                });

            return created;
        }
    }
}
