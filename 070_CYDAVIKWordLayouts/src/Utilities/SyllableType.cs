/*
 * Syllable kinds; None is 0, so a default value reads as None.
 */
namespace CYDAVIK.WordLayouts.Utilities
{
    public enum SyllableType
    {
        None,
        Consonant,
        Vowel,
        Special
    }
}
