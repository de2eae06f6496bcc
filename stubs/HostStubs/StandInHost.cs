// Stand-in for the host program that loads the plug-in: it refuses every licence, prints what the
// plug-in logs and raises, and keeps it for whoever looks. It grants nothing.
using System;
using System.Collections.Concurrent;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;

namespace HostStubs
{
    public class StandInHost : IHostInterface, ILicencePlateRecognitionInterface
    {
        private readonly ConcurrentDictionary<Guid, DeviceInfo> _devices = new ConcurrentDictionary<Guid, DeviceInfo>();

        public ConcurrentQueue<string> Logs { get; } = new ConcurrentQueue<string>();
        public ConcurrentQueue<Tuple<Guid, Transitions>> RaisedTransitions { get; } = new ConcurrentQueue<Tuple<Guid, Transitions>>();
        public ConcurrentQueue<Tuple<Guid, string, DateTime>> Plates { get; } = new ConcurrentQueue<Tuple<Guid, string, DateTime>>();

        public bool IsVersionLicensed(int versionLicence) => false;

        public bool IsPersistedConnectionAllowed(DeviceInfo device) => false;

        public void Log(string source, string level, string message)
        {
            Console.WriteLine($"log {source} {level}: {message}");
            Logs.Enqueue(message);
        }

        public void RaiseTransition(Guid deviceId, Transitions transition)
        {
            Console.WriteLine($"transition {transition} on {deviceId}");
            RaisedTransitions.Enqueue(Tuple.Create(deviceId, transition));
        }

        public void AddDevice(DeviceInfo device) => _devices[(Guid)device.DeviceId] = device;

        public DeviceInfo GetDevice(Guid deviceId) => _devices.TryGetValue(deviceId, out var device) ? device : null;

        public void PlateRecognised(Guid cameraId, string plate, DateTime time)
        {
            Console.WriteLine($"plate {plate} on {cameraId} at {time:o}");
            Plates.Enqueue(Tuple.Create(cameraId, plate, time));
        }
    }
}
