/*
 * Declares the score service, which takes per-round score payloads, exposes an end-activity list
 * of them and holds a settable total.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal interface IWordBirdScoreService
    {
        List<WordBirdRoundScoreDataPayload> EndActivityData { get; }
        void AddRoundScoreData(WordBirdRoundScoreDataPayload payload);

        int TotalGameScore { get; set; }
    }
}
