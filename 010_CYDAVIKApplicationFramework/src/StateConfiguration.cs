/*
 * Abstract ScriptableObject holding editor-assigned state settings: an identifier, Addressables
 * references for the main scene and loading screen, a local settings text asset, and a runtime
 * Data string.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.ApplicationFramework
{
    public abstract class StateConfiguration : ScriptableObject
    {
        [SerializeField]
        private string _identifier;

        [SerializeField]
        private AssetReference _mainScene;
        
        [SerializeField]
        private AssetReference _loadingScreen;

        [SerializeField]
        private TextAsset _localSettings;

        private string _data;

        public string Identifier => _identifier;

        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Null or empty values are ignored, so setting "x" then "" leaves Data as "x".
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _data = value;
            }
        }

        public AssetReference LoadingScreen => _loadingScreen;
        public AssetReference MainScene => _mainScene;
    }
}
