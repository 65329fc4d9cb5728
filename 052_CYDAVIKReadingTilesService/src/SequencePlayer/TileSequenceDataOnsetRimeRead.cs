/*
 * Input for an onset-rime read: groups of tiles highlighted step by step at time stamps within one
 * audio clip, plus the highlight color.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.TilesService.Data;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequenceDataOnsetRimeRead : BaseTileSequenceData
    {
        #region Properties
        public List<List<ITile>> TilesPerStep { get; internal set; }
        public List<float> TimeStampsForSteps { get; internal set; }
        public AudioClip AudioClip { get; internal set; }
        public TileMaterialColor NewColor { get; internal set; } 
        #endregion
    
        #region Methods
        public TileSequenceDataOnsetRimeRead(List<List<ITile>> tilesPerStep, List<float> timeStampsForSteps, AudioClip audioClip, TileMaterialColor newColor)
        {
            SequenceType = TileSequenceType.OnsetRimeRead;
            TilesPerStep = tilesPerStep;
            TimeStampsForSteps = timeStampsForSteps;
            AudioClip = audioClip;
            NewColor = newColor;
            
            // Flattens every step into the base Tiles list in step order, so players can cache and
            // restore colors by index. A tile listed in two steps appears twice. A null
            // TilesPerStep throws here.
            Tiles = new List<ITile>();
            foreach (var steps in TilesPerStep)
            {
                foreach (var tile in steps)
                {
                    Tiles.Add(tile);
                }
            }
        } 
        #endregion
    }
}
