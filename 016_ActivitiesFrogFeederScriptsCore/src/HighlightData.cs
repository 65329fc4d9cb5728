/*
 * One wrong-answer highlight entry: display text, audio address, and flags marking prompt or fly
 * words.
 */
namespace Activities.FrogFeeder.Scripts.Core
{
    public struct HighlightData
    {
        public bool IsPromptWord;
        public bool IsFlyWord;
        public string Text;

        public string VoAddress;
    }
}
