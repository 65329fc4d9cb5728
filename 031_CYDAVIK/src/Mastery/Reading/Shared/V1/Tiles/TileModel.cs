using System;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    /// <summary>
    /// Base Model for all Tiles.
    /// </summary>
    public class TileModel : ITileModel
    {
        /// <summary>
        /// Index is set only through SetupModel and is read-only from outside.
        /// </summary>
        private int _index;
        private int _tileSize;

        /// <summary>
        /// Size is set separately from the text and sound values, so a tile model needs both
        /// SetupModel calls to be complete.
        /// </summary>
        public void SetupModel(int tileSize)
        {
            _tileSize = tileSize;
        }
        
        /// <summary>
        /// Sets this tile's text and sound.
        /// </summary>
        public void SetupModel(string tileValue, string soundId, int index, bool interactable, string analyticsTag)
        {
            TileValue = tileValue;
            SoundId = soundId;
            _index = index;
            Interactable = interactable;
            AnalyticsTag = analyticsTag;
        }

        /// <summary>
        /// The text value that this Tile represents.
        /// </summary>
        public string TileValue { get; set; }
        
        /// <summary>
        /// The sound id associated with this Tile.
        /// </summary>
        public string SoundId { get; set; }
        
        /// <summary>
        /// Whether or not this tile is active.
        /// </summary>
        public bool Interactable { get; set; }
        
        /// <summary>
        /// This Tile's index within it's container.
        /// </summary>
        public int Index => _index;
        
        /// <summary>
        /// This Tile's length. Value is between 0-3(1-4 tiles).
        /// </summary>
        public int TileSize => _tileSize;

        public string AnalyticsTag { get; set; }

        public TileModel()
        {
        }
    }
}
