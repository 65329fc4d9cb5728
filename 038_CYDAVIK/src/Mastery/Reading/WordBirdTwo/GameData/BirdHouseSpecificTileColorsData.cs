/*
 * JSON shape mapping each tileset enum name to its list of tile color names.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    [Serializable]
    internal class BirdHouseSpecificTileColorsData
    {
        public Dictionary<string, List<string>> BirdHouseSpecificTileColorData;
    }
}
