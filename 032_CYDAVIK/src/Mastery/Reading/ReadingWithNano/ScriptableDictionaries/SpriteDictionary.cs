/*
 * Defines a ScriptableObject asset, created from the editor's Create menu, that maps string keys
 * to sprites through SpriteInfo entries, plus two serialized bundle settings.
 */
using UnityEngine;
using CYDAVIK.Mastery.Reading.Utilities.Collections;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.ScriptableDictionaries
{
    [CreateAssetMenu(fileName = "NewSpritesDictionary",
        menuName = "Example Studio/Reading/Chewy/Create RWN Sprites Dictionary")]
    internal class SpriteDictionary : ScriptableDictionary<SpriteInfo, string, Sprite>
    {
        public bool UseDynamicBundles;
        public string PanelBundleName;
    }
}
