/*
 * Builds a sound from a config and the clips it gets.
 */
using UnityEngine;

namespace CYDAVIK.AudioServices.V1.Interfaces
{
    public interface ISoundFactory
    {
        ISound Create(ISoundConfig config, AudioClip[] clips);
    }
}
