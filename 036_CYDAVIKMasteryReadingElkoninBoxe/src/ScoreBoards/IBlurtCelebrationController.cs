/*
 * Declares celebration slots for blurts, set up with a transform, a count and view data; it hands
 * out transform pairs one at a time or all at once, optionally occupying them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal interface IBlurtCelebrationController
    {
        void Setup(Transform transform, int blurtsCount, BlurtCelebrationViewData data);
        bool IsAvailable();
        KeyValuePair<Transform, Transform> GetNextAvailableTransformPair(bool andOccupyIt = false);
        KeyValuePair<Transform, Transform>[] GetAllAvailableTransformPairs(bool andOccupyThem = false);
    }
}
