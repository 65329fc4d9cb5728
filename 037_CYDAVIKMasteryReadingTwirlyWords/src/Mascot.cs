/*
 * Runs the mascot that holds a round's target word and the row of ShelfAnchor slots the word is
 * spelled into. Init must come first: it caches the collider, animator and particles and creates
 * the clickable once, and later calls rely on them. SetupBuildWord or SetupIdentifyWord then
 * instantiates a layout-group prefab under the mascot, fills _anchors from its children and parks
 * the final word tile, hidden, in the word tile holder. The checks, RemoveAllTiles, CombineTiles
 * and SplitOutTiles all read _anchors. Reset destroys the tile and layout group and nulls
 * _anchors, so those methods throw until the next setup.
 */
using DG.Tweening;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
	internal class Mascot : MonoBehaviour
	{
        [Inject]
        private IClickableFactory _clickableFactory;
        [Inject]
        private IInjector _injector;
        /// <summary>
        /// Created once in Init and kept across Reset, which only removes the tap handler from it.
        /// </summary>
        private IClickableController _clickable;

        /// <summary>
        /// Prefabs indexed by TileLayoutGroup value, or by phoneme count minus one when Default is
        /// passed; one is instantiated fresh for each round.
        /// </summary>
        [SerializeField]
        GameObject[] _layoutGroups;
        GameObject _currentLayoutGroup;

        [SerializeField]
        GameObject _wordTileHolder;

        public event Action MascotTapEvent;

        ShelfAnchor[] _anchors;

        public bool IsWithinTappableBounds { get; set; }
        /// <summary>
        /// Set only by AllowClickMascot here, so it mirrors the last value passed to it.
        /// </summary>
        public bool CanTap { get; set; }

        public string Word { get; private set; }
        public BoxCollider Collider { get; private set; }
        public ITwirlyWordsTile FinalWordTile { get; private set; }

        private TwirlyWordsGameDataPayload.GameMode _gameplayMode;
        Camera _camera;

        string[] _phonemes;
        private List<ITwirlyWordsTile> _tiles = new List<ITwirlyWordsTile>();

        ParticleSystem _particles;
        Animator _animator;

        /// <summary>
        /// Can be called again for a new round. The particles and clickable are looked up or
        /// created only while still null, but the mode, camera, collider and animator are refreshed
        /// on every call.
        /// </summary>
        public void Init(TwirlyWordsGameDataPayload.GameMode gameplayMode, Camera camera)
        {
            _gameplayMode = gameplayMode;
            _camera = camera;

            Collider = GetComponent<BoxCollider>();

            _animator = GetComponentInChildren<Animator>();

            if(_particles == null)
            {
                _particles = _wordTileHolder.GetComponentInChildren<ParticleSystem>();
            }
            
            SetAnimatorGameplayMode();

            if(_clickable == null)
            {
                _clickable = _clickableFactory.CreateDefault(gameObject);
            }
        }

        /// <summary>
        /// The ITW bool and the idle trigger are set together. identify_word rounds get ITW_Idle
        /// with ITW true, and every other mode, photos included, gets Idle with ITW false.
        /// </summary>
        private void SetAnimatorGameplayMode()
        {
            if(_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                PlayAnimation(AnimationState.ITW_Idle);
                _animator.SetBool("ITW", true);
            }
            else
            {
                PlayAnimation(AnimationState.Idle);
                _animator.SetBool("ITW", false);
            }
        }

        /// <summary>
        /// Subscriptions are not counted. Two calls with true subscribe OnMascotTapped twice, so
        /// one tap raises MascotTapEvent twice, and one false call then removes only one of them.
        /// The collider is switched only in build_word; in other modes it keeps whatever the setup
        /// method left.
        /// </summary>
        public void AllowClickMascot(bool toAllow)
        {
            if (_clickable == null) return;

            if (toAllow)
            {
                _clickable.ButtonDown += OnMascotTapped;
            }
            else
            {
                _clickable.ButtonDown -= OnMascotTapped;
            }

            if(_gameplayMode == TwirlyWordsGameDataPayload.GameMode.build_word)
            {
                Collider.enabled = toAllow;
            }
            
            CanTap = toAllow;
        }
        
        /// <summary>
        /// Needs Init first because it uses Collider. The layout group is built only when all three
        /// ghost arrays are given, and each array must hold at least one entry per anchor in the
        /// chosen prefab. Anchors are made not droppable, and the group stays hidden until
        /// SplitOutTiles shows it.
        /// </summary>
        public void SetupIdentifyWord(ITwirlyWordsTile finalWordTile, TileLayoutGroup layoutGroup = TileLayoutGroup.Default,
            string[] ghostTilePhonemes = null, string[] ghostTileText = null, ITwirlyWordsTile[] ghostTilePrefabs = null)
        {
            Word = finalWordTile.SoundId;
            FinalWordTile = finalWordTile;
            FinalWordTile.SetParent(_wordTileHolder.transform.GetChild(0), Vector3.zero, true, true);
            _wordTileHolder.SetActive(false);

            Collider.enabled = true;

            if (ghostTilePhonemes != null && ghostTileText != null && ghostTilePrefabs != null)
            {
                // Default picks the prefab by phoneme count, so three phonemes use
                // _layoutGroups[2]. Any other value is the index itself, so MSS uses
                // _layoutGroups[3].
                if (layoutGroup == TileLayoutGroup.Default)
                {
                    _currentLayoutGroup = Instantiate(_layoutGroups[ghostTilePhonemes.Length - 1], transform);
                }
                else
                {
                    _currentLayoutGroup = Instantiate(_layoutGroups[(int)layoutGroup], transform);
                }

                _anchors = _currentLayoutGroup.GetComponentsInChildren<ShelfAnchor>();

                for (int i = 0; i < _anchors.Length; i++)
                {
                    // The anchors come from a fresh prefab instance, so each one is injected
                    // explicitly before its Init.
                    _injector.Inject(_anchors[i]);
                    _anchors[i].Init(ghostTilePhonemes[i], ghostTileText[i], ghostTilePrefabs[i]);
                    _anchors[i].CanDrop = false;
                }

                _currentLayoutGroup.SetActive(false);
            }
        }
        
        private void OnMascotTapped(object sender, ClickableEventArgs args)
        {
            if(MascotTapEvent != null)
            {
                MascotTapEvent();
            }
        }

        public void PlayMascotSelectAnim()
        {
            PlayAnimation(AnimationState.Celebrate);
        }

        /// <summary>
        /// Example: phonemes sh, i, p give MSS because the first is two letters, and c, a, sh give
        /// SSM. When both ends are long, MSS wins because it is checked first. Three single
        /// letters, or any count other than three or four, give Default, which the setup methods
        /// turn into a count-based index.
        /// </summary>
        public TileLayoutGroup GetLayoutGroup(List<string> phonemes)
        {
            if(phonemes.Count == 3)
            {
                if(phonemes[0].Length >= 2)
                {
                    return TileLayoutGroup.MSS;
                }
                else if(phonemes[2].Length >= 2)
                {
                    return TileLayoutGroup.SSM;
                }
            }
            else if(phonemes.Count == 4)
            {
                return TileLayoutGroup.SSSS;
            }

            return TileLayoutGroup.Default;
        }

        /// <summary>
        /// Picks the prefab the same way as SetupIdentifyWord, but each index is checked against
        /// the array length and for null first. If _currentLayoutGroup is still null afterwards,
        /// the method returns before touching the final tile or the anchors. The text and prefab
        /// arrays must cover every anchor. Anchors accept drops, the layout stays visible, and the
        /// mascot collider stays off until AllowClickMascot turns it on.
        /// </summary>
        public void SetupBuildWord(ITwirlyWordsTile finalWordTile, string[] phonemes, string[] ghostTileText, ITwirlyWordsTile[] ghostTilePrefabs, TileLayoutGroup layoutGroup = TileLayoutGroup.Default)
        {
            _phonemes = phonemes;
            FinalWordTile = finalWordTile;

            if (_layoutGroups != null && _layoutGroups.Length > 0 && gameObject != null)
            {
                if (layoutGroup == TileLayoutGroup.Default)
                {
                    if (_layoutGroups.Length > phonemes.Length - 1 && transform != null && _layoutGroups[phonemes.Length - 1] != null)
                    {
                        _currentLayoutGroup = Instantiate(_layoutGroups[phonemes.Length - 1], transform);
                    }
                }
                else if (_layoutGroups.Length > (int)layoutGroup && transform != null && _layoutGroups[(int)layoutGroup] != null)
                {
                    _currentLayoutGroup = Instantiate(_layoutGroups[(int)layoutGroup], transform);
                }

                if (_currentLayoutGroup != null)
                {
                    _anchors = _currentLayoutGroup.GetComponentsInChildren<ShelfAnchor>();
                }
            }

            if (_currentLayoutGroup == null)
            {
                return;
            }

            finalWordTile.SetParent(_wordTileHolder.transform.GetChild(0), Vector3.zero, true, true);
            
            finalWordTile.Shrink();
            _wordTileHolder.SetActive(false);

            Collider.enabled = false;

            // A lone ghost tile reading i is shown as I. This writes into the caller's array.
            if(ghostTileText.Length == 1 && ghostTileText[0] == "i")
            {
                ghostTileText[0] = "I";
            }

            for (int i = 0; i < _anchors.Length; i++)
            {
                _injector.Inject(_anchors[i]);
                _anchors[i].Init(phonemes[i], ghostTileText[i], ghostTilePrefabs[i]);
                _anchors[i].CanDrop = true;
            }
        }

        /// <summary>
        /// Returns the live array, which is null before setup and after Reset.
        /// </summary>
        public ShelfAnchor[] Anchors
        {
            get
            {
                return _anchors;
            }
        }

        /// <summary>
        /// Returns false when there are no anchors.
        /// </summary>
        public bool HasAtLeastOneTilePlaced()
        {
            for (int i = 0; i < _anchors.Length; i++)
            {
                if (_anchors[i].HasTile)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only if every anchor holds a tile whose text matches. An empty anchor array gives
        /// true. The loop stops at the first mismatch.
        /// </summary>
        public bool HasCorrectAnswer()
        {
            bool correct = true;

            for (int i = 0; i < _anchors.Length; i++)
            {
                if (!_anchors[i].HasCorrectAnswer())
                {
                    correct = false;
                    break;
                }
            }

            return correct;
        }

        /// <summary>
        /// Adds one promise per anchor, and empty anchors contribute an already resolved one,
        /// before PromiseUtilities.All joins them. Placed tiles animate back to their start.
        /// </summary>
        public IPromise RemoveAllTiles()
        {
            List<IPromise> tilePromiseList = new List<IPromise>();

            for (int i = 0; i < _anchors.Length; i++)
            {
                ShelfAnchor anchor = _anchors[i];
                if (anchor.HasTile)
                {
                    tilePromiseList.Add(anchor.RemoveTile(true));
                }
                else
                {
                    tilePromiseList.Add(Promise.Resolved());
                }
            }

            return PromiseUtilities.All(tilePromiseList);
        }

        /// <summary>
        /// The enum member's name is used as the trigger name, so AnimationState.CA sets trigger
        /// CA. The animator controller needs a trigger for each member that is used.
        /// </summary>
        public void PlayAnimation(AnimationState animation)
        {
            _animator.SetTrigger(animation.ToString());
        }

        /// <summary>
        /// The tile is read before RemoveTile because RemoveTile clears the anchor's reference.
        /// Removing it without animation leaves the tile where it is until it is destroyed.
        /// </summary>
        IPromise CleanupCombinedTiles()
        {
            for (int i = 0; i < _anchors.Length; i++)
            {
                if (_anchors[i].HasTile)
                {
                    ITwirlyWordsTile tile = _anchors[i].Tile;
                    _anchors[i].RemoveTile(false);
                    tile.Destroy();
                }
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// The reverse of SplitOutTiles: the placed tiles slide together, are removed, and the
        /// whole-word tile pops in with the celebration particles.
        /// </summary>
        public IPromise CombineTiles()
        {
            var slides = new List<IPromise>();
            for (int i = 0; i < _anchors.Length; i++)
            {
                if (_anchors[i].HasTile)
                {
                    slides.Add(_anchors[i].Tile.SlideToCenter());
                }
            }

            // Order matters: tiles are destroyed only after every slide finishes, and the final
            // word tile appears only after that.
            return PromiseUtilities.All(slides).Chain(CleanupCombinedTiles).Chain(() => ShowFinalWordTile(true));
        }

        /// <summary>
        /// tiles needs at least one entry per anchor, matched by index. The returned promise
        /// resolves when the last anchor's slide completes, and the other slides are not awaited.
        /// With more than four anchors the tiles are added but not moved, and the promise resolves
        /// at once.
        /// </summary>
        public IPromise SplitOutTiles(List<ITwirlyWordsTile> tiles)
        {
            IPromise tileCombinePromise = new Promise();

            _currentLayoutGroup.SetActive(true);

            for (int i = 0; i < _anchors.Length; i++)
            {
                _anchors[i].AddTile(tiles[i]);
            }

            FinalWordTile.Shrink();

            switch (_anchors.Length)
            {
                case 1:
                    // With one anchor, both positions passed are the anchor's own, and the
                    // layout-group centre is not used.
                    _anchors[0].Tile.Scale();
                    _anchors[0].Tile.SlideToTargetFromCenter(_anchors[0].transform.position, _anchors[0].transform.position).Then(tileCombinePromise.Resolve);
                    break;
                case 2:
                    _anchors[0].Tile.SlideToTargetFromCenter(_anchors[0].transform.position, _currentLayoutGroup.transform.position);
                    _anchors[1].Tile.SlideToTargetFromCenter(_anchors[1].transform.position, _currentLayoutGroup.transform.position).Then(tileCombinePromise.Resolve);
                    break;
                case 3:
                    _anchors[0].Tile.SlideToTargetFromCenter(_anchors[0].transform.position, _currentLayoutGroup.transform.position);
                    _anchors[1].Tile.SlideToTargetFromCenter(_anchors[1].transform.position, _currentLayoutGroup.transform.position);
                    // Only the middle tiles (index 1 of three, indices 1 and 2 of four) also get
                    // Scale.
                    _anchors[1].Tile.Scale();
                    _anchors[2].Tile.SlideToTargetFromCenter(_anchors[2].transform.position, _currentLayoutGroup.transform.position).Then(tileCombinePromise.Resolve);
                    break;
                case 4:
                    _anchors[0].Tile.SlideToTargetFromCenter(_anchors[0].transform.position, _currentLayoutGroup.transform.position);
                    _anchors[1].Tile.SlideToTargetFromCenter(_anchors[1].transform.position, _currentLayoutGroup.transform.position);
                    _anchors[1].Tile.Scale();
                    _anchors[2].Tile.SlideToTargetFromCenter(_anchors[2].transform.position, _currentLayoutGroup.transform.position);
                    _anchors[2].Tile.Scale();
                    _anchors[3].Tile.SlideToTargetFromCenter(_anchors[3].transform.position, _currentLayoutGroup.transform.position).Then(tileCombinePromise.Resolve);
                    break;
                default:
                    tileCombinePromise.Resolve();
                    break;
            }

            return tileCombinePromise;
        }

        /// <summary>
        /// Activating the holder shows the tile that setup parked there. The particles are cached
        /// from this holder by Init. Shrink and then Scale run in sequence before the returned
        /// promise resolves.
        /// </summary>
        public IPromise ShowFinalWordTile(bool withCelebration = false)
        {
            _wordTileHolder.SetActive(true);

            if (withCelebration)
            {
                _particles.Play();
            }

            return FinalWordTile.Shrink()
                .Then(FinalWordTile.Scale)
                .Then(Promise.Resolved);
        }

        /// <summary>
        /// These values are used as indices into _layoutGroups, so the serialized prefab array must
        /// follow this order. Default is the last value and is never used as an index.
        /// </summary>
        public enum TileLayoutGroup
        {
            S,
            SS,
            SSS,
            MSS,
            SSM,
            SSSS,
            Default
        }

        public enum AnimationState
        {
            Idle,
            ITW_Idle,
            Submit,
            CA,
            WA,
            Celebrate
        }

        /// <summary>
        /// Destroying the layout group removes the anchor objects. Anchor Reset destroys ghost
        /// tiles but not placed tiles. The clickable survives, so Init does not create it again.
        /// </summary>
        public void Reset()
        {
            if(FinalWordTile != null)
            {
                FinalWordTile.Destroy();
                FinalWordTile = null;
            }

            Destroy(_currentLayoutGroup);
            _currentLayoutGroup = null;

            if (_anchors != null)
            {
                for (int i = 0; i < _anchors.Length; i++)
                {
                    _anchors[i].Reset();
                }

                _anchors = null;
            }

            _tiles.Clear();

            if (_clickable != null)
            {
                _clickable.ButtonDown -= OnMascotTapped;
            }
        }
	}
}
