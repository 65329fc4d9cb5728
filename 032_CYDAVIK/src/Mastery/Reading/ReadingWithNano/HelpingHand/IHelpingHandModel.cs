/*
 * Holds the helping hand's enabled flag and the view data used to configure its view.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
{
  internal interface IHelpingHandModel
  {
    bool IsEnabled { get; set; }
    HelpingHandViewData ViewData { get; }
  }
}
