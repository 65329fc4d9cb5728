/*
 * Carries the child path that HelpingHandView uses in OnReady to find its pointer RectTransform.
 */
namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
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
