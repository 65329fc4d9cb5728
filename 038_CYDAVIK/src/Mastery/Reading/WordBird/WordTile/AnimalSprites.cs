/*
 * Looks up the animal prefab for a letter, ignoring case. The single letters a to z and the
 * digraphs ch, sh and th each select one entry of a serialized prefab array. Any other input is
 * logged and returns null.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal class AnimalSprites : MonoBehaviour
	{
		/// <summary>
		/// The order must be a to z at indices 0 to 25, then ch, sh and th at 26 to 28, so 29
		/// entries are needed for every case to resolve.
		/// </summary>
		[SerializeField] private GameObject[] AnimalPrefabs;

		/// <summary>
		/// return: animal sprite corresponding to the given letter
		/// </summary>
		/// <param name="letter"></param>
		/// <returns></returns>
		public GameObject GetAnimalLetter(string letter)
		{
			// Lowercasing lets "B" and "Sh" match the cases "b" and "sh". A null letter throws
			// here, before the switch is reached.
			letter = letter.ToLower();

			switch (letter)
			{
				case "a":
					return AnimalPrefabs[0];

				case "b":
					// For example, "C" becomes "c" and returns index 2, its position in the
					// alphabet counting from zero.
					return AnimalPrefabs[1];

				case "c":
					return AnimalPrefabs[2];

				case "d":
					return AnimalPrefabs[3];

				case "e":
					return AnimalPrefabs[4];

				case "f":
					return AnimalPrefabs[5];

				case "g":
					return AnimalPrefabs[6];

				case "h":
					return AnimalPrefabs[7];

				case "i":
					return AnimalPrefabs[8];

				case "j":
					return AnimalPrefabs[9];

				case "k":
					return AnimalPrefabs[10];

				case "l":
					return AnimalPrefabs[11];

				case "m":
					return AnimalPrefabs[12];

				case "n":
					return AnimalPrefabs[13];

				case "o":
					return AnimalPrefabs[14];

				case "p":
					return AnimalPrefabs[15];

				case "q":
					return AnimalPrefabs[16];

				case "r":
					return AnimalPrefabs[17];

				case "s":
					return AnimalPrefabs[18];

				case "t":
					return AnimalPrefabs[19];

				case "u":
					return AnimalPrefabs[20];

				case "v":
					return AnimalPrefabs[21];

				case "w":
					return AnimalPrefabs[22];

				case "x":
					return AnimalPrefabs[23];

				case "y":
					return AnimalPrefabs[24];

				case "z":
					return AnimalPrefabs[25];

				case "ch":
					return AnimalPrefabs[26];

				case "sh":
					return AnimalPrefabs[27];

				case "th":
					return AnimalPrefabs[28];
			}

			// An empty string, or a multi-letter string other than the three digraphs, ends here,
			// so callers must handle a null prefab.
			Debug.Log("No animal letter found for " + letter);
			return null;
		}
	}
}
