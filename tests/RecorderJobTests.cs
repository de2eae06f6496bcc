/*
 * Drives each recorder job of the plug-in through Site.Plugin against the VmsServer: listing
 * channels, PTZ, export, commands and the viewer. Each test checks the outcome in Host.Logs, in
 * the returned values or in the files written to _folder. Every test gets a fresh Site and its own
 * temporary folder, and Dispose removes both. Failures are checked by their messages, which carry
 * the server's HTTP status, such as 401 or 404, or the recorder's address.
 */
using System;
using System.IO;
using System.Linq;
using IR.Integration.Util;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using NxWitnessSDKCommon;
using Xunit;

namespace Tests
{
    /// <summary>The jobs that the plug-in does on a recorder, each against the VMS stand-in.</summary>
    public class RecorderJobTests : IDisposable
    {
        private readonly Site _site = new Site();
        /// <summary>
        /// A folder with a new Guid name under the temp path is created along with the test
        /// instance, so one test's exports cannot mix with another's; Dispose deletes it
        /// recursively.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            _site.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void RefreshListsTheRecordersCamerasAsChannels()
        {
            var channels = _site.Plugin.RefreshChildDevices(_site.Recorder);

            // Equal also compares order, so the PTZ camera must come first and Lobby second, each
            // written as id then name.
            Assert.Equal(new[] { Site.PtzCamera + " Entrance PTZ", Site.Lobby + " Lobby" }, channels.Select(c => c.DeviceId + " " + c.Name));
            Assert.All(channels, c => Assert.Equal(DeviceType.DwRecorderChannel, c.DeviceType));
            Assert.All(channels, c => Assert.Same(_site.Recorder, c.ParentDevice));
        }

        [Fact]
        public void RefreshWithAWrongPasswordFailsNamingTheRecorder()
        {
            // This second recorder has the same address and port as Site.Recorder, but its
            // password is one the server rejects.
            var recorder = _site.RecorderWith(details => details.Password = "wrong");

            var error = Assert.ThrowsAny<Exception>(() => _site.Plugin.RefreshChildDevices(recorder));

            Assert.Contains("127.0.0.1", error.Message);
            // The thrown message has to name the recorder by address and also carry the 401
            // status.
            Assert.Contains("401", error.Message);
        }

        [Fact]
        public void PanStartedThenStoppedReachesTheRecorderAsAMoveAndAStop()
        {
            var channel = _site.Channel(Site.PtzCamera);

            // Starting PanUpLeft sends x -0.5 and y +0.5; the false request sends all-zero speeds
            // as a second continuous move rather than a separate stop command.
            _site.Plugin.SendPTZCommand(new AdvancedCCTVPtzControlRequest(channel, PtzCommand.PanUpLeft, true));
            _site.Plugin.SendPTZCommand(new AdvancedCCTVPtzControlRequest(channel, PtzCommand.PanUpLeft, false));

            var moves = _site.Host.Logs.Where(l => l.Contains("ContinuousMovePtzCommand")).ToList();
            // Host logs each PTZ call the server receives, so exactly two continuous moves means
            // neither request was dropped or doubled.
            Assert.Equal(2, moves.Count);
            Assert.EndsWith("xSpeed=-0.5&ySpeed=0.5&zSpeed=0", moves[0]);
            Assert.EndsWith("xSpeed=0&ySpeed=0&zSpeed=0", moves[1]);
        }

