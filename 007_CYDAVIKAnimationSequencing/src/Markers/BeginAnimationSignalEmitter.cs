/*
 * A Timeline SignalEmitter subtype whose only addition is a static name string.
 */
using UnityEngine.Timeline;

namespace CYDAVIK.AnimationSequencing.Markers
{
    public class BeginAnimationSignalEmitter : SignalEmitter
    {
        public static string NameForAutomatedCreation = "Begin Animation Signal Emitter";
    }
}
