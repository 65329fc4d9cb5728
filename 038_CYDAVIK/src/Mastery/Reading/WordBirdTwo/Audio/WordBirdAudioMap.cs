/*
 * Stores one audio category as two serialized parallel lists, where the key at each index pairs
 * with the value at the same index; the CreateAssetMenu entry lets one be created as an asset from
 * the Unity editor menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	[CreateAssetMenu( fileName = "New_WordBirdAudioMap", menuName = "Example Studio/Reading/Word Bird/Create WordBirdAudioMap" )]
	public class WordBirdAudioMap : ScriptableObject
	{
		#region Variables
		[SerializeField] private List<string> _audioKeys;
		public List<string> AudioKeys { get { return _audioKeys; } set { _audioKeys = value; } }

		[SerializeField] private List<string> _audioValues;
		public List<string> AudioValues { get { return _audioValues; } set { _audioValues = value; } }
#endregion
	}
}
