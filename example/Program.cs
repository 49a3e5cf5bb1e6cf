// The start: does the engine's part of running the program. It starts the outside services' stand-ins on
// loopback, points the configuration at them, builds the scene's root object as the scene holds it, and runs
// frames of 0.1 s until the program quits or the given number of seconds has passed, printing the new log
// lines and the screen whenever it changes.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Menu;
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

namespace Example
{
    public static class Program
    {
        private const float FrameSeconds = 0.1f;

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;

            EngineHost.Reset();
            string dataPath = Path.Combine(Path.GetTempPath(), "valvatro-example", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            DevicePlugin.Install();

            using (var server = new LoopbackServer())
            {
                RegisterServices(server);
                WriteConfiguration(server);
                BuildScene();
                Run(seconds);
            }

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
            new MediaServer(Path.Combine(AppContext.BaseDirectory, "library.json")).Register(server);
            new CloudServer(server);
            new UpdateChannel(server);
            new GlobalAlertFile(server);
            new RemoteControlApi(server);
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
            ValvatroBusiness.Reset();
        }

        /// <summary>
        /// The scene: the root object with its components, the event system, and the application
        /// controller's prefab (kept inactive, as a prefab is not in the scene).
        /// </summary>
        private static void BuildScene()
        {
            var prefabs = new GameObject("PrefabAssets");
            prefabs.SetActive(false);
            var valvatroControllerPrefab = new GameObject("ValvatroController");
            valvatroControllerPrefab.transform.SetParent(prefabs.transform, false);
            valvatroControllerPrefab.AddComponent<ValvatroController>().enabled = false;

            var eventSystem = new GameObject("EventSystem");
            EventSystem events = eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            var root = new GameObject("Root");
            root.SetActive(false);
            RootController rootController = root.AddComponent<RootController>();
            KeyListenerComponent keyListener = root.AddComponent<KeyListenerComponent>();
            root.AddComponent<ExternalScreenSaverManagerComponent>();
            root.AddComponent<NotificatorComponent>();
            root.AddComponent<MenuManagerComponent>();
            root.AddComponent<Prefabs>();
            root.AddComponent<AndroidPlayerPathHelper>();
            root.AddComponent<RvolutionPlayerHelper>();
            new AndroidPlayerBrowsingHelper();

            rootController.EventSystem = events;
            SetField(rootController, "_keyListener", keyListener);
            SetField(rootController, "_valvatroControllerPrefab", valvatroControllerPrefab);
            root.SetActive(true);
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static void Run(float seconds)
        {
            int printedLines = 0;
            string lastScreen = null;
            while (!EngineHost.QuitRequested && Time.time < seconds - FrameSeconds / 2)
            {
                EngineHost.RunFrame(FrameSeconds);
                var log = UnityEngine.Debug.Messages;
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
            }
        }
    }
}
