/*
 * Turns the string keys a timeline asks for into live scene objects: animators, transforms, audio
 * sources and game objects held by the injected world, bird, score tree, swing, tray and round
 * controllers. SetTimelineKey parses a stage name into _timelineEnumState, and GetObject then
 * switches on the lookup key. Fixed keys map straight to one member of a controller's view. The
 * TileNTransform and TileNAnimator keys switch a second time on the stored stage to choose where
 * the tile comes from: the dynamic tile manager, the current round's draggable tiles, the score
 * tree tiles or the tray tiles. So the stage must be set before the tile keys of a timeline are
 * resolved, and any key or stage with no branch yields null.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Chickadee;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree;
using CYDAVIK.Mastery.Timeline;
using UnityEngine;
using static CYDAVIK.Mastery.Reading.WordBirdTwo.GameData.WordBirdConstants;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline
{
    /// <summary>
    /// Keeps one piece of mutable state, the current stage, which every later GetObject call for a
    /// tile key reads. One instance therefore answers for one stage at a time, and setting a new
    /// stage changes what the same tile key returns.
    /// </summary>
    internal class WordBirdTimelineDecoder : ITimelineSetupDecoder
    {

        #region Injects

        /// <summary>
        /// None of the injected fields below is assigned in this class, and GetObject dereferences
        /// them and their View members without null checks, so injection must be complete before
        /// the first lookup.
        /// </summary>
        [Inject]
        private IWordBirdWorldController _worldController;
        [Inject]
        private IBirdHouseController _birdHouseController;
        [Inject]
        private ICuckooController _cuckooController;
        [Inject]
        private IChickadeeController _chickadeeController;
        [Inject]
        private ITimelineDynamicTileManager _dynamicTileManager;
        [Inject]
        private IWordBirdRoundManager _roundManager;
        [Inject]
        private IElkoninBoxController _elkoninBoxController;
        [Inject]
        private IScoreTreeController _scoreTreeController;
        [Inject]
        private IScoreTreeSwingController _swingController;
        [Inject]
        private IWordBirdAudioManager _audioManager;

        #endregion Injects

        #region Private Properties

        /// <summary>
        /// Holds the stage last passed to SetTimelineKey and is written nowhere else. Until that
        /// call it holds the enum's default value, so tile lookups made before it take whichever
        /// branch matches that default, or none.
        /// </summary>
        private TimelineKeys _timelineEnumState;

        #endregion Private Properties

        /// <summary>
        /// Composite format whose only placeholder takes the tile number, giving keys such as "Tile
        /// 1" for the dynamic tile manager.
        /// </summary>
        private const string _dynamicTileKey = "Tile {0}";
        /// <summary>
        /// Builds the dynamic tile manager's key from a one-based number, so 3 gives "Tile 3". Only
        /// 1 to 3 are passed below: the intro uses them for Tile1 to Tile3, and the perfect outros
        /// reuse them for Tile7 to Tile9, so both stages reach the same dynamic tile keys.
        /// </summary>
        private string GetDynamicTileKeyForIndex(int index)
        {
            return string.Format(_dynamicTileKey, index);
        }

        /// <summary>
        /// Resolves one timeline lookup key to a UnityEngine.Object. Most keys read a member
        /// straight from a controller's View, while tile keys also depend on _timelineEnumState.
        /// Unknown keys, tile keys in stages with no branch, and tiles found to be null all drop
        /// out of the switch to the final return of null, so callers must treat null as not found.
        /// Keys that index a list or array assume that element exists, and an index past the end
        /// throws rather than returning null.
        /// </summary>
        public Object GetObject(TimelineLookupReference lookupReference)
        {
            // String switch cases compare ordinally and case-sensitively, so keys must match
            // exactly. The boss tile locators are spelled "BirdHouse_", while the chick and
            // isolation tray locators are spelled "Birdhouse_".
            switch (lookupReference.Key)
            {

                //MUSIC
                case "BackgroundMusicAudioSource":
                    // Asks the audio manager for the background music source. Like every non-tile
                    // key, this lookup does not depend on the timeline stage.
                    return _audioManager.GetAudioSource(SoundEffects.BackgroundMusic, "");

                //Camera
                case "CameraAnimator":
                    // Returns the world view's main camera animator. ScoreCameraAnimator further
                    // down comes from the same world view.
                    return _worldController.View.WorldCameraAnimator;


                #region Chickadee

                // Returns the Transform component of the chickadee game object, not the game
                // object itself.
                case "ChickadeeTransform":
                    return _chickadeeController.View.ChickadeeGameObject.transform;

                case "ChickadeeAnimator":
                    return _chickadeeController.View.ChickadeeAnimator;


                #endregion Chickadee

                #region CuckooBird

                case "CuckooTransform":
                    // Cuckoo keys read from the cuckoo view, and this one converts RootObject to
                    // its Transform.
                    return _cuckooController.View.RootObject.transform;

                case "CuckooAnimator":
                    return _cuckooController.View.CuckooAnimator;

                // Returns TalonsTileAttach as it is stored on the cuckoo view, with no .transform
                // access, unlike CuckooTransform above.
                case "Cuckoo_TileMountPoint":
                    return _cuckooController.View.TalonsTileAttach;

                #endregion CuckooBird

                #region BirdHouse

                // Bird house keys read from the bird house view, and the chick locator returns
                // ChickadeeSpawnLocation as stored.
                case "BirdHouseAnimator":
                    return _birdHouseController.View.BirdHouseAnimator;

                case "Birdhouse_Locator_Chick_Transform":
                    return _birdHouseController.View.ChickadeeSpawnLocation;
                #endregion BirdHouse


                #region Main Tile
                // Bonus tile keys ignore the stage and always ask the current round for its score
                // tree tile. They make the same call that TileN keys make in the matching
                // ScoreTreeDropPos stage; for example, Tile2Transform in ScoreTreeDropPos2 calls
                // the same method.
                case "BonusTileTransform":

                    return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();


                case "BonusTileAnimator":

                    return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();
                #endregion Main Tile


                // Tiles

                case "Tile1Transform": //Word 0 in WordIndex

                    // TileN keys are one-based, so Tile1 is word index 0 in the draggable and
                    // score tree lists. The stored stage picks the source: the dynamic tile "Tile
                    // 1" in Intro, the first draggable tile in either round intro, score tree tile
                    // 0 in the score tree base and game outro stages, and the round's score tree
                    // tile in ScoreTreeDropPos1 or RoundOutroPresentedToScreen. Every other stage
                    // falls to default and ends with null.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.Intro:
                            return _dynamicTileManager.GetTransformForTileKey(GetDynamicTileKeyForIndex(1));

                        case TimelineKeys.RoundIntroBossTilesEnter:
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            // Indexes the draggable tile list without a count check, so these
                            // stages require at least one draggable tile. An empty list throws
                            // instead of returning null.
                            return _roundManager.GetCurrentRound().GetDraggableTiles[0].View.RootObject.transform;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            // The score tree can lack a tile at this slot, so the result of
                            // GetScoreTreeTile is checked for null before its view is read.
                            var scoreTile = _scoreTreeController.GetScoreTreeTile(0);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.RootObject.transform;
                            }

                            // This break leaves only the inner switch. The outer case's break then
                            // leaves GetObject's switch, so a missing score tile returns null at
                            // the end.
                            break;

                        case TimelineKeys.ScoreTreeDropPos1:
                        case TimelineKeys.RoundOutroPresentedToScreen:
                            // These two stages use the round's own score tree tile rather than
                            // slot 0 of the score tree controller.
                            return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();

                        default:
                            break;
                    }

                    break;


                case "Tile1Animator":
                    // Mirrors Tile1Transform stage for stage but returns each tile's animator
                    // instead of its transform. The two cases must be kept in step so that a
                    // timeline binds the transform and animator of the same tile.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.Intro:
                            return _dynamicTileManager.GetAnimatorForTileKey(GetDynamicTileKeyForIndex(1));

                        case TimelineKeys.RoundIntroBossTilesEnter:
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            return _roundManager.GetCurrentRound().GetDraggableTiles[0].View.TileAnimator;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(0);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos1:
                        case TimelineKeys.RoundOutroPresentedToScreen:
                            return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();


                        default:
                            break;
                    }

                    break;


                case "Tile2Transform": //Word 1 in WordIndex
                   
                    // Tile2 covers word index 1 with the same stages as Tile1, except for the
                    // score tree branch. Only ScoreTreeDropPos2 returns the round's score tree
                    // tile, and RoundOutroPresentedToScreen is handled by Tile1 alone, so Tile2
                    // yields null there.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.Intro:
                            return _dynamicTileManager.GetTransformForTileKey(GetDynamicTileKeyForIndex(2));

                        case TimelineKeys.RoundIntroBossTilesEnter:
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            // Requires at least two draggable tiles in both round intro stages.
                            return _roundManager.GetCurrentRound().GetDraggableTiles[1].View.RootObject.transform;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(1);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos2:
                            return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();


                        default:
                            break;
                    }

                    break;
                case "Tile2Animator":

                    // Animator counterpart of Tile2Transform, with the same stage branches and
                    // indices.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.Intro:
                            return _dynamicTileManager.GetAnimatorForTileKey(GetDynamicTileKeyForIndex(2));

                        case TimelineKeys.RoundIntroBossTilesEnter:
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            return _roundManager.GetCurrentRound().GetDraggableTiles[1].View.TileAnimator;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(1);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos2:
                            return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();


                        default:
                            break;
                    }

                    break;


                case "Tile3Transform": //Word 2 in WordIndex

                    // Tile3 covers word index 2, and its score tree branch answers only in
                    // ScoreTreeDropPos3. The boss tile intro stage still reaches this tile, so
                    // binding it there needs three draggable tiles.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.Intro:
                            return _dynamicTileManager.GetTransformForTileKey(GetDynamicTileKeyForIndex(3));

                        case TimelineKeys.RoundIntroBossTilesEnter:
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            return _roundManager.GetCurrentRound().GetDraggableTiles[2].View.RootObject.transform;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(2);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos3:
                            return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();

                        default:
                            break;
                    }

                    break;
                case "Tile3Animator":

                    // Animator counterpart of Tile3Transform, with the same stage branches and
                    // indices.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.Intro:
                            return _dynamicTileManager.GetAnimatorForTileKey(GetDynamicTileKeyForIndex(3));

                        case TimelineKeys.RoundIntroBossTilesEnter:
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            return _roundManager.GetCurrentRound().GetDraggableTiles[2].View.TileAnimator;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(2);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos3:
                            return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();

                        default:
                            break;
                    }
                    break;


                case "Tile4Transform": //Word 3 in WordIndex

                    // Tile4 covers word index 3 but has no Intro and no boss tile branch, so it
                    // returns null in RoundIntroBossTilesEnter. Only RoundIntroFrontTilesEnter
                    // reaches draggable tile 3, which must then exist, and ScoreTreeDropPos4
                    // returns the round's score tree tile.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            return _roundManager.GetCurrentRound().GetDraggableTiles[3].View.RootObject.transform;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(3);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos4:
                            return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();

                        default:
                            break;
                    }

                    break;
                case "Tile4Animator":

                    // Animator counterpart of Tile4Transform, with the same stage branches and
                    // indices.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroFrontTilesEnter:
                            return _roundManager.GetCurrentRound().GetDraggableTiles[3].View.TileAnimator;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(3);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos4:
                            return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();

                        default:
                            break;
                    }
                    break;

                case "Tile5Transform": //Word 4 in WordIndex

                    // Tile5 covers word index 4. ScoreTreeDropPos6 and GameOutro_Perfect are
                    // listed only to break, which gives null, the same result the default branch
                    // would give.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.ScoreTreeDropPos6:
                        case TimelineKeys.GameOutro_Perfect:
                            break;

                        case TimelineKeys.RoundIntroFrontTilesEnter:

                            var tilesList = _roundManager.GetCurrentRound().GetDraggableTiles;

                            // Unlike the first four tiles, the fifth draggable tile is optional:
                            // with four or fewer tiles the count check skips it and the lookup
                            // returns null instead of throwing. For example, a round with four
                            // draggable tiles has indices 0 to 3 and Count 4, and 4 > 4 fails.
                            if (tilesList.Count > 4)
                            {
                                var tile = tilesList[4];
                                // An entry that is present but null also yields null.
                                if (tile != null)
                                {
                                    return tile.View.RootObject.transform;
                                }
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(4);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.RootObject.transform;
                            }

                            break;

                        // ScoreTreeDropPos5 returns the round's score tree tile, and in the other
                        // drop stages this key yields null.
                        case TimelineKeys.ScoreTreeDropPos5:
                            return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();


                        default:
                            break;
                    }

                    break;
                case "Tile5Animator":

                    // Animator counterpart of Tile5Transform, with the same count and null checks
                    // on the fifth draggable tile.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.ScoreTreeDropPos6:
                        case TimelineKeys.GameOutro_Perfect:
                            break;

                        case TimelineKeys.RoundIntroFrontTilesEnter:

                            var tilesList = _roundManager.GetCurrentRound().GetDraggableTiles;

                            if (tilesList.Count > 4)
                            {
                                var tile = tilesList[4];
                                if (tile != null)
                                {
                                    return tile.View.TileAnimator;
                                }
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(4);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos5:
                            return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();

                        default:
                            break;
                    }

                    break;


                case "Tile6Transform": //Word 5 in WordIndex

                    // Tile6 covers word index 5 in the score tree stages, but in
                    // RoundIntroIsolationTilesEnter it means the first tile in the tray, index 0.
                    // The isolation tiles then continue with Tile7 to Tile9 at tray indices 1 to
                    // 3. GameOutro_Perfect returns null explicitly.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.GameOutro_Perfect:
                            break;

                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            // The tray list is indexed without a count check, so this stage
                            // requires at least one tray tile, and the null check only covers a
                            // null element. GetAllTilesInTray is called again on every lookup.
                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[0];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(5);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.RootObject.transform;
                            }

                            break;

                        // Completes the pattern in which the ScoreTreeDropPosN stage serves the
                        // round's score tree tile through TileN, for N from 1 to 6.
                        case TimelineKeys.ScoreTreeDropPos6:
                            return _roundManager.GetCurrentRound().GetTileTransformForScoreTree();

                        default:
                            break;
                    }

                    break;
                case "Tile6Animator":

                    // Animator counterpart of Tile6Transform, reading the same tray index and
                    // score tree slot.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.GameOutro_Perfect:
                            break;

                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[0];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropBase:
                        case TimelineKeys.GameOutro_PerfectBase:
                        case TimelineKeys.GameOutro_NonPerfect:

                            var scoreTile = _scoreTreeController.GetScoreTreeTile(5);

                            if (scoreTile != null)
                            {
                                return scoreTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.ScoreTreeDropPos6:
                            return _roundManager.GetCurrentRound().GetTileAnimatorForScoreTree();


                        default:
                            break;
                    }

                    break;


                case "Tile7Transform": //Isolation Tile

                    // Tile7 has no score tree branch. In the isolation stage it is tray tile 1,
                    // which must exist. In GameOutro_PerfectBase it returns the dynamic tile "Tile
                    // 1", the same key Tile1 uses in Intro.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[1];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.GameOutro_PerfectBase:
                            return _dynamicTileManager.GetTransformForTileKey(GetDynamicTileKeyForIndex(1));

                        default:
                            break;
                    }

                    break;
                case "Tile7Animator":

                    // Animator counterpart of Tile7Transform, with the same tray index and dynamic
                    // tile key.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[1];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.GameOutro_PerfectBase:
                            return _dynamicTileManager.GetAnimatorForTileKey(GetDynamicTileKeyForIndex(1));

                        default:
                            break;
                    }

                    break;


                case "Tile8Transform": //Isolation Tile

                    // Tile8 follows Tile7 one step on: tray tile 2 in the isolation stage, and the
                    // dynamic tile "Tile 2" in GameOutro_PerfectBase.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[2];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.GameOutro_PerfectBase:
                            return _dynamicTileManager.GetTransformForTileKey(GetDynamicTileKeyForIndex(2));

                        default:
                            break;
                    }

                    break;
                case "Tile8Animator":

                    // Animator counterpart of Tile8Transform, with the same tray index and dynamic
                    // tile key.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[2];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.GameOutro_PerfectBase:
                            return _dynamicTileManager.GetAnimatorForTileKey(GetDynamicTileKeyForIndex(2));

                        default:
                            break;
                    }

                    break;


                case "Tile9Transform": //Isolation Tile

                    // Tile9 is tray tile 3 in the isolation stage, so binding it there needs four
                    // tray tiles. It returns the dynamic tile "Tile 3" in GameOutro_Perfect, not
                    // in GameOutro_PerfectBase as Tile7 and Tile8 do, so in GameOutro_PerfectBase
                    // this key yields null.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[3];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.RootObject.transform;
                            }

                            break;

                        case TimelineKeys.GameOutro_Perfect:
                            return _dynamicTileManager.GetTransformForTileKey(GetDynamicTileKeyForIndex(3));

                        default:
                            break;
                    }

                    break;
                case "Tile9Animator":

                    // Animator counterpart of Tile9Transform, answering in the same two stages.
                    switch (_timelineEnumState)
                    {
                        case TimelineKeys.RoundIntroIsolationTilesEnter:

                            var isolationTile = _elkoninBoxController.GetAllTilesInTray()[3];
                            if (isolationTile != null)
                            {
                                return isolationTile.View.TileAnimator;
                            }

                            break;

                        case TimelineKeys.GameOutro_Perfect:
                            return _dynamicTileManager.GetAnimatorForTileKey(GetDynamicTileKeyForIndex(3));

                        default:
                            break;
                    }

                    break;


                #region Camera

                case "ScoreCameraAnimator":
                    return _worldController.View.ScoreTreeCameraAnimator;

                #endregion Camera

                #region ParticleSystem

                // Returns the confetti as a GameObject rather than as a component.
                case "ConfettiGameObject":
                    return _worldController.View.ConfettiGameObject;

                #endregion ParticleSystem


                #region AudioSources

                // Each audio source key returns a separate timeline override source from the world
                // view, not a source from the audio manager used for background music.
                case "ChickadeeAudioSource":
                    return _worldController.View.ChickadeeTimelineOverrideAudioSource;

                case "NarratorAudioSource":
                    return _worldController.View.NarratorTimelineOverrideAudioSource;

                case "TileAudioSource":
                    return _worldController.View.TileTimelineOverrideAudioSource;

                case "GeneralSfxAudioSource":
                    return _worldController.View.GeneralSfxTimelineOverrideAudioSource;

                #endregion AudioSources


                #region Score Tree

                // Drop position keys are one-based and the array is zero-based: ScoreTree_DropPos1
                // reads DropLocations[0] and ScoreTree_DropPos6 reads [5]. There is no bounds
                // check, so the view must hold as many drop locations as the highest key
                // requested.
                case "ScoreTree_DropPos1":
                    return _scoreTreeController.View.DropLocations[0];

                case "ScoreTree_DropPos2":
                    return _scoreTreeController.View.DropLocations[1];

                case "ScoreTree_DropPos3":
                    return _scoreTreeController.View.DropLocations[2];

                case "ScoreTree_DropPos4":
                    return _scoreTreeController.View.DropLocations[3];

                case "ScoreTree_DropPos5":
                    return _scoreTreeController.View.DropLocations[4];

                case "ScoreTree_DropPos6":
                    return _scoreTreeController.View.DropLocations[5];


                // Boss tile start locators 01 to 04 map to indices 0 to 3 of
                // DraggableBossTileParentTransforms, which is called again on every lookup.
                case "BirdHouse_Locator_BossTileStart01_Transform":
                    return _birdHouseController.View.DraggableBossTileParentTransforms()[0];

                case "BirdHouse_Locator_BossTileStart02_Transform":
                    return _birdHouseController.View.DraggableBossTileParentTransforms()[1];

                case "BirdHouse_Locator_BossTileStart03_Transform":
                    return _birdHouseController.View.DraggableBossTileParentTransforms()[2];

                case "BirdHouse_Locator_BossTileStart04_Transform":
                    return _birdHouseController.View.DraggableBossTileParentTransforms()[3];


                // This locator comes from the score tree view, while the swing keys below read the
                // swing controller's own view.
                case "ScoreTree_Locator_Swing":
                    return _scoreTreeController.View.SwingLocatorTransform;


                #endregion Score Tree


                // Swing keys return the swing's transform, its animator and the seat attach
                // transform, all from the swing controller's view.
                case "SwingTransform":
                    return _swingController.View.SwingTransform;

                case "SwingAnimator":
                    return _swingController.View.SwingAnimator;


                case "Swing_TileAttachPoint":
                    return _swingController.View.SeatAttachTransform;


                // Returns the cuckoo arm as the game object it is stored as.
                case "Cuckoo_ArmRoot":
                    return _cuckooController.View.CuckooArmGameObject;




                //WordBox
                case "Birdhouse_Locator_IsolationTile01_Start":
                    // Isolation tray locators come in three sets, Start, MidPoint and EndPoint.
                    // Each set is numbered 01 to 04 and mapped to indices 0 to 3 of its own
                    // method's result, so each method must return four entries for the highest
                    // key.
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryStartTransforms()[0];

                case "Birdhouse_Locator_IsolationTile02_Start":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryStartTransforms()[1];

                case "Birdhouse_Locator_IsolationTile03_Start":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryStartTransforms()[2];

                case "Birdhouse_Locator_IsolationTile04_Start":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryStartTransforms()[3];


                case "Birdhouse_Locator_IsolationTile01_MidPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryMiddleTransforms()[0];

                case "Birdhouse_Locator_IsolationTile02_MidPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryMiddleTransforms()[1];

                case "Birdhouse_Locator_IsolationTile03_MidPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryMiddleTransforms()[2];

                case "Birdhouse_Locator_IsolationTile04_MidPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryMiddleTransforms()[3];


                case "Birdhouse_Locator_IsolationTile01_EndPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryEndTransforms()[0];

                case "Birdhouse_Locator_IsolationTile02_EndPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryEndTransforms()[1];

                case "Birdhouse_Locator_IsolationTile03_EndPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryEndTransforms()[2];

                case "Birdhouse_Locator_IsolationTile04_EndPoint":
                    return _birdHouseController.View.DraggableIsolationTrayTileEntryEndTransforms()[3];

            }





            // Fallback for any unknown key and for every tile branch that breaks instead of
            // returning.
            return null;
        }

        /// <summary>
        /// Sets the stage that tile lookups read. System.Enum.Parse matches the name
        /// case-sensitively here and throws for a null string or for a name that is not a
        /// TimelineKeys member, which leaves the previous stage in place. On success, later
        /// GetObject calls switch on the new value.
        /// </summary>
        public void SetTimelineKey(string timelineKey)
        {
            _timelineEnumState = (TimelineKeys)System.Enum.Parse(typeof(TimelineKeys), timelineKey);
        }

    }
}
