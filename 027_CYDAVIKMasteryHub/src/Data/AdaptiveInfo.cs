/*
 * Immutable holder of the node map string; it is empty when the hub request failed.
 */
namespace CYDAVIK.MasteryHub.Data
{
    public class AdaptiveInfo
    {
        public string NodeMap { get; }

        public AdaptiveInfo(string nodeMap)
        {
            NodeMap = nodeMap;
        }
    }
}
