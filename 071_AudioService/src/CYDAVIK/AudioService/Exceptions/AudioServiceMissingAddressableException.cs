/*
 * Exception raised when an AudioMixer cannot be found under an addressable key; the key is placed
 * in the message text.
 */
namespace CYDAVIK.AudioService.Exceptions
{
    public class AudioServiceMissingAddressableException : AudioServiceException
    {
        public AudioServiceMissingAddressableException(string addressableKey) : base($"Can't initialize an AudioMixerHandler on an AudioService instance without a valid AudioMixer with addressable key {addressableKey}.")
        {
            
        }
    }
}
