/*
 * A struct whose one field Newtonsoft.Json serializes under the JSON key "picture_id".
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.PasswordAPI.Payload
{
    public struct SavePicturePasswordPayload
    {
        [JsonProperty("picture_id")] public string PictureID;
    }
}
