/*
 * Drives a blending and segmenting round of the Elkonin activity on top of the substitution
 * controller. The answer tokens are shuffled into a non-answer order before the base setup builds
 * them, and wrong answers get escalating feedback. The second wrong answer replays the word in
 * segments, resets the tokens and plays spoken prompts that end with the stretched target word.
 * The third wrong answer also moves each token into its correct drop zone and then runs the base
 * correct-answer feedback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public class ElkoninBlendingSegmentingWorkspaceController :
        ElkoninSubstitutionWorkspaceController
    {
        protected override BlurtType3d GetBlurtType()
        {
            return GetEarBlurtType();
        }

        protected override async UniTask WrongAnswerFeedbackTwo()
        {
            await StagingAreaView.SegmentedRead();
            await StagingAreaView.PlayWrongAnswerAnimation();
            await StagingAreaView.ResetAllBlurtPositions();

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_ThatDoesntSoundRight");

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_ListenToTheSoundsInTheWord");

            await _templatesAudioService
                .PlayAudioUntilDone(Data.ElongatedTargetVOAddressableKey);
        }

        protected override async UniTask WrongAnswerFeedbackThree()
        {
            await StagingAreaView.SegmentedRead();
            await StagingAreaView.PlayWrongAnswerAnimation();
            await StagingAreaView.ResetAllBlurtPositions();

            await _templatesAudioService
                .PlayAudioUntilDone("Elkonin_Test_WAFB_ThisIsTheCorrectAnswer");

            await PlaceBlurtsCorrectly();

            await CorrectAnswerNoSubmissionFeedback();
        }

        protected override async UniTask SetupBlurts()
        {
            var random = new Random();
            List<BlurtElkoninData> shuffled;
                
            // Reshuffle until the order differs from the given one, so the tokens never start
            // already in answer order. With one option, or all options equal, no other order
            // exists and a single shuffle is kept.
            do
            {
                shuffled = Data.AnswerOptionBlurts.OrderBy(_ => random.Next()).ToList();
            } while (Data.AnswerOptionBlurts.Distinct().Skip(1).Any() && Data.AnswerOptionBlurts.SequenceEqual(shuffled));

            // The shuffled list replaces the data before the base setup runs, so the base works
            // from the new order.
            Data.AnswerOptionBlurts = shuffled;
            await base.SetupBlurts();
        }

        /// <summary>
        /// Walks the drop zones from left to right, keeping textPosition as the offset in the
        /// target where the next placed phoneme should start. A zone whose token matches the target
        /// text at that offset is locked and marked correct. Empty zones are skipped without moving
        /// the offset. For target "ship" with "sh", "i" and "p" placed, the offsets checked are 0,
        /// 2 and 3.
        /// </summary>
        private void LockCorrectBlurts()
        {
            UnityEngine.Debug.Log($"LockCorrectBlurts(), {Data.TargetPhoneme.Length}");

            var textPosition = 0;

            for (var i = 0; i < Data.TargetPhoneme.Length; i++)
            {
                var dz = StagingAreaView.DropZones[i];
                if (!dz.IsFull)
                {
                    continue;
                }

                var blurtAnchor = dz.CurrentBlurtAnchor;
                var data = blurtAnchor.BlurtElkoninData;

                var blurtStringFromTarget = Data.TargetPhoneme.Substring(textPosition, data.Phoneme.Length);
                if (String.Equals(blurtStringFromTarget, data.Phoneme))
                {
                    blurtAnchor.IsLocked = true;
                    blurtAnchor.IsInputCorrect = true;
                }

                textPosition = textPosition + data.Phoneme.Length;
            }
        }

        /// <summary>
        /// Replaces the first match of each answer option's phoneme in the target with that
        /// option's index digit. Every placed phoneme then shrinks to one character, so a
        /// character's position equals its drop zone index. For "cat" with options a, t and c, the
        /// string goes c0t, then c01, then 201. Option 2 therefore goes to zone 0, option 0 to zone
        /// 1 and option 1 to zone 2.
        /// </summary>
        private async UniTask PlaceBlurtsCorrectly()
        {
            var word = Data.TargetPhoneme;

            // Capping at the smaller count keeps AnswerOptions[i] in range when the data lists
            // more options than were built.
            var aopCount = Math.Min(Data.AnswerOptionBlurts.Count, AnswerOptions.Count);

            for (var i = 0; i < aopCount; i++)
            {
                var index = word.IndexOf(AnswerOptions[i].BlurtElkoninData.Phoneme, StringComparison.Ordinal);
                if (index >= 0)
                {
                    // Calculate the length of the substring
                    var length = AnswerOptions[i].BlurtElkoninData.Phoneme.Length;

                    // Remove the substring from the string
                    word = word.Remove(index, length);

                    // Insert the index into where the phoneme was removed
                    // This effectively 'replaces' the phoneme with its index
                    word = word.Insert(index, i.ToString());
                }
            }

            // Characters that are not digits are target letters that no option matched, so their
            // zones are left empty.
            for (var i = 0; i < word.Length; i++)
            {
                if (int.TryParse(word[i].ToString(), out int blurtIndex))
                {
                    // Each token plays its bounce sound before it moves, and both calls are
                    // awaited, so tokens move one at a time.
                    await AnswerOptions[blurtIndex].PlayAudioClip(BlurtAction.Boing);
                    await StagingAreaView.MoveBlurtToDropZone(AnswerOptions[blurtIndex], i);
                }
            }
        }
    }
}
