/*
 * Editor asset type, creatable from the asset menu, that holds string-keyed sprites as
 * serializable key-value entries.
 */
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities {
  [CreateAssetMenu(fileName = "NewSpritesDictionary", menuName = "Example Studio/Reading/Create SpritesDictionary",
    order = 460)]
  public class SpriteDictionary : ScriptableDictionary<SpriteInfo, string, Sprite> {}

  [System.Serializable]
  public class SpriteInfo : SerializableKvp<string, Sprite> { }
}
