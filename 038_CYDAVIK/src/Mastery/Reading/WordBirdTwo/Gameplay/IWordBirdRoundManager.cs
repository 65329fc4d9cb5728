/*
 * Declares the round manager: it sets tile colours for a tileset, starts a round from a payload,
 * plays it as a promise and exposes the current round, its data and index, tile material names and
 * a pause toggle.
 */
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    internal interface IWordBirdRoundManager
    {
        void SetupTileColorsForBirdHouseConfiguration(TilesetEnum tileset);
        
        void StartNewRound(RoundDataPayload data);

        IPromise PlayRound();

        IWordBirdRound GetCurrentRound();
        RoundDataPayload GetCurrentRoundData();

        int CurrentRoundIndex { get; set; }
        
        string CurrentRoundTileMaterialName{ get; }
        List<string> GetRemainingTileMaterialList { get; }

        void TogglePause(bool active);
    }
}
