/*
 * Reads app metadata from Unity's Application class; the package name and version become the event
 * source and source version.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Core.Analytics.Client.App
{
    public struct DefaultAppInfoProvider : IAppInfoProvider
    {
        /// <summary>
        /// Falls back to the product name when the identifier is null or empty, and lowercases
        /// either one, so "com.Studio.Game" becomes "com.studio.game".
        /// </summary>
        public string GetPackageName()
        {
            if (!string.IsNullOrEmpty(UnityEngine.Application.identifier))
            {
                return UnityEngine.Application.identifier.ToLower();
            }

            return UnityEngine.Application.productName.ToLower();
        }

        public string GetAppTitle()
        {
            return UnityEngine.Application.productName;
        }

        public string GetStoreName()
        {
            return UnityEngine.Application.installerName;
        }

        public string GetVersionName()
        {
            return UnityEngine.Application.version;
        }

        public string GetUnityVersion()
        {
            return UnityEngine.Application.unityVersion;
        }
    }
}
