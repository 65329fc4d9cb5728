using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    // /// <summary>
    // /// A collection of data about the content that the player has been exposed to.
    // /// </summary>
    struct BumperTilesRoundSummary
    {
        /// <summary>
        /// Serialized as "target_key" and "slips"; the slips are the wrongly tapped letters of one
        /// round.
        /// </summary>
        [JsonProperty("target_key")] private readonly string _targetKey;
        [JsonProperty("slips")] private readonly List<BumperTilesAttemptData> _slips;
        
        public BumperTilesRoundSummary(string targetKey, List<BumperTilesAttemptData> attempts)
        {
            _targetKey = targetKey;
            // Stores the list reference given, so later changes to that list show up when this is
            // serialized.
            _slips = attempts;
        }
    }

    struct BumperTilesAttemptData
    {
        [JsonProperty("letter")] private readonly string _letter;
        
        /// <summary>
        /// Keeps only the tapped tile's letter; the car itself is not serialized.
        /// </summary>
        public BumperTilesAttemptData(BumperTilesCar car)
        {
            // Throws if car or its Tile is null.
            _letter = car.Tile.Letter;
        }
    }
}
