/*
 * Lists the 3D blurt kinds and defines a blurt subclass. The subclass runs the shared blurt setup
 * and then stores which kind its data named, so callers can read it back.
 */
using CYDAVIK.Reading.BlurtService.Shared;
using Random = UnityEngine.Random;

namespace CYDAVIK.Reading.BlurtService.Blurt_3D
{
    public enum BlurtType3d
    {
        /// <summary>
        /// Random has no entry in Blurt3dAddressableKeys, so asking for its key throws
        /// BlurtServiceAddressableNotFoundException.
        /// </summary>
        Random = 0,
        Berry = 1,
        Bug = 2,
        Bunny = 3,
        Cloverfield = 4,
        Garfield = 5,
        Ghost = 6,
        Punk = 7,
        Rasta = 8,
        Strawberry = 9,
        BlurtType3dLayoutsNotTaxi = 10,
        BlurtTypeA = 11,
        Dot = 12,
        EllipseArrowTailDown = 13,
        EllipseArrowTailLeft = 14,
        EllipseArrowTailRight = 15,
        EllipseTailLeft = 16,
        EllipseTailRight = 17,
        ImageRightTailLeft = 18,
        NormalBlurt = 19,
        OutlinedDot = 20,
        Standard = 21,
        Whiteboard = 22,
    }
    
    public class Blurt3d : Shared.Blurt
    {
        #region Properties

        public BlurtType3d BlurtType { get; private set; }
        
        #endregion
        
        #region Internal Methods

        internal void Init(BlurtData3D blurtData)
        {
            base.Init(blurtData);
            
            // Set after base.Init so the stored kind always matches the data this blurt was
            // initialised with.
            BlurtType = blurtData.BlurtType;
        }

        #endregion
    }
}
