/*
 * Whether the helping hand is on, and the data its view is drawn from.
 */
namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
{
    internal interface IHelpingHandModel
    {
        bool IsEnabled { get; set; }
        HelpingHandViewData ViewData { get; }
    }
}
