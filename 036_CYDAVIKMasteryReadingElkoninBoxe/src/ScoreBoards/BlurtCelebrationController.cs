/*
 * Hands out pairs of start and end transforms, one pair per blurt position, in order from first to
 * last. Setup finds each position under the given transform by its path and the start and end
 * children under it by the two tags, then resets the cursor to 0. The cursor _nextAvailableIndex
 * only moves forward when a caller asks to occupy pairs, so Setup must run again to reuse
 * positions.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal class BlurtCelebrationController : IBlurtCelebrationController
    {
        public void Setup(Transform transform, int blurtsCount, BlurtCelebrationViewData data)
        {
            _transform = transform;
            _blurtsCount = blurtsCount;
            _blurtPositionTransformPairs = new KeyValuePair<Transform, Transform>[blurtsCount];

            // StartEndTags must hold at least two entries, and BlurtPositionPaths at least
            // blurtsCount.
            string startTag = data.StartEndTags[0];
            string endTag = data.StartEndTags[1];
            for (int i = 0; i < blurtsCount; i++)
            {
                Transform blurtPosition = _transform.GetChild(data.BlurtPositionPaths[i]);
                Transform startBlurtTransform = blurtPosition.GetChild(startTag);
                Transform endBlurtTransform = blurtPosition.GetChild(endTag);

                // The key is the start transform and the value is the end transform.
                _blurtPositionTransformPairs[i] = new KeyValuePair<Transform, Transform>(startBlurtTransform, endBlurtTransform);
            }

            _nextAvailableIndex = 0;
        }

        public bool IsAvailable()
        {
            if(_nextAvailableIndex >= _blurtsCount)
            {
                return false;
            }

            return true;
        }

        public KeyValuePair<Transform, Transform> GetNextAvailableTransformPair(bool andOccupyIt = false)
        {
            // When every pair is taken, a pair of nulls is returned instead of throwing.
            if (_nextAvailableIndex >= _blurtsCount)
            {
                return new KeyValuePair<Transform, Transform>(null, null);
            }

            KeyValuePair<Transform, Transform> result = _blurtPositionTransformPairs[_nextAvailableIndex];
            
            if (andOccupyIt)
            {
                _nextAvailableIndex++;
            }

            return result;
        }

        public KeyValuePair<Transform, Transform>[] GetAllAvailableTransformPairs(bool andOccupyThem = false)
        {
            // E.g. with 3 blurts and the cursor at 1, the result holds pairs 1 and 2, and
            // occupying moves the cursor to 3; the result is empty once all are taken.
            KeyValuePair<Transform, Transform>[] result = new KeyValuePair<Transform, Transform>[_blurtsCount - _nextAvailableIndex];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = _blurtPositionTransformPairs[_nextAvailableIndex + i];
            }

            if(andOccupyThem)
            {
                _nextAvailableIndex = _blurtsCount;
            }

            return result;
        }

        private Transform _transform;
        private int _blurtsCount;
        private KeyValuePair<Transform, Transform>[] _blurtPositionTransformPairs;
        private int _nextAvailableIndex;
    }
}
