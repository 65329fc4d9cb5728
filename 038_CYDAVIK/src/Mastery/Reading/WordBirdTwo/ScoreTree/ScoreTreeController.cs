/*
 * Tracks the tiles earned on the score tree, placing each one at a drop location in the order it
 * arrived. Setup shows one nest basket per round. Completion compares the tile count with the
 * smaller of the round count and the nest count. Dispose destroys every collected tile.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree {
    internal class ScoreTreeController : Controller<IScoreTreeView>, IScoreTreeController {
        [Inject]
        private IWordBirdRoundManager _roundManager;

        private readonly List<ITileController> _scoreTreeTiles = new List<ITileController>();

        private int _maxNumRounds;

        /// <summary>
        /// Baskets at index numRounds and above are hidden; with 3 rounds and 5 baskets, baskets 0
        /// to 2 stay active.
        /// </summary>
        public void Setup(int numRounds) {
            List<UnityEngine.Transform> nestBaskets = View.NestBaskets;
            for (int i = 0; i < nestBaskets.Count; i++) {
                nestBaskets[i].gameObject.SetActive(i < numRounds);
            }

            _maxNumRounds = numRounds;
        }

        /// <summary>
        /// Adding a tile already present does not add it twice; it is moved back to its original
        /// slot.
        /// </summary>
        public void AddTileToScoreTree(ITileController tile) {
            if(!_scoreTreeTiles.Contains(tile)) {
                _scoreTreeTiles.Add(tile);
            }

            // The list index doubles as the drop slot: the third distinct tile gets index 2 and
            // goes to DropLocations[2].
            int tileIndex = _scoreTreeTiles.IndexOf(tile);
            
            tile.View.RootObject.transform.position = View.DropLocations[tileIndex].position;
        }

        public int GetMaxNumScoreTreeNests() {
            return View.NestBaskets.Count;
        }

        public int GetCurrNumScoreTreeTiles() {
            return _scoreTreeTiles.Count;
        }

        /// <summary>
        /// Indexes outside the collected tiles give null rather than throwing.
        /// </summary>
        public ITileController GetScoreTreeTile(int nestIndex) {
            if(nestIndex >= _scoreTreeTiles.Count || nestIndex < 0) {
                return null;
            }

            return _scoreTreeTiles[nestIndex];
        }

        /// <summary>
        /// With 5 rounds and 4 nests the tree is complete at 4 tiles; with 3 rounds it is complete
        /// at 3.
        /// </summary>
        public bool DidCompleteScoreTree() {
            int maxNumTiles = UnityEngine.Mathf.Min(_maxNumRounds, GetMaxNumScoreTreeNests());
            return GetCurrNumScoreTreeTiles() == maxNumTiles; 
        }

        public void Dispose() {
            // Clean up tiles
            foreach (ITileController tile in _scoreTreeTiles) {
                tile.Destroy();
            }

            _scoreTreeTiles.Clear();
        }
    }
}
