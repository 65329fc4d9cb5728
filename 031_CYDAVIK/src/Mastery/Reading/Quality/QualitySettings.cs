/*
 * Treats an Android device with at most 2500 MB of system memory as low end, and gives such
 * devices an empty video suffix and all others "_HD".
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Quality
{
    public class QualitySettings : IQualitySettings
    {
        public bool IsLowEndDevice()
        {
            RuntimePlatform platform = Application.platform;

         
            if (platform == RuntimePlatform.Android && SystemInfo.systemMemorySize <= 2500)
            {
                return true;
            }
         
            return false;
        }

        public string GetVideoQualitySuffix()
        {
            return IsLowEndDevice() ? "" : "_HD";
        }
    }
}
