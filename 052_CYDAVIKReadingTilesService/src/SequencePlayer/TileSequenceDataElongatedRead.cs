/*
 * Bundles an elongated read's tiles, audio clip, per-tile timestamps and highlight colour, and
 * fixes the sequence type to ElongatedRead.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.TilesService.Data;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequenceDataElongatedRead: BaseTileSequenceData
    {
        public AudioClip AudioClip { get; internal set; }
        /// <summary>
        /// Seconds from audio start, one per tile: 0.5 then 1.2 become waits of 500 ms then 700 ms.
        /// </summary>
        public List<float> TimeStamps { get; internal set; }
        public TileMaterialColor NewColor { get; internal set; }
 
        public TileSequenceDataElongatedRead(List<ITile> tiles, AudioClip audioClip, List<float> timeStamps, TileMaterialColor newColor) 
        {
            SequenceType = TileSequenceType.ElongatedRead;
            Tiles = tiles;
            AudioClip = audioClip;
            TimeStamps = timeStamps;
            NewColor = newColor;
        }
    }
}
