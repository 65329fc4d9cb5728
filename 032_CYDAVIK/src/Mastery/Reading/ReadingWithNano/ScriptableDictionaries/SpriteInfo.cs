/*
 * A serializable string-to-sprite pair for SpriteDictionary that also stores bundle and asset name
 * strings.
 */
using System;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.ScriptableDictionaries
{
    [Serializable]
    public class SpriteInfo : SerializableKvp<string, Sprite>
    {
        public string BundleName;
        public string AssetName;
    }
}
