namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// The ear button: Nano reads the page aloud.
    /// </summary>
    internal class PlayButton : ProjectorButton
    {
    }
}
