/*
 * Collects per-round score records in the order they are added and exposes that same list, not a
 * copy, as EndActivityData; TotalGameScore is a plain settable value.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal class WordBirdScoreService : IWordBirdScoreService
    {
        private List<WordBirdRoundScoreDataPayload> _endActivityData = new List<WordBirdRoundScoreDataPayload>();

        public List<WordBirdRoundScoreDataPayload> EndActivityData => _endActivityData;
        
        public void AddRoundScoreData(WordBirdRoundScoreDataPayload payload)
        {
            _endActivityData.Add(payload);
        }
        
        public int TotalGameScore { get; set; }
    }
}
