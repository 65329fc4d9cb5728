/*
 * Holds the launch event and the three plain data classes it nests. SystemEventSubscriber.Launched
 * fills AppInfo and DeviceInfo from the client's info providers and passes an empty GeoInfo. Each
 * nested field has a snake_case JsonProperty name, which becomes its key in the serialized
 * payload.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Generic.System
{
    public struct SystemLaunchEvent : IEvent<SystemLaunchEvent>
    {
        public string EventType => "system.launch";

        /// <summary>
        /// JsonRequired makes Newtonsoft.Json reject a null or missing value. A default-constructed
        /// struct has all three properties null, so it fails to serialize until each one is set.
        /// </summary>
        [JsonRequired]
        public AppInfo AppInfo { get; set; }
        [JsonRequired]
        public GeoInfo GeoInfo { get; set; }
        [JsonRequired]
        public DeviceInfo DeviceInfo { get; set; }
    }

    /// <summary>
    /// Every field is a string, latitude and longitude included. The launch handler assigns none of
    /// them, so in the launch event they all stay null.
    /// </summary>
    public class GeoInfo
    {
        [JsonProperty("area_code")]
        public string AreaCode;

        [JsonProperty("city")]
        public string City;

        [JsonProperty("continent_code")]
        public string ContinentCode;

        [JsonProperty("country_code")]
        public string CountryCode;

        [JsonProperty("country_code3")]
        public string CountryCode3;

        [JsonProperty("country_name")]
        public string CountryName;

        [JsonProperty("dma_code")]
        public string DmaCode;

        [JsonProperty("latitude")]
        public string Latitude;

        [JsonProperty("longitude")]
        public string Longitude;

        [JsonProperty("postal_code")]
        public string PostalCode;

        [JsonProperty("region")]
        public string Region;

        [JsonProperty("time_zone")]
        public string TimeZone;
    }

    public class AppInfo
    {
        [JsonProperty("app_name")]
        public string AppName;

        [JsonProperty("app_store")]
        public string AppStore;

        [JsonProperty("app_version")]
        public string AppVersion;

        [JsonProperty("unity_version")]
        public string UnityVersion;
    }

    public class DeviceInfo
    {
        [JsonProperty("device_type")]
        public string DeviceType;

        [JsonProperty("device_model")]
        public string DeviceModel;

        [JsonProperty("device_uuid")]
        public string DeviceUUID;

        [JsonProperty("device_name")]
        public string DeviceName;

        [JsonProperty("operating_system")]
        public string OperatingSystem;

        [JsonProperty("operating_system_family")]
        public string OperatingSystemFamily;

        /// <summary>
        /// Integer fields default to 0 rather than null, so an unset count cannot be told apart
        /// from a real zero.
        /// </summary>
        [JsonProperty("processor_count")]
        public int ProcessorCount;

        [JsonProperty("processor_type")]
        public string ProcessorType;

        [JsonProperty("system_memory")]
        public int SystemMemory;

        [JsonProperty("resolution")]
        public string Resolution;

        [JsonProperty("connection_type")]
        public string ConnectionType;

        /// <summary>
        /// The launch handler does not assign the browser fields or the user agent, so they stay
        /// null in that event.
        /// </summary>
        [JsonProperty("browser_name")]
        public string BrowserName;

        [JsonProperty("browser_version")]
        public string BrowserVersion;

        [JsonProperty("user_agent")]
        public string UserAgent;
    }

}
