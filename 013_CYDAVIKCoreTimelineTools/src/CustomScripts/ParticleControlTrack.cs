/*
 * Declares a Timeline track that holds ParticleControlAsset clips and binds to a ParticleSystem.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [TrackClipType(typeof(ParticleControlAsset))]
    [TrackBindingType(typeof(ParticleSystem))]
    [TrackColor(0.09411765f, 0.5019608f, 0.654902f)]
    public class ParticleControlTrack : TrackAsset
    {
    }
}
