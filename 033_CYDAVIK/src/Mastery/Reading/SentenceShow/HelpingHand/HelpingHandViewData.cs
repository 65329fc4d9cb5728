namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
    /// <summary>
    /// The path names the pointer's child under the hand's root object.
    /// </summary>
    internal class HelpingHandViewData
    {
        public string PointerViewPath { get; private set; }

        public HelpingHandViewData(string pointerViewPath)
        {
            PointerViewPath = pointerViewPath;
        }
    }
}
