/*
 * Editor-assigned asset mapping letters to meshes. It returns the shared mesh asset itself, not a
 * copy. A linear scan picks the first exact letter match; a miss logs a warning and yields null.
 */
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animals {
    public class AnimalMeshContainer : ScriptableObject {
        [SerializeField]
        private AnimalSoundPair[] _animalPairs;

        public Mesh CreateAnimalMesh(string letter) {
            foreach (AnimalSoundPair pair in _animalPairs) {
                if (pair.Letter == letter) {
                    return pair.AnimalMesh;
                }
            }
            Debug.LogWarning("Failed to load animal mesh for letter: " + letter);
            return null;
        }

        [System.Serializable]
        public struct AnimalSoundPair
        {
            public string Letter;
            public Mesh AnimalMesh;
        }
    }
}
