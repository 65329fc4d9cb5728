/*
 * Holds the word bird game's shared constants: text keys for models and prefabs, gameplay and
 * slider tuning numbers, a tile size enum, the timeline key enum, analytics tag strings and text
 * keys for timeline tracks and clips. Every entry is a const or an enum with explicit values, so
 * callers compile these values in directly and look things up by their exact text.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal static class WordBirdConstants
    {
        // models
        public const string TileSetupInfo = "TileSetupInfo";
        public const string CuckooData = "CuckooData";
        public const string WordBirdTimelineMap = "WordBirdTimelineMap";
        public const string NarratorVoAudioMap = "NarratorVoAudioMap";
        public const string PhonemeAudioMap = "PhonemeAudioMap";
        public const string ChickadeeAudioMap = "ChickadeeAudioMap";
        public const string SoundEffectsAudioMap = "SoundEffectsAudioMap";
        public const string TileWordAudioData = "TileWordAudioData";
        public const string AnimalLettersContainer = "AnimalLettersContainer";
        /// <summary>
        /// The identifier says Colors but the text is BirdHouseSpecificTileColorData; any lookup
        /// uses the text, so keep it as written.
        /// </summary>
        public const string BirdHouseSpecificTileColorsData = "BirdHouseSpecificTileColorData";
        //prefabs
        public const string WordBirdBirdHousePrefab = "BirdHousePrefab";
        /// <summary>
        /// The winter bird house key is the base key with Winter added, and it is the only seasonal
        /// variant among these prefab keys.
        /// </summary>
        public const string WordBirdBirdHousePrefabWinter = "BirdHousePrefabWinter";
        public const string CuckooPrefab = "CuckooPrefab";
        public const string ChickadeePrefab = "ChickadeePrefab";
        public const string ScoreTreePrefab = "ScoreTreePrefab";
        /// <summary>
        /// This key uses the underscore form Swing_Prefab, unlike the other prefab keys; any lookup
        /// compares this exact text.
        /// </summary>
        public const string SwingPrefab = "Swing_Prefab";

        // Gameplay
        public const float ClickHoldTimeoutThreshold = 0.25f;
        public const float ClickZoneThreshold = 10f;
        public const float TileJumpPower = 0.02f;
        public const float TileJumpDuration = 0.5f;
        public const float TileRepositionDuration = 0.2f;
        public const float TileStartExitHatchDelayInterval = 1.5f;
        public const float TileExitHatchDuration = 1f;

        // Slider Animations
        public const float SliderReturnDuration = 0.2f;

        /// <summary>
        /// Tile sizes run 0 to 3 from Small to ExtraLarge, and Bonus is set apart as 4.
        /// </summary>
        public enum TileSize
        {
            Small = 0,
            Medium = 1,
            Large = 2,
            ExtraLarge = 3,
            Bonus = 4
        }
        
        /// <summary>
        /// These keys represent the keys that the Gameplay Timeline will dictate data retrieval actions as well as DamperData.
        /// All timeline-LOGIC enums need to be added to this set of keys to tell the Timeline which keys to expect.
        /// </summary>
        public enum TimelineKeys
        {
            /// <summary>
            /// Each key has an explicit number, so reordering lines does not change any value; the
            /// numbers run without gaps from 0 to 19.
            /// </summary>
            Intro = 0,
                
            //Bonus Tile
            BonusTileArrival = 1,
            BonusTileDeliveryToScoreScreen = 2,
            BonusTilePresentedToScreen = 3,
                
            //RoundIntroBase
            RoundIntroBase = 4,
            RoundIntroBossTilesEnter = 5,
            RoundIntroFrontTilesEnter = 6,
            RoundIntroIsolationTilesEnter = 7,
            RoundIntroBaseTutorial = 8,

            // End Round
            RoundOutroPresentedToScreen = 9,
                
            // Score Tree Animations
            ScoreTreeDropBase = 10,
            /// <summary>
            /// Each drop position equals ScoreTreeDropBase plus the position, so ScoreTreeDropPos3
            /// is 10 + 3 = 13.
            /// </summary>
            ScoreTreeDropPos1 = 11,
            ScoreTreeDropPos2 = 12,
            ScoreTreeDropPos3 = 13,
            ScoreTreeDropPos4 = 14,
            ScoreTreeDropPos5 = 15,
            ScoreTreeDropPos6 = 16,
            
            // EndGame
            GameOutro_PerfectBase = 17,
            GameOutro_Perfect = 18,
            GameOutro_NonPerfect = 19

        }
        
        /// <summary>
        /// Analytics tags are lower-case snake-case text. AnswerTileX and TraySlotX are format
        /// strings, so string.Format(AnswerTileX, 2) gives letter_tile_2 and
        /// string.Format(TraySlotX, 0) gives answer_box_0.
        /// </summary>
        public static class WordBirdLearningAnalyticsTags
        {
            public const string Pendulum = "pendulum";
            public const string Submit = "done_button";

            public const string Ground = "ground";
            public const string Slider = "slider";

            public const string AnswerTileX = "letter_tile_{0}";
            public const string Tray = "answer_box";
            public const string TraySlotX = "answer_box_{0}";

            public const string WordBird = "word_bird";
        }
        
        /// <summary>
        /// Mute keys come in Transform and Animator pairs for each tile; the fifth draggable tile
        /// uses Right Outer, while the tray uses Left, Mid, Right and 4.
        /// </summary>
        public const string TimelineMuteKey_FifthDraggableTileTransform = "Tile Right Outer Transform";
        public const string TimelineMuteKey_FifthDraggableTileAnimation = "Tile Right Outer Animator";

        public const string TimelineMuteKey_ElkoninTrayTileLeftTransform = "Tile Left Transform";
        public const string TimelineMuteKey_ElkoninTrayTileLeftAnimation= "Tile Left Animator";
        
        public const string TimelineMuteKey_ElkoninTrayTileMiddleTransform = "Tile Mid Transform";
        public const string TimelineMuteKey_ElkoninTrayTileMiddleAnimation = "Tile Mid Animator";
        
        public const string TimelineMuteKey_ElkoninTrayTileRightTransform = "Tile Right Transform";
        public const string TimelineMuteKey_ElkoninTrayTileRightAnimation = "Tile Right Animator";

        public const string TimelineMuteKey_ElkoninTrayTileFourthTransform = "Tile 4 Transform";
        public const string TimelineMuteKey_ElkoninTrayTileFourthAnimation = "Tile 4 Animator";
        
        /// <summary>
        /// Formatting these keys with a nest number fills the slot, so nest 2 gives Tile 2
        /// Transform and Tile 2 Animator. Nest 4 gives the same text as the fourth tray tile keys.
        /// </summary>
        public const string TimelineMuteKey_ScoreTreeNestTileTransformFormat = "Tile {0} Transform";
        public const string TimelineMuteKey_ScoreTreeNestTileAnimationFormat = "Tile {0} Animator";
        
        
        /// <summary>
        /// Audio mute keys come in standard and tutorial variants.
        /// </summary>
        public const string TimelineMuteKey_ScoreTreeDeliveryNarratorStandardAudioSource = "Narrator Standard Audio Source";
        public const string TimelineMuteKey_ScoreTreeDeliveryNarratorTutorialAudioSource = "Narrator Tutorial Audio Source";

        public const string TimelineMuteKey_PresentTileToScreenStandardAudio = "VO Standard Audio";
        public const string TimelineMuteKey_PresentTileToScreenTutorialAudio = "VO Tutorial Audio";

        /// <summary>
        /// The game intro keys give the narrator and the chickadee two variations each.
        /// </summary>
        public const string TimelineMuteKey_GameIntroNarratorAudioVariation1 = "Narrator Intro Var1 Audio Source";
        public const string TimelineMuteKey_GameIntroNarratorAudioVariation2 = "Narrator Intro Var2 Audio Source";
        public const string TimelineMuteKey_GameIntroChickadeeAudioVariation1 = "Chickadee Intro Var1 Audio Source";
        public const string TimelineMuteKey_GameIntroChickadeeAudioVariation2 = "Chickadee Intro Var2 Audio Source";
        
        /// <summary>
        /// Round intro voice keys separate the first boss round from the other boss rounds, and
        /// isolate and build rounds each get their own key.
        /// </summary>
        public const string TimelineMuteKey_GameRoundIntroBaseBossFirstRound = "VO Boss Round 1";
        public const string TimelineMuteKey_GameRoundIntroBaseBossOtherRounds = "VO Boss Other Rounds";
        public const string TimelineMuteKey_GameRoundIntroBaseIsolateRounds = "VO Isolate Rounds";
        public const string TimelineMuteKey_GameRoundIntroBaseBuildAWordRounds = "VO Build Rounds";

        /// <summary>
        /// These are clip name keys for settable clips, held as exact text like the mute keys.
        /// </summary>
        public const string SettableChickadeeSequenceClipName = "Chick Speaks Words";
        public const string SettableNarratorWordsClipName = "Narrator Say Word Count";
        public const string SettableTileFailClipName = "Tile Fail Aww";
        public const string SettableTileLaughClipName = "Tile Laugh";
    }
}
