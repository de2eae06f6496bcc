/*
 * Enumerations with no behaviour of their own, shared by the NX Witness SDK integration code. They
 * cover event types, action types, PTZ capability bits, reason codes, camera statuses, export file
 * formats, snapshot event kinds and command types. Enums marked with EnumDescriptionConverter
 * carry DisplayLabel text for each member, so their labels can be shown in place of member names.
 * EventType also ties each event to an Integriti Transitions value through AssociatedTransition.
 * NxWitnessSDKCommandType ties each command to its command data class and to the device types it
 * supports.
 */
using IR.Integration.Util;
using IR.Integriti.Integration.Interface;
using System.ComponentModel;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using Support;


namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Each event carries an explicit value from 0 to 20 and one transition. Many events share a
    /// transition, so a transition cannot be mapped back to a single event. For example,
    /// BecomeFault is used by UndefinedEvent, NetworkIssueEvent, SystemHealthEvent,
    /// MaxSystemHealthEvent, AnyServerEvent, AnyBusinessEvent and UserDefinedEvent.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum EventType : int
    {
        [DisplayLabel("Undefined")]
        [AssociatedTransition(Transitions.BecomeFault)]
        UndefinedEvent = 0,

        [DisplayLabel("Camera Motion")]
        [AssociatedTransition(Transitions.ActivateAlarm)]
        CameraMotionEvent = 1,

        [DisplayLabel("Camera Input")]
        [AssociatedTransition(Transitions.ActivateAlarmSecondary)]
        CameraInputEvent = 2,

        [DisplayLabel("Camera Disconnected")]
        [AssociatedTransition(Transitions.BecomeFired)]
        CameraDisconnectEvent = 3,

        /// <summary>
        /// This transition is written as an integer cast to Transitions instead of a named member,
        /// so it does not follow any renaming or renumbering in that enum.
        /// </summary>
        [DisplayLabel("Storage Failure")]
        [AssociatedTransition((Transitions)4051)]
        StorageFailureEvent = 4,

        [DisplayLabel("Network Issue")]
        [AssociatedTransition(Transitions.BecomeFault)]
        NetworkIssueEvent = 5,

        [DisplayLabel("Camera IP Conflict")]
        [AssociatedTransition(Transitions.ActivateAlarmSecondary)]
        CameraIpConflictEvent = 6,

        [DisplayLabel("Server Failure")]
        [AssociatedTransition(Transitions.ProblemDetected)]
        ServerFailureEvent = 7,

        [DisplayLabel("Server Conflict")]
        [AssociatedTransition(Transitions.ProblemDetected)]
        ServerConflictEvent = 8,

        [DisplayLabel("Server Start")]
        [AssociatedTransition(Transitions.ProblemDetected)]
        ServerStartEvent = 9,

        [DisplayLabel("License Issue")]
        [AssociatedTransition(Transitions.Tampered)]
        LicenseIssueEvent = 10,

        [DisplayLabel("Backup Finished")]
        [AssociatedTransition(Transitions.GlassBreak)]
        BackupFinishedEvent = 11,

        [DisplayLabel("System Health")]
        [AssociatedTransition(Transitions.BecomeFault)]
        SystemHealthEvent = 12,

        [DisplayLabel("Max System Health")]
        [AssociatedTransition(Transitions.BecomeFault)]
        MaxSystemHealthEvent = 13,

        /// <summary>
        /// The three entries from 14 to 16 have broader labels ("Camera", "Server", "Business")
        /// than the specific events above them.
        /// </summary>
        [DisplayLabel("Camera")]
        [AssociatedTransition(Transitions.ActivateAlarmSecondary)]
        AnyCameraEvent = 14,

        [DisplayLabel("Server")]
        [AssociatedTransition(Transitions.BecomeFault)]
        AnyServerEvent = 15,

        [DisplayLabel("Business")]
        [AssociatedTransition(Transitions.BecomeFault)]
        AnyBusinessEvent = 16,

        [DisplayLabel("User Defined")]
        [AssociatedTransition(Transitions.BecomeFault)]
        UserDefinedEvent = 17,

        [DisplayLabel("Plugin Diagnostic")]
        [AssociatedTransition((Transitions)4028)]
        PluginDiagnosticEvent = 18,

        [DisplayLabel("Software Trigger")]
        [AssociatedTransition(Transitions.ActivateFalseAlarm)]
        SoftwareTriggerEvent = 19,

        [DisplayLabel("Analytics")]
        [AssociatedTransition(Transitions.ActivateAbnormal)]
        AnalyticsSdkEvent = 20,
    }

    /// <summary>
    /// Action values are numbered explicitly. This enum has no DisplayLabel or converter, so it
    /// displays by its member names.
    /// </summary>
    public enum ActionType : int
    {
        UndefinedAction = 0,
        CameraOutputAction = 1,
        BookmarkAction = 2,
        CameraRecordingAction = 3,
        PanicRecordingAction = 4,
        SendMailAction = 5,
        DiagnosticsAction = 6,
        ShowPopupAction = 7,
        PlaySoundAction = 8,
        PlaySoundOnceAction = 9,
        SayTextAction = 10,
        ExecutePtzPresetAction = 11,
        ShowTextOverlayAction = 12,
        ShowOnAlarmLayoutAction = 13,
        ExecHttpRequestAction = 14
    }

    /// <summary>
    /// The values are distinct single bits, so they can be combined with bitwise OR, as in Pan |
    /// Zoom = 0x1 | 0x4 = 0x5. The enum is not marked [Flags], so ToString() on such a combination
    /// returns "5" rather than the member names.
    /// </summary>
    public enum PtzCapabilities : int
    {
        NoPtzCapability = 0x0,
        Pan = 0x1,
        Tilt = 0x2,
        Zoom = 0x4,
        Focus = 0x8,
        /// <summary>
        /// Bit 27 stands apart from the low axis bits, so it can be tested with a mask without
        /// clashing with them.
        /// </summary>
        NativePresetPtzCapability = 0x08000000
    }

    /// <summary>
    /// The members after None are numbered implicitly, from NetworkNoFrame = 1 to SystemStorageFull
    /// = 19. Inserting a member anywhere but at the end shifts the value of every member after it.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum ReasonCode
    {
        [DisplayLabel("")]
        None = 0,

        [DisplayLabel("No Network Frame")] 
        NetworkNoFrame,

        [DisplayLabel("Network Connection Closed")] 
        NetworkConnectionClosed,

        [DisplayLabel("Network Rtp Packet Loss")] 
        NetworkRtpPacketLoss,

        [DisplayLabel("Server Has Been Terminated")] 
        ServerTerminated,

        [DisplayLabel("Server Has Been Started")] 
        ServerStarted,

        [DisplayLabel("Storage Input/Output Error")] 
        StorageIoError,

        [DisplayLabel("Storage Is Too Slow")] 
        StorageTooSlow,

        [DisplayLabel("Storage Is Full")]
        StorageFullReason,

        [DisplayLabel("License Has Been Removed")] 
        LicenseRemoved,

        [DisplayLabel("Backup Failed Due To No Backup Storage")] 
        BackupFailedNoBackupStorageError,

        [DisplayLabel("Backup Failed Due To Source Storage Error")] 
        BackupFailedSourceStorageError,

        [DisplayLabel("Backup Failed Due To Source File Error")] 
        BackupFailedSourceFileError,

        [DisplayLabel("Backup Failed Due To Target File Error")] 
        BackupFailedTargetFileError,

        [DisplayLabel("Backup Failed Chunk Error")] 
        BackupFailedChunkError,

        [DisplayLabel("Backup End Of Period")] 
        BackupEndOfPeriod,

        [DisplayLabel("Backup Done")] 
        BackupDone,

        [DisplayLabel("Backup Has Been Cancelled")] 
        BackupCancelled,

        [DisplayLabel("No Response From Device")] 
        NetworkNoResponseFromDevice,

        [DisplayLabel("System Storage Full")]
        SystemStorageFull,
    }

    /// <summary>
    /// The values are implicit: Offline = 0 up to AnyStatus = 6. Some labels differ from the member
    /// names, so Offline shows as "Not Receiving Video" and Online as "Receiving Video".
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum Status
    {
        [DisplayLabel("Not Receiving Video")]
        Offline = 0,

        [DisplayLabel("Unauthorized")]
        Unauthorized,

        [DisplayLabel("Receiving Video")]
        Online,

        [DisplayLabel("Recording Video")]
        Recording,

        [DisplayLabel("Not Defined")]
        NotDefined,

        [DisplayLabel("Incompatible")]
        Incompatible,

        [DisplayLabel("Any Status")]
        AnyStatus
    }

    /// <summary>
    /// Each label is a file extension; for example, MPG2 displays as ".ts".
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum FileFormat : int
    {
        [DisplayLabel(".mkv")] MKV = 0,
        [DisplayLabel(".ts")] MPG2 = 1
    }

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum SupportedSnapshotEvents : int
    {
        [DisplayLabel("LPR")] LPR = 0,
        [DisplayLabel("Analytics")] Analytics = 1,
    }

    /// <summary>
    /// Numbering starts at 1, so default(NxWitnessSDKCommandType), which is 0, names no member.
    /// Each command names the class that holds its parameters through CommandDataType. It also
    /// names the device type it applies to: both PTZ commands apply to Connector, and TriggerEvent
    /// applies to Gate.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum NxWitnessSDKCommandType
    {
        [DisplayLabel("Send Camera To PTZ Preset")]
        [CommandSupportedDeviceTypes(DeviceType.Connector)]
        [CommandDataType(typeof(NxWitnessSDKCommonPtzCommandData))]
        PtzPreset = 1,

        /// <summary>
        /// The attribute order differs from PtzPreset, but the two commands carry the same kinds of
        /// attributes.
        /// </summary>
        [DisplayLabel("Run PTZ Tour On Camera")]
        [CommandDataType(typeof(NxWitnessSDKCommonPtzTourCommandData))]
        [CommandSupportedDeviceTypes(DeviceType.Connector)]
        PtzTour = 2,
        
        [DisplayLabel("Trigger a Generic Event")]
        [CommandSupportedDeviceTypes(DeviceType.Gate)]
        [CommandDataType(typeof(NxWitnessSDKCommonTriggerEventCommandData))]
        TriggerEvent = 3
    }
}
