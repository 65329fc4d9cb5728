/*
 * Activity game data: the base payload plus the list of RoundDataPayload entries describing each
 * round.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    [Serializable]
    internal class WordBirdDataPayload : GameDataPayload
    {
        public List<RoundDataPayload> RoundData;
    }
}
