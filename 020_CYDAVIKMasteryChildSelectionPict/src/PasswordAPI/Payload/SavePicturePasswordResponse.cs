/*
 * Outcome of a save request: a payload when Success is true, otherwise the error message.
 */
namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.PasswordAPI.Payload
{
    public class SavePicturePasswordResponse
    {
        public bool Success;
        public string ErrorMessage;
        public SavePicturePasswordPayload Payload;
    }
}
