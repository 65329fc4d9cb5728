/*
 * Helping hand model: an enabled flag and its view data.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand
{
    internal interface IHelpingHandModel
    {
        bool IsEnabled { get; set; }

        HelpingHandViewData ViewData { get; }
    }
}
