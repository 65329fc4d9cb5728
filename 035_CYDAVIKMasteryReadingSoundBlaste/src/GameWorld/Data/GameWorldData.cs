/*
 * Gathers every setting the game world needs into one read-only object. This covers the nested
 * boombox, blurts, sound sheet and word card data, plus scene object paths, prefab and phoneme
 * keys, a drag offset and the blurt counts. The constructor fixes each value without validating or
 * copying it, so nulls, shared arrays or negative counts pass straight through to whatever reads
 * them.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameWorld.Data
{
    internal class GameWorldData
    {
        public string CameraPath { get; private set; }
        public BoomboxData BoomBoxData { get; private set; }
        public BlurtsData BlurtsData { get; private set; }
        public Vector2 DragOffsetInInches { get; private set; }
        public string HomeButtonPath { get; private set; }
        public string RoundShadowPrefabKey { get; private set; }
        public string ShadowSquarePrefabKey { get; private set; }  
        public SoundSheetData SoundSheetData { get; private set; }
        public WordCardData WordCardData { get; private set; }
        public string BlurtDragZPositionObjectPath { get; private set; }
        public string LeftBlurtColliderPath { get; private set; }
        public string RightBlurtColliderPath { get; private set; }
        public string ScoreCardScenePath { get; private set; }
        public string BlurtPhonemeKey { get; private set; }
        public string BlurtElongatedPhonemeKey { get; private set; }
        public string[] ElongatedPhonemes { get; private set; }
        public int ActiveBlurtCount { get; private set; }
        /// <summary>
        /// The in-box and on-shelf thresholds are independent ints, and neither is checked against
        /// ActiveBlurtCount here.
        /// </summary>
        public int BlurtsNeededInBoxForCorrectAnswer { get; private set; }
        public int BlurtsNeededOnShelfForCorrectAnswer { get; private set; }
        public string BlurtSpawnLocationFormat { get; private set; }

        /// <summary>
        /// The parameter order differs from the property order: the four nested data objects come
        /// first, then dragOffsetInInches. Next, nine string parameters run from homeButtonPath to
        /// blurtElongatedPhonemeKey, followed by elongatedPhonemes, three ints and a final string.
        /// Any two neighbours of the same type can be swapped without a compile error, so check
        /// each argument against its parameter name.
        /// </summary>
        public GameWorldData(string cameraPath, BoomboxData boomboxData, BlurtsData blurtsData, SoundSheetData soundSheetData,
            WordCardData wordCardData, Vector2 dragOffsetInInches, string homeButtonPath, string roundShadowPrefabKey,
            string shadowSquarePrefabKey, string blurtDragZPositionObjectPath, string leftBlurtColliderPath,
            string rightBlurtColliderPath, string scoreCardScenePath, string blurtPhonemeKey,
            string blurtElongatedPhonemeKey, string[] elongatedPhonemes, int activeBlurtCount, int blurtsNeededInBoxForCorrectAnswer,
            int blurtsNeededOnShelfForCorrectAnswer, string blurtSpawnLocationFormat)
        {
            CameraPath = cameraPath;
            BoomBoxData = boomboxData;
            BlurtsData = blurtsData;
            SoundSheetData = soundSheetData;
            WordCardData = wordCardData;
            DragOffsetInInches = dragOffsetInInches;
            HomeButtonPath = homeButtonPath;
            RoundShadowPrefabKey = roundShadowPrefabKey;
            ShadowSquarePrefabKey = shadowSquarePrefabKey;
            BlurtDragZPositionObjectPath = blurtDragZPositionObjectPath;
            LeftBlurtColliderPath = leftBlurtColliderPath;
            RightBlurtColliderPath = rightBlurtColliderPath;
            ScoreCardScenePath = scoreCardScenePath;
            BlurtPhonemeKey = blurtPhonemeKey;
            BlurtElongatedPhonemeKey = blurtElongatedPhonemeKey;
            ElongatedPhonemes = elongatedPhonemes;
            ActiveBlurtCount = activeBlurtCount;
            BlurtsNeededInBoxForCorrectAnswer = blurtsNeededInBoxForCorrectAnswer;
            BlurtsNeededOnShelfForCorrectAnswer = blurtsNeededOnShelfForCorrectAnswer;
            BlurtSpawnLocationFormat = blurtSpawnLocationFormat;
        }
    }
}
