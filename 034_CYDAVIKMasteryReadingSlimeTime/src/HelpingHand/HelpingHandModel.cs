/*
 * Holds the enabled flag and the view configuration given at construction; ViewData cannot be
 * replaced afterwards.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand {
    
    internal class HelpingHandModel : IHelpingHandModel {
        
        public bool IsEnabled { get; set; }

        public HelpingHandViewData ViewData { get; private set; }

        public HelpingHandModel(HelpingHandViewData viewData) {
            ViewData = viewData;
        }

    }

}
