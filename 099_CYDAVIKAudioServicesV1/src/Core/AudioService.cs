/*
 * An empty class implementing IAudioService, which itself declares no members.
 */
using CYDAVIK.AudioServices.V1.Interfaces;

namespace CYDAVIK.AudioServices.V1.Core
{
    public class AudioService : IAudioService
    {
    }
}
