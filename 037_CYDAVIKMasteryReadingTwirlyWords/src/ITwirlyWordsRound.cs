/*
 * Describes one game round: Setup takes the round payload, audio data, round number, last-round
 * flag, shared carousel, tile setup info, colour, camera and analytics reporter, and returns a
 * promise. The round also offers GetScore, GetSummary and Dispose.
 */
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal interface ITwirlyWordsRound
    {
        IPromise Setup(TwirlyWordsRoundDataPayload roundDataPayload, GameAudioData gameAudioData, int roundNumber, bool isLastRound, 
            Carousel carousel, TileSetupInfo tileSetupInfo, string tileColor, Camera camera, ITwirlyWordsLearningAnalyticsReporter gameAnalyticsReporter);
        int GetScore();
        TwirlyWordsRoundSummary GetSummary();
        void Dispose();
    }
}
