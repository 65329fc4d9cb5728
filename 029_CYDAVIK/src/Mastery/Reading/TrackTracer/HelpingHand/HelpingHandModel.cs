/*
 * Holds the helping hand's enabled flag, written by its controller, plus view data fixed at
 * construction.
 */
namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
{
    internal class HelpingHandModel : IHelpingHandModel
    {
        public bool IsEnabled { get; set; }
        public HelpingHandViewData ViewData { get; private set; }

        public HelpingHandModel(HelpingHandViewData viewData)
        {
            this.ViewData = viewData;
        }
    }
}
