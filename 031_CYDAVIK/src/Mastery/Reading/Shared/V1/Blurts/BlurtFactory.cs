/*
 * Spawns blurt objects from one of two setups: a CharacterSetupInfo, which wins whenever it is
 * set, or a BlurtSetupInfo. The plain Create picks a random prefab, instantiates it at the
 * position under the optional parent and activates it. The generic Create then adds the requested
 * Blurt component, injects and initializes it from the active setup's data, attaches an animated
 * texture controller and assigns a material. Setup(BlurtSetupInfo) must run before any
 * RandomExhaust draw, because it fills the index list that the shuffle consumes.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class BlurtFactory : IBlurtFactory
    {
        [Inject] private IInjector          _injector;
        [Inject] private IAnimatedTextureFactory      _animatedTextureFactory;

        /// <summary>
        ///     Use this enum to easily specify which material generation method should be used
        /// </summary>
        public enum MaterialMethod
        {
            /// <summary>
            ///     This option will always pull a random material
            /// </summary>
            Random,

            /// <summary>
            ///     This option is more of a shuffle, it will use up all the available materials until all have
            ///     been used, then start over
            /// </summary>
            RandomExhaust
        }

        /// <summary>
        /// Holds the material indices not yet drawn in the current RandomExhaust cycle.
        /// </summary>
        private List<int> _usedMaterialList = new List<int>();

        private CharacterSetupInfo _characterSetupInfo;
        private BlurtSetupInfo _blurtSetupInfo;

        public void Setup(CharacterSetupInfo characterSetupInfo)
        {
            _characterSetupInfo = characterSetupInfo;
        }

        /// <summary>
        /// Also restarts the RandomExhaust cycle with every material index.
        /// </summary>
        public void Setup(BlurtSetupInfo blurtSetupInfo)
        {
            _blurtSetupInfo = blurtSetupInfo;

            // Initialize the unused list with the entire list of materials
            BuildUnusedList();
        }

        /// <summary>
        /// A null container leaves the new object without a parent.
        /// </summary>
        public GameObject Create(Vector3 spawnPosition, Transform containerTransform = null)
        {
            if (_characterSetupInfo != null)
            {
                GameObject blurt = GameObject.Instantiate(_characterSetupInfo.Prefabs.RandomElement(), spawnPosition, Quaternion.identity, containerTransform);
                blurt.SetActive(true);
                return blurt;
            }
            else
            {
                GameObject blurt = GameObject.Instantiate(_blurtSetupInfo.Prefabs.RandomElement(), spawnPosition, Quaternion.identity, containerTransform);
                blurt.SetActive(true);
                return blurt;
            }
        }

        public TBlurt Create<TBlurt>(Vector3 spawnPosition, Transform containerTransform = null, MaterialMethod matMethod = MaterialMethod.Random) where TBlurt : Blurt
        {
            var blurtObj = Create(spawnPosition,containerTransform);

            TBlurt blurt = blurtObj.AddComponent<TBlurt>();
             // Injection runs before Init so the component's injected fields are set by the time
             // it initializes.
             _injector.Inject(blurt);

            // The character branch always picks a random material from its own map and ignores
            // matMethod; it passes an empty string as game data.
            if (_characterSetupInfo != null)
            {
                var blurtSetupData = _characterSetupInfo.GetSetupData<BlurtSetupData>();
                blurt.Init(blurtSetupData,_characterSetupInfo.PhonemeToTextData,_characterSetupInfo.PhonemeBlendData, string.Empty);

                var animatedTexture = _animatedTextureFactory.Create(blurtObj, blurtSetupData.AnimatedTextureSetupData);
                blurt.SetAnimatedTextureController(animatedTexture);

                var mat = _characterSetupInfo.MaterialsMap.GetRandom();
                blurt.SetMaterial(mat.Value);
            }
            else
            {
                blurt.Init(_blurtSetupInfo.SetupData, _blurtSetupInfo.PhonemeToTextData, _blurtSetupInfo.PhonemeBlendData, _blurtSetupInfo.BlurtGameData);

                var animatedTexture = _animatedTextureFactory.Create(blurtObj, _blurtSetupInfo.SetupData.AnimatedTextureSetupData);
                blurt.SetAnimatedTextureController(animatedTexture);

                AssignBlurtMaterial(blurt, _blurtSetupInfo.MaterialsMap, matMethod);
            }

            return blurt;
        }

        private void AssignBlurtMaterial(Blurt blurt, MaterialDictionary materialMap, MaterialMethod matMethod = MaterialMethod.Random)
        {
            Material newMat;

            if (matMethod == MaterialMethod.Random)
            {
                newMat = materialMap.GetRandom().Value;
            }
            else if (matMethod == MaterialMethod.RandomExhaust)
            {
                newMat = GetRandomExhaustMaterial();
            }
            else
            {
                Debug.LogWarning("Specified material generation method not recognized, using \"random\".");

                newMat = materialMap.GetRandom().Value;
            }

            blurt.SetMaterial(newMat);
        }

        /// <summary>
        /// Draws an index uniformly from those left, removes it, and refills the list once it is
        /// empty, so every material appears once per cycle. With three materials the list starts as
        /// 0, 1, 2. Drawing position 1 returns material 1 and leaves 0, 2, and after the third draw
        /// the list is rebuilt to 0, 1, 2. With no materials the list is empty and indexing it
        /// throws.
        /// </summary>
        private Material GetRandomExhaustMaterial()
        {
            // The integer overload excludes the upper bound, so the position is a valid index into
            // a non-empty list.
            int randomListIndex = Random.Range(0, _usedMaterialList.Count);
            int materialsIndex = _usedMaterialList[randomListIndex];

            // Remove the material from the unused list
            _usedMaterialList.RemoveAt(randomListIndex);

            // If the unused list is empty, start over
            if (_usedMaterialList.Count < 1) BuildUnusedList();

            if (_characterSetupInfo != null)
            {
                return _characterSetupInfo.MaterialsMap.Entries[materialsIndex].Value;
            }
            else
            {
                return _blurtSetupInfo.MaterialsMap.Entries[materialsIndex].Value;
            }
        }

        /// <summary>
        /// Always sized from the BlurtSetupInfo map, so _blurtSetupInfo must be set before this
        /// runs.
        /// </summary>
        private void BuildUnusedList()
        {
            _usedMaterialList.Clear();
            var i = 0;

            while (i < _blurtSetupInfo.MaterialsMap.Entries.Length)
            {
                _usedMaterialList.Add(i++);
            }
        }
    }
}
