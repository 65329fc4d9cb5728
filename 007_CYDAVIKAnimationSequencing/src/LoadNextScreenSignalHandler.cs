using System;
using CYDAVIK.Core.TimelineTools.Handlers;


namespace CYDAVIK.AnimationSequencing
{
    /// <summary>
    /// A custom signal handler that is fired when a signal is reached named <see cref="SignalAssetNameString"/>.
    /// </summary>
    public class LoadNextScreenSignalHandler : SignalHandler<Action>
    {
        /// <summary>
        /// This is a mutable static, so changing it at runtime changes which signal asset name
        /// every handler matches.
        /// </summary>
        public static string SignalAssetNameString = "LoadNextScreenSignal";
        
        /// <summary>
        /// The handler only reacts to a signal whose asset name is exactly this string.
        /// </summary>
        public override string SignalAssetName => SignalAssetNameString;
    }
}
