/*
 * Pairs a letter with its phoneme as a struct that Newtonsoft.Json fills through the private
 * setters marked JsonProperty.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	public struct LetterData
	{
		[JsonProperty]
		public string Letter { get; private set; }

		[JsonProperty]
		public string Phoneme { get; private set; }

		public LetterData(string letter, string phoneme)
		{
			Letter = letter;
			Phoneme = phoneme;
		}
	}
}
