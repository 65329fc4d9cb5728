/*
 * Declares answer checking: an answer set by SetAnswer, options placed or removed by try methods
 * that report success, a submission-readiness check, and a bool-and-int pair for forced snapping.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    internal interface IValidityStrategy
    {
        int ForceScaffoldingIndex { get; set; }
        KeyValuePair<bool, int> ShouldForceSnapBlurtToGoal();
        bool TryPlaceOption(string option, int index);
        bool TryRemoveOption(string option);
        bool AreBlurtsReadyForSubmission();
        void SetAnswer(string[] answer);
        int GetCorrectIndexForOption(string option);
        bool IsAnswerCorrect();
    }
}
