using System;
using System.IO;
using Assets.Scripts.Business;
using Device;
using UnityEngine;
using Xunit;

// The engine stand-in and the program's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valvatro.Tests
{
    /// <summary>
    /// A clean engine, device and persistent folder for each test.
    /// </summary>
    public static class TestWorld
    {
        public static DevicePlugin Device { get; private set; }

        public static string Reset()
        {
            EngineHost.Reset();
            string path = Path.Combine(Path.GetTempPath(), "valvatro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            Device = DevicePlugin.Install();
            ValvatroBusiness.Reset();

            // No test reaches an outside address: a test points the services it needs at its loopback stand-ins.
            var configuration = ValvatroBusiness.Instance.Configuration;
            configuration.CloudUrl = configuration.UpdateUrl = configuration.VideoSiteUrl = configuration.MediaStorageUrl = "http://127.0.0.1:9/";
            configuration.GlobalAlertUrl = "http://127.0.0.1:9/GlobalAlert";
            ValvatroBusiness.Instance.SaveConfiguration();
            return path;
        }
    }
}
