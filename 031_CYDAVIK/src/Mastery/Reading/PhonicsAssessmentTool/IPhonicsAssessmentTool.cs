/*
 * Top-level phonics assessment tool: Initialize takes round data, material names and tile setup,
 * then PlayGame returns a promise. It exposes its camera and the Elkonin box controller, round
 * manager, tile interaction manager and audio manager.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IPhonicsAssessmentTool
    {
        void Initialize(List<PhonicsAssessmentToolRoundData> roundData,
                        List<string> tileMaterialNames,
                        TileSetupInfo tileSetupInfo);

        IPromise PlayGame();

        Camera GameCamera { get; }
        IElkoninBoxController ElkoninBoxController { get; }
        IPhonicsAssessmentRoundManager RoundManager { get; }
        ITileInteractionManager TileInteractionManager { get; }
        IPhonicsAssessmentToolAudioManager AudioManager { get; }
    }
}
