/*
 * Extends the shared tile model with an elongated-phoneme flag; the six-argument SetupModel runs
 * the shorter overload first, then sets the flag.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentToolTileModel : TileModel, IPhonicsAssessmentToolTileModel
    {
        public void SetupModel(string tileValue, string soundId, bool hasElongatedPhoneme, int index, 
            bool interactable, string analyticsTag)
        {
            SetupModel(tileValue, soundId, index, interactable, analyticsTag);
            HasElongatedPhoneme = hasElongatedPhoneme;
        }

        public bool HasElongatedPhoneme { get; set; }
    }
}
