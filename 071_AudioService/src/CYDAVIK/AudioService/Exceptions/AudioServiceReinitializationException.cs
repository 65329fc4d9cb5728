/*
 * Exception raised when initialization runs a second time; its message is fixed and takes no
 * arguments.
 */
namespace CYDAVIK.AudioService.Exceptions
{
    public class AudioServiceReinitializationException : AudioServiceException
    {
        public AudioServiceReinitializationException() : base("Can't reinitialize an AudioMixerHandler. Make sure Initialize is only called once.")
        {
            
        }
    }
}
