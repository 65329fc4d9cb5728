/*
 * Structs that Newtonsoft.Json serializes into login request bodies and fills from login
 * responses. The JsonProperty attributes map the snake_case JSON keys onto the field names.
 */
using Newtonsoft.Json;

namespace CYDAVIK.MasteryLogin.LoginAPI.Payload
{
    /// <summary>
    /// With no attributes, the field names themselves are the JSON keys, and any field left unset
    /// is serialized as null.
    /// </summary>
    internal struct LoginCredentials
    {
        public string username;
        public string password;
        public string username_type;
        public string country_abbrv;
    } 

    /// <summary>
    /// Response shape shared by every login endpoint: the user description plus the session token.
    /// </summary>
    internal struct LoginPayload
    {
        [JsonProperty("user_info")] public LoginUserInfo LoginUserInfo;
        [JsonProperty("token")] public string Token;
    }
    
    internal struct LoginClassroomAttributes
    {
        [JsonProperty("name")] public string Name;
    }
    
    internal struct LoginClassroomInfo
    {
        [JsonProperty("classroom_id")] public string ClassroomId;
        [JsonProperty("attributes")] public LoginClassroomAttributes Attributes;
        [JsonProperty("profile_info")] public LoginProfileInfo[] ProfileInfo;
    }

    internal struct LoginProfileAttributes
    {
        [JsonProperty("name")] public string Name;
        /// <summary>
        /// Avatar and picture password arrive as integers and are passed to Profile unchanged.
        /// </summary>
        [JsonProperty("avatar")] public int Avatar;
        [JsonProperty("picture_password")] public int PicturePassword;
    }
    
    internal struct LoginProfileInfo
    {
        [JsonProperty("profile_id")] public string ProfileID;
        [JsonProperty("attributes")] public LoginProfileAttributes Attributes;
    }

    internal struct LoginUserInfo
    {
        [JsonProperty("user_id")] public string UserID;
        [JsonProperty("user_type")] public string UserType;
        /// <summary>
        /// Free-form string map; the processor reads "name" and "default_classroom_id" from it.
        /// </summary>
        [JsonProperty("attributes")] public System.Collections.Generic.Dictionary<string, string> Attributes;
        [JsonProperty("profile_info")] public LoginProfileInfo[] ProfileInfo;
        /// <summary>
        /// Read by the processor only when user_type is "teacher"; other user types use
        /// profile_info.
        /// </summary>
        [JsonProperty("classroom_info")] public LoginClassroomInfo[] ClassroomInfo;
    }
}
