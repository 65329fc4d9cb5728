/*
 * Tile model that adds an elongated-phoneme flag to the shared TileModel; the wider SetupModel
 * fills the base fields first, then the flag.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal class WordBirdTileModel : TileModel, IWordBirdTileModel
    {
        public void SetupModel(string tileValue, string soundId, bool hasElongatedPhoneme, int index, bool interactable, string analyticsTag, bool isVowel)
        {
            SetupModel(tileValue, soundId, index, interactable, analyticsTag);
            HasElongatedPhoneme = hasElongatedPhoneme;
        }

        public bool HasElongatedPhoneme { get; set; }
    }
}
