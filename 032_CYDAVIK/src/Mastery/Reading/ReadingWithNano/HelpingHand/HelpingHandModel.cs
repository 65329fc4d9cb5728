/*
 * Holds the enabled flag written by the controller's Enable and the view data that HelpingHandView
 * reads in OnReady.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
{
    internal class HelpingHandModel : IHelpingHandModel
    {
        public bool IsEnabled { get; set; }
        public HelpingHandViewData ViewData { get; private set; }

        public HelpingHandModel(HelpingHandViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
