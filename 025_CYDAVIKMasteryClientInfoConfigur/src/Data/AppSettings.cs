/*
 * Stores the client's server and content URLs, app name, locale and framerate in a
 * ScriptableObject asset, made from the editor's asset menu and read at runtime through the
 * Resources path.
 */
using UnityEngine;

namespace CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Data
{
    [CreateAssetMenu(fileName = "AppSettings", menuName = "ScriptableObjects/AppSettings", order = 1)]
    internal class AppSettings : ScriptableObject
    {
        /// <summary>
        /// Must match the asset's location under a Resources folder.
        /// </summary>
        public const string APP_SETTINGS_PATH = "ScriptableObjects/AppSettings";
        [SerializeField] internal string ServerURL;
        [SerializeField] internal string ContentURL;
        [SerializeField] internal string LegacyContentURL;
        [SerializeField] internal string ApplicationName;
        [SerializeField] internal string LocaleID;
        [SerializeField, Tooltip("Set target framerate")] internal int TargetFramerate = 60;
    }
}
