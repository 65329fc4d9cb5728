/*
 * Runs the deletion variant of the Elkonin activity on the substitution controller. Every token is
 * a plain dot, and input counts as valid once the staging area is no longer full. Wrong answers
 * get escalating feedback: the second resets the tokens and asks which sound to take away,
 * highlighting the target word image while the target word is spoken. The third names the sound,
 * removes it, closes the gap and then runs the base correct-answer feedback.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public class ElkoninDeletionWorkspaceController : ElkoninSubstitutionWorkspaceController
    {
        private static readonly IReadOnlyList<BlurtType3d> NonEarBlurtTypes = new List<BlurtType3d>
        {
            BlurtType3d.Dot,
            BlurtType3d.OutlinedDot,
        };

        /// <summary>
        /// Picks one of the two listed types; UnityEngine.Random.Range with int arguments excludes
        /// the maximum, so the index is 0 or 1.
        /// </summary>
        private BlurtType3d GetNonEarBlurtType()
        {
            return NonEarBlurtTypes[UnityEngine.Random.Range(0, NonEarBlurtTypes.Count)];
        }

        protected override BlurtType3d GetBlurtType()
        {
            return BlurtType3d.Dot;
        }

        /// <summary>
        /// Latches: once a token has been taken out and the staging area is not full, _inputValid
        /// becomes true. This method never sets it back to false, even if the zones fill again.
        /// </summary>
        public override bool IsInputValid()
        {
            if (!_inputValid)
            {
                _inputValid = !StagingAreaView.CheckIfFull();
            }

            return _inputValid;
        }

        protected override async UniTask WrongAnswerFeedbackTwo()
        {
            await StagingAreaView.SegmentedRead();
            await StagingAreaView.PlayWrongAnswerAnimation();
            await StagingAreaView.ResetAllBlurtPositions();

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_ThatDoesntSoundRight");

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_WhichSoundDoWeTakeAwayFromTheWord");

            await _templatesAudioService
                .PlayAudioUntilDone(Data.ElongatedInitialVOAddressableKey);

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_ToMakeTheWord");

            SetHighlightTargetWordImage(true);

            await _templatesAudioService
                .PlayAudioUntilDone(Data.ElongatedTargetVOAddressableKey);

            SetHighlightTargetWordImage(false);
        }

        protected override async UniTask WrongAnswerFeedbackThree()
        {
            await StagingAreaView.SegmentedRead();
            await StagingAreaView.PlayWrongAnswerAnimation();
            await StagingAreaView.ResetAllBlurtPositions();

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_ToMakeTheWord");

            await _templatesAudioService
                .PlayAudioUntilDone(Data.ElongatedInitialVOAddressableKey);

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_TakeAwayThisSound");

            // The removed sound is played through the VO mixer group.
            await _templatesAudioService.PlayAudioUntilDone(Data.HostPhonemeToRemoveVOAddressableKey, null, AudioService.MixerGroupNames.VO);

            // The token at CAPositionIndex goes back to its origin first, so LeftJustify then
            // works only on the tokens that remain.
            await StagingAreaView.ReturnBlurtFromDropZoneToOrigin(StagingAreaView.CAPositionIndex);
            await StagingAreaView.LeftJustify();

            await CorrectAnswerNoSubmissionFeedback();
        }
    }
}