        [Fact]
        public void PresetsAreActivatedAndAnUnknownOneFailsWithTheRecordersError()
        {
            var channel = _site.Channel(Site.PtzCamera);

            _site.Plugin.SendPTZCommand(new AdvancedCCTVPtzControlRequest(channel, Site.GatePreset));
            // A fresh Guid string is a preset the server does not know, so the plug-in throws with
            // the server's error text.
            var error = Assert.ThrowsAny<Exception>(() => _site.Plugin.SendPTZCommand(new AdvancedCCTVPtzControlRequest(channel, Guid.NewGuid().ToString())));

            Assert.Contains(_site.Host.Logs, l => l.Contains("ActivatePresetPtzCommand") && l.Contains(Site.GatePreset));
            Assert.StartsWith("Unknown preset", error.Message);
            // Assert.Throws matches the exact type, so a request without a channel must throw
            // Exception itself and not a subtype.
            Assert.Throws<Exception>(() => _site.Plugin.SendPTZCommand(new AdvancedCCTVPtzControlRequest(null, PtzCommand.PanUp, true)));
        }

        [Fact]
        public void ExportWritesTheFootageOfTheRangeWithTheFormatsExtension()
        {
            var start = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
            // The start is in UTC, so these Unix milliseconds match the timestamps the server
            // writes into the export lines.
            var startMilliseconds = new DateTimeOffset(start).ToUnixTimeMilliseconds();
            var mpegRecorder = _site.RecorderWith(details => details.ExportFormat = FileFormat.MPG2);

            // Lobby sits under Site.Recorder, whose default format gives .mkv; the PTZ channel
            // sits under mpegRecorder, which is set to MPG2 and gives .ts.
            var mkv = _site.Plugin.Export(Request(_site.Channel(Site.Lobby), start));
            var mpeg = _site.Plugin.Export(Request(_site.Channel(Site.PtzCamera, mpegRecorder), start));

            Assert.True(mkv.Success);
            // The name is Channel_ followed by the start's date and time to the second, then the
            // format's extension.
            Assert.Equal(Path.Combine(_folder, "Channel_20261201_083000.mkv"), mkv.FilePath);
            // One line is written per second of footage: the 3 s range gives offsets 0, 1000 and
            // 2000 ms from the start, each line reading format, camera id and timestamp.
            Assert.Equal(new[] { 0, 1000, 2000 }.Select(t => $"mkv {Site.Lobby} {startMilliseconds + t}"), File.ReadAllLines(mkv.FilePath));
            Assert.EndsWith(".ts", mpeg.FilePath);
            Assert.StartsWith($"mpegts {Site.PtzCamera} {startMilliseconds}", File.ReadAllText(mpeg.FilePath));
        }

        [Fact]
        public void ExportFailsWithAMessageForAWrongCameraOrPasswordAndGivesNullWithoutARecorder()
        {
            var start = DateTime.UtcNow;
            var wrongPassword = _site.RecorderWith(details => details.Password = "wrong");

            // The unknown camera draws a 404 and the wrong password a 401; both must come back as
            // failed results rather than exceptions, and no file may be written.
            var unknownCamera = _site.Plugin.Export(Request(_site.Channel(Guid.NewGuid()), start));
            var refused = _site.Plugin.Export(Request(_site.Channel(Site.Lobby, wrongPassword), start));

            Assert.False(unknownCamera.Success);
            Assert.Contains("404", unknownCamera.ErrorMessage);
            Assert.False(refused.Success);
            Assert.Contains("401", refused.ErrorMessage);
            Assert.Empty(Directory.GetFiles(_folder));
            // A DeviceInfo with no ParentDevice has no recorder to ask, so Export gives null
            // rather than a result.
            Assert.Null(_site.Plugin.Export(Request(new DeviceInfo { DeviceId = Site.Lobby }, start)));
        }

