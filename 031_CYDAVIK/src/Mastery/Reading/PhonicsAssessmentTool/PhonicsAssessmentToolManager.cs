/*
 * Creates phonics assessment tools through an injected factory and keeps them by string id for
 * later lookup.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentToolManager : IPhonicsAssessmentToolManager
    {
        [Inject] private IPhonicAssessmentToolFactory _phonicAssessmentToolFactory;

        /// <summary>
        /// Filled only by CreatePhonicsAssessmentTool; nothing here removes entries.
        /// </summary>
        private Dictionary<string, IPhonicsAssessmentTool> _phonicsAssessmentTools =
            new Dictionary<string, IPhonicsAssessmentTool>();

        public void CreatePhonicsAssessmentTool(
            string id
            , Transform parent
            , GameObject prefab
            , Camera gameCamera
            , TileSetupInfo tileSetupInfo
            , List<PhonicsAssessmentToolRoundData> roundData
            , List<string> tileMaterialNames)
        {
            var tool = _phonicAssessmentToolFactory.Create(parent, prefab, gameCamera, tileSetupInfo, roundData, tileMaterialNames);
            // Dictionary.Add throws if the id is already registered, so each id can be created
            // once per manager.
            _phonicsAssessmentTools.Add(id, tool);
        }

        public IPhonicsAssessmentTool GetPhonicsTool(string id)
        {
            if (_phonicsAssessmentTools.ContainsKey(id))
            {
                return _phonicsAssessmentTools[id];
            }

            // An unknown id is logged as an error and yields null, so callers must check the
            // result.
            Debug.LogError($"Phonics Assessment Tool not found for id: {id}");
            return null;
        }
    }
}
