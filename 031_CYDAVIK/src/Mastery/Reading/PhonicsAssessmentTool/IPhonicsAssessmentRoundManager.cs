/*
 * Steps through assessment rounds: Setup takes the tool, the round data and the tile material
 * names, and PlayNextRound plays the next round by promise. The current round, its data, index and
 * material, and the remaining materials can be read, and the index can also be set.
 */
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IPhonicsAssessmentRoundManager
    {
        void Setup(IPhonicsAssessmentTool phonicsAssessmentTool,
                   List<PhonicsAssessmentToolRoundData> roundData,
                   List<string> tileMaterialNames);

        IPromise PlayNextRound();

        IPhonicsAssessmentRound CurrentRound { get; }
        PhonicsAssessmentToolRoundData CurrentRoundData { get; }
        int CurrentRoundIndex { get; set; }
        string CurrentRoundTileMaterialName { get; }
        List<string> GetRemainingTileMaterialList { get; }
    }
}
