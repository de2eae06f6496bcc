/*
 * Builds one test site. It copies site.json to a temp file, serves that file with VmsServer on a
 * free loopback port, and loads the single plug-in description from DWSpectrumPluginHost. It then
 * initialises the plug-in against Host and creates a recorder whose settings point at that port.
 * Tests change what the server returns by editing the JSON through Edit or AddEvent, and they wait
 * on results with WaitFor. Test parallelisation is turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DWSpectrum;
using HostStubs;
using IR.Integration.Util;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using Newtonsoft.Json.Linq;
using NxWitnessSDKCommon;
using VmsStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A copy of the sample site served by the VMS stand-in on a free loopback port, the plug-in as
    /// the host gets it, initialised with the stand-in host (which refuses the licence), and a
    /// recorder pointed at the stand-in.
    /// </summary>
    public sealed class Site : IDisposable
    {
        /// <summary>
        /// These ids are the cameras and gate preset that tests expect the server to know from
        /// site.json.
        /// </summary>
        public static readonly Guid PtzCamera = new Guid("6f5d1c2a-0b7e-4f43-9d55-1a2b3c4d5e01");
        public static readonly Guid Lobby = new Guid("6f5d1c2a-0b7e-4f43-9d55-1a2b3c4d5e02");
        public const string GatePreset = "0c9a6a1e-58b0-4d1f-8f3e-7d2a1b3c4e01";

        /// <summary>
        /// GetTempFileName creates an empty file straight away; the constructor overwrites it with
        /// site.json, and Dispose deletes it.
        /// </summary>
        private readonly string _file = Path.GetTempFileName();
        private readonly VmsServer _server;

        public StandInHost Host { get; } = new StandInHost();
        public DWSpectrumPluginDescription Plugin { get; } = Description();
        public DeviceInfo Recorder { get; }

        public Site()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site.json"), _file, true);
            // Binding port 0 lets the OS choose a free port, and the listener is stopped so that
            // VmsServer can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = VmsServer.Start(_file, port);

            // The stand-in host refuses the licence; everything after this begins behind that check.
            Assert.ThrowsAny<Exception>(() => Plugin.Initialize(Host));
            // Only this first recorder has Port set explicitly; later recorders inherit it through
            // RecorderWith.
            Recorder = RecorderWith(details => details.Port = port);
        }

        public static DWSpectrumPluginDescription Description() =>
            (DWSpectrumPluginDescription)new DWSpectrumPluginHost().GetPluginDescriptors().Single();

        /// <summary>A recorder of this site, its settings stored through the plug-in's default editor.</summary>
        public DeviceInfo RecorderWith(Action<RecorderConnectionDetails> change)
        {
            var recorder = new DeviceInfo { DeviceId = Guid.NewGuid(), Name = "Recorder", DeviceType = DeviceType.DwRecorder };
            // While Recorder is still null in the constructor, the new device is used; after that
            // the defaults come from Recorder and carry its port.
            var details = (RecorderConnectionDetails)Plugin.RetrieveAttributesForDefaultEditor(Recorder ?? recorder);
            details.Address = "127.0.0.1";
            details.Name = "admin";
            details.Password = "secret";
            // The fixed address, user, password and verbosity are set first, so change can
            // override any of them, as the wrong-password tests do.
            details.LogVerbosity = OracleLogItem.Level.Verbose;
            change(details);
            recorder.Attributes = Plugin.SerializeDeviceAttributes(recorder, details);
            return recorder;
        }

        /// <summary>
        /// The parent defaults to Recorder, so a channel reaches this site's server unless another
        /// recorder is passed.
        /// </summary>
        public DeviceInfo Channel(Guid cameraId, DeviceInfo recorder = null) =>
            new DeviceInfo { DeviceId = cameraId, Name = "Channel", DeviceType = DeviceType.DwRecorderChannel, ParentDevice = recorder ?? Recorder };

        /// <summary>
        /// The whole file is read, changed and rewritten; edits land in the file VmsServer was
        /// started with.
        /// </summary>
        public void Edit(Action<JObject> change)
        {
            var site = JObject.Parse(File.ReadAllText(_file));
            change(site);
            File.WriteAllText(_file, site.ToString());
        }

        /// <summary>
        /// Event timestamps are in microseconds, a Unix time in ms times 1000: 1500 ms becomes 1
        /// 500 000.
        /// </summary>
        public void AddEvent(string eventType, Guid resourceId, string caption = null) =>
            Edit(site => ((JArray)site["events"]).Add(new JObject
            {
                ["eventParams"] = new JObject
                {
                    ["eventType"] = eventType,
                    ["eventResourceId"] = resourceId,
                    ["eventTimestampUsec"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000,
                    ["caption"] = caption
                }
            }));

        public static void WaitFor(Func<bool> condition)
        {
            // There are at most 100 tries 100 ms apart, about 10 s; the final Assert rechecks the
            // condition, so a timeout fails the test instead of returning quietly.
            for (var tries = 0; tries < 100 && !condition(); tries++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // The server is stopped before its file is deleted.
            _server.Dispose();
            File.Delete(_file);
        }
    }
}
