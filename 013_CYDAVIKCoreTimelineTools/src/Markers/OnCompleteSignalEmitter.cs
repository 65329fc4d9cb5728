using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.Markers
{
    /// <summary>
    /// Marker type for the completion signal. Type-based lookups match this exact class.
    /// </summary>
    public class OnCompleteSignalEmitter : SignalEmitter
    {
        /// <summary>
        /// Name for when the signal emitter is automatically added to a signal track
        /// </summary>
        public static string NameForAutomatedCreation = "On Complete Signal Emitter";
    }
}
