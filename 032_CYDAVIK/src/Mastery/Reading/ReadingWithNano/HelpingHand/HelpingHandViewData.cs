/*
 * Carries the child path that HelpingHandView.OnReady uses to find the pointer RectTransform; it
 * is set only through the constructor.
 */
namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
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
