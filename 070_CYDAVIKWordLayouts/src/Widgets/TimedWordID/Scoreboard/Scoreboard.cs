/*
 * Plain counter model for correct answers, incorrect answers and an index; Reset sets all three
 * back to zero.
 */
using System;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Scoreboard
{
    public sealed class Scoreboard
    {
        public int CorrectCount { get; set; }
        public int IncorrectCount { get; set; }
        public int Index { get; set; }

        public void Reset()
        {
            CorrectCount = 0;
            IncorrectCount = 0;
            Index = 0;
        }
    }
}
