namespace CYDAVIK.Mastery.Reading.Results
{
    /// <summary>
    /// The results scene's service as the results context binds it; it declares no members.
    /// </summary>
    public interface IResultsSceneService
    {
    }
}
