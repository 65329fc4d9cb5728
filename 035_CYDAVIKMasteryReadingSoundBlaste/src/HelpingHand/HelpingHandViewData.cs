/*
 * Carries the child path the view uses to find the pointer RectTransform under its canvas.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
{
   internal class HelpingHandViewData
   {
      public string PointerViewPath { get; private set; }

      public HelpingHandViewData(string pointerViewPath)
      {
         PointerViewPath = pointerViewPath;
      }
   }
}
