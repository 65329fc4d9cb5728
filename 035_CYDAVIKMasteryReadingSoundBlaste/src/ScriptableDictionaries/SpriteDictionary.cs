/*
 * Serializable string-to-Sprite pair type, plus a ScriptableObject dictionary of such pairs that
 * can be created from the editor's asset menu.
 */
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.ScriptableDictionaries
{
    [Serializable]
    class SpriteInfo : SerializableKvp<string, Sprite>
    { }

    [CreateAssetMenu(fileName = "NewSpritesDictionary", menuName = "Example Studio/Reading/Chewy/Create MSB Sprites Dictionary")]
    class SpriteDictionary : ScriptableDictionary<SpriteInfo, string, Sprite>
    { }
}
