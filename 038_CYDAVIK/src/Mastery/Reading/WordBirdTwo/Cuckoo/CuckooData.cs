/*
 * Inspector-edited asset listing cuckoo texture variations; CuckooController loads it by the name
 * CuckooData and cycles through a shuffled copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo
{
    [CreateAssetMenu(fileName = "New_CuckooData", menuName = "Sample Studio/Reading/Word Bird/Create CuckooData")]
    public class CuckooData : ScriptableObject
    {
        [SerializeField] private List<Texture> _textureVariationList;

        public List<Texture> TextureVariationList => _textureVariationList;
    }
}
