// Stand-in for Sentry.Unity (Sentry's Unity SDK): only the members the app calls; the options are the Sentry package's.
using UnityEngine;

namespace Sentry.Unity
{
    public sealed class SentryUnityOptions : SentryOptions
    {
    }

    /// <summary>
    /// A settings asset whose Configure changes the options before the SDK starts.
    /// </summary>
    public abstract class ScriptableOptionsConfiguration : ScriptableObject
    {
        public abstract void Configure(SentryUnityOptions options);
    }
}
