/*
 * Defines the 2D blurt colour kinds and a blurt subclass that runs the shared blurt setup and then
 * records which kind it was created from.
 */
using CYDAVIK.Reading.BlurtService.Shared;
using Random = UnityEngine.Random;

namespace CYDAVIK.Reading.BlurtService.Blurt_2D
{
    public enum BlurtType2d
    {
        /// <summary>
        /// Random has no entry in Blurt2dAddressableKeys, so a key lookup for it throws.
        /// </summary>
        Random = 0,
        Blue = 1,
        Green = 2,
        LightBlue = 3,
        Orange = 4,
        Pink = 5,
        Red = 6,
    }
    
    public class Blurt2d : Shared.Blurt
    {
        #region Properties

        public BlurtType2d BlurtType { get; private set; }

        #endregion
        
        #region Internal Methods

        internal void Init(BlurtData2D blurtData)
        {
            base.Init(blurtData);
            
            // Assigned after base.Init so the stored kind matches the data passed in.
            BlurtType = blurtData.BlurtType;
        }

        #endregion
    }
}
