/*
 * Reports device and OS details by reading Unity's SystemInfo, Screen and Application values on
 * each call, without caching them. Enum values are turned into strings. Device type becomes
 * console, desktop, tablet, phone or unidentified, and network reachability becomes a readable
 * label.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Core.Analytics.Client.Device
{
    public class DefaultDeviceInfoProvider : IDeviceInfoProvider
    {
        public string GetDeviceId()
        {
            // SessionInfoProvider reads this once at construction and sends it as device_id with
            // every event.
            return SystemInfo.deviceUniqueIdentifier;
        }

        public string GetDeviceName()
        {
            return SystemInfo.deviceName;
        }

        public string GetDeviceModel()
        {
            return SystemInfo.deviceModel;
        }

        public string GetDeviceOSFamily()
        {
            // Gives the enum member name, for example "Windows" or "MacOSX".
            return SystemInfo.operatingSystemFamily.ToString();
        }

        public string GetOSName()
        {
            return SystemInfo.operatingSystem;
        }

        public string GetOSVersion()
        {
            return SystemInfo.operatingSystem;
        }

        public int GetProcessorCount()
        {
            return SystemInfo.processorCount;
        }

        public string GetProcessorType()
        {
            return SystemInfo.processorType;
        }

        /// <summary>
        /// Unity reports this value in megabytes.
        /// </summary>
        public int GetSystemMemory()
        {
            return SystemInfo.systemMemorySize;
        }

        public string GetCurrentResolution()
        {
            // Uses Resolution.ToString, so the value is one formatted text rather than separate
            // numbers.
            return Screen.currentResolution.ToString();
        }

        public string GetUnityVersion()
        {
            return Application.unityVersion;
        }

        public string GetDeviceType()
        {
            string type;
            switch (SystemInfo.deviceType)
            {
                case DeviceType.Console:
                    type = "console";
                    break;
                case DeviceType.Desktop:
                    type = "desktop";
                    break;
                case DeviceType.Handheld:
                    // Handheld devices are split further by their physical screen size.
                    type = GetHandheldType();
                    break;
                default:
                    type = "unidentified";
                    break;
            }

            return type;
        }

        public string GetManufacturerName()
        {
            return SystemInfo.deviceModel;
        }

        /// <summary>
        /// Dividing the diagonal in pixels by dpi gives inches, and 7 inches or more counts as a
        /// tablet. For 1080x1920 at 440 dpi the diagonal is about 2203 px, or 5.0 inches, so the
        /// device is a phone. For 1536x2048 at 264 dpi it is 2560 px, or 9.7 inches, so the device
        /// is a tablet. When Screen.dpi is 0 the float division gives infinity, which also counts
        /// as a tablet.
        /// </summary>
        private string GetHandheldType()
        {
            // note*: screen size (in inches) = diagonal resolution (in pixels) / dpi
            if (Mathf.Sqrt(Mathf.Pow(Screen.height, 2) + Mathf.Pow(Screen.width, 2)) / Screen.dpi >= 7.0f)
            {
                return "tablet";
            }

            return "phone";
        }

        public string GetConnectionType()
        {
            string type;
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    type = "Mobile Data Network";
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    type = "Local Area Network";
                    break;
                case NetworkReachability.NotReachable:
                    type = "Not Reachable";
                    break;
                default:
                    type = "Undefined.";
                    break;
            }

            return type;
        }
    }
}
