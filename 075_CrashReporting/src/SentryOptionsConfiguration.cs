/*
 * Sets Sentry options from a Unity asset: keeps a fixed share of events and tags them with a debug
 * or release environment.
 */
using Sentry.Unity;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Sentry/SentryOptionsConfiguration.cs",
    menuName = "Sentry/SentryOptionsConfiguration", order = 999)]
public class SentryOptionsConfiguration : ScriptableOptionsConfiguration
{
    public override void Configure(SentryUnityOptions options)
    {
        // About one event in five is sent.
        options.SampleRate = 0.2f;
        options.Environment = GetEnvironment();
    }

    private static string GetEnvironment()
    {
        var environment = "release";
        if (Debug.isDebugBuild == true)
        {
            environment = "debug";
        }
        return environment;
    }
}
