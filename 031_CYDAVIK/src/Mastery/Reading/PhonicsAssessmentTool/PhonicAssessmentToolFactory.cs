/*
 * Builds a phonics assessment tool in three steps. It constructs the tool with its parent
 * transform, prefab and camera, has the injector fill the tool's injected members, and then
 * initializes it with round data, tile material names and tile setup.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicAssessmentToolFactory : IPhonicAssessmentToolFactory
    {
        [Inject]
        private IInjector _injector;

        public IPhonicsAssessmentTool Create(Transform parent, GameObject gamePrefab, Camera gameCamera, TileSetupInfo tileSetupInfo, List<PhonicsAssessmentToolRoundData> roundData, List<string> tileMaterialNames)
        {
            PhonicsAssessmentTool phonicsAssessmentTool = new PhonicsAssessmentTool(parent, gamePrefab, gameCamera);
            // Injection comes before Initialize, so any injected members are already set by the
            // time Initialize runs.
            _injector.Inject(phonicsAssessmentTool);
            phonicsAssessmentTool.Initialize(roundData, tileMaterialNames, tileSetupInfo);
            return phonicsAssessmentTool;
        }
    }
}
