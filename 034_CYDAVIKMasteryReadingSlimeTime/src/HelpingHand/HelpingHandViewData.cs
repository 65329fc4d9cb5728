namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand {

    /// <summary>
    /// Holds the path used to find the pointer RectTransform under the hand's canvas.
    /// </summary>
    internal class HelpingHandViewData {

        public string PointerViewPath { get; private set; }

        public HelpingHandViewData(string pointerViewPath) {
            PointerViewPath = pointerViewPath;
        }

    }

}
