/*
 * Defines a string-keyed material dictionary on ScriptableDictionary, with MaterialInfo as its
 * serializable entry type.
 */
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScriptableDictionaries
{
    [Serializable]
    internal class MaterialInfo : SerializableKvp<string, Material>
    {
    }


    internal class MaterialDictionary : ScriptableDictionary<MaterialInfo, string, Material>
    {
    }
}
