/*
 * Builds the blurt controllers for a round from a set of prefabs, giving each a random prefab and
 * a random material while avoiding recent repeats. Setup must run first: it tags each prefab's
 * name with a suffix, stores the container and turns the blacklist into a set. CreateBlurts draws
 * the whole material list up front. Then, for each blurt, it picks a prefab index outside a
 * sliding window of recent picks, instantiates that prefab under the container and wires it
 * through the MVC factory with a fresh model. Dispose destroys the stored prefab objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.SlimeTime.PlayerData;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal class BlurtFactory : IBlurtFactory
    {
        private const string _prefabSuffix = ".InactivePrefab";

        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;
        [Inject]
        private ILogService _logService;

        [Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }

        public BlurtJumpCurve DefaultJumpCurve { get; set; }

        private GameObject[] _prefabs;
        private Transform _containerTransform;

        private MaterialDictionary _materialsMap;
        private HashSet<string> _materialsBlacklist;

        public void Setup(GameObject[] prefabs, Transform containerTransform, MaterialDictionary materialsMap, string[] materialsBlacklist)
        {
            _prefabs = prefabs;
            for (int i = 0; i < _prefabs.Length; i++)
            {
                var prefab = _prefabs[i];
                // Renames the shared prefab objects in place. CreateBlurts later swaps this suffix
                // for the caller's prefix in each instance name.
                prefab.name = prefab.name + _prefabSuffix;
            }
            _containerTransform = containerTransform;
            _materialsMap = materialsMap;
            // Duplicate keys in the array collapse into one set entry.
            _materialsBlacklist = new HashSet<string>(materialsBlacklist);
        }

        private bool IsMaterialAllowed(MaterialInfo materialInfo)
        {
            return !_materialsBlacklist.Contains(materialInfo.Key);
        }

        public IBlurtController[] CreateBlurts(BlurtViewData blurtViewData, int count, string prefix, int blurtsPerRound)
        {
            var materialList = GenerateBlurtMaterialList(count, blurtsPerRound);
            var blurts = new IBlurtController[count];
            var spawnIndex = 0;
            
            // Sliding window of the last blurtsPerRound prefab indexes, oldest first. The value -1
            // marks an empty slot and never equals a real index.
            var lastUsedIndexes = new int[blurtsPerRound];
            for (int j = 0; j < lastUsedIndexes.Length; j++)
            {
                lastUsedIndexes[j] = -1;
            }

            for (int i = 0; i < count; i++)
            {
                var localBlurtViewData = blurtViewData;

                // Only the newest entries of the window are checked, at most one fewer than the
                // prefab count, so some index is always free.
                do
                {
                    // Example: with 4 prefabs and a window of 5, Min(5, 3) is 3, so the last 3
                    // picks are excluded and one index stays open. With a single prefab, nothing
                    // is excluded.
                    spawnIndex = UnityEngine.Random.Range(0, _prefabs.Length);
                } while (lastUsedIndexes.Skip(lastUsedIndexes.Length - Math.Min(lastUsedIndexes.Length, _prefabs.Length - 1)).Contains(spawnIndex));

                // Shifts the window left by one, dropping the oldest pick, then appends the new
                // pick.
                for (int j = 0; j < lastUsedIndexes.Length - 1; j++)
                {
                    lastUsedIndexes[j] = lastUsedIndexes[j + 1];
                }
                lastUsedIndexes[lastUsedIndexes.Length - 1] = spawnIndex;

                var newBlurtObj = UnityEngine.Object.Instantiate(_prefabs[spawnIndex], _containerTransform, true);
                // Unity appends (Clone) to instance names, so a prefab named Blue.InactivePrefab
                // gives Blue, then the prefix, then (Clone).
                newBlurtObj.name = newBlurtObj.name.Replace(_prefabSuffix, prefix);
                newBlurtObj.SetActive(true);
                // The parent is set keeping the world position, then the instance is moved to the
                // world origin.
                newBlurtObj.transform.position = Vector3.zero;

                var blurtModel = new BlurtModel(localBlurtViewData, DefaultJumpCurve);
                var createMVCRequest = _unityMvcRequestFactory.Create().WithRootGameObject(newBlurtObj).WithModel(blurtModel);
                var blurt = _mvcFactory.Create<IBlurtController, IBlurtModel, IBlurtView>(createMVCRequest);
                // Material i was chosen in advance, so the material sequence does not depend on
                // the prefab picks.
                blurt.SetMaterial(materialList[i].Value);
                blurt.State = BlurtState.DomeIdle;
                blurts[i] = blurt;
            }
            return blurts;
        }

        private List<MaterialInfo> GenerateBlurtMaterialList(int count, int elements)
        {
            var blurtMaterialInfos = new List<MaterialInfo>();
            for (int i = 0; i < count; i++)
            {
                // Draws a material whose key is not blacklisted and is not among the last elements
                // keys already picked.
                var materialInfo =_materialsMap.GetRandomWhich(materialInfoLocal => {
                    return IsMaterialAllowed(materialInfoLocal) && !InLastElements(blurtMaterialInfos, materialInfoLocal, elements);
                });
                blurtMaterialInfos.Add(materialInfo);
            }
            return blurtMaterialInfos;
        }

        private static bool InLastElements(List<MaterialInfo> blurtMaterialInfos, MaterialInfo materialInfoLocal, int elements)
        {
            // When there are fewer than elements entries, the index goes negative only after every
            // existing entry has been compared. The indexer then throws and the result is false.
            // Example: with elements 3 and two entries, indexes 1 and 0 are compared, then -1
            // throws.
            try
            {
                for (int i = 1; i <= elements; i++)
                {
                    if (blurtMaterialInfos[blurtMaterialInfos.Count - i].Key == materialInfoLocal.Key)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public void Dispose()
        {
            // _prefabs is read directly, so Setup must have run first. Afterwards the field is
            // null.
            for (int i = _prefabs.Length - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(_prefabs[i]);
            }
            _prefabs = null;
        }
    }
}
