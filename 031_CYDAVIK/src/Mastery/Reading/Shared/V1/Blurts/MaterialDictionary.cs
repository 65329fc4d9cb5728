/*
 * Declares concrete, serializable types so string-to-material pairs can be stored as an
 * editor-created asset, from which BlurtFactory draws blurt materials.
 */
using System;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    [Serializable]
    public class MaterialInfo : SerializableKvp<string, Material> { }

    [CreateAssetMenu(fileName = "NewMaterialsDictionary", menuName = "Example Studio/Reading/Create MaterialsDictionary", order = 450)]
    public class MaterialDictionary : ScriptableDictionary<MaterialInfo, string, Material> { }
}
