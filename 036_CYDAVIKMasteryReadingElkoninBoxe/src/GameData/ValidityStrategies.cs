using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameData
{
    /// <summary>
    /// Keeps which sound sits in which goal box against the answer (the word's sounds in order).
    /// The modes differ only in when the boxes are ready and what counts as right.
    /// </summary>
    internal abstract class PlacementValidityStrategy : IValidityStrategy
    {
        /// <summary>
        /// The goal box every drop is snapped into; -1 when none is forced.
        /// </summary>
        public int ForceScaffoldingIndex { get; set; } = -1;

        protected string[] Answer { get; private set; } = new string[0];
        protected string[] Placed { get; private set; } = new string[0];

        public void SetAnswer(string[] answer)
        {
            Answer = answer;
            Placed = new string[answer.Length];
        }

        public KeyValuePair<bool, int> ShouldForceSnapBlurtToGoal()
        {
            return new KeyValuePair<bool, int>(ForceScaffoldingIndex >= 0, ForceScaffoldingIndex);
        }

        public bool TryPlaceOption(string option, int index)
        {
            if (index < 0 || index >= Placed.Length || Placed[index] != null)
            {
                return false;
            }

            Placed[index] = option;
            return true;
        }

        public bool TryRemoveOption(string option)
        {
            int index = Array.IndexOf(Placed, option);
            if (index < 0)
            {
                return false;
            }

            Placed[index] = null;
            return true;
        }

        /// <summary>
        /// The box the sound belongs in; for a sound the word has twice, the first such box that does
        /// not hold it yet. -1 when the word does not have the sound.
        /// </summary>
        public int GetCorrectIndexForOption(string option)
        {
            for (var i = 0; i < Answer.Length; i++)
            {
                if (Answer[i] == option && Placed[i] != option)
                {
                    return i;
                }
            }

            return Array.IndexOf(Answer, option);
        }

        public abstract bool AreBlurtsReadyForSubmission();
        public abstract bool IsAnswerCorrect();

        protected bool IsBoxRight(int index) => index >= 0 && index < Answer.Length && Placed[index] == Answer[index];
    }

    /// <summary>
    /// Single sound: only the asked box (ForceScaffoldingIndex) counts; right when the blurt in it is
    /// the target sound.
    /// </summary>
    internal class SingleSoundValidityStrategy : PlacementValidityStrategy
    {
        public override bool AreBlurtsReadyForSubmission()
        {
            return ForceScaffoldingIndex >= 0 && ForceScaffoldingIndex < Placed.Length && Placed[ForceScaffoldingIndex] != null;
        }

        public override bool IsAnswerCorrect() => IsBoxRight(ForceScaffoldingIndex);
    }

    /// <summary>
    /// Word: every box must hold a sound; right when the boxes' sounds in order make the word.
    /// </summary>
    internal class WordValidityStrategy : PlacementValidityStrategy
    {
        public override bool AreBlurtsReadyForSubmission() => Array.TrueForAll(Placed, option => option != null);

        public override bool IsAnswerCorrect()
        {
            for (var i = 0; i < Answer.Length; i++)
            {
                if (!IsBoxRight(i))
                {
                    return false;
                }
            }

            return Answer.Length > 0;
        }
    }
}
