// Stand-in for the host program's interface assembly (its data types): only the members that the
// plug-in calls. The real assembly ships with the host and cannot be had here.
using System;
using System.Collections.Generic;

namespace IR.Integriti.Integration.Interface.InterfaceTypes
{
    public enum DeviceType { DwRecorder, DwRecorderChannel, Connector, Gate }

    public enum ProcessorType { ProController }

    public enum Transitions
    {
        BecomeFault = 1,
        ActivateAlarm = 2,
        ActivateAlarmSecondary = 3,
        BecomeFired = 4,
        ProblemDetected = 5,
        Tampered = 6,
        GlassBreak = 7,
        ActivateFalseAlarm = 8,
        ActivateAbnormal = 9,
        CCTVVideoRecorder_Recording_Started = 10
    }

    [Flags]
    public enum PtzCommand
    {
        None = 0,
        PanUp = 1 << 0,
        PanUpRight = 1 << 1,
        PanRight = 1 << 2,
        PanDownRight = 1 << 3,
        PanDown = 1 << 4,
        PanDownLeft = 1 << 5,
        PanLeft = 1 << 6,
        PanUpLeft = 1 << 7,
        ZoomIn = 1 << 8,
        ZoomOut = 1 << 9,
        FocusToInfinity = 1 << 10,
        ManualFocusFar = 1 << 11,
        ManualFocusNear = 1 << 12,
        GotoPreset = 1 << 13,
        ListPresets = 1 << 14,
        StartTour = 1 << 15
    }

    [Flags]
    public enum PlaybackCommand { None = 0, Play = 1, Pause = 2, FastForward = 4, Stop = 8, Live = 16 }

    [Flags]
    public enum AudioCommand { None = 0 }

    [Flags]
    public enum ExportCommand { None = 0, Export = 1, SingleFile = 2 }

    public class DeviceInfo
    {
        public Guid? DeviceId { get; set; }
        public string Name { get; set; }
        public DeviceType DeviceType { get; set; }
        public string Attributes { get; set; }
        public DeviceInfo ParentDevice { get; set; }
    }

    public class AdvancedCCTVPtzControlRequest
    {
        public AdvancedCCTVPtzControlRequest(DeviceInfo deviceInfo, PtzCommand command, bool startMovement)
        {
            DeviceInfo = deviceInfo;
            Command = command;
            StartMovement = startMovement;
        }

        public AdvancedCCTVPtzControlRequest(DeviceInfo deviceInfo, string presetIdentifier)
        {
            DeviceInfo = deviceInfo;
            Command = PtzCommand.GotoPreset;
            PresetIdentifier = presetIdentifier;
        }

        public DeviceInfo DeviceInfo { get; }
        public PtzCommand Command { get; set; }
        public bool StartMovement { get; }
        public string PresetIdentifier { get; }
    }

    public class AdvancedCCTVPlaybackControlRequest
    {
        public PlaybackCommand Command { get; set; }
        public DateTimeOffset GoToTime { get; set; } = DateTimeOffset.MinValue;
    }

    public class ExportCCTVFootageRequest
    {
        public DeviceInfo DeviceInfo { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ExportFolder { get; set; }
    }

    public class ExportCCTVFootageResult
    {
        public bool Success { get; set; }
        public string FilePath { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class PluginCommand
    {
        public long CommandId { get; set; }
        public string Name { get; set; }
    }

    public class PtzPresetDetails
    {
        public string Identifier { get; set; }
        public string DisplayName { get; set; }
    }

    public class DeviceCapabilities
    {
        public List<PtzPresetDetails> AvailablePresets { get; } = new List<PtzPresetDetails>();
        public List<PtzPresetDetails> AvailableTours { get; } = new List<PtzPresetDetails>();
        public PtzCommand SupportedPtzCommands { get; set; }
        public AudioCommand SupportedAudioCommands { get; set; }
        public ExportCommand SupportedExportCommands { get; set; }
        public PlaybackCommand SupportedPlaybackCommands { get; set; }
        public List<double> SupportedPlaySpeeds { get; set; }
        public bool SupportsPhysicalPtz { get; set; }
    }
}
