/*
 * Holds the child paths of the blurt celebration positions and the two tags naming each position's
 * start and end children, read by BlurtCelebrationController.Setup.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScoreBoards
{
    internal class BlurtCelebrationViewData
    {
        public string[] BlurtPositionPaths { get; private set; }
        public string[] StartEndTags { get; private set; }


        public BlurtCelebrationViewData(string[] blurtPositionPaths, string[] startEndTags)
        {
            BlurtPositionPaths = blurtPositionPaths;
            StartEndTags = startEndTags;
        }
    }
}
