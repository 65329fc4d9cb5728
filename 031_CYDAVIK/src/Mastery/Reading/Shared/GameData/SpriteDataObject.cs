/*
 * ScriptableObject asset holding a sprite array that is filled in the inspector and exposed
 * without a setter.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.GameData
{
    public class SpriteDataObject : ScriptableObject
    {
        [SerializeField] private Sprite[] _sprites;
        public Sprite[] Sprites => _sprites;
    }
}
