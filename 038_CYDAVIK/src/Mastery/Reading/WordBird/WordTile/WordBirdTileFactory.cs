/*
 * Builds Word Bird tile GameObjects from the prefabs in a TileSetupInfo, choosing the prefab
 * either by tile size or by the length of a phoneme's text. Setup must be called first, since
 * every Create reads the stored setup info. The generic overloads add a Tile component to the new
 * object, inject it and initialise it with the shared game data. They then give it a material and
 * attach an animated texture controller made for that same object.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using UnityEngine;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
    /// <summary>
    /// tile factory for Word Bird
    /// </summary>
    internal class WordBirdTileFactory : IWordBirdTileFactory
    {
        #region Injections

        [Inject]
        private IInjector _injector;

        [Inject]
        private IAnimatedTextureFactory _animatedTextureFactory;

        #endregion


        // the current scene - should have one reference to each tile type.
        private TileSetupInfo _tileSetupInfo;

        #region IWordBirdTileFactory Methods

        /// <summary>
        /// sets up everything it needs to create the appropriate data.
        /// </summary>
        public void Setup(TileSetupInfo tileSetupInfo)
        {
            _tileSetupInfo = tileSetupInfo;
        }

        #region Create

        /// <summary>
        /// The TileSize value is cast to int and used directly as the prefab index, so the Prefabs
        /// array order must follow the enum. The copy is parented to containerTransform when one is
        /// given and is activated before returning.
        /// </summary>
        public GameObject Create(Vector3 spawnPosition, TileSize tileSize, Transform containerTransform = null)
        {

            GameObject g = GameObject.Instantiate(_tileSetupInfo.Prefabs[(int)tileSize], spawnPosition, Quaternion.identity, containerTransform);

            g.SetActive(true);
            return g;

        }

        public TTile Create<TTile>(Vector3 spawnPosition, TileSize tileSize, Transform containerTransform = null, string material = "") where TTile : Shared.V1.Tiles.Tile
        {

            //find the prefab to spawn
            GameObject tileGo = Create(spawnPosition, tileSize, containerTransform);

            // The component is added at run time, so the prefab itself need not carry TTile.
            TTile tile = tileGo.AddComponent<TTile>();

            // Injection comes before Init, so the tile's injected members are already set while it
            // initialises.
            _injector.Inject(tile);

            tile.Init(
                _tileSetupInfo.SetupData,
                _tileSetupInfo.TileGameData,
                _tileSetupInfo.PhonemeToTextData,
                _tileSetupInfo.PhonemeBlendData,
                _tileSetupInfo.WordBlendData,
                _tileSetupInfo.WalkStyles
                );


            // Bonus tiles keep the material their prefab has; every other size gets one from
            // MaterialsMap.
            if (tileSize != TileSize.Bonus)
            {
                //set the color..
                Material mat = null;
                // Looks the material up by name; when nothing is found, the entry returned by
                // GetRandom is used instead.
                _tileSetupInfo.MaterialsMap.TryGetValue(material, out mat);

                if (mat == null)
                {
                    mat = _tileSetupInfo.MaterialsMap.GetRandom().Value;
                }

                tile.SetMaterial(mat);
            }


            // Created after Init and material setup, from the new GameObject and the animated
            // texture settings in SetupData.
            IAnimatedTextureController animatedTextureController = _animatedTextureFactory.Create(tileGo, _tileSetupInfo.SetupData.AnimatedTextureSetupData);

            tile.SetAnimatedTextureController(animatedTextureController);

            return tile;
        }


        public GameObject Create(Vector3 spawnPosition, string phoneme, Transform containerTransform = null)
        {

            //we'll use the TextData to figure out how big it should be first...

            int prefabIndex = _tileSetupInfo.PhonemeToTextData.GetTextFromPhoneme(phoneme).Length-1;

            // The prefab index is the text length minus one, so two characters use prefab 1.
            // Longer texts are clamped to the last prefab: five characters with three prefabs
            // gives index 2.
            if(prefabIndex >= _tileSetupInfo.Prefabs.Length)
            {
                prefabIndex = (_tileSetupInfo.Prefabs.Length - 1);
            }

            GameObject g = GameObject.Instantiate(_tileSetupInfo.Prefabs[prefabIndex], spawnPosition, Quaternion.identity, containerTransform);

            g.SetActive(true);
            return g;
        }



        public TTile Create<TTile>(Vector3 spawnPosition, string phoneme, Transform containerTransform = null, string material = "") where TTile : Shared.V1.Tiles.Tile
        {

            //find the prefab to spawn
            GameObject tileGo = Create(spawnPosition, phoneme, containerTransform);

            TTile tile = tileGo.AddComponent<TTile>();

            _injector.Inject(tile);

            tile.Init(
                _tileSetupInfo.SetupData,
                _tileSetupInfo.TileGameData,
                _tileSetupInfo.PhonemeToTextData,
                _tileSetupInfo.PhonemeBlendData,
                _tileSetupInfo.WordBlendData,
                _tileSetupInfo.WalkStyles
                );

            // This overload has no Bonus case, so a material from the map is applied every time,
            // by name or else from GetRandom.
            Material mat = null;
            _tileSetupInfo.MaterialsMap.TryGetValue(material, out mat);

            if (mat == null)
            {
                mat = _tileSetupInfo.MaterialsMap.GetRandom().Value;
            }

            tile.SetMaterial(mat);




            IAnimatedTextureController animatedTextureController = _animatedTextureFactory.Create(tileGo, _tileSetupInfo.SetupData.AnimatedTextureSetupData);

            tile.SetAnimatedTextureController(animatedTextureController);

            return tile;
        } 

        #endregion

        #endregion
    }
}
