/*
 * Factory that creates an IPhonicsAssessmentTool under a parent Transform from a game prefab, a
 * camera, tile setup info, per-round data and tile material names.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IPhonicAssessmentToolFactory
    {
        IPhonicsAssessmentTool Create(Transform parent,
                                      GameObject gamePrefab,
                                      Camera gameCamera,
                                      TileSetupInfo tileSetupInfo,
                                      List<PhonicsAssessmentToolRoundData> roundData,
                                      List<string> tileMaterialNames);
    }
}
