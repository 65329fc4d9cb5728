/*
 * Creates phonics assessment tools keyed by a string id, taking the same inputs as the factory's
 * Create, and returns one by that id through GetPhonicsTool.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IPhonicsAssessmentToolManager
    {
        void CreatePhonicsAssessmentTool(string id,
                                         Transform parent,
                                         GameObject prefab,
                                         Camera gameCamera,
                                         TileSetupInfo tileSetupInfo,
                                         List<PhonicsAssessmentToolRoundData> roundData,
                                         List<string> tileMaterialNames);
        IPhonicsAssessmentTool GetPhonicsTool(string id);
    }
}
