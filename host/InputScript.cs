// The user's side: runs an input script, one command a line, ticking the frame loop between and printing each popup shown.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.App;
using CYDAVIK.Mastery.Reading.NativeBackButton;
using ImaginationOverflow.UniversalDeepLinking;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Commands: wait &lt;seconds&gt;, waitfor &lt;object name or text&gt; (an active object of that name, a console line or a
    /// text on screen; at most 30 seconds), tap &lt;object or sprite name&gt; (UI, else a world object's collider), type &lt;object&gt; &lt;text&gt;, drag &lt;object&gt; &lt;target&gt; (object "name#k": the k-th of that name; "name#*": the first that takes the drag, if any),
    /// waittap &lt;object or text&gt; (tap once it can be tapped; at most 30 seconds), seed &lt;n&gt; (the random numbers repeat from there), deeplink &lt;uri&gt;, back (the phone's back key), quit. Empty lines and lines starting with # are skipped.
    /// </summary>
    internal sealed class InputScript
    {
        internal const float FrameTime = 1f / 30f;
        internal const string Echo = "[host] > ";
        private const double WaitForSeconds = 30;

        private readonly ConsoleRecorder _console;
        private readonly HashSet<GameObject> _shownPopups = new HashSet<GameObject>();
        private int _mark;

        internal InputScript(ConsoleRecorder console)
        {
            _console = console;
        }

        /// <summary>
        /// 0 when every command did what it says (or the app quit), 1 at the first that could not.
        /// </summary>
        internal int Run(IEnumerable<string> lines)
        {
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (EngineLoop.QuitRequested)
                {
                    break;
                }
                Console.WriteLine(Echo + line);
                string error = Execute(line);
                if (error != null)
                {
                    Console.WriteLine("[host] failed: " + line + " (" + error + ")");
                    return 1;
                }
            }
            Console.WriteLine(EngineLoop.QuitRequested ? "[host] the app quit" : "[host] end of script");
            return 0;
        }

        // Null when done, else why not.
        private string Execute(string line)
        {
            string[] words = line.Split(' ', 2);
            string command = words[0];
            string rest = words.Length > 1 ? words[1].Trim() : "";
            if (command != "waitfor")
            {
                _mark = _console.LineCount;
            }
            switch (command)
            {
                case "wait":
                    for (int frame = 0; frame < Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / FrameTime) && !EngineLoop.QuitRequested; frame++)
                    {
                        Frame();
                    }
                    return null;
                case "waitfor":
                    return WaitFor(rest);
                case "tap":
                    return Find(rest, out GameObject tapped) ?? (UIInput.Click(tapped) ? Frame() : TapWorld(tapped));
                case "waittap":
                    // A tap once the object can be found (a text: on an enabled collider, e.g. a moving tile that turns tappable).
                    for (Stopwatch clock = Stopwatch.StartNew(); Find(rest, out _) != null && clock.Elapsed.TotalSeconds < WaitForSeconds && !EngineLoop.QuitRequested;)
                    {
                        Frame();
                    }
                    return Find(rest, out GameObject ready) ?? (UIInput.Click(ready) ? Frame() : TapWorld(ready));
                case "type":
                {
                    string[] parts = rest.Split(' ', 2);
                    return Find(parts[0], out GameObject field)
                        ?? (UIInput.Type(field, parts.Length > 1 ? parts[1] : "") ? Frame() : "no input field on " + parts[0] + " takes text");
                }
                case "drag":
                {
                    string[] parts = rest.Split(' ', 2);
                    if (parts.Length < 2)
                    {
                        return "drag needs an object and a target";
                    }
                    // "name#*": the first object of that name that takes the drag (the others locked, e.g. while a game's helping hand
                    // shows one); when none does, nothing is dragged.
                    if (parts[0].EndsWith("#*"))
                    {
                        int k = 1;
                        for (; Find(parts[0].Replace("#*", "#" + k), out GameObject one) == null; k++)
                        {
                            if (Find(parts[1].Trim(), out GameObject to) == null && UIInput.Drag(one, to, UIInput.ScreenPositionOf(one), UIInput.ScreenPositionOf(to)))
                            {
                                return Frame();
                            }
                        }
                        Console.WriteLine("[host] no " + parts[0] + " takes a drag");
                        return k == 1 ? "no active object " + parts[0] : Frame();
                    }
                    return Find(parts[0], out GameObject item) ?? Find(parts[1].Trim(), out GameObject target)
                        ?? (UIInput.Drag(item, target, UIInput.ScreenPositionOf(item), UIInput.ScreenPositionOf(target)) ? Frame() : "nothing on " + parts[0] + " takes a drag");
                }
                case "seed":
                    // The engine's random numbers repeat from here (a shuffle the script must know, e.g. the order words are asked in).
                    UnityEngine.Random.InitState(int.Parse(rest, CultureInfo.InvariantCulture));
                    return null;
                case "deeplink":
                    // Unity's event (phones) and the deep-link plugin's (desktop players); the app listens to the one of its platform.
                    Application.RaiseDeepLink(rest);
                    DeepLinkManager.Instance.ActivateLink(rest);
                    return Frame();
                case "debug":
                    return DebugPanel(rest);
                case "back":
                    return PressBack() ?? Frame();
                case "quit":
                    EngineLoop.ApplicationQuit();
                    return Frame();
                default:
                    return "unknown command " + command;
            }
        }

        // The debug panel (SRDebugger): "debug" lists its options, "debug <option>" presses a button or reads a value,
        // "debug <option> = <value>" sets a value; an option is "Category/Name" or a name no other option has.
        private string DebugPanel(string rest)
        {
            if (SRDebug.Panel == null)
            {
                return "the debug panel is not set up";
            }
            try
            {
                string[] parts = rest.Split('=', 2);
                IEnumerable<string> shown = rest.Length == 0
                    ? SRDebug.Panel.ShowOptions()
                    : new[] { SRDebug.Panel.UseOption(parts[0], parts.Length > 1 ? parts[1].Trim() : null) };
                foreach (string line in shown)
                {
                    Console.WriteLine("[host] debug " + line);
                }
            }
            catch (Exception exception)
            {
                return (exception.InnerException ?? exception).Message;
            }
            return Frame();
        }

        // The phone's back key: the platform hands it to the app's back-key handler, as its native side does (by name).
        private static string PressBack()
        {
            IMasteringReadingBackButtonHandler handler = Context.GetContext<ReadingAppContext>()?.Container.Resolve<IMasteringReadingBackButtonHandler>();
            if (handler == null)
            {
                return "no app context takes the back key";
            }
            handler.GetType().GetMethod("OnPresedMasteryBackButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, null);
            return null;
        }

        // A tap on a world object (not UI): the mouse goes down and up over its collider (on it or a parent), as the main camera sees it.
        private string TapWorld(GameObject target)
        {
            Collider collider = target.GetComponentInParent<Collider>();
            if (collider == null || Camera.main == null)
            {
                return "nothing on " + target.name + " takes a tap";
            }
            Vector3 point = UIInput.ScreenPositionOf(collider.gameObject); // through the camera that shows it (a game's entity brings its own)
            Input.SetMouse(point, 0, true);
            Frame();
            Input.SetMouse(point, 0, false);
            return Frame();
        }

        // By object name or path, else a button showing the sprite of that name (e.g. a picture password "picturePass_5"), a
        // world sprite of that name on a tappable object (a collider on it or a parent), or a button with that label.
        private static string Find(string name, out GameObject found)
        {
            // "name#k": the k-th active object of that name, in the order they were made (a prefab's copies share a name).
            int mark = name.LastIndexOf('#');
            if (mark > 0 && int.TryParse(name.Substring(mark + 1), out int nth))
            {
                found = Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy && t.name == name.Substring(0, mark)).Select(t => t.gameObject).ElementAtOrDefault(nth - 1);
                return found == null ? "no active object " + name : null;
            }
            found = UIInput.FindByName(name)
                ?? Object.FindObjectsOfType<Image>().FirstOrDefault(i => i.gameObject.activeInHierarchy && i.sprite != null && i.sprite.name == name)?.gameObject
                ?? Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault(r => r.gameObject.activeInHierarchy && r.sprite != null && r.sprite.name == name
                    && r.GetComponentInParent<Collider>() != null)?.gameObject
                ?? Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.activeInHierarchy && b.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name))?.gameObject
                ?? Object.FindObjectsOfType<Renderer>().FirstOrDefault(r => r.gameObject.activeInHierarchy && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null && r.sharedMaterial.mainTexture.name == name)?.gameObject
                ?? Object.FindObjectsOfType<TMP_Text>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.text == name && t.GetComponentInParent<Collider>() is Collider c && c.enabled)?.gameObject;
            return found == null ? "no active object " + name : null;
        }

        // An active object of that name (or button showing that sprite), a console line since the last command, or an active text showing it.
        private string WaitFor(string what)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < WaitForSeconds)
            {
                if (Find(what, out _) == null || _console.Contains(what, _mark) || OnScreen(what))
                {
                    return null;
                }
                if (EngineLoop.QuitRequested)
                {
                    return "the app quit";
                }
                Frame();
            }
            return "not seen within " + WaitForSeconds + " s";
        }

        private static bool OnScreen(string text)
        {
            return Object.FindObjectsOfType<TMP_Text>().Any(t => t.gameObject.activeInHierarchy && t.text != null && t.text.Contains(text))
                || Object.FindObjectsOfType<Text>().Any(t => t.gameObject.activeInHierarchy && t.text != null && t.text.Contains(text));
        }

        // One frame; the pause lets answers from the server stand-in come in between frames.
        private string Frame()
        {
            EngineLoop.Tick(FrameTime);
            Thread.Sleep(2);
            ReportPopups();
            return null;
        }

        // A popup is an active object with a component whose type says Popup (not its buttons or the service).
        private void ReportPopups()
        {
            _shownPopups.RemoveWhere(popup => popup == null || !popup.activeInHierarchy);
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                string type = behaviour.GetType().Name;
                if (type.Contains("Popup") && !type.Contains("Button") && !type.Contains("Service")
                    && behaviour.gameObject.activeInHierarchy && _shownPopups.Add(behaviour.gameObject))
                {
                    IEnumerable<string> texts = behaviour.GetComponentsInChildren<TMP_Text>().Select(t => t.text)
                        .Concat(behaviour.GetComponentsInChildren<Text>().Select(t => t.text))
                        .Where(t => !string.IsNullOrEmpty(t));
                    Console.WriteLine("[host] popup " + behaviour.gameObject.name + (texts.Any() ? ": " + string.Join(" | ", texts) : ""));
                }
            }
        }
    }
}
