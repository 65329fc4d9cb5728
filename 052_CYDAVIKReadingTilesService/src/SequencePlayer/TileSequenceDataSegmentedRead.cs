/*
 * Input for a segmented read: tiles paired by index with audio clips, one clip per tile. Both
 * lists are kept by reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.SequencePlayer
{
    public class TileSequenceDataSegmentedRead : BaseTileSequenceData
    {
        #region Properties
        public List<AudioClip> AudioClips { get; internal set; } 
        #endregion

        #region Local Methods
        public TileSequenceDataSegmentedRead(List<ITile> tiles, List<AudioClip> audioClips)
        {
            SequenceType = TileSequenceType.SegmentedRead;
            Tiles = tiles;
            AudioClips = audioClips;
        }
        #endregion
    }
}
