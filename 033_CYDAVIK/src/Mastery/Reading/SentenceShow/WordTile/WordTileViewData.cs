/*
 * Carries the names of animator parameters and the text child path used by a word tile's view. All
 * values are set once through the constructor and are read-only afterward. WordTileView uses
 * ResetTrigger in Reset and TextGameObjectPath in OnReady to find the text object, while its
 * SetTrigger takes a name from the caller.
 */
namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    internal class WordTileViewData
    {
        /// <summary>
        /// Trigger name that WordTileView.Reset fires on the animator.
        /// </summary>
        public string ResetTrigger { get; private set; }
        /// <summary>
        /// Path the view searches under the tile's transform in OnReady to find the text object.
        /// </summary>
        public string TextGameObjectPath { get; private set; }
        public string IsLookingFlag { get; private set; }
        public string BlinkTrigger { get; private set; }
        public string BlendInt { get; private set; }
        public string RunRightFlag { get; private set; }
        public string RunLeftFlag { get; private set; }
        public string CelebrateFlag { get; private set; }
        public string WordTrigger { get; private set; }
        public string PhonemesTrigger { get; private set; }
        public string DisappointedTrigger { get; private set; }
        public string DragFlag { get; private set; }
        public string RunTrigger { get; private set; }
        public string StairsTrigger { get; private set; }
        public string PositionInt { get; private set; }
        public string StartPositionFloat { get; private set; }
        public string EnterTrigger { get; private set; }
        public string ToCuckooTrigger { get; private set;}

        /// <summary>
        /// Arguments are assigned in parameter order, so callers must pass the eighteen names in
        /// exactly this sequence. Because every parameter is a string, swapping two of them still
        /// compiles.
        /// </summary>
        public WordTileViewData(
                string resetTrigger,
                string textGameObjectPath,
                string isLookingFlag,
                string blinkTrigger,
                string blendInt,
                string runRightFlag,
                string runLeftFlag,
                string celebrateFlag,
                string wordTrigger,
                string phonemesTrigger,
                string disappointedTrigger,
                string dragFlag,
                string runTrigger,
                string stairsTrigger,
                string positionInt,
                string startPositionFloat,
                string enterTrigger,
                string toCuckooTrigger
			)
        {
            ResetTrigger = resetTrigger;
            TextGameObjectPath = textGameObjectPath;
            IsLookingFlag = isLookingFlag;
            BlinkTrigger = blinkTrigger;
            BlendInt = blendInt;
            RunRightFlag = runRightFlag;
            RunLeftFlag = runLeftFlag;
            CelebrateFlag = celebrateFlag;
            WordTrigger = wordTrigger;
            PhonemesTrigger = phonemesTrigger;
            DisappointedTrigger = disappointedTrigger;
            DragFlag = dragFlag;
            RunTrigger = runTrigger;
            StairsTrigger = stairsTrigger;
            PositionInt = positionInt;
            StartPositionFloat = startPositionFloat;
            EnterTrigger = enterTrigger;
            ToCuckooTrigger = toCuckooTrigger;
        }
    }
}
