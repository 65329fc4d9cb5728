// The start: plays the engine's part and no more. Starts the server stand-in, builds the program's first scene, runs its
// install, ticks frames and sends the input script's taps, typing and drags, printing what the app does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;

namespace Host
{
    internal static class Program
    {
        private const string Usage = "usage: host shell|phonics-assessment <input script> [--keep-prefs] [--content-down]";

        // Each program the host starts; the shell is the app, phonics-assessment the game's part that calls 031's tool.
        private static readonly Dictionary<string, Action<string, bool>> _programs = new Dictionary<string, Action<string, bool>>
        {
            { "shell", ShellStart.Run },
            { "phonics-assessment", PhonicsAssessmentStart.Run },
        };

        private static int Main(string[] args)
        {
            string[] words = args.Where(a => !a.StartsWith("--")).ToArray();
            if (words.Length < 2 || !_programs.ContainsKey(words[0]) || !File.Exists(words[1]))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // The device's saved values (PlayerPrefs) go to their own folder unless CYDAVIK_DATA names one.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CYDAVIK_DATA")))
            {
                Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "cydavik-host");
                Directory.CreateDirectory(Application.persistentDataPath);
            }
            return Run(words[0], File.ReadAllLines(words[1]), args.Contains("--keep-prefs"), args.Contains("--content-down"), out _);
        }

        /// <summary>
        /// One run of a program from its start with an input script (the tests run the jobs this way too); 0 when every
        /// script line did what it says. server is the stand-in the run talked to (what it saw stays readable).
        /// </summary>
        internal static int Run(string program, IEnumerable<string> script, bool keepPrefs, bool contentDown, out BackendServer server)
        {
            ConsoleRecorder console = Console.Out as ConsoleRecorder ?? new ConsoleRecorder(Console.Out);
            Console.SetOut(console);
            using (server = new BackendServer(Path.Combine(EngineLoop.AssetsRoot, "Server")))
            {
                Console.WriteLine("[host] server stand-in at " + server.Url);
                // A new user each run unless asked to keep the device's saved values (e.g. the saved sign-in token).
                if (!keepPrefs)
                {
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                }
                SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene " + scene.name + " loaded (" + mode + ")");
                PlayableDirector.Started -= PrintAudio;
                PlayableDirector.Started += PrintAudio;

                // The first frame puts the frame loop's SynchronizationContext on this thread before the app awaits anything.
                EngineLoop.Tick(InputScript.FrameTime);
                try
                {
                    _programs[program](server.Url, contentDown);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("[host] the start failed: " + exception.Message);
                    return 1;
                }
                return new InputScript(console).Run(script);
            }
        }

        // Each sound the app starts (the audio service plays its clips on timelines).
        private static void PrintAudio(PlayableDirector director)
        {
            foreach (TimelineClip clip in (director.playableAsset as TimelineAsset)?.GetOutputTracks().SelectMany(t => t.GetClips()) ?? Enumerable.Empty<TimelineClip>())
            {
                if (clip.asset is AudioPlayableAsset audio && audio.clip != null)
                {
                    Console.WriteLine("[host] audio " + audio.clip.name);
                }
            }
        }
    }
}
