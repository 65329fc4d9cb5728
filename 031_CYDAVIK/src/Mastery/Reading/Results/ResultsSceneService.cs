/*
 * Empty implementation of IResultsSceneService, bound as a singleton.
 */
namespace CYDAVIK.Mastery.Reading.Results
{
    public class ResultsSceneService : IResultsSceneService
    {
    }
}
