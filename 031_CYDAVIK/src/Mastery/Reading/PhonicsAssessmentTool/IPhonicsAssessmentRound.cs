/*
 * One assessment round: Setup takes the tool, the round data and a material name, Play returns a
 * promise, and inactivity can be checked or interrupted.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IPhonicsAssessmentRound
    {
        void Setup(IPhonicsAssessmentTool phonicsAssessmentTool, PhonicsAssessmentToolRoundData roundData, string tileMaterialName);
        IPromise Play();
        void CheckAndSetInactivityState();
        void InterruptInactivity();
    }
}
