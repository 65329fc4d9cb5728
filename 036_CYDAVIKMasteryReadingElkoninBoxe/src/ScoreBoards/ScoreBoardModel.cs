/*
 * Holds the score board's view data and the list of cards placed on it, which starts empty;
 * ScoreBoardController uses the list's count as the next slot index.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal class ScoreBoardModel : IScoreBoardModel
    {
        public ScoreBoardViewData ViewData { get; private set; }

        public int CurrentAvailableSlotIndex { get; set; }

        public List<ICardController> ContainedCards { get; private set; }

        public ScoreBoardModel(ScoreBoardViewData viewData)
        {
            ViewData = viewData;
            CurrentAvailableSlotIndex = 0;

            ContainedCards = new List<ICardController>();
        }
    }
}
