/*
 * Declares one round: Setup, then Play, which returns a promise. It also has inactivity checks and
 * interruption, a forced end, the draggable tiles, and a tile transform and animator for the score
 * tree.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    internal interface IWordBirdRound
    {
        void Setup();
        
        IPromise Play();

        void CheckAndSetInactivityState();

        void InterruptInactivity();

        void ForceEnd();
        
        List<ITileController> GetDraggableTiles { get; }
        Transform GetTileTransformForScoreTree();
        Animator GetTileAnimatorForScoreTree();
    }
}
