using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.Markers
{
    /// <summary>
    /// Marker type for pause points. Type-based lookups match this exact class.
    /// </summary>
    public class PausePointSignalEmitter : SignalEmitter
    {
        /// <summary>
        /// Name for when the signal emitter is automatically added to a signal track
        /// </summary>
        public static string NameForAutomatedCreation = "Pause Point Signal Emitter";
    }
}
