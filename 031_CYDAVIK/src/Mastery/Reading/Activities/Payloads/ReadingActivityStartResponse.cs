/*
 * Activity start reply. The info is under "activity_data" and the instance id under "activity_id",
 * along with an untyped blob of activity data that can be converted on demand. The generic
 * subclass adds two content properties of the caller's type.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ReadingActivityStartResponse : IActivityStartResponse
    {
        /// <summary>
        /// Shared instance whose properties are all null.
        /// </summary>
        public static ReadingActivityStartResponse Empty { get; private set; }

        [JsonProperty("activity_data")]
        public IActivityInfo ActivityInfo { get; set; }

        [JsonProperty("activity_id")]
        public string ActivityInstanceId { get; set; }

        public IDynamicObject ActivitySpecificClientData { get; set; }

        static ReadingActivityStartResponse()
        {
            Empty = new ReadingActivityStartResponse();
        }

        /// <summary>
        /// Converts the untyped data to T through the dynamic object. When no data is present it
        /// returns default(T): null for reference types, zero or false for value types.
        /// </summary>
        public T GetActivityData<T>()
        {
            if (ActivitySpecificClientData != null)
            {
                return ActivitySpecificClientData.ToObject<T>();
            }
            return default(T);
        }
    }

    public class ReadingActivityStartResponse<T> : ReadingActivityStartResponse, IActivityStartResponse<T>
    {
        public T ActivityContentInfo { get; set; }
        public T GameData { get; set; }
    }
}
