/*
 * Carries the score board's layout data, set once in the constructor: the border path, the child
 * paths of the card slots, the range for each slot's random tilt, and the paths that receive the
 * score card material.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal class ScoreBoardViewData
    {
        public string BorderMaterialPath { get; private set; }
        public string[] CardSlotPaths { get; private set; }
        public Vector2 CardRotationRange { get; private set; }

        public string[] CardMaterialPaths { get; private set; }

        public ScoreBoardViewData(string borderMaterialPath, string[] cardSlotPaths, Vector2 cardRotationRange, string[] cardMaterialPaths)
        {
            BorderMaterialPath = borderMaterialPath;
            CardSlotPaths = cardSlotPaths;
            CardRotationRange = cardRotationRange;
            CardMaterialPaths = cardMaterialPaths;
        }
    }
}
