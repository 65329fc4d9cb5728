/*
 * Results scene controller: Setup takes the activity start response and the tile, blurt and shadow
 * setup info and returns a promise, ResultsSceneCompleted signals completion, and Dispose tears it
 * down.
 */
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System;

namespace CYDAVIK.Mastery.Reading.Results
{
    public interface IResultsSceneController : IController<IResultsSceneView>
    {
        IPromise Setup(ReadingActivityStartResponse activityStartResponse, TileSetupInfo tileSetupInfo, BlurtSetupInfo blurtSetupInfo, ShadowSetupInfo shadowSetupInfo);

        void Dispose();

        event Action ResultsSceneCompleted;
    }
}
