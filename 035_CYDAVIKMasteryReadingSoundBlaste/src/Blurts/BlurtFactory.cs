/*
 * Builds the dome's blurts from a set of prefabs, each with its own MVC controller, material and
 * DomeIdle state. Setup must run first: it appends a suffix to every prefab's name, stores the
 * container and material map, and builds the material blacklist. CreateDomeBlurts picks prefabs
 * and materials at random while avoiding repeats of the latest picks, and Dispose destroys the
 * stored prefabs.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal class BlurtFactory : IBlurtFactory
    {
        private const string _prefabSuffix = ".InactivePrefab";

        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        [Inject] private ILogService _logService;
        
        private GameObject[] _prefabs;
        private Transform _containerTransform;
        private MaterialDictionary _materialsMap;
        private HashSet<string> _materialsBlacklist;

        public BlurtJumpCurve DefaultJumpCurve { get; set; }

        public void Setup(GameObject[] prefabs, Transform containerTransform, MaterialDictionary materialsMap, string[] materialsBlacklist)
        {
            _prefabs = prefabs;
            for (int i = 0; i < _prefabs.Length; i++)
            {
                var prefab = _prefabs[i];
                // The suffix marks the name so each instance can have it swapped for a prefix in
                // CreateDomeBlurts.
                prefab.name += _prefabSuffix;
            }

            _containerTransform = containerTransform;
            _materialsMap = materialsMap;
            // A HashSet gives constant-time blacklist checks by material key.
            _materialsBlacklist = new HashSet<string>(materialsBlacklist);
        }

        private bool IsMaterialAllowed(MaterialInfo materialInfo)
        {
            return !_materialsBlacklist.Contains(materialInfo.Key);
        }

        public IBlurtController[] CreateDomeBlurts(BlurtViewData blurtViewData, int count, string prefix)
        {
            // One material per blurt is generated up front and matched to blurts by index i.
            var materialInfos = GenerateBlurtMaterialList(count);

            IBlurtController[] blurtControllers = new IBlurtController[count];

            int lastIndex = -1;
            int secondToLastIndex = -1;
            int thirdToLastIndex = -1;
            for (int i = 0; i < count; i++)
            {
                BlurtViewData blurtViewDataClone = blurtViewData;

                int index;
                // Rejects any of the last three prefab picks, as many as the prefab count allows
                // while leaving at least one choice.
                do
                {
                    index = UnityEngine.Random.Range(0, _prefabs.Length);
                } while ((_prefabs.Length > 1 && index == lastIndex) || (_prefabs.Length > 2 && index == secondToLastIndex) || (_prefabs.Length > 3 && index == thirdToLastIndex));

                // Shifts the pick history: with four prefabs, after picks 0, 2, 1 the next pick
                // can only be 3.
                thirdToLastIndex = secondToLastIndex;
                secondToLastIndex = lastIndex;
                lastIndex = index;

                var blurtGameObject = Object.Instantiate(_prefabs[index], _containerTransform, true);
                // Unity names an instance after its prefab plus "(Clone)", so the suffix from
                // Setup is replaced here with the given prefix.
                blurtGameObject.name = blurtGameObject.name.Replace(_prefabSuffix, prefix);
                blurtGameObject.SetActive(true);
                // Instantiate keeps world position under the container, then the position is reset
                // to the world origin.
                blurtGameObject.transform.position = Vector3.zero;
                BlurtModel blurtModel = new BlurtModel(blurtViewDataClone, DefaultJumpCurve);
                IMvcRequest mvcRequest = _unityMvcRequestFactory
                    .Create()
                    .WithRootGameObject(blurtGameObject)
                    .WithModel(blurtModel);
                // The controller is created before material and state are set; setting State
                // raises the model's StateChanged event.
                IBlurtController blurtController = _mvcFactory.Create<IBlurtController, IBlurtModel, IBlurtView>(mvcRequest);
                blurtController.SetMaterial(materialInfos[i].Value);
                blurtController.State = BlurtState.DomeIdle;
                blurtControllers[i] = blurtController;
            }

            return blurtControllers;
        }

        private List<MaterialInfo> GenerateBlurtMaterialList(int count)
        {
            var blurtMaterialInfos = new List<MaterialInfo>();

            for (var i = 0; i < count; i++)
            {
                // Each pick skips blacklisted keys and the three most recent picks, so with fewer
                // than four allowed materials the filter can exclude every candidate.
                MaterialInfo blurtMaterialInfo = _materialsMap.GetRandomWhich(materialInfoLocal => IsMaterialAllowed(materialInfoLocal) && !InLastElements(blurtMaterialInfos, materialInfoLocal, 3));
                blurtMaterialInfos.Add(blurtMaterialInfo);
            }

            return blurtMaterialInfos;
        }

        private static bool InLastElements(List<MaterialInfo> blurtMaterialInfos, MaterialInfo materialInfoLocal, int elements)
        {
            // On lists shorter than three a negative index throws and the catch returns false, so
            // only existing entries are compared: with one entry, that entry is checked, then
            // index -1 throws.
            try
            {
                if (blurtMaterialInfos[blurtMaterialInfos.Count - 1] == materialInfoLocal)
                {
                    return true;
                }

                if (blurtMaterialInfos[blurtMaterialInfos.Count - 2] == materialInfoLocal)
                {
                    return true;
                }

                if (blurtMaterialInfos[blurtMaterialInfos.Count - 3] == materialInfoLocal)
                {
                    return true;
                }
            }
            catch (System.Exception e)
            {
                // ignored
            }

            return false;
        }

        public void Dispose()
        {
            // Destroys the prefab objects passed to Setup and drops the array reference, so
            // CreateDomeBlurts cannot run afterwards.
            for (var i = _prefabs.Length - 1; i >= 0; i--)
                Object.Destroy(_prefabs[i]);

            _prefabs = null;
        }
    }
}
