using CYDAVIK.Reading.BlurtService.Blurt_2D;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.PhonemeService;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.Shared
{
    /// <summary>
    /// What a blurt is made with: the phoneme its mouth shows and its scale.
    /// </summary>
    public abstract class BlurtData
    {
        #region Properties

        public PhonemeType PhonemeType { get; set; }

        public Vector3 Scale { get; set; } = Vector3.one;

        #endregion
    }

    public class BlurtData2D : BlurtData
    {
        /// <summary>
        /// Random is replaced by the factory with the next type of its exhaustive random list.
        /// </summary>
        public BlurtType2d BlurtType { get; set; }
    }

    public class BlurtData3D : BlurtData
    {
        /// <summary>
        /// Random is replaced by the factory with the next type of its exhaustive random list.
        /// </summary>
        public BlurtType3d BlurtType { get; internal set; }

        public BlurtData3D(BlurtType3d blurtType)
        {
            BlurtType = blurtType;
        }
    }
}
