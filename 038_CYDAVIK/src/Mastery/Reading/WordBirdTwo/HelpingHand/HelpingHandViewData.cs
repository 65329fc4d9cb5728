/*
 * Carries the path used to locate the helping-hand pointer view.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.HelpingHand
{
    internal class HelpingHandViewData
    {
        public string PointerViewPath { get; private set; }

        public HelpingHandViewData(string pointerViewPath) {
            PointerViewPath = pointerViewPath;
        }
    }
}
