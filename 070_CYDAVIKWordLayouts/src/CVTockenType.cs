namespace CYDAVIK.WordLayouts
{
    /// <summary>
    /// Defines the type of syllable token.
    /// </summary>
    public enum CVTockenType
    {
        Consonant,
        Vowel
    }
}
