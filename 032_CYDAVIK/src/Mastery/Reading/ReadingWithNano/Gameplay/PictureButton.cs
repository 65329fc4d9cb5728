namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// The picture on the projector screen: like the ear button, Nano reads the page aloud.
    /// </summary>
    internal class PictureButton : ProjectorButton
    {
    }
}
