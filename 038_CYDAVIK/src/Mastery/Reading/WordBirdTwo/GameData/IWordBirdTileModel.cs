/*
 * Extends the shared tile model with a one-call setup of value, sound, flags, index and analytics
 * tag, plus an elongated-phoneme flag.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
	internal interface IWordBirdTileModel : ITileModel
	{
		void SetupModel(string tileValue, string soundId, bool hasElongatedPhoneme, int index, bool interactable, string analyticsTag, bool isVowel);

		bool HasElongatedPhoneme { get; set; }
	}
}
