/*
 * Editor-assigned asset that maps letters to animal prefabs and can instantiate the first prefab
 * whose letter matches exactly. Lookups are linear scans in array order. A letter with no match
 * logs an error and returns null.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animals {
  public class AnimalLettersContainer : ScriptableObject {
    [SerializeField] AnimalSoundPair[] _animalPairs;

    public Animator CreateAnimal(string letter) {
      foreach (var pair in _animalPairs) {
        if (pair.Letter == letter) {
          // Returns null if the prefab has no Animator; the new instance stays in the scene either
          // way.
          return Instantiate(pair.AnimalPrefab).GetComponent<Animator>();
        }
      }

      Debug.LogError("Failed to load animal phoneme for letter: " + letter);
      return null;
    }

    public GameObject CreateAnimalLetterGameObject(string letter) {
      foreach (var pair in _animalPairs) {
        if (pair.Letter == letter) {
          return Instantiate(pair.AnimalPrefab);
        }
      }

      Debug.LogError("Failed to load animal gameobject for letter: " + letter);
      return null;
    }

    /// <summary>
    /// Same exact-match scan without instantiating anything, so callers can check before creating.
    /// </summary>
    public bool AnimalLetterExists(string letter) {
      foreach (var pair in _animalPairs) {
        if (pair.Letter == letter) {
          return true;
        }
      }

      return false;
    }

    [System.Serializable]
    public struct AnimalSoundPair {
      public string Letter;
      public GameObject AnimalPrefab;
    }
  }
}
