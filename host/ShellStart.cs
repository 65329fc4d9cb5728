// The shell's start, as Unity would make it: the settings asset pointed at the server, the first scene built, its install run.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Host
{
    internal static class ShellStart
    {
        // Assets/Scenes/Shell.scene.json: a root with ShellInstaller, ShellStateLoader (the ApplicationRunner) and a LoadingScreen.
        private const string SceneName = "Shell";
        private const string AppSettingsPath = "ScriptableObjects/AppSettings";
        private const string AppSettingsType = "CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Data.AppSettings";

        /// <summary>
        /// contentDown points the content URL at a port nothing listens on (the boot's server-error run).
        /// </summary>
        internal static void Run(string serverUrl, bool contentDown)
        {
            Assembly.Load("CYDAVIK");
            Type settingsType = AssetStore.FindType(AppSettingsType)
                ?? throw new InvalidOperationException("the app has no " + AppSettingsType + " (is part 025 in the build?)");
            UnityEngine.Object settings = Resources.Load(AppSettingsPath, settingsType)
                ?? throw new InvalidOperationException("no Assets/Resources/" + AppSettingsPath + ".asset.json");
            PointAt(settings, serverUrl);
            if (contentDown)
            {
                SetUrl(settings, "ContentURL", "http://127.0.0.1:" + FreePort());
            }

            Scene scene = SceneManager.LoadNow(SceneName, LoadSceneMode.Single);
            GameObject[] roots = scene.GetRootGameObjects();
            if (roots.Length == 0)
            {
                throw new InvalidOperationException("the scene " + SceneName + " has no objects (Assets/Scenes/" + SceneName + ".scene.json)");
            }
            // The shell lives for the whole run, as the project context does in Unity; states load their scenes Single.
            foreach (GameObject root in roots)
            {
                UnityEngine.Object.DontDestroyOnLoad(root);
            }
            SceneContext.Run(roots);
        }

        // Every URL field of the settings asset keeps its path and gets the server's address.
        private static void PointAt(UnityEngine.Object settings, string serverUrl)
        {
            foreach (FieldInfo field in settings.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string)))
            {
                string value = (string)field.GetValue(settings);
                if (Uri.TryCreate(value, UriKind.Absolute, out Uri url) && url.Scheme.StartsWith("http"))
                {
                    SetUrl(settings, field.Name, serverUrl + value.Substring(url.GetLeftPart(UriPartial.Authority).Length));
                }
            }
        }

        private static void SetUrl(UnityEngine.Object settings, string fieldName, string url)
        {
            settings.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(settings, url);
            Console.WriteLine("[host] AppSettings." + fieldName + " = " + url);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
