namespace CYDAVIK.Mastery.Reading.TrackTracer.GameData
{
    /// <summary>
    /// One round of a level; the letter itself comes with the letter prefabs of the content set.
    /// </summary>
    internal class RoundDataPayload
    {
    }
}
