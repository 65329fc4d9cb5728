/*
 * Maps every concrete 3D blurt kind to the addressable key of its shared asset, and reports an
 * unmapped kind with BlurtServiceAddressableNotFoundException instead of handing back an empty
 * key. The table is built once in the static initializer, so every caller reads the same mapping
 * without any setup call.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace CYDAVIK.Reading.BlurtService.Blurt_3D
{
    internal static class Blurt3dAddressableKeys
    {
        #region Static Variables
        

        /// <summary>
        /// Holds one row for each of the 22 non-Random values of BlurtType3d. Adding an enum value
        /// without adding a row here makes its lookup throw at run time rather than fail to
        /// compile.
        /// </summary>
        private static readonly Dictionary<BlurtType3d, string> _blurt3dAddressableKeysDictionary = new Dictionary<BlurtType3d, string>
        {
            { BlurtType3d.Berry, "BlurtShared_Berry" },
            { BlurtType3d.Bug, "BlurtShared_Bug" },
            { BlurtType3d.Bunny, "BlurtShared_Bunny" },
            { BlurtType3d.Cloverfield, "BlurtShared_Cloverfield" },
            { BlurtType3d.Garfield, "BlurtShared_Garfield" },
            { BlurtType3d.Ghost, "BlurtShared_Ghost" },
            { BlurtType3d.Punk, "BlurtShared_Punk" },
            { BlurtType3d.Rasta, "BlurtShared_Rasta" },
            { BlurtType3d.Strawberry, "BlurtShared_Strawberry" },
            { BlurtType3d.BlurtType3dLayoutsNotTaxi, "BlurtShared_BlurtType3dLayoutsNotTaxi" },
            { BlurtType3d.BlurtTypeA, "BlurtShared_BlurtTypeA" },
            { BlurtType3d.Dot, "BlurtShared_Dot" },
            { BlurtType3d.EllipseArrowTailDown, "BlurtShared_EllipseArrowTailDown" },
            { BlurtType3d.EllipseArrowTailLeft, "BlurtShared_EllipseArrowTailLeft" },
            { BlurtType3d.EllipseArrowTailRight, "BlurtShared_EllipseArrowTailRight" },
            { BlurtType3d.EllipseTailLeft, "BlurtShared_EllipseTailLeft" },
            { BlurtType3d.EllipseTailRight, "BlurtShared_EllipseTailRight" },
            { BlurtType3d.ImageRightTailLeft, "BlurtShared_ImageRightTailLeft" },
            { BlurtType3d.NormalBlurt, "BlurtShared_NormalBlurt" },
            { BlurtType3d.OutlinedDot, "BlurtShared_OutlinedDot" },
            { BlurtType3d.Standard, "BlurtShared_Standard" },
            { BlurtType3d.Whiteboard, "BlurtShared_Whiteboard" },
        };
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the key for the given kind; for example Ghost yields the Ghost row. Random, or
        /// an integer cast to a value with no row, leaves retVal empty, so the exception is raised
        /// carrying the kind's name.
        /// </summary>
        public static string GetAddressableForBlurtType(BlurtType3d blurtType3d)
        {
            var retVal = "";
            
            if (_blurt3dAddressableKeysDictionary.ContainsKey(blurtType3d))
            {
                retVal = _blurt3dAddressableKeysDictionary[blurtType3d];
            }

            // A single emptiness check covers both an absent row and a row whose key text is
            // empty.
            if (String.IsNullOrEmpty(retVal))
            {
                throw new BlurtServiceAddressableNotFoundException(blurtType3d.ToString());
            }

            return retVal;
        }

        #endregion
    }
}
