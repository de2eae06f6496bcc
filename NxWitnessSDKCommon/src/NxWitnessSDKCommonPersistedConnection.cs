/*
 * Keeps one polling loop per recorder in a static, locked dictionary keyed by recorder id.
 * Stopping removes the entry, signals the stop event, joins the thread and only then disposes the
 * HTTP client, so no poll is still using it. Each poll compares camera statuses with the previous
 * poll to raise recording-started transitions, then reads recorder events forward from a moving
 * timestamp to raise their transitions and, for analytics events, plate readings.
 */
using IR.Integration.Util;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Polls a recorder on a background thread and turns its events and camera states into the
    /// host's transitions. One connection a recorder id; beginning again replaces the old one.
    /// </summary>
    public class NxWitnessSDKCommonPersistedConnection
    {
        private const int PollIntervalMilliseconds = 2000;

        private static readonly Dictionary<Guid, NxWitnessSDKCommonPersistedConnection> Connections = new Dictionary<Guid, NxWitnessSDKCommonPersistedConnection>();

        private readonly DeviceInfo _recorder;
        private readonly IHostInterface _host;
        private readonly ILicencePlateRecognitionInterface _lpr;
        private readonly LoggingOracle _oracle;
        private readonly NxWitnessSDKCommonRequestManager _requestManager;
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
        private readonly Thread _thread;
        private readonly HashSet<LogEntry> _raisedEvents = new HashSet<LogEntry>();
        /// <summary>
        /// Null until the first poll completes; that null is what marks a first poll.
        /// </summary>
        private Dictionary<Guid, CameraState> _cameraStates;
        /// <summary>
        /// Set at construction, so events from before the connection was made are never asked for.
        /// </summary>
        private long _eventsFromMilliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private NxWitnessSDKCommonPersistedConnection(DeviceInfo recorder, IHostInterface host, string integrationName, ILicencePlateRecognitionInterface lpr)
        {
            var details = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(recorder.Attributes).Details;
            _recorder = recorder;
            _host = host;
            _lpr = lpr;
            _oracle = new LoggingOracle(integrationName, host, details.LogVerbosity);
            _requestManager = new NxWitnessSDKCommonRequestManager(details, _oracle);
            _thread = new Thread(Run) { IsBackground = true };
        }

        public static void BeginPersistedConnection(DeviceInfo recorder, IHostInterface host, string integrationName, ILicencePlateRecognitionInterface lpr)
        {
            // Blocks until any old thread for this id has ended before the new connection is made.
            StopPersistedConnection((Guid)recorder.DeviceId);

            var connection = new NxWitnessSDKCommonPersistedConnection(recorder, host, integrationName, lpr);
            lock (Connections)
            {
                Connections[(Guid)recorder.DeviceId] = connection;
            }
            // The thread starts only after registration, so a later Stop finds it.
            connection._thread.Start();
        }

        public static void StopPersistedConnection(Guid recorderId)
        {
            NxWitnessSDKCommonPersistedConnection connection;
            lock (Connections)
            {
                if (!Connections.TryGetValue(recorderId, out connection))
                    return;
                // The entry is removed inside the lock, but signalling and joining happen outside
                // it, so a slow thread does not hold up begin or stop calls for other recorders.
                Connections.Remove(recorderId);
            }

            connection._stopped.Set();
            connection._thread.Join();
            connection._requestManager.Dispose();
        }

        private void Run()
        {
            // The first poll runs at once; WaitOne returns true as soon as the stop event is set,
            // which ends the loop without waiting out the interval.
            do
            {
                try
                {
                    Poll();
                }
                catch (Exception ex)
                {
                    // Anything a poll throws is logged, and the next poll is tried after the
                    // interval.
                    _oracle.WriteToLog(OracleLogItem.Level.Error, string.Format(Strings.PollFailedMessage, _recorder.Name, ex.Message));
                }
            } while (!_stopped.WaitOne(PollIntervalMilliseconds));
        }

        private void Poll()
        {
            var states = _requestManager.GetCameras().ToDictionary(c => c.id, c => new CameraState { id = c.id, status = c.status });

            // The first poll only records the states; later ones raise on a change to Recording.
            if (_cameraStates != null)
            {
                foreach (var state in states.Values.Where(s => s.status == Status.Recording))
                {
                    // A camera absent from the previous poll raises nothing, even when it is
                    // already recording.
                    if (_cameraStates.TryGetValue(state.id, out var previous) && previous.status != Status.Recording)
                        _host.RaiseTransition(state.id, Transitions.CCTVVideoRecorder_Recording_Started);
                }
            }
            _cameraStates = states;

            // Events are asked for from the newest one seen, which comes back again: the set of
            // raised entries keeps each one to a single transition.
            foreach (var entry in _requestManager.GetEvents(_eventsFromMilliseconds).events ?? new List<LogEntry>())
            {
                if (!_raisedEvents.Add(entry))
                    continue;

                var eventParams = entry.eventParams;
                // An event whose resource is one of the cameras just listed is raised on that
                // camera; any other resource id falls back to the recorder device.
                var fromCamera = states.ContainsKey(eventParams.eventResourceId);
                // An event type with no associated transition raises nothing but can still give a
                // plate reading.
                var transition = TransitionHelpers.GetAssociatedTransition(eventParams.eventType);
                if (transition.HasValue)
                    _host.RaiseTransition(fromCamera ? eventParams.eventResourceId : (Guid)_recorder.DeviceId, transition.Value);

                if (eventParams.eventType == EventType.AnalyticsSdkEvent && fromCamera && !string.IsNullOrEmpty(eventParams.caption))
                    _lpr?.PlateRecognised(eventParams.eventResourceId, eventParams.caption,
                        DateTimeOffset.FromUnixTimeMilliseconds(eventParams.eventTimestampUsec / 1000).UtcDateTime);

                // Timestamps arrive in microseconds and are divided to milliseconds, e.g.
                // 5,000,123,456 becomes 5,000,123; the cursor only moves forward.
                _eventsFromMilliseconds = Math.Max(_eventsFromMilliseconds, eventParams.eventTimestampUsec / 1000);
            }
            // Only entries in the cursor's millisecond or later are kept. Example: with the cursor
            // at 5,000,123, an entry at 5,000,122,999 µs is dropped and one at 5,000,123,000 µs is
            // kept.
            _raisedEvents.RemoveWhere(e => e.eventParams.eventTimestampUsec / 1000 < _eventsFromMilliseconds);
        }
    }
}
