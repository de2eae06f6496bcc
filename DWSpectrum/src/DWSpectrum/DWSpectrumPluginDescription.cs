/*
 * Describes the DW Spectrum video plugin to the host, offering a recorder device type with channel
 * children, and hands most of the real work to the NxWitnessSDKCommon helpers. Initialize must run
 * first, because it stores the host interface in a static property that connection, export, PTZ
 * and command calls all pass on. A recorder's settings are stored as serialized
 * NxWitnessSDKRecorderData, and only its Details are exposed to the default editor. PTZ and export
 * requests read those Details from the channel's parent recorder to build a logger and connect.
 * The LPR interface is held statically and is only handed over when a persisted connection starts.
 */
using IR.Integration.Util;
using NxWitnessSDKCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;

namespace DWSpectrum
{
    public class DWSpectrumPluginDescription : IVideoIntegration, IIntegrationSummary, IPluginDescription, ISpecifyTargetProcessorType, ISpecifyLicenseRequirements, ISpecifySupportedTransitions, IUseDefaultConfigurationEditor, IHasChildDevices, IPersistedConnection, IExportCCTVFootage, IAdvancedCCTVPtzControl, ICommandProvider, ILicencePlateRecognitionProvider
    {
        #region static things

        /// <summary>
        /// Static, so it is shared by every instance, and it stays null until Initialize assigns
        /// it.
        /// </summary>
        public static IHostInterface HostInterface { get; private set; }

        #endregion


        public const string INTEGRATION_NAME = "DW Spectrum";

        public Guid PluginId
        {
            // A new Guid is built on each call, but it always has the same value.
            get { return new Guid("{11E9E753-B2C6-44F3-9608-C9F0ED675344}"); }
        }

        public string IntegrationName => INTEGRATION_NAME;

        public string IntegrationType => "Video";

