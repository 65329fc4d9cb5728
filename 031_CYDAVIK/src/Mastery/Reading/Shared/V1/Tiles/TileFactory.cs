/*
 * Spawns tile GameObjects from prefab arrays indexed by size, then attaches tile behaviour to
 * them. Once CharacterSetupInfo is set, it takes precedence over TileSetupInfo in the size-based
 * Create and in SetupTile. Phoneme-based sizing and the controller-returning Create always read
 * TileSetupInfo. The generic Create overloads add a Tile component, inject it, initialize it and
 * give it a material and an animated-texture controller. The controller overload does the same
 * work through an MVC controller rooted on the new object.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.GameData;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    /// <summary>
    /// A factory to generate UnityMvc Tile Controllers.
    /// </summary>
    public class TileFactory : ITileFactory
    {
        #region Dependencies

        [Inject]
        private IInjector _injector;
        [Inject]
        private IAnimatedTextureFactory _animatedTextureFactory;
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;
        #endregion

        private CharacterSetupInfo _characterSetupInfo;
        private TileSetupInfo _tileSetupInfo;

        public void Setup(CharacterSetupInfo characterSetupInfo)
        {
            _characterSetupInfo = characterSetupInfo;
        }

        public void Setup(TileSetupInfo tileSetupInfo)
        {
            _tileSetupInfo = tileSetupInfo;
        }

        /// <summary>
        /// The Tile.Size value cast to int indexes the prefab array; the instance is activated
        /// after spawning.
        /// </summary>
        public GameObject Create(Vector3 spawnPosition, Tile.Size tileSize, Transform containerTransform = null)
        {
            if (_characterSetupInfo != null)
            {
                var spawnedGO = Object.Instantiate(_characterSetupInfo.Prefabs[(int)tileSize], spawnPosition, Quaternion.identity, containerTransform);
                spawnedGO.SetActive(true);
                return spawnedGO;
            }
            else
            {
                var spawnedGO = Object.Instantiate(_tileSetupInfo.Prefabs[(int)tileSize], spawnPosition, Quaternion.identity, containerTransform);
                spawnedGO.SetActive(true);
                return spawnedGO;
            }
        }
        
        public GameObject Create(Vector3 spawnPosition, string phoneme, Transform containerTransform = null)
        {
            // The size index is the phoneme text's length minus one, so "sh" maps to 1. Text
            // longer than the prefab count uses the last, largest prefab.
            var textLength = _tileSetupInfo.PhonemeToTextData.GetTextFromPhoneme(phoneme).Length - 1;
            if (textLength >= _tileSetupInfo.Prefabs.Length)
            {
                textLength = _tileSetupInfo.Prefabs.Length - 1;
            }
            var tileSize =  (Tile.Size)textLength;    
            return Create(spawnPosition, tileSize, containerTransform);
        }

        public TTile Create<TTile>(Vector3 spawnPosition, Tile.Size tileSize, Transform containerTransform = null, string material = "") where TTile : Tile
        {
            var tileGO = Create(spawnPosition, tileSize, containerTransform);
            return SetupTile<TTile>(tileGO, material);
        }

        /// <summary>
        /// Sizes the tile from the phoneme's text, then attaches and initializes the TTile
        /// component as above.
        /// </summary>
        public TTile Create<TTile>(Vector3 spawnPosition, string phoneme, Transform containerTransform = null, string material = "") where TTile : Tile
        {
            var tileGO = Create(spawnPosition, phoneme, containerTransform);
            return SetupTile<TTile>(tileGO, material);
        }

        public ITileController Create(Vector3 spawnPosition, int tileSize, ITileModel model, Transform containerTransform = null, bool assignMaterial = true, string material = "")
        {
            // tileSize is a raw index into TileSetupInfo's prefabs; CharacterSetupInfo is never
            // used on this path.
            var tileGO = Object.Instantiate(_tileSetupInfo.Prefabs[tileSize], spawnPosition, Quaternion.identity, containerTransform);
            tileGO.SetActive(true);
            // Resetting local position puts the tile at the container's origin, or the world
            // origin with no container, whatever spawnPosition was.
            tileGO.transform.localPosition = Vector3.zero;
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(tileGO).WithModel(model);
            var controller = _mvcFactory.Create<ITileController, ITileModel, ITileView>(request);
            // The controller receives the size index along with all shared tile data from
            // TileSetupInfo.
            controller.Init(tileSize, _tileSetupInfo.SetupData, _tileSetupInfo.TileGameData, _tileSetupInfo.PhonemeToTextData, _tileSetupInfo.PhonemeBlendData, _tileSetupInfo.WordBlendData, _tileSetupInfo.WalkStyles);

            if (assignMaterial)
            {
                // Uses the named material when the map has it; an unknown or empty name gets a
                // random entry from the map.
                Material mat = null;
                _tileSetupInfo.MaterialsMap.TryGetValue(material, out mat);
                if (mat == null)
                {
                    mat = _tileSetupInfo.MaterialsMap.GetRandom().Value;
                }
                controller.SetMaterial(mat);
            }

            // The animated-texture controller is built on the tile object itself and then handed
            // to the tile controller.
            var animTexController = _animatedTextureFactory.Create(tileGO, _tileSetupInfo.SetupData.AnimatedTextureSetupData);
            controller.SetAnimatedTextureController(animTexController);
            return controller;
        }

        /// <summary>
        /// Both branches add the component, inject it, call Init, pick a material and attach an
        /// animated texture. The character branch takes TileSetupData from GetSetupData and passes
        /// string.Empty where the tile branch passes TileGameData.
        /// </summary>
        private TTile SetupTile<TTile>(GameObject tileGO, string material = "") where TTile : Tile
        {
            TTile tile;

            if (_characterSetupInfo != null)
            {
                tile = tileGO.AddComponent<TTile>();
                // Injection happens before Init, so the component's dependencies are set when Init
                // runs.
                _injector.Inject(tile);
                var setupData = _characterSetupInfo.GetSetupData<TileSetupData>();
                tile.Init(setupData, string.Empty, _characterSetupInfo.PhonemeToTextData, _characterSetupInfo.PhonemeBlendData, _characterSetupInfo.WordBlendData, _characterSetupInfo.WalkStyles);
                
                Material mat = null;
                _characterSetupInfo.MaterialsMap.TryGetValue(material, out mat);
                if (mat == null)
                {
                    mat = _characterSetupInfo.MaterialsMap.GetRandom().Value;
                }
                tile.SetMaterial(mat);

                // Uses the AnimatedTextureSetupData from the same TileSetupData that was passed to
                // Init.
                var animTexController = _animatedTextureFactory.Create(tileGO, setupData.AnimatedTextureSetupData);
                tile.SetAnimatedTextureController(animTexController);
            }
            else
            {
                tile = tileGO.AddComponent<TTile>();
                _injector.Inject(tile);
                tile.Init(_tileSetupInfo.SetupData, _tileSetupInfo.TileGameData, _tileSetupInfo.PhonemeToTextData, _tileSetupInfo.PhonemeBlendData, _tileSetupInfo.WordBlendData, _tileSetupInfo.WalkStyles);

                Material mat = null;
                _tileSetupInfo.MaterialsMap.TryGetValue(material, out mat);
                if (mat == null)
                {
                    mat = _tileSetupInfo.MaterialsMap.GetRandom().Value;
                }
                tile.SetMaterial(mat);

                var animTexController = _animatedTextureFactory.Create(tileGO, _tileSetupInfo.SetupData.AnimatedTextureSetupData);
                tile.SetAnimatedTextureController(animTexController);
            }

            return tile;
        }
    }
}
