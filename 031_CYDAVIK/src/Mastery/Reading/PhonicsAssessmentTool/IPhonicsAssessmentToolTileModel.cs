/*
 * Tile model that adds an elongated-phoneme flag; SetupModel sets the value, sound id, flag,
 * index, interactability and analytics tag.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IPhonicsAssessmentToolTileModel : ITileModel
    {
        bool HasElongatedPhoneme { get; set; }
        void SetupModel(string tileValue, string soundId, bool hasElongatedPhoneme, int index, bool interactable, string analyticsTag);
    }
}