        [Fact]
        public void TriggerEventCommandReachesTheRecorderAndShowsInItsEvents()
        {
            // Command 3 identifies the recorder only by RecorderId, so the recorder is added to
            // Host first.
            _site.Host.AddDevice(_site.Recorder);
            var data = new NxWitnessSDKCommonTriggerEventCommandData { RecorderId = (Guid)_site.Recorder.DeviceId, Source = "Gate 1", Caption = "Forced", Description = "Gate forced open" };

            // The data is serialised with the plug-in's own SerializePluginObject, in the form
            // InvokeCommand reads it.
            Assert.True(_site.Plugin.InvokeCommand(new DeviceInfo { DeviceType = DeviceType.Gate }, 3, _site.Plugin.SerializePluginObject(data)));

            var details = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(_site.Recorder.Attributes).Details;
            // The events are read back through a separate request manager built from the
            // recorder's stored details, so the check goes to the server rather than to the
            // plug-in's state.
            using (var requestManager = new NxWitnessSDKCommonRequestManager(details, new LoggingOracle("tests")))
            {
                Assert.Contains(requestManager.GetEvents(0).events, e => e.eventParams.eventType == EventType.UserDefinedEvent
                    && e.eventParams.caption == "Forced" && e.eventParams.description == "Gate forced open");
            }
        }

        [Fact]
        public void PtzCommandsActOnKnownCamerasAndFailOnUnknownOnesOrWrongData()
        {
            var connector = new DeviceInfo { DeviceType = DeviceType.Connector };
            // With the PTZ channel in Host, command 1 must succeed for that camera and fail for an
            // unknown id, and command 2 must fail when given PTZ data.
            _site.Host.AddDevice(_site.Channel(Site.PtzCamera));

            Assert.True(_site.Plugin.InvokeCommand(connector, 1, _site.Plugin.SerializePluginObject(
                new NxWitnessSDKCommonPtzCommandData { CameraId = Site.PtzCamera, PresetId = Site.GatePreset })));
            Assert.False(_site.Plugin.InvokeCommand(connector, 1, _site.Plugin.SerializePluginObject(
                new NxWitnessSDKCommonPtzCommandData { CameraId = Guid.NewGuid(), PresetId = Site.GatePreset })));
            Assert.False(_site.Plugin.InvokeCommand(connector, 2, _site.Plugin.SerializePluginObject(
                new NxWitnessSDKCommonPtzCommandData { CameraId = Site.PtzCamera, PresetId = Site.GatePreset })));
        }

        [Fact]
        public void AChannelGetsAViewerWhoseExportWritesItsFootage()
        {
            var channel = _site.Channel(Site.Lobby);
            // The recorder itself has no device connection; only a channel yields the viewer type.
            Assert.Null(_site.Plugin.CreateDeviceConnection(_site.Recorder));
            Assert.Null(_site.Plugin.RetrieveDeviceConnectionType(_site.Recorder));
            Assert.Equal(typeof(NxWitnessSDKCommonVideoViewer), _site.Plugin.RetrieveDeviceConnectionType(channel));

            var viewer = (ICCTVVideoViewer)_site.Plugin.CreateDeviceConnection(channel);
            // The viewer's Export must behave like the plug-in's Export for the same channel and
            // request.
            var result = viewer.Export(Request(channel, DateTime.UtcNow));

            Assert.True(result.Success);
            Assert.StartsWith($"mkv {Site.Lobby}", File.ReadAllText(result.FilePath));
        }

        [Fact]
        public void TheViewerShowsAndThrowsTheMissingRuntimeErrorWithoutTheVlcFolder()
        {
            var viewer = (ICCTVVideoViewer)_site.Plugin.CreateDeviceConnection(_site.Channel(Site.Lobby));

            // Null arguments suffice here: the expected throw is the missing-runtime message,
            // which is the resource string with the product name filled in.
            var error = Assert.Throws<Exception>(() => viewer.InitialiseUI(null, null));

            Assert.Equal(string.Format(Strings.MissingPrerequisitesVLCRuntimesError, "DW Spectrum"), error.Message);
        }

        /// <summary>
        /// Every request spans three seconds from start and writes into this test's own folder.
        /// </summary>
        private ExportCCTVFootageRequest Request(DeviceInfo channel, DateTime start) =>
            new ExportCCTVFootageRequest { DeviceInfo = channel, StartTime = start, EndTime = start.AddSeconds(3), ExportFolder = _folder };
    }
}
