// Stand-in for the Universal Deep Linking plugin (ImaginationOverflow.UniversalDeepLinking): only the members the app calls.
using System;

namespace ImaginationOverflow.UniversalDeepLinking
{
    /// <summary>
    /// One link the app was opened with.
    /// </summary>
    public class LinkActivation
    {
        public string Uri { get; }

        internal LinkActivation(string uri)
        {
            Uri = uri;
        }
    }

    public class DeepLinkManager
    {
        public static DeepLinkManager Instance { get; } = new DeepLinkManager();

        private DeepLinkManager()
        {
            UnityEngine.EngineLoop.Resetting += () => LinkActivated = null;
        }

        public event Action<LinkActivation> LinkActivated;

        /// <summary>
        /// The host opens the app with a link: every subscriber receives it.
        /// </summary>
        internal void ActivateLink(string uri)
        {
            LinkActivated?.Invoke(new LinkActivation(uri));
        }
    }
}
