/*
 * Maps each tileset to its bird house prefab name and reports the name for the active tileset.
 * Init sets the active tileset to Winter and logs a warning, and the setter can change it
 * afterwards. GetAssetName falls back to the Spring name with an error log when the active tileset
 * has no entry, which any enum value other than the constructor's two entries would trigger.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    public class TilesetService : ITilesetService
    {
        private TilesetEnum _activeTileset;
        private Dictionary<TilesetEnum, string> _tilesetData;
        
        public TilesetService()
        {
            _tilesetData = new Dictionary<TilesetEnum, string>{ 
                {TilesetEnum.Spring, "BirdHousePrefab"},
                { TilesetEnum.Winter, "BirdHousePrefabWinter" } 
             };
        }
        
        /// <summary>
        /// Calling Init after the setter overwrites the chosen tileset with Winter.
        /// </summary>
        public void Init() { _activeTileset = TilesetEnum.Winter; Debug.LogWarning( "Method for determining which tileset to use does not exist.  Using " + _activeTileset + " for now!" ); }
        public TilesetEnum ActiveTileset { get { return _activeTileset; } set { _activeTileset = value; } }

        public string GetAssetName { get {
            string ret = "";
            TilesetEnum checkAgainst = ActiveTileset;
            if( _tilesetData.ContainsKey( checkAgainst ) )
            {
                ret = _tilesetData[checkAgainst];
            }else
            {
                Debug.LogError( "Tileset Value missing! Defaulting to Spring. (" + checkAgainst + ")" );
                ret = _tilesetData[TilesetEnum.Spring];
            }
            
            return ret;
        } }
    }
}
