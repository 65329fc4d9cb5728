/*
 * Maps each concrete 2D blurt colour to the addressable key of its prefab. A missing mapping is
 * turned into a BlurtServiceAddressableNotFoundException instead of returning a key nothing can
 * load.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Reading.BlurtService.Exceptions;
using CYDAVIK.Reading.BlurtService.Shared;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace CYDAVIK.Reading.BlurtService.Blurt_2D
{
    internal static class Blurt2dAddressableKeys
    {
        #region Static Variables
        

        /// <summary>
        /// Built once in the static initializer with six entries, one per colour;
        /// BlurtType2d.Random has no row, so looking it up throws.
        /// </summary>
        private static readonly Dictionary<BlurtType2d, string> _blurt2dAddressableKeysDictionary = new Dictionary<BlurtType2d, string>
        {
            { BlurtType2d.Blue, "2D_Blurt_Blue_Prefab" },
            { BlurtType2d.Green, "2D_Blurt_Green_Prefab" },
            { BlurtType2d.LightBlue, "2D_Blurt_LightBlue_Prefab" },
            { BlurtType2d.Orange, "2D_Blurt_Orange_Prefab" },
            { BlurtType2d.Pink, "2D_Blurt_Pink_Prefab" },
            { BlurtType2d.Red, "2D_Blurt_Red_Prefab" },
        };
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the key for the given type, for example the Pink prefab key for Pink. For
        /// Random, or an integer cast to a value with no row, retVal is left empty and the
        /// exception is raised with the type's name.
        /// </summary>
        public static string GetAddressableForBlurtType(BlurtType2d blurtType2d)
        {
            var retVal = "";
            
            if (_blurt2dAddressableKeysDictionary.ContainsKey(blurtType2d))
            {
                retVal = _blurt2dAddressableKeysDictionary[blurtType2d];
            }

            if (String.IsNullOrEmpty(retVal))
            {
                throw new BlurtServiceAddressableNotFoundException(blurtType2d.ToString());
            }

            return retVal;
        }

        #endregion
    }
}
