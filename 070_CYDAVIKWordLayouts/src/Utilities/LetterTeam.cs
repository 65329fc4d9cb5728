/*
 * Plain holder for one chunk of a split word: its letters, whether it counts as vowel, consonant
 * or special, and whether a drop zone should be built for it.
 */
namespace CYDAVIK.WordLayouts.Utilities
{
    public class LetterTeam
    {
        public string Letters;
        public SyllableType Type;
        /// <summary>
        /// Stays false unless the three-argument constructor or a caller sets it.
        /// </summary>
        public bool ShouldHaveDropZone;

        public LetterTeam()
        {
        }

        public LetterTeam(string letters, SyllableType type)
        {
            Letters = letters;
            Type = type;
        }
        
        public LetterTeam(string letters, SyllableType type, bool shouldHaveDropZone)
        {
            Letters = letters;
            Type = type;
            ShouldHaveDropZone = shouldHaveDropZone;
        }
    }
}
