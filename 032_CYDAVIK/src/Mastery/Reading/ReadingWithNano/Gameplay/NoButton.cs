namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// No in the end dialogue: say goodbye and end the game.
    /// </summary>
    internal class NoButton : ProjectorButton
    {
    }
}
