/*
 * Holds the hand's enabled flag and the view data, which only the constructor sets.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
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
