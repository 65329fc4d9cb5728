using System;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.Handlers
{
    /// <summary>
    /// Signal handler for the on complete signal
    /// </summary>
    public class OnCompleteSignalHandler : SignalHandler<Action>
    {
        /// <summary>
        /// Name for cross-referencing
        /// </summary>
        public static string SignalAssetNameString = "OnCompleteSignal";

        /// <summary>
        /// OnNotify matches incoming emitters against this name, so the signal asset must carry
        /// exactly this name.
        /// </summary>
        public override string SignalAssetName => SignalAssetNameString;
    }
}
