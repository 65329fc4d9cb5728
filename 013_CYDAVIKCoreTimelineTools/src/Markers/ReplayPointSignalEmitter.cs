using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.Markers
{
    /// <summary>
    /// Marker type for replay points, which the pause handler searches for by asset name.
    /// </summary>
    public class ReplayPointSignalEmitter : SignalEmitter
    {
        /// <summary>
        /// Name for when the signal emitter is automatically added to a signal track
        /// </summary>
        public static string NameForAutomatedCreation = "Replay Point Signal Emitter";
    }
}
