// The start: does the engine's part of running the program. It starts the outside services' stand-ins on
// loopback, points the configuration at them, builds the scene's root object as the scene holds it, and runs
// frames of 0.1 s in real time until the program quits or the given number of seconds has passed, printing the
// new log lines and the screen whenever it changes. Lines read from standard input are the user's hands: a
// KeyCode name, "click LABEL", "select LABEL" or "type FIELD TEXT"; a line waits until its target is live.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
using Assets.Scripts.Components.MireVideo;
using Assets.Scripts.Components.ScreenSaver;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.Helpers.BrowsingHelpers;
using Assets.Scripts.Helpers.PathHelpers;
using Assets.Scripts.Helpers.PlayerHelpers;
using Assets.Scripts.Models.Configuration;
using Device;
using Servers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Length of each frame in seconds, and the unit of the loop's stop margin in Run.
        /// Time.time is a sum of 0.1 s steps, which float rounding leaves just under or over each
        /// tenth. Stopping half a frame early lets a run of 10 s end after the frame that reaches
        /// about 10.0, rather than running one frame too many or too few.
        /// </summary>
        private const float FrameSeconds = 0.1f;

        /// <summary>
        /// Filled by the ReadInput thread and drained by the frame loop on the main thread, so it
        /// must be safe for two threads.
        /// </summary>
        private static readonly ConcurrentQueue<string> InputLines = new ConcurrentQueue<string>();

        public static int Main(string[] args)
        {
            // Invariant culture makes "2.5" mean two and a half seconds whatever the machine's
            // locale. Text that is not a number throws and ends the program.
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;

            EngineHost.Reset();
            // A new folder for each run means no configuration or settings file is left over from
            // an earlier run.
            string dataPath = Path.Combine(Path.GetTempPath(), "valvatro-example", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            // Must be set before anything uses ValvatroBusiness.Instance, because its constructor
            // loads its files from this path.
            Application.persistentDataPath = dataPath;
            DevicePlugin.Install();

            using (var server = new LoopbackServer())
            {
                // The order matters. Services are registered before the configuration is written,
                // which needs the server's port. The configuration is saved before the scene's
                // components start reading it.
                RegisterServices(server);
                WriteConfiguration(server);
                BuildScene();
                Run(seconds);
            }

            // Deleting the folder is best effort: an IOException leaves it behind, and any other
            // exception still propagates.
            try
            {
                Directory.Delete(dataPath, true);
            }
            catch (IOException)
            {
            }
            return 0;
        }

        /// <summary>
        /// The outside services on the loopback server, one line each.
        /// </summary>
        private static void RegisterServices(LoopbackServer server)
        {
            // The library is read from library.json beside the executable.
            new MediaServer(Path.Combine(AppContext.BaseDirectory, "library.json")).Register(server);
            // The instances are not kept; only what each constructor does with the server counts.
            new CloudServer(server);
            new UpdateChannel(server);
            new GlobalAlertFile(server);
            new RemoteControlApi(server);
            new MediaStorage(server, Path.Combine(AppContext.BaseDirectory, "media-storage"));
            new VideoSite(server);
        }

        /// <summary>
        /// The configuration file as a first start finds it, with every address on the loopback server.
        /// </summary>
        private static void WriteConfiguration(LoopbackServer server)
        {
            ValvatroConfiguration configuration = ValvatroBusiness.Instance.Configuration;
            configuration.Ip = "127.0.0.1";
            configuration.Port = server.Port;
            configuration.CloudUrl = server.BaseUrl + "cloud/";
            configuration.UpdateUrl = server.BaseUrl + "update/";
            configuration.VideoSiteUrl = server.BaseUrl + "video-site/";
            configuration.GlobalAlertUrl = server.BaseUrl + "globalalert/GlobalAlert";
            configuration.MediaStorageUrl = server.BaseUrl + "media-storage/";
            configuration.RemoteControlPort = server.Port;
            ValvatroBusiness.Instance.SaveConfiguration();
            // Dropping the instance makes the next use reload the saved file, as a real start
            // would, instead of reusing this in-memory copy.
            ValvatroBusiness.Reset();
        }

        /// <summary>
        /// The scene: the root object with its components, the event system, and the application
        /// controller's prefab (kept inactive, as a prefab is not in the scene).
        /// </summary>
        private static void BuildScene()
        {
            var prefabs = new GameObject("PrefabAssets");
            // An inactive parent keeps the ValvatroController template from waking; it is also
            // disabled for the same reason.
            prefabs.SetActive(false);
            var valvatroControllerPrefab = new GameObject("ValvatroController");
            valvatroControllerPrefab.transform.SetParent(prefabs.transform, false);
            valvatroControllerPrefab.AddComponent<ValvatroController>().enabled = false;

            var eventSystem = new GameObject("EventSystem");
            EventSystem events = eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            var root = new GameObject("Root");
            // The root stays inactive while components are added. Their Awake calls then wait for
            // the SetActive(true) at the end, after the private fields have been set by
            // reflection.
            root.SetActive(false);
            RootController rootController = root.AddComponent<RootController>();
            KeyListenerComponent keyListener = root.AddComponent<KeyListenerComponent>();
            root.AddComponent<ExternalScreenSaverManagerComponent>();
            root.AddComponent<NotificatorComponent>();
            root.AddComponent<MenuManagerComponent>();
            root.AddComponent<Prefabs>();
            root.AddComponent<AndroidPlayerPathHelper>();
            root.AddComponent<RvolutionPlayerHelper>();
            root.AddComponent<AndroidPlayerBrowsingHelper>();
            var mireVideo = new GameObject("MireVideo");
            mireVideo.transform.SetParent(root.transform, false);
            mireVideo.AddComponent<MireVideoComponent>();
            var downloadSlider = new GameObject("DownloadSlider");
            downloadSlider.transform.SetParent(mireVideo.transform, false);
            // _downloadSlider is not public, so it is set through SetField.
            SetField(mireVideo.AddComponent<ExternalAssetDownloader>(), "_downloadSlider", downloadSlider.AddComponent<Slider>());

            rootController.EventSystem = events;
            SetField(rootController, "_keyListener", keyListener);
            SetField(rootController, "_valvatroControllerPrefab", valvatroControllerPrefab);
            root.SetActive(true);
        }

        private static void SetField(object target, string name, object value)
        {
            // Only fields declared on the target's own runtime type are found, not private fields
            // of its base classes. A wrong name makes GetField return null, and SetValue then
            // throws.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static void Run(float seconds)
        {
            int printedLines = 0;
            string lastScreen = null;
            // A background thread, so a ReadLine still blocked on standard input does not keep the
            // process alive once Main returns.
            new Thread(ReadInput) { IsBackground = true }.Start();
            Stopwatch clock = Stopwatch.StartNew();
            while (!EngineHost.QuitRequested && Time.time < seconds - FrameSeconds / 2)
            {
                string line;
                // The line is peeked and only removed once applied. A line whose target is not
                // live yet stays at the head and is retried next frame, and later lines wait
                // behind it, so their order holds.
                if (InputLines.TryPeek(out line) && Apply(line))
                {
                    InputLines.TryDequeue(out line);
                }
                EngineHost.RunFrame(FrameSeconds);
                var log = UnityEngine.Debug.Messages;
                // printedLines carries over between frames, so each log line is printed once.
                for (; printedLines < log.Count; printedLines++)
                {
                    Console.WriteLine(log[printedLines]);
                }
                string screen = EngineHost.RenderScreen();
                if (screen != lastScreen)
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "---- screen at {0:0.0} s ----", Time.time));
                    Console.Write(screen);
                    lastScreen = screen;
                }
                // This is how far the simulated clock is ahead of the wall clock, in milliseconds.
                // For example, at Time.time 1.5 with 1420 ms elapsed, the loop sleeps 80 ms. When
                // it is behind, there is no sleep and frames run back to back until they catch up.
                int ahead = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
            }
        }

        private static void ReadInput()
        {
            string line;
            // ReadLine gives null at the end of input, which ends this thread; lines already
            // queued are still applied.
            while ((line = Console.ReadLine()) != null)
            {
                // Trimming drops stray spaces and carriage returns, which would otherwise break
                // the exact matches in Apply.
                InputLines.Enqueue(line.Trim());
            }
        }

        /// <summary>
        /// Applies an input line; false while the button or field that it names is not live yet.
        /// </summary>
        private static bool Apply(string line)
        {
            // Splits only at the first space: "type Name hello world" gives "type" and "Name hello
            // world".
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : string.Empty;
            KeyCode key;
            if (words[0] == "click" || words[0] == "select")
            {
                // The label must equal the first Text found under the button exactly; if several
                // buttons match, the first one found is used.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.enabled && b.GetComponentInChildren<Text>()?.text == rest);
                if (button == null)
                {
                    return false;
                }
                if (words[0] == "click")
                {
                    button.onClick.Invoke();
                }
                else
                {
                    EventSystem.current.SetSelectedGameObject(button.gameObject);
                }
            }
            else if (words[0] == "type")
            {
                // The field name comes first and the rest is the text, so "type Name" alone sets
                // an empty text.
                string[] field = rest.Split(' ', 2);
                InputField input = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.enabled && f.name == field[0]);
                if (input == null)
                {
                    return false;
                }
                input.text = field.Length > 1 ? field[1] : string.Empty;
                input.SimulateEndEdit();
            }
            else if (Enum.TryParse(line, out key))
            {
                EngineHost.PressKey(key);
            }
            else
            {
                // Unknown lines still return true, so they are dropped rather than blocking the
                // queue forever.
                Console.WriteLine("Unknown input: " + line);
            }
            return true;
        }
    }
}
