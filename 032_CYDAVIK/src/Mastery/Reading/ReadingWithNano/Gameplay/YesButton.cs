namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// Yes in the end dialogue: read the story again.
    /// </summary>
    internal class YesButton : ProjectorButton
    {
    }
}
