/*
 * Names the four sequence kinds and provides the base for their data objects, which share the kind
 * tag and the list of blurts. The setters are internal, so only this assembly fills them.
 */
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService.Shared;

namespace CYDAVIK.Reading.BlurtService.SequencePlayer
{
    public enum BlurtSequenceType
    {
        SegmentedRead = 0,
        ElongatedRead = 1,
        NormalRead = 2,
        ElongatedAndNormalRead = 3,
    }
    
    public abstract class BaseBlurtSequenceData
    {
        #region Properties

        public BlurtSequenceType SequenceType { get; internal set; }
        
        public List<Blurt> Blurts { get; internal set; }

        #endregion
    }
}
