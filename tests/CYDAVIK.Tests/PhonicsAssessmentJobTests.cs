using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The phonics assessment tool (031) played by the host's phonics-assessment program, the game's part that calls it,
    /// with host/inputs/phonics-assessment.txt: each of the three round kinds is answered wrong (the tiles are
    /// disappointed, the tray empties) and then right, and PlayGame's promise resolves after the last round.
    /// </summary>
    [Collection("EngineLoop")]
    public class PhonicsAssessmentJobTests : HostJobTests
    {
        [Fact]
        public void EachRoundKindTakesAWrongAnswerWithItsFeedbackThenTheRightOneUntilPlayGameResolves()
        {
            Run("phonics-assessment", out string log, program: "phonics-assessment");
            AssertInOrder(log,
                "[phonics] round 1 IsolateTheLetter (cat)", "[phonics] tray c o t", "[phonics] wrong", "[phonics] tray c _ t", "[phonics] tray c a t",
                "[phonics] round 2 BuildAWord (sun)", "[phonics] tray n u s", "[phonics] wrong", "[phonics] tray _ _ _", "[phonics] tray s u n",
                "[phonics] round 3 FindTheWord (map)", "[phonics] tray mop", "[phonics] wrong", "[phonics] tray _", "[phonics] tray map",
                "[phonics] PlayGame resolved: 3 rounds played");
        }
    }
}
