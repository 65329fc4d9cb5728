/*
 * Declares the helping hand model: a settable enabled flag and read-only view data.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
{
    internal interface IHelpingHandModel
    {
        // PROPERTIES
        bool IsEnabled { get; set; }
        HelpingHandViewData ViewData { get; }
    }
}
