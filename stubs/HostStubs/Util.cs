// Stand-in for the maker's integration helper library (IR.Integration.Util): licensing questions put
// to the host, logging, JSON serialization and the enum attribute helpers, with the members that the
// plug-in calls only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using Newtonsoft.Json;

namespace IR.Integration.Util
{
    public static class Licensing
    {
        public static void EnsureVersionLicensed(IHostInterface host, int versionLicence, bool isInitialising)
        {
            if (!host.IsVersionLicensed(versionLicence))
                throw new Exception($"Version licence {versionLicence} is not granted" + (isInitialising ? " while initialising." : "."));
        }

        public static void EnsurePersistedConnectionAllowed(IHostInterface host, DeviceInfo device)
        {
            if (!host.IsPersistedConnectionAllowed(device))
                throw new Exception($"A persisted connection to {device.Name} ({device.DeviceId}) is not licensed.");
        }
    }

    public class OracleLogItem
    {
        public enum Level { Error, Warning, Information, Debug, Verbose }
    }

    public class LoggingOracle
    {
        private readonly string _source;
        private readonly IHostInterface _host;
        private readonly OracleLogItem.Level _verbosity;

        public LoggingOracle(string source) : this(source, null, OracleLogItem.Level.Verbose)
        {
        }

        public LoggingOracle(string source, IHostInterface host, OracleLogItem.Level verbosity)
        {
            _source = source;
            _host = host;
            _verbosity = verbosity;
        }

        public void WriteToLog(OracleLogItem.Level level, string message)
        {
            if (level > _verbosity)
                return;
            if (_host == null)
                Trace.WriteLine($"{_source} {level}: {message}");
            else
                _host.Log(_source, level.ToString(), message);
        }

        public void LogPluginInitialising(string pluginName) => WriteToLog(OracleLogItem.Level.Information, pluginName + " is initialising.");

        public void LogPluginShuttingDown(string pluginName) => WriteToLog(OracleLogItem.Level.Information, pluginName + " is shutting down.");

        public void LogVideoViewerInitialised(DeviceInfo device) => WriteToLog(OracleLogItem.Level.Debug, $"Viewer for {device.Name} initialised.");

        public void LogVideoViewerDisconnected(DeviceInfo device) => WriteToLog(OracleLogItem.Level.Debug, $"Viewer for {device.Name} disconnected.");

        public void LogVideoViewerSwitchToLive(DeviceInfo device) => WriteToLog(OracleLogItem.Level.Debug, $"Viewer for {device.Name} switched to live.");

        public void LogVideoViewerPlaybackCommand(DeviceInfo device, PlaybackCommand command) => WriteToLog(OracleLogItem.Level.Debug, $"Viewer for {device.Name} got playback command {command}.");

        public void LogVideoViewerPlaybackTime(DeviceInfo device, DateTimeOffset time) => WriteToLog(OracleLogItem.Level.Debug, $"Viewer for {device.Name} plays back from {time:o}.");

        public void LogVideoViewerPtzCommand(DeviceInfo device, AdvancedCCTVPtzControlRequest request) => WriteToLog(OracleLogItem.Level.Debug, $"Viewer for {device.Name} got PTZ command {request.Command} (start {request.StartMovement}, preset {request.PresetIdentifier}).");
    }

    public static class IntegrationSerializeHelper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public static string SerializeItem<T>(T item) => JsonConvert.SerializeObject(item, typeof(T), Settings);

        public static T DeserializeItem<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
                return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(text, Settings);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }

    public class BaseCommand
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class AssociatedTransitionAttribute : Attribute
    {
        public AssociatedTransitionAttribute(Transitions transition) => Transition = transition;

        public Transitions Transition { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CommandSupportedDeviceTypesAttribute : Attribute
    {
        public CommandSupportedDeviceTypesAttribute(params DeviceType[] deviceTypes) => DeviceTypes = deviceTypes;

        public DeviceType[] DeviceTypes { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CommandDataTypeAttribute : Attribute
    {
        public CommandDataTypeAttribute(Type dataType) => DataType = dataType;

        public Type DataType { get; }
    }

    internal static class EnumMember
    {
        /// <summary>The attribute on the enum member that the value names, or null.</summary>
        internal static T Attribute<T>(Enum value) where T : Attribute =>
            value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
    }

    public static class TransitionHelpers
    {
        public static List<Transitions> GetDefaultCCTVTransitions() =>
            new List<Transitions> { Transitions.BecomeFault, Transitions.ProblemDetected, Transitions.Tampered };

        public static List<Transitions> GetTransitionsFromEventEnum(Type eventEnum, DeviceType deviceType) =>
            Enum.GetValues(eventEnum).Cast<Enum>().Select(GetAssociatedTransition).Where(t => t.HasValue).Select(t => t.Value).ToList();

        public static Transitions? GetAssociatedTransition(Enum value) =>
            EnumMember.Attribute<AssociatedTransitionAttribute>(value)?.Transition;
    }

    public static class CommandHelper
    {
        public static List<PluginCommand> GeneratePluginCommands(Type enumType, DeviceType deviceType) =>
            Enum.GetValues(enumType).Cast<Enum>()
                .Where(v => EnumMember.Attribute<CommandSupportedDeviceTypesAttribute>(v)?.DeviceTypes.Contains(deviceType) == true)
                .Select(v => new PluginCommand { CommandId = Convert.ToInt64(v), Name = TypeDescriptor.GetConverter(enumType).ConvertToString(v) })
                .ToList();

        public static Type GetCommandEditorType(Enum command) =>
            EnumMember.Attribute<CommandDataTypeAttribute>(command)?.DataType;

        public static BaseCommand GetCommandData(Enum command, BaseCommand data)
        {
            var dataType = GetCommandEditorType(command);
            return dataType.IsInstanceOfType(data) ? data : (BaseCommand)Activator.CreateInstance(dataType);
        }
    }

    public static class Misc
    {
        public static string GetProductVersionString(string path) => FileVersionInfo.GetVersionInfo(path).ProductVersion;
    }
}
