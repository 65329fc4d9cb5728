namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// The arrow button: goes to the next page.
    /// </summary>
    internal class NextButton : ProjectorButton
    {
    }
}
