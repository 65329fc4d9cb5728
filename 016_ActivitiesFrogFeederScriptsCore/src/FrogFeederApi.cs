/*
 * Reports a correct answer and always returns true to its caller.
 */
namespace Activities.FrogFeeder.Scripts.Core
{
    public class FrogFeederApi
    {
        public bool SubmitCorrectAnswer()
        {
            return true;
        }
    }
}
