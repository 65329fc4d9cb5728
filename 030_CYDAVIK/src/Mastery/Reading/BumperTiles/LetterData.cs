namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    // /// <summary>
    // /// A class that contains a Letter and its Phoneme under sound name
    // /// </summary>
    public struct LetterData
    {
        public string Letter { get; private set; }
        public string Phoneme { get; private set; }

        /// <summary>
        /// Pairs a letter with the sound name of its phoneme.
        /// </summary>
        public LetterData(string letter, string phoneme)
        {
            Letter = letter;
            Phoneme = phoneme;
        }
    }
}
