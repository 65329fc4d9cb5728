/*
 * ScriptableObject asset holding a texture array that is filled in the inspector and exposed
 * without a setter.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.GameData
{
    public class TextureDataObject : ScriptableObject
    {
        [SerializeField] private Texture[] _textures;
        public Texture[] Textures => _textures;
    }
}
