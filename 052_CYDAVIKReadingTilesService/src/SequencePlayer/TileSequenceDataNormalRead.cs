/*
 * Bundles a normal read's tiles, audio clip and the colour tiles take during playback, and sets
 * the sequence type to NormalRead, which is also the base default.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.TilesService.Data;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequenceDataNormalRead: BaseTileSequenceData
    {
        public AudioClip AudioClip { get; internal set; }
        public TileMaterialColor NewColor { get; internal set; }
 
        public TileSequenceDataNormalRead(List<ITile> tiles, AudioClip audioClip, TileMaterialColor newColor) 
        {
            SequenceType = TileSequenceType.NormalRead;
            Tiles = tiles;
            AudioClip = audioClip;
            NewColor = newColor;
        }
    }
}