        public string IntegrationVersion
        {
            get
            {
                // Read from the file version info at the executing assembly's path on each access,
                // not cached.
                return Misc.GetProductVersionString(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// Gives "DW Spectrum Video " followed by the version string.
        /// </summary>
        public string PluginName { get { return IntegrationName + " " + IntegrationType + " " + IntegrationVersion; } }

        public object CompanyLogo => null;

        public object GetProductLogo(DeviceInfo deviceInfo)
        {
            return null;
        }

        public ProcessorType GetTargetProcessorType()
        {
            return ProcessorType.ProController;
        }

        public void Initialize(IHostInterface hostInterface)
        {
            HostInterface = hostInterface;
            // The licence check runs before the initialising log entry is written.
            Licensing.EnsureVersionLicensed(HostInterface, RequiredVersionLicense, true);

            new LoggingOracle(INTEGRATION_NAME).LogPluginInitialising(PluginName);
        }

        public void Unload()
        {
            new LoggingOracle(INTEGRATION_NAME).LogPluginShuttingDown(PluginName);
        }

        /// <summary>
        /// The same value is checked both in Initialize and in BeginPersistedConnection.
        /// </summary>
        public int RequiredVersionLicense { get { return 22; } }

        public List<int> RequiredFeatureLicenses { get { return new List<int>() { 5 }; } }

        public List<DeviceType> GetCreatableDeviceTypes()
        {
            return new List<DeviceType>() {DeviceType.DwRecorder};
        }

        public DeviceType RetrieveNewDeviceType()
        {
            // GetCreatableDeviceTypes holds a single entry, so this always yields DwRecorder.
            return GetCreatableDeviceTypes().First();
        }

        public List<DeviceType> GetPossibleChildTypes(DeviceType parentType)
        {
            // Only recorders have children; any other type gets an empty list rather than null.
            if (parentType != DeviceType.DwRecorder)
            {
                return new List<DeviceType>();
            }

            return new List<DeviceType>() {DeviceType.DwRecorderChannel};
        }

        public bool CanHavePersistedConnection(DeviceType deviceType)
        {
            // True only for DwRecorder, which matches the guard in BeginPersistedConnection.
            return GetCreatableDeviceTypes().Contains(deviceType);
        }

        public bool CanRefreshDevice(DeviceType deviceType)
        {
            return false;
        }

        public AudioCommand GetSupportedAudioCommands(DeviceType deviceType)
        {
            return AudioCommand.None;
        }

        public PlaybackCommand GetSupportedPlaybackCommands(DeviceType deviceType)
        {
            return PlaybackCommand.None;
        }

        public PtzCommand GetSupportedPtzCommands(DeviceType deviceType)
        {
            return PtzCommand.None;
        }

        public ExportCommand GetSupportedExportCommands(DeviceType deviceType)
        {
            // Export is the only command these four methods report; audio, playback and PTZ all
            // return None.
            return ExportCommand.Export;
        }

        public object RetrieveAttributesForDefaultEditor(DeviceInfo context)
        {
            if (context.DeviceType != DeviceType.DwRecorder)
                return null;

            // When the stored attributes deserialize to null, a new default object is used, so the
            // editor still gets a Details instance.
            var data = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(context.Attributes) ??
                       new NxWitnessSDKRecorderData();

            return data.Details;
        }

        public string SerializeDeviceAttributes(DeviceInfo context, object attributes)
        {
            if (context.DeviceType != DeviceType.DwRecorder)
                return null;

            if (!(attributes is RecorderConnectionDetails))
                return null;

            var details = attributes as RecorderConnectionDetails;

            // The existing stored data is reloaded so that only Details is replaced and the rest
            // of NxWitnessSDKRecorderData is kept.
            var data = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(context.Attributes) ??
                       new NxWitnessSDKRecorderData();

            data.Details = details;

            return IntegrationSerializeHelper.SerializeItem(data);
        }

        public object RetrieveCustomRepositoryEditorForField(DeviceInfo context, string fieldName)
        {
            return null;
        }

        public Type RetrieveEditorType(DeviceInfo context)
        {
            return null;
        }

        public string SerializePluginObject(object data)
        {
            // Only BaseCommand objects are serialized; anything else gives null.
            if (data is BaseCommand)
            {
                return IntegrationSerializeHelper.SerializeItem(data as BaseCommand);
            }

            return null;
        }

        public List<Transitions> GetSupportedTransitions()
        {
            // Merges the default CCTV transitions, those built from EventType for recorders, and
            // recording-started; Distinct drops any transition that appears in more than one
            // source.
            var transitions = TransitionHelpers.GetDefaultCCTVTransitions();

            transitions.AddRange(TransitionHelpers.GetTransitionsFromEventEnum(typeof(EventType), DeviceType.DwRecorder));

            transitions.Add(Transitions.CCTVVideoRecorder_Recording_Started);

            return transitions.Distinct().ToList();
        }

        public List<Transitions> GetEnabledTransitions(DeviceInfo device)
        {
            return null;
        }

        public IDeviceConnection CreateDeviceConnection(DeviceInfo deviceInfo)
        {
            // Viewer connections are made only for channels; recorders are served through the
            // persisted connection instead.
            if (deviceInfo.DeviceType != DeviceType.DwRecorderChannel)
                return null;

            return new NxWitnessSDKCommonVideoViewer(deviceInfo, HostInterface, IntegrationName);
        }

        public Type RetrieveDeviceConnectionType(DeviceInfo deviceInfo)
        {
            if (deviceInfo.DeviceType != DeviceType.DwRecorderChannel)
                return null;

            return typeof(NxWitnessSDKCommonVideoViewer);
        }

        public List<DeviceInfo> RefreshChildDevices(DeviceInfo parentInfo)
        {
            return NxWitnessSDKCommonRefreshChildDevices.RefreshChildDevices(parentInfo, HostInterface, IntegrationName);
        }

        public void BeginPersistedConnection(DeviceInfo device)
        {
            // Other device types are ignored silently.
            if (device.DeviceType != DeviceType.DwRecorder)
                return;

            // Both licence checks run before the connection starts. LPRInterface is still null if
            // InitialiseLPR has not been called.
            Licensing.EnsureVersionLicensed(HostInterface, RequiredVersionLicense,false);
            Licensing.EnsurePersistedConnectionAllowed(HostInterface, device);

            NxWitnessSDKCommonPersistedConnection.BeginPersistedConnection(device, HostInterface, IntegrationName, LPRInterface);
        }

        public void StopPersistedConnection(Guid deviceId)
        {
            // There is no device-type check here, so the id is passed straight through.
            NxWitnessSDKCommonPersistedConnection.StopPersistedConnection(deviceId);
        }

        // IAdvancedCCTVPtzControl
        public void SendPTZCommand(AdvancedCCTVPtzControlRequest request)
        {
            if (request.DeviceInfo == null)
            {
                throw new Exception("Trying to send command to null device");
            }

            // Connection settings and log verbosity come from the parent recorder's stored
            // attributes, not from the channel itself.
            var recorderConfig = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(request.DeviceInfo.ParentDevice.Attributes);

            var logger = new LoggingOracle(IntegrationName, HostInterface, recorderConfig.Details.LogVerbosity);

            // Each PTZ command gets its own request manager, which is disposed as soon as the
            // command has been sent.
            using (var rm = new NxWitnessSDKCommonRequestManager(recorderConfig.Details, logger))
            {
                NxWitnessSDKCommonPTZController.SendPTZCommand(logger, recorderConfig.Details, request, rm);
            }
        }

        public ExportCCTVFootageResult Export(ExportCCTVFootageRequest request)
        {
            // A missing device or parent gives a null result instead of an exception, unlike
            // SendPTZCommand.
            if (request.DeviceInfo?.ParentDevice == null)
            {
                return null;
            }

            var recorderConfig = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(request.DeviceInfo.ParentDevice.Attributes);

            var logger = new LoggingOracle(IntegrationName, HostInterface, recorderConfig.Details.LogVerbosity);

            return NxWitnessSDKCommonFootageExporter.Export(request, recorderConfig.Details, logger);
        }

        public Type RetrieveCommandEditorType(long commandId)
        {
            // The command id is cast to NxWitnessSDKCommandType here, in the same way as in
            // GetCommand and InvokeCommand.
            return CommandHelper.GetCommandEditorType((NxWitnessSDKCommandType)commandId);
        }

        public List<PluginCommand> GetCommands(DeviceInfo device)
        {
            // The command list is generated from the NxWitnessSDKCommandType enum and filtered by
            // the device's type.
            return CommandHelper.GeneratePluginCommands(typeof(NxWitnessSDKCommandType), device.DeviceType);
        }

        public object GetCommand(long commandId, string serializedCommandData)
        {
            return CommandHelper.GetCommandData((NxWitnessSDKCommandType)commandId,
                IntegrationSerializeHelper.DeserializeItem<BaseCommand>(serializedCommandData));
        }

        public bool InvokeCommand(DeviceInfo deviceInfo, long commandId, string serializedCommandData)
        {
            // Returns whatever the invoker reports; the command data is deserialized as
            // BaseCommand first.
            return NxWitnessSDKCommandInvoker.InvokeCommand(deviceInfo, HostInterface, IntegrationName,
                (NxWitnessSDKCommandType)commandId,
                IntegrationSerializeHelper.DeserializeItem<BaseCommand>(serializedCommandData));
        }

        /// <summary>
        /// Static and shared, like HostInterface; only InitialiseLPR sets it.
        /// </summary>
        public static ILicencePlateRecognitionInterface LPRInterface { get; private set; }

        public void InitialiseLPR(ILicencePlateRecognitionInterface lprInterface)
        {
            LPRInterface = lprInterface;
        }
    }
}
