/*
 * Contract for handlers that expose the name of a signal asset.
 */
namespace CYDAVIK.Core.TimelineTools.Handlers {

    public interface ISignalHandler
    {
        string SignalAssetName { get; }
    }
}
