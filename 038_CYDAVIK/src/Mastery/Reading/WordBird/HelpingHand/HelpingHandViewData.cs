/*
 * Carries the hierarchy path that HelpingHandView uses in OnReady to find the pointer's
 * RectTransform.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.HelpingHand
{
    internal class HelpingHandViewData
    {
        public string PointerViewPath { get; private set; }

        public HelpingHandViewData(string pointerViewPath)
        {
            this.PointerViewPath = pointerViewPath;
        }
    }
}
