/*
 * Declares how a dynamic tile's transform and animator are looked up by text key, and how they are
 * cleared.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline
{
    internal interface ITimelineDynamicTileManager
    {
        Transform GetTransformForTileKey(string key);
        Animator GetAnimatorForTileKey(string key);
        void ClearDynamicTiles();
    }
}
