/*
 * Provides an SRDebugger option container for activity debugging. It can start an activity by CID,
 * open a separate validation tool, force a node map through a debug context variable, and override
 * three server URLs stored in PlayerPrefs. Dependencies arrive through Zenject field injection, so
 * the methods assume injection ran before SRDebugger invokes them. Each URL group keeps an edited
 * value in a field, seeded from PlayerPrefs when the object is built. Apply writes that value
 * back, or deletes the key when it is empty, and the group's status property compares the saved
 * value with the edited one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JetBrains.Annotations;
using SRDebugger;
using UnityEngine;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.MasteryShellGlobalInstallers.ServiceClientConfigurator;
using AppSpecific.Runtime.Debug.Activity.Validation;
using Zenject;

namespace AppSpecific.Runtime.Debug.Activity
{
    /// <summary>
    /// SRDebugger reads the Category, DisplayName and Sort attributes to group, label and order
    /// this container's members in its options panel.
    /// </summary>
    public class ActivityDebugOptions : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled by Zenject after construction; StartActivityByCid and ApplyCDNServer call into
        /// it.
        /// </summary>
        [Inject]
        private IActivityRemoteLoaderService _activityRemoteLoaderService;

        /// <summary>
        /// Used only to fetch the "default" request handler that receives the debug arguments.
        /// </summary>
        [Inject]
        private ServiceClient _serviceClient;

        [Inject]
        private MasteryServiceClientConfigurator _masteryServiceClientConfigurator;

        [Inject]
        private IActivityValidationService _activityValidationService;

        private string _cid;
        // User entered cid value
        [Category("Activity")]
        [DisplayName("CID")]
        [Sort(2)]
        public string Cid
        {
            get { return _cid; }
            // With no argument, CallerMemberName makes this raise a change named "Cid".
            set { _cid = value; OnPropertyChanged();}
        }

        [Category("Activity")]
        [DisplayName("Start Activity by CID")]
        [Sort(1)]
        public void StartActivityByCid()
        {
            // Passes the typed CID unchecked, with false as the loader's second argument.
            _activityRemoteLoaderService.LoadAndStartActivity(Cid, false);
        }


        [Category("Activity")]
        [DisplayName("Open Activity Validation Tool")]
        [Sort(3)]
        public void OpenActivityValidationTool()
        {
            // Hides this container first so only the validation tool's options show. The tool's
            // constructor registers itself, and the Closed handler puts this container back.
            SRDebug.Instance.RemoveOptionContainer(this);

            var validationDebugOptions = new ActivityValidationSRDebuggerOptions(_activityValidationService);
            validationDebugOptions.Closed +=
                () => { SRDebug.Instance.AddOptionContainer(this);}
            ;
        }




        private string _nodeMapId;
        [Category("Node Map Override")]
        [DisplayName("Node Map ID")]
        public string NodeMapID
        {
            get { return _nodeMapId; }
            set {
                // Lower-cased before storing, so "MAP_A" becomes "map_a". The value must not be
                // null, because ToLower is called on it. An empty string removes the override
                // instead of setting it.
                _nodeMapId = value.ToLower();

                if (_nodeMapId == string.Empty) {
                    RemoveDebugNodeMap();
                }
                else {
                    SetDebugNodeMap();
                }

                OnPropertyChanged();
            }
        }

        [Category("Node Map Override")]
        [DisplayName("Clear")]
        public void ClearNodeMapID()
        {
            // Goes through the setter so removal and the change notification happen exactly as for
            // typed input.
            NodeMapID = string.Empty;
        }

        private void SetDebugNodeMap()
        {
            // Stored under the force_node_map key of the debug arguments sent to the default
            // handler.
            SetDebugArgsVariable("force_node_map", _nodeMapId.ToLower());
        }

        private void RemoveDebugNodeMap()
        {
            // Only drops the key from the local dictionary; SetContextVariable is not called here.
            RemoveDebugArgsVariable("force_node_map");
        }



        /// <summary>
        /// Field initializers read PlayerPrefs at construction, and a missing key yields an empty
        /// string, so the edit field starts blank.
        /// </summary>
        private string _serverUrl = PlayerPrefs.GetString("server_url");
        private const string _devURL = "https://dev.learnhost.example/ws/mcs/0.1/json";
        private const string _stagingURL = "https://stage.learnhost.example/ws/mcs/0.1/json";
        private const string _prodURL = "https://www.learnhost.example/ws/mcs/0.1/json";

        [Category("Server Override")]
        [DisplayName("Dev Server")]
        [Sort(1)]
        public void SetDevServer()
        {
            // Each preset sets the edit field and applies it at once, so its status reads as saved
            // right afterwards.
            ServerUrl = _devURL;
            ApplyServer();
        }

        [Category("Server Override")]
        [DisplayName("Staging Server")]
        [Sort(2)]
        public void SetStagingServer()
        {
            ServerUrl = _stagingURL;
            ApplyServer();
        }

        [Category("Server Override")]
        [DisplayName("Prod Server")]
        [Sort(3)]
        public void SetProdServer()
        {
            ServerUrl = _prodURL;
            ApplyServer();
        }

        [Category("Server Override")]
        [DisplayName("Server URL")]
        [Sort(4)]
        public string ServerUrl
        {
            get { return _serverUrl; }
            // Only the status is announced, since an edit makes it differ from the stored
            // preference.
            set { _serverUrl = value;  OnPropertyChanged(nameof(ServerStatus));}
        }

        /// <summary>
        /// Compares the saved preference with the edited field. After Clear and Apply the key is
        /// deleted, GetString returns an empty string, and that equals the empty field, so the
        /// status reads "Changes Saved".
        /// </summary>
        [Category("Server Override")]
        [DisplayName("Server URL Status")]
        [Sort(5)]
        public string ServerStatus => PlayerPrefs.GetString("server_url").Equals(ServerUrl) ? "Changes Saved" : "Unsaved Changes. Remember to Apply.";


        [Category("Server Override")]
        [DisplayName("Clear")]
        [Sort(6)]
        public void ClearServer()
        {
            ServerUrl = string.Empty;
            ApplyServer();
        }

        [Category("Server Override")]
        [DisplayName("Apply")]
        [Sort(7)]
        public void ApplyServer()
        {
            // Empty means no override, so the key is deleted rather than saved as an empty string.
            if (_serverUrl == string.Empty) {
                PlayerPrefs.DeleteKey("server_url");
            }
            else {
                PlayerPrefs.SetString("server_url", _serverUrl);
            }

            // Re-initialization runs only after the preference has been written or deleted.
            _masteryServiceClientConfigurator.Initialize();
            OnPropertyChanged(nameof(ServerUrl));
        }



        /// <summary>
        /// Same edit-and-apply pattern as the server group, under the content_url key.
        /// </summary>
        private string _cdnServerUrl = PlayerPrefs.GetString("content_url");
        private const string _devCDN = "https://dev.learnhost.example/ws/mcs/0.1/json/Resource/Enumerate/";
        private const string _stagingCDN = "https://stage.learnhost.example/ws/mcs/0.1/json/Resource/Enumerate/";
        private const string _prodCDN = "https://www.learnhost.example/ws/mcs/0.1/json/Resource/Enumerate/";

        [Category("CDN Server Override")]
        [DisplayName("Dev CDN")]
        [Sort(1)]
        public void SetDevCDN()
        {
            CdnServerUrl = _devCDN;
            ApplyCDNServer();
        }

        [Category("CDN Server Override")]
        [DisplayName("Staging CDN")]
        [Sort(2)]
        public void SetStagingCDN()
        {
            CdnServerUrl = _stagingCDN;
            ApplyCDNServer();
        }

        [Category("CDN Server Override")]
        [DisplayName("Prod CDN")]
        [Sort(3)]
        public void SetProdCDN()
        {
            CdnServerUrl = _prodCDN;
            ApplyCDNServer();
        }

        [Category("CDN Server Override")]
        [DisplayName("CDN Server URL")]
        [Sort(4)]
        public string CdnServerUrl
        {
            get { return _cdnServerUrl; }
            set { _cdnServerUrl = value;  OnPropertyChanged(nameof(CDNServerStatus));}
        }

        [Category("CDN Server Override")]
        [DisplayName("CDN Server URL Status")]
        [Sort(5)]
        public string CDNServerStatus => PlayerPrefs.GetString("content_url").Equals(CdnServerUrl) ? "Changes Saved" : "Unsaved Changes. Remember to Apply.";

        [Category("CDN Server Override")]
        [DisplayName("Clear")]
        [Sort(6)]
        public void ClearCDNServer()
        {
            CdnServerUrl = string.Empty;
            ApplyCDNServer();
        }

        [Category("CDN Server Override")]
        [DisplayName("Apply")]
        [Sort(7)]
        public void ApplyCDNServer()
        {
            if (_cdnServerUrl == string.Empty) {
                PlayerPrefs.DeleteKey("content_url");
            }
            else {
                PlayerPrefs.SetString("content_url", _cdnServerUrl);
            }

            // A CDN change re-initializes the remote loader rather than the service client
            // configurator.
            _activityRemoteLoaderService.InitializeSystem();
            OnPropertyChanged(nameof(CdnServerUrl));
        }


        /// <summary>
        /// Legacy URLs follow the same pattern under the legacy_content_url key.
        /// </summary>
        private string _legacyCDNServerUrl = PlayerPrefs.GetString("legacy_content_url");
        private const string _legacyDevCDN = "https://www.dev.legacyhost.example/content/activities/en-us/activities-gsdk";
        private const string _legacyStagingCDN = "https://stage.learnhost.example/content/reading-legacy-assets";
        private const string _legacyProdCDN = "https://www.learnhost.example/content/reading-legacy-assets";


        [Category("Legacy CDN Server Override")]
        [DisplayName("Dev Legacy CDN")]
        [Sort(1)]
        public void SetLegacyDevCDN()
        {
            LegacyCdnServerUrl = _legacyDevCDN;
            ApplyLegacyCDN();
        }

        [Category("Legacy CDN Server Override")]
        [DisplayName("Staging Legacy CDN")]
        [Sort(2)]
        public void SetLegacyStagingCDN()
        {
            LegacyCdnServerUrl = _legacyStagingCDN;
            ApplyLegacyCDN();
        }

        [Category("Legacy CDN Server Override")]
        [DisplayName("Prod Legacy CDN")]
        [Sort(3)]
        public void SetLegacyProdCDN()
        {
            LegacyCdnServerUrl = _legacyProdCDN;
            ApplyLegacyCDN();
        }

        [Category("Legacy CDN Server Override")]
        [DisplayName("Legacy CDN Server URL")]
        [Sort(4)]
        public string LegacyCdnServerUrl
        {
            get { return _legacyCDNServerUrl; }
            set { _legacyCDNServerUrl = value;  OnPropertyChanged(nameof(LegacyCDNServerStatus));}
        }

        [Category("Legacy CDN Server Override")]
        [DisplayName("Legacy CDN Server URL Status")]
        [Sort(5)]
        public string LegacyCDNServerStatus => PlayerPrefs.GetString("legacy_content_url").Equals(LegacyCdnServerUrl) ? "Changes Saved" : "Unsaved Changes. Remember to Apply.";

        [Category("Legacy CDN Server Override")]
        [DisplayName("Clear")]
        [Sort(6)]
        public void ClearLegacyCDNServer()
        {
            LegacyCdnServerUrl = string.Empty;
            ApplyLegacyCDN();
        }

        [Category("Legacy CDN Server Override")]
        [DisplayName("Apply")]
        [Sort(7)]
        public void ApplyLegacyCDN()
        {
            if (_legacyCDNServerUrl == string.Empty) {
                PlayerPrefs.DeleteKey("legacy_content_url");
            }
            else {
                PlayerPrefs.SetString("legacy_content_url", _legacyCDNServerUrl);
            }

            // Unlike the other two groups, applying here only writes the preference; nothing is
            // re-initialized.
            OnPropertyChanged(nameof(LegacyCdnServerUrl));
        }



        /// <summary>
        /// Holds every debug argument set so far. The whole dictionary is sent on each set, so
        /// earlier keys are sent again.
        /// </summary>
        private Dictionary<string,string> _debugArgs = new Dictionary<string, string>();
        public void SetDebugArgsVariable(string key, string value)
        {
            // The "default" handler must be an CydavikApiRequestHandler. Otherwise the cast yields
            // null and the call below throws.
            var appHandler = _serviceClient.GetHandler("default") as CydavikApiRequestHandler;

            // Adds a new key or overwrites an existing one; setting force_node_map twice keeps one
            // entry with the last value.
            if (!_debugArgs.ContainsKey(key)) {
                _debugArgs.Add(key, value);
            }
            else {
                _debugArgs[key] = value;
            }

            // The dictionary instance itself is passed as the "debug" context variable.
            appHandler.SetContextVariable("debug", _debugArgs);
        }

        public void RemoveDebugArgsVariable(string key)
        {
            if (_debugArgs.ContainsKey(key)) {
                _debugArgs.Remove(key);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising with no subscribers do nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
