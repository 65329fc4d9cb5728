/*
 * Editor test harness that plays Wordbird cutscene timelines from inspector settings on top of
 * TimelineTester. Each frame, Update checks the _doPlay flag. When it is set, Update either plays
 * a timeline by name or calls a helper. Each helper creates a timeline through the base class,
 * unmutes all its tracks, mutes the variant tracks that don't apply (tutorial or standard
 * narration, tile count, drop position, intro variation) and plays it. The flag is cleared after
 * one dispatch, while SwitchSceneConfiguration runs every frame to show or hide the score-tree
 * objects when the chosen arrangement changes.
 */
using UnityEngine;
using UnityEngine.Playables;
using System.Collections.Generic;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline;
using CYDAVIK.Mastery.Timeline.Editor;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Editor
{
    public class WordbirdTimelineTester : TimelineTester
    {
        private enum Cutscene // cutscenes start from zero to avoid needing to pass in zeroes in the timeline tester
        {
            BonusTileArrival = 0,
            BonusTileDeliveryToScoreTree = 1,
            BonusTilePresentToScreen = 2,
            DeliveryToScoreTree = 3,
            Intro = 4,
            GameOutroBase = 5,
            GameOutroNonPerfect = 6,
            GameOutroPerfect = 7,
            RoundIntroBoss = 8,
            RoundIntroBuild = 9,
            RoundIntroIsolation = 10,
            RoundOutro = 11
        }

        /// <summary>
        /// Chooses which one of the four VO tracks RoundIntro leaves unmuted in the non-tutorial
        /// round intro.
        /// </summary>
        private enum RoundIntroType
        {
            BossRound1,
            BossOther,
            Build,
            Isolation
        }

        /// <summary>
        /// Gameplay hides both score-tree objects; ScoreScreen shows them.
        /// </summary>
        private enum SceneArrangement
        {
            Gameplay,
            ScoreScreen
        }

        #region SERIALIZED FIELDS

        [Header("Wordbird Playback Control")]

        [SerializeField] private Cutscene _cutscene = default;

        /// <summary>
        /// Read only on the non-tutorial path of RoundIntro, so it has no effect while _isTutorial
        /// is set.
        /// </summary>
        [SerializeField] private RoundIntroType _roundIntroType = default;

        /// <summary>
        /// Selects the ScoreTreeDropPos timeline to play, and the tile tracks numbered from this
        /// value up to 6 are muted on the base timeline; a value outside 1–6 set from code matches
        /// no case and leaves every tile track live.
        /// </summary>
        [Range(1, 6)]
        [SerializeField] private int _scoreTreeDropPosition = 1;

        /// <summary>
        /// Only 4 is special-cased: RoundIntroBuild then mutes the three Right Outer tile tracks,
        /// while 5 leaves them playing.
        /// </summary>
        [Range(4, 5)]
        [SerializeField] private int _frontTileCount = 4;

        /// <summary>
        /// A count of 3 mutes the Tile 4 tracks on the isolation timeline; 4 keeps them.
        /// </summary>
        [Range(3, 4)]
        [SerializeField] private int _isolationTileCount = 3;

        /// <summary>
        /// Picks tutorial over standard narration in DeliveryToScoreTree, RoundIntro and
        /// RoundOutro, and is passed straight through as the isTutorial argument.
        /// </summary>
        [SerializeField] private bool _isTutorial = false;

        /// <summary>
        /// One-shot trigger: ticked in the inspector, consumed and reset by Update on the next
        /// frame.
        /// </summary>
        [SerializeField] private bool _doPlay = false;

        [Header("Scene Picker")]

        [SerializeField] private SceneArrangement _sceneArrangement = default;

        /// <summary>
        /// Last arrangement applied; because it starts as Gameplay, nothing is toggled until the
        /// selected arrangement first differs from it.
        /// </summary>
        private SceneArrangement _currentSceneArrangement = SceneArrangement.Gameplay;

        /// <summary>
        /// Toggled together with _scoreTreeGo, always to the same active state.
        /// </summary>
        [SerializeField] private GameObject _scoreTreeScene = default;

        [SerializeField] private GameObject _scoreTreeGo = default;

        [Header("OutroPerfect Configuration")]

        [SerializeField] private GameObject _cuckooGo = default;

        [SerializeField] private GameObject _swingTileGo = default;

        [SerializeField] private GameObject _swingGo = default;

        [Header("Audio")]

        [SerializeField] private AudioClip _testAudioClip = default;

        /// <summary>
        /// Set as the clip sequence on the "Chick Speaks Words" track for non-tutorial round
        /// intros.
        /// </summary>
        [SerializeField] private List<AudioClip> _roundIntroStandardAudio = default;

        /// <summary>
        /// Used in place of the standard list when the tutorial round intro is built.
        /// </summary>
        [SerializeField] private List<AudioClip> _roundIntroTutorialAudio = default;

        #endregion

        #region UNITY CALLBACKS

        /// <summary>
        /// The flag is reset only after the chosen cutscene has been dispatched, so one tick of
        /// _doPlay produces exactly one playback request.
        /// </summary>
        protected override void Update()
        {
            if (_doPlay)
            {
                switch (_cutscene)
                {
                    case Cutscene.BonusTileArrival:
                        PlayTimeline("BonusTileArrival");
                        break;

                    case Cutscene.BonusTileDeliveryToScoreTree:
                        PlayTimeline("BonusTileDeliveryToScoreScreen");
                        break;

                    case Cutscene.BonusTilePresentToScreen:
                        PlayTimeline("BonusTilePresentedToScreen");
                        break;

                    case Cutscene.DeliveryToScoreTree:
                        DeliveryToScoreTree();
                        break;

                    case Cutscene.Intro:
                        GameIntro();
                        break;

                    case Cutscene.GameOutroBase:
                        PlayTimeline("GameOutro_PerfectBase");
                        break;

                    case Cutscene.GameOutroNonPerfect:
                        GameOutroNonPerfect();
                        break;

                    // The perfect outro is layered: the shared base timeline is played first, then
                    // GameOutroPerfect adds the perfect-only timeline; GameOutroBase plays the
                    // base alone.
                    case Cutscene.GameOutroPerfect:
                        PlayTimeline("GameOutro_PerfectBase");
                        GameOutroPerfect();
                        break;

                    case Cutscene.RoundIntroBoss:
                        RoundIntroBoss();
                        break;

                    case Cutscene.RoundIntroBuild:
                        RoundIntroBuild(_frontTileCount);
                        break;

                    case Cutscene.RoundIntroIsolation:
                        RoundIntroIsolation();
                        break;

                    case Cutscene.RoundOutro:
                        RoundOutro(_isTutorial);
                        break;

                    // Any cutscene value without its own case is played by passing its enum name
                    // as the timeline name.
                    default:
                        PlayTimeline(_cutscene.ToString());
                        break;
                }
                _doPlay = false;
            }

            // Runs every frame whether or not anything was played, so changing the arrangement in
            // the inspector applies immediately.
            SwitchSceneConfiguration();
        }

        #endregion

        #region CUTSCENES

        // DeliveryToScoreTree
        private void DeliveryToScoreTree()
        {
            // Builds the base drop timeline, chooses its narration track, mutes the tiles from the
            // drop position upward, then plays the position-specific timeline before playing the
            // base.
            var timeline = CreateTimeline("ScoreTreeDropBase");
            PlayableDirector playableDirector = timeline.PlayableDirector;
            // Resets every track to unmuted so that only the mutes chosen below are in effect.
            TimelineUtils.UnmuteAllTimelineTracks(playableDirector);

            // Tutorial mode silences the standard narrator so the tutorial one plays; standard
            // mode does the reverse.
            if (_isTutorial)
            {
                TimelineUtils.MuteTimelineTrack(playableDirector, "Narrator Standard Audio Source");
            }
            else
            {
                TimelineUtils.MuteTimelineTrack(playableDirector, "Narrator Tutorial Audio Source");
            }

            // Each case mutes the transform and animator tracks of tile N and every higher tile up
            // to 6. For example, position 3 mutes tiles 3–6 and leaves tiles 1 and 2 animating
            // before ScoreTreeDropPos3 plays.
            switch (_scoreTreeDropPosition)
            {
                case 1:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 1 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 1 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 2 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 2 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 3 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 3 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Animator");
                    // At position 1 all six tile pairs are muted, so no tile animates on the base
                    // timeline.
                    PlayTimeline("ScoreTreeDropPos1");
                    break;

                case 2:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 2 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 2 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 3 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 3 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Animator");
                    PlayTimeline("ScoreTreeDropPos2");
                    break;

                case 3:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 3 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 3 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Animator");
                    PlayTimeline("ScoreTreeDropPos3");
                    break;

                case 4:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 4 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Animator");
                    PlayTimeline("ScoreTreeDropPos4");
                    break;

                case 5:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 5 Animator");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Animator");
                    PlayTimeline("ScoreTreeDropPos5");
                    break;

                case 6:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Transform");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Tile 6 Animator");
                    PlayTimeline("ScoreTreeDropPos6");
                    break;
            }

            // The base timeline starts after the position timeline has been requested, with the
            // mutes above already applied.
            timeline.Play();
        }

        // Intro
        private void GameIntro()
        {
            // Randomly picks one of two intro voice variations by muting the other variation's
            // chickadee and narrator tracks.
            var timeline = CreateTimeline("Intro");
            PlayableDirector playableDirector = timeline.PlayableDirector;
            TimelineUtils.UnmuteAllTimelineTracks(playableDirector);

            // The integer overload of Random.Range excludes its maximum, so this yields only 0 or
            // 1; 0 keeps the Var1 tracks and 1 keeps the Var2 tracks.
            int whichVariation = Random.Range(0, 2);
            switch (whichVariation)
            {
                case 0:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Chickadee Intro Var2 Audio Source");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Narrator Intro Var2 Audio Source");
                    break;

                case 1:
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Chickadee Intro Var1 Audio Source");
                    TimelineUtils.MuteTimelineTrack(playableDirector, "Narrator Intro Var1 Audio Source");
                    break;
            }

            timeline.Play();
        }

        // GameOutroNonPerfect
        private void GameOutroNonPerfect()
        {
            var timeline = CreateTimeline("GameOutro_NonPerfect");

            // Swaps the clip on the "Narrator Say Word Count" track for _testAudioClip before
            // playback.
            TimelineUtils.SetAudioSourceControlClip(timeline.PlayableDirector, "Narrator Say Word Count", _testAudioClip);

            timeline.Play();
        }

        // GameOutroPerfect
        private void GameOutroPerfect()
        {
            // Plays only the perfect-only layer; the base outro is started separately by Update.
            PlayTimeline("GameOutro_Perfect");
        }

        // RoundIntroBase
        private void RoundIntro(bool isTutorial)
        {
            // The same voice-over track name is used by both the tutorial and the non-tutorial
            // timelines.
            string voTrackName = "Chick Speaks Words";
            PlayableDirector playableDirector = null;

            if (!isTutorial)
            {
                var timeline = CreateTimeline("RoundIntroBase");
                playableDirector = timeline.PlayableDirector;
                TimelineUtils.UnmuteAllTimelineTracks(playableDirector);

                // set voice over clip
                TimelineUtils.SetAudioSourceSequence(playableDirector, voTrackName, _roundIntroStandardAudio);

                // Each case mutes three of the four VO tracks, leaving the one matching
                // _roundIntroType. For example, Build mutes both boss tracks and the isolate
                // track, so only "VO Build Rounds" is heard.
                switch (_roundIntroType)
                {
                    case RoundIntroType.BossOther:
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Boss Round 1");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Build Rounds");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Isolate Rounds");
                        break;

                    case RoundIntroType.BossRound1:
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Boss Other Rounds");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Build Rounds");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Isolate Rounds");
                        break;

                    case RoundIntroType.Build:
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Boss Other Rounds");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Boss Round 1");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Isolate Rounds");
                        break;

                    case RoundIntroType.Isolation:
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Boss Other Rounds");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Boss Round 1");
                        TimelineUtils.MuteTimelineTrack(playableDirector, "VO Build Rounds");
                        break;
                }

                // play
                timeline.Play();
            }
            else
            {
                // The tutorial intro uses its own timeline with the tutorial clip sequence, and it
                // skips the unmute step and the VO track selection.
                var timeline = CreateTimeline("RoundIntroBaseTutorial");
                playableDirector = timeline.PlayableDirector;

                // set voice over clip
                TimelineUtils.SetAudioSourceSequence(playableDirector, voTrackName, _roundIntroTutorialAudio);

                // play
                timeline.Play();
            }
        }

        // RoundIntroBoss
        private void RoundIntroBoss()
        {
            // The round intro starts first, then the boss tiles timeline plays alongside it.
            RoundIntro(_isTutorial);
            PlayTimeline("RoundIntroBossTilesEnter");
        }

        // RoundIntroBuild
        private void RoundIntroBuild(int numberOfTiles)
        {
            // The front-tile timeline is created before RoundIntro runs but is configured and
            // played after it, so the round intro begins first.
            var timeline = CreateTimeline("RoundIntroFrontTilesEnter");
            RoundIntro(_isTutorial);
            PlayableDirector playableDirector = timeline.PlayableDirector;
            TimelineUtils.UnmuteAllTimelineTracks(playableDirector);

            // With 4 tiles the right outer tile's transform, animator and audio tracks are muted;
            // with any other count all tracks stay live.
            if (numberOfTiles == 4)
            {
                TimelineUtils.MuteTimelineTrack(playableDirector, "Tile Right Outer Transform");
                TimelineUtils.MuteTimelineTrack(playableDirector, "Tile Right Outer Animator");
                TimelineUtils.MuteTimelineTrack(playableDirector, "Tile Right Outer Audio");
            }

            // Plays through the director itself rather than the timeline wrapper used elsewhere.
            playableDirector.Play();
        }

        // RoundIntroIsolation
        private void RoundIntroIsolation()
        {
            // Front tiles enter first, and then the isolation tiles are created, trimmed to
            // _isolationTileCount and played on a second director.
            PlayableDirector playableDirector = CreateTimeline("RoundIntroFrontTilesEnter").PlayableDirector;
            TimelineUtils.UnmuteAllTimelineTracks(playableDirector);

            RoundIntro(_isTutorial);
            playableDirector.Play();
            PlayableDirector playableDirector2 = CreateTimeline("RoundIntroIsolationTilesEnter").PlayableDirector;
            TimelineUtils.UnmuteAllTimelineTracks(playableDirector2);

            // With 3 isolation tiles the fourth tile's transform and animator tracks are muted; 4
            // keeps them.
            if (_isolationTileCount == 3)
            {
                TimelineUtils.MuteTimelineTrack(playableDirector2, "Tile 4 Transform");
                TimelineUtils.MuteTimelineTrack(playableDirector2, "Tile 4 Animator");
            }

            playableDirector2.Play();
        }

        // RoundOutro
        private void RoundOutro(bool isTutorial)
        {
            // Muting one VO track leaves only the tutorial or the standard voice-over to play,
            // depending on isTutorial.
            var timeline = CreateTimeline("RoundOutroPresentedToScreen");
            PlayableDirector playableDirector = timeline.PlayableDirector;
            TimelineUtils.UnmuteAllTimelineTracks(playableDirector);

            if (isTutorial)
            {
                TimelineUtils.MuteTimelineTrack(playableDirector, "VO Standard Audio");
            }
            else
            {
                TimelineUtils.MuteTimelineTrack(playableDirector, "VO Tutorial Audio");
            }

            timeline.Play();
        }

        #endregion

        #region MISC

        private void SwitchSceneConfiguration()
        {
            // Acts only when the selection has changed, so the objects are not re-toggled every
            // frame.
            if (_sceneArrangement != _currentSceneArrangement)
            {
                switch (_sceneArrangement)
                {
                    case SceneArrangement.Gameplay:
                        _scoreTreeScene.SetActive(false);
                        _scoreTreeGo.SetActive(false);
                        _currentSceneArrangement = SceneArrangement.Gameplay;
                        break;

                    case SceneArrangement.ScoreScreen:
                        _scoreTreeScene.SetActive(true);
                        _scoreTreeGo.SetActive(true);
                        _currentSceneArrangement = SceneArrangement.ScoreScreen;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds "parentName/path" and resolves it with GameObject.Find, which searches from the
        /// scene root and returns only active objects.
        /// </summary>
        private GameObject GetChildObject(GameObject parent, string path)
        {
            string fullPath = parent.name + "/" + path;
            return GameObject.Find(fullPath);
        }

        #endregion
    }
}
