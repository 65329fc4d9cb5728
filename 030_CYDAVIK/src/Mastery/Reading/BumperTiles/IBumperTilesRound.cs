/*
 * One game round: Setup receives the round data, cars, their placements and the arena. Play
 * returns a promise, and the score and summary are read afterwards.
 */
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal interface IBumperTilesRound
    {
        void Setup(BumperTilesRoundDataPayload roundData, List<BumperTilesCar> cars, List<Vector3> carPlacements, BumperTilesArena arena);
        int Score { get; }
        IPromise Play();
        void SetPause(bool paused);
        void StopUpdating();
        BumperTilesRoundSummary GetSummary();
    }
}
