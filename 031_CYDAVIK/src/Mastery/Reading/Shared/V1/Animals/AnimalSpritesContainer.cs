/*
 * Editor-assigned asset mapping letters to sprites. The first exact match in array order wins, and
 * a miss returns null silently.
 */
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animals {
  public class AnimalSpritesContainer : ScriptableObject {

    [SerializeField] private AnimalPair[] _animalPairs;

    public Sprite GetSprite(string letter) {
      foreach (var pair in _animalPairs) {
        if (pair.Letter == letter) {
          return pair.Sprite;
        }
      }
      return null;
    }

    [System.Serializable]
    public struct AnimalPair {
      public string Letter;
      public Sprite Sprite;
    }
  }
}
