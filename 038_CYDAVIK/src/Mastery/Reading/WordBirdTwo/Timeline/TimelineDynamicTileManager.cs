/*
 * Supplies timeline bindings for tiles identified by string keys, creating each tile the first
 * time its key is requested and caching it. Transform and animator lookups share one cache, so
 * both return parts of the same tile for a given key. ClearDynamicTiles destroys every cached tile
 * and empties the cache.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline
{
    internal class TimelineDynamicTileManager : ITimelineDynamicTileManager
    {
        #region MEMBERS

        /// <summary>
        /// Maps each key to its tile and is filled only by CreateDynamicTileForKey.
        /// </summary>
        private Dictionary<string, ITileController> _dynamicTiles = new Dictionary<string, ITileController>();

        [Inject] private ITileFactory _tileFactory;
        [Inject] private IWordBirdWorldController _worldController;

        #endregion

        #region INTERFACE METHODS

        public Transform GetTransformForTileKey(string key)
        {
            if (_dynamicTiles.ContainsKey(key))
            {
                return _dynamicTiles[key].View.RootObject.transform;
            }

            return CreateDynamicTileForKey(key).View.RootObject.transform;
        }

        public Animator GetAnimatorForTileKey(string key)
        {
            if (_dynamicTiles.ContainsKey(key))
            {
                return _dynamicTiles[key].View.TileAnimator;
            }

            return CreateDynamicTileForKey(key).View.TileAnimator;
        }

        public void ClearDynamicTiles()
        {
            // Each tile is destroyed inside the loop and the dictionary is cleared only
            // afterwards, because removing entries while enumerating Keys would throw.
            foreach (var key in _dynamicTiles.Keys)
            {
                _dynamicTiles[key].Destroy();
            }

            _dynamicTiles.Clear();
        }

        #endregion

        #region EXECUTION METHODS

        private ITileController CreateDynamicTileForKey(string key)
        {
            ITileModel model = new TileModel();
            // Creates a tile from a blank model at the world's word-tile spawn location; the empty
            // Setup values and blank label leave it showing no text.
            var controller = _tileFactory.Create(Vector3.zero, 0, model, _worldController.View.WordTileSpawnLocation, true, "blue");
            controller.Setup("", "", 0, false, "", null, null, null, null);
            controller.View.Text.text = "";
            // Add throws on a duplicate key, and both callers check ContainsKey first.
            _dynamicTiles.Add(key, controller);
            return controller;
        }

        #endregion
    }
}
