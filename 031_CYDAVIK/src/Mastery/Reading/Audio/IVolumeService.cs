/*
 * Sets and reads a float volume for each AudioOutputChannel.
 */
using CYDAVIK.AudioServices.V1.Core;

namespace CYDAVIK.Mastery.Reading.Audio
{
    public interface IVolumeService
    {
        void SetVolume(AudioOutputChannel channel, float volume);
        float GetVolume(AudioOutputChannel channel);
    }
}
