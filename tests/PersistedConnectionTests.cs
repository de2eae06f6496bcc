/*
 * Runs the plug-in's persisted connection against the VmsServer, with one connection for each
 * test. The constructor starts the connection and blocks until its first poll has logged a
 * getEvents request. Each test then changes the site file through Site and polls
 * Host.RaisedTransitions. Dispose stops the connection by recorder id before the site is torn
 * down. Because the test waits for that first poll, what a test adds is picked up by a later poll.
 */
using System;
using System.Linq;
using System.Threading;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using NxWitnessSDKCommon;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The persisted connection, begun directly since the stand-in host refuses the licence that
    /// BeginPersistedConnection checks.
    /// </summary>
    public class PersistedConnectionTests : IDisposable
    {
        private readonly Site _site = new Site();
        /// <summary>
        /// DeviceId is cast back to a Guid; it is the key StopPersistedConnection takes and the
        /// device that events on an unknown resource are raised against.
        /// </summary>
        private Guid RecorderId => (Guid)_site.Recorder.DeviceId;

        public PersistedConnectionTests()
        {
            NxWitnessSDKCommonPersistedConnection.BeginPersistedConnection(_site.Recorder, _site.Host, "DW Spectrum", _site.Host);
            // The first poll is over once it has asked for the events.
            Site.WaitFor(() => _site.Host.Logs.Any(l => l.Contains("getEvents")));
        }

        public void Dispose()
        {
            // The connection is stopped while its server is still running; only then are the
            // server and its file removed.
            NxWitnessSDKCommonPersistedConnection.StopPersistedConnection(RecorderId);
            _site.Dispose();
        }

        /// <summary>
        /// The transitions Host has recorded are copied to an array, so each assertion compares a
        /// fixed list in the order raised.
        /// </summary>
        private Tuple<Guid, Transitions>[] Raised() => _site.Host.RaisedTransitions.ToArray();

        [Fact]
        public void EachNewEventIsRaisedOnceOnItsChannelOrTheRecorderAndPlatesReachTheLpr()
        {
            _site.AddEvent("cameraMotionEvent", Site.Lobby);
            _site.AddEvent("serverFailureEvent", Guid.NewGuid());
            _site.AddEvent("analyticsSdkEvent", Site.PtzCamera, "ABC123");

            Site.WaitFor(() => Raised().Length == 3);
            // WaitFor only proves that three arrived; the extra 4.5 s spans further polls, so a
            // repeated event would show up as a fourth entry and fail the Equal.
            Thread.Sleep(4500);

            Assert.Equal(new[]
            {
                Tuple.Create(Site.Lobby, Transitions.ActivateAlarm),
                Tuple.Create(RecorderId, Transitions.ProblemDetected),
                Tuple.Create(Site.PtzCamera, Transitions.ActivateAbnormal)
            }, Raised());
            // Plates holds (device, plate) pairs; the PTZ camera must get just the caption of its
            // analytics event.
            Assert.Equal(new[] { "ABC123" }, _site.Host.Plates.Where(p => p.Item1 == Site.PtzCamera).Select(p => p.Item2));
        }

        [Fact]
        public void ACameraThatStartsRecordingRaisesRecordingStarted()
        {
            // This flips the PTZ camera's status in the site file, and the next poll has to turn
            // that change into exactly one transition.
            _site.Edit(site => site["cameras"].First(c => (Guid)c["id"] == Site.PtzCamera)["status"] = "Recording");

            Site.WaitFor(() => Raised().Any());

            Assert.Equal(new[] { Tuple.Create(Site.PtzCamera, Transitions.CCTVVideoRecorder_Recording_Started) }, Raised());
        }

        [Fact]
        public void NothingIsRaisedAfterTheConnectionStops()
        {
            NxWitnessSDKCommonPersistedConnection.StopPersistedConnection(RecorderId);
            _site.AddEvent("cameraMotionEvent", Site.Lobby);

            // The same wait as above, long enough for polls to have run had the connection still
            // been live.
            Thread.Sleep(4500);

            Assert.Empty(Raised());
        }
    }
}
