/*
 * Drives the score tree on screen. It finds numbered tile and nest locators under its root and
 * hands out tile slots one at a time as cards are earned. It also hides nests beyond the count in
 * use and plays staggered animations on the word tiles registered as sitting in nests. OnReady
 * must run first, because it reads the model's ViewData, finds the animator and fills the locator
 * arrays that the other methods index into. The card counter, the nests-in-use count and the nest
 * tile list are the state these methods share.
 */
using UnityEngine.UI;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using DG.Tweening;
using CYDAVIK.Mastery.Reading.WordBird.WordTile;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.WordBird.PlayerData;

namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{
    /// <summary>
    /// Names and path formats the view needs from the scene hierarchy and the animator, supplied
    /// through the model.
    /// </summary>
    internal class ScoreTreeViewData
    {
        public string AnimatorPath { get; private set; }
        public string ResetTrigger { get; private set; }
        public string TileLocatorPathFormat { get; private set; }
        public string NestLocatorPathFormat { get; private set; }


        public ScoreTreeViewData(string animatorPath,
            string resetTrigger,
            string tileLocatorPathFormat,
            string nestLocatorPathFormat)
        {
            AnimatorPath = animatorPath;
            ResetTrigger = resetTrigger;

            TileLocatorPathFormat = tileLocatorPathFormat;
            NestLocatorPathFormat = nestLocatorPathFormat;
        }
    }

    internal class ScoreTreeView : View<IScoreTreeModel>, IScoreTreeView
    {

        #region injected members

        [Inject]
        private IGameCoroutineService GameCoroutineService { get; set; }

        [Inject]
        protected IPlayerDataService PlayerDataService { get; private set; }


        Animator _animator;

        [InjectReference]
        private Transform _transform;

        #endregion
        ScoreTreeViewData _viewData;

        public Transform GetTransform
        {
            get
            {
                return _transform;
            }
        }

        public GameObject SubmitButtonGo { get; private set; }
        public GameObject PendulumGameObject { get; private set; }


        public int GetNumberOfCards()
        {
            return _totalCards;
        }


        /// <summary>
        /// Parallel arrays of equal length: index i holds tile slot i and nest i, both filled in
        /// LocateTileTransforms.
        /// </summary>
        Transform[] _tileTransforms;
        Transform[] _nestTransforms;
        /// <summary>
        /// Tiles registered through AddTileReferenceToList; the idle, giggle, celebrate and
        /// disappointed animations act on these.
        /// </summary>
        List<WordBirdTile> _nestTiles;

        /// <summary>
        /// Set by DisableUnusedNests; until then it is 0, which makes WordsEarnedAtMax true for any
        /// card count.
        /// </summary>
        int _nestsInUse;

        int _transformsFound;
        public int TransformsFound
        {
            get
            {
                return _transformsFound;
            }
            private set
            {
                _transformsFound = value;
            }
        }

        public void AddTileReferenceToList(WordBirdTile tileToAdd)
        {
            _nestTiles.Add(tileToAdd);
        }

        public void UpdateScoreTreeTexture(int num)
        {
            _transform.GetComponent<ScoreTreeTextureSwap>().UpdateScoreTreeTexture(num);
        }

        /// <summary>
        /// Number of slots handed out by AddNewCard, which is also the index of the next free slot;
        /// RemoveAllCards sets it back to 0.
        /// </summary>
        int _totalCards;

        public bool WordsEarnedAtMax()
        {
            return _totalCards >= _nestsInUse;
        }

        public override void OnReady()
        {
            base.OnReady();

            _viewData = Model.ViewData;

            // The animator is found by path under the root, so Reset and SetTrigger only work
            // after OnReady.
            _animator = _transform.GetChildGameObject(_viewData.AnimatorPath).GetComponent<Animator>();

            LocateTileTransforms();
        }

        public void Reset()
        {
            _animator.SetTrigger(_viewData.ResetTrigger);
        }

        public void SetTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        /// <summary>
        /// Counts consecutive tile locators, then sizes both arrays to that count and fills them.
        /// Each lookup formats the path with index/10 and index+1, so index 12 gives the arguments
        /// 1 and 13. Counting stops at the first missing tile locator, so a gap in numbering hides
        /// every later slot. A nest locator is expected for each tile index found.
        /// </summary>
        public void LocateTileTransforms()
        {

            _transformsFound = 0;

            while(true)
            {
                var locator = _transform.GetChildGameObject(string.Format(_viewData.TileLocatorPathFormat, (_transformsFound / 10), (_transformsFound + 1)), false);

                if (locator != null)
                {
                    _transformsFound++;
                }
                else
                {
                    break;
                }
            }

            _tileTransforms = new Transform[_transformsFound];
            _nestTransforms = new Transform[_transformsFound];

            _nestTiles = new List<WordBirdTile>();

            for (int i = 0; i < _tileTransforms.Length; i++)
            {
                _tileTransforms[i] = _transform.GetChildGameObject(string.Format(_viewData.TileLocatorPathFormat, (i / 10), (i + 1)), false).transform;
                _nestTransforms[i] = _transform.GetChildGameObject(string.Format(_viewData.NestLocatorPathFormat, (i / 10), (i+1)), false).transform;
            }
        }

        /// <summary>
        /// Increments the counter before indexing. With 3 slots and 2 cards, the counter becomes 3
        /// and slot 2 is returned. Once every slot is used, it logs and returns null.
        /// </summary>
        public Transform AddNewCard(string word, string materialName)
        {
            if (_totalCards < _tileTransforms.Length)
            {
                _totalCards++;

                return _tileTransforms[_totalCards-1];
            } else {

                Debug.Log("ScoreTree Already full!");

                return null;
            }
        }

        public void RemoveAllCards()
        {
            _totalCards = 0;
        }


        /// <summary>
        /// Records the count for WordsEarnedAtMax and deactivates each nest from index nestsToUse
        /// onward; earlier nests keep their current active state. With 5 nests and nestsToUse 4,
        /// only nest 4 is hidden.
        /// </summary>
        public void DisableUnusedNests(int nestsToUse)
        {
            _nestsInUse = nestsToUse;

            for(int i = 0; i < _nestTransforms.Length; i++)
            {
                if(i >= nestsToUse)
                {
                    _nestTransforms[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns the tile slot at the current counter, which is the slot the next AddNewCard call
        /// will hand out.
        /// </summary>
        public Transform GetCurrentNestTransform()
        {
            return(_tileTransforms[_totalCards]);
        }

        public void MakeAllNestTilesGiggle()
        {
            GameCoroutineService.Run(MakeAllNestTilesGiggleCoroutine());
        }
        /// <summary>
        /// After shuffling, the tiles are numbered from 1 and each gets the matching idle trigger,
        /// so which tile plays which idle variant follows the shuffled order. A null or empty list
        /// does nothing.
        /// </summary>
        public void MakeAllNestTilesIdle()
        {
            if(_nestTiles != null && _nestTiles.Count >= 1)
            {
                _nestTiles.Shuffle();
                
                int _tileNum = 1;
                foreach(WordBirdTile _tile in _nestTiles)
                {
                    _tile.SetTrigger(GetIdleTreeTrigger(_tileNum));
                    _tileNum++;
                }
            }
        }

        /// <summary>
        /// One-based: 1 to 6 map to TreeIdle1 to TreeIdle6, while 0, negatives and anything above 6
        /// fall back to TreeIdle6, so a seventh tile shares the sixth animation.
        /// </summary>
        TileTrigger GetIdleTreeTrigger(int fromInt)
        {
            switch (fromInt)
            {
                case 1:
                    return TileTrigger.TreeIdle1;
                case 2:
                    return TileTrigger.TreeIdle2;
                case 3:
                    return TileTrigger.TreeIdle3;
                case 4:
                    return TileTrigger.TreeIdle4;
                case 5:
                    return TileTrigger.TreeIdle5;
                case 6:
                    return TileTrigger.TreeIdle6;
                default:
                    return TileTrigger.TreeIdle6;
            }
        }

        public void MakeAllNestTilesCelebrate()
        {
            GameCoroutineService.Run(MakeAllNestTilesCelebrateCoroutine());
        }
        public void MakeAllNestTilesDisappointed()
        {
            GameCoroutineService.Run(MakeAllNestTilesDisappointedCoroutine());
        }

        #region Coroutines

        /// <summary>
        /// Shuffles, then sets the Celebrate bool on one tile every 0.15 seconds; with 5 tiles, the
        /// last starts 0.6 seconds after the first.
        /// </summary>
        public IEnumerator<float> MakeAllNestTilesGiggleCoroutine()
        {
            
            _nestTiles.Shuffle();
            
            foreach (WordBirdTile _tile in _nestTiles)
            {
                _tile.SetBool(TileBool.Celebrate, true);

                yield return GameCoroutineService.WaitForSeconds(0.15f);
            }
        }
        /// <summary>
        /// Same stagger as the giggle routine, setting the Celebrate bool on each tile in shuffled
        /// order.
        /// </summary>
        public IEnumerator<float> MakeAllNestTilesCelebrateCoroutine()
        {
            _nestTiles.Shuffle();
            
            foreach (WordBirdTile _tile in _nestTiles)
            {
                _tile.SetBool(TileBool.Celebrate, true);
                

                yield return GameCoroutineService.WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Fires the Disappointed trigger rather than setting a bool, one tile every 0.15 seconds
        /// in shuffled order.
        /// </summary>
        public IEnumerator<float> MakeAllNestTilesDisappointedCoroutine()
        {
            
            _nestTiles.Shuffle();
            
            foreach (WordBirdTile _tile in _nestTiles)
            {
                _tile.SetTrigger(TileTrigger.Disappointed);

                yield return GameCoroutineService.WaitForSeconds(0.15f);
            }
        }



        #endregion

    }
}
