/*
 * Holds the helping hand's enabled flag and the view configuration given at construction, which
 * HelpingHandView reads in OnReady.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBird.HelpingHand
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
