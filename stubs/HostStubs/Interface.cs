// Stand-in for the host program's interface assembly (its interfaces): the members that the
// plug-in implements or calls. The real assembly ships with the host and cannot be had here.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IR.Integriti.Integration.Interface.InterfaceTypes;

namespace IR.Integriti.Integration.Interface
{
    public interface IHostInterface
    {
        bool IsVersionLicensed(int versionLicence);
        bool IsPersistedConnectionAllowed(DeviceInfo device);
        void Log(string source, string level, string message);
        void RaiseTransition(Guid deviceId, Transitions transition);
        DeviceInfo GetDevice(Guid deviceId);
    }

    public interface ILicencePlateRecognitionInterface
    {
        void PlateRecognised(Guid cameraId, string plate, DateTime time);
    }

    public interface IPluginHost
    {
        List<IPluginDescription> GetPluginDescriptors();
    }

    public interface IPluginDescription
    {
        Guid PluginId { get; }
        string PluginName { get; }
        object CompanyLogo { get; }
        object GetProductLogo(DeviceInfo deviceInfo);
        void Initialize(IHostInterface hostInterface);
        void Unload();
        List<DeviceType> GetCreatableDeviceTypes();
        DeviceType RetrieveNewDeviceType();
    }

    public interface IIntegrationSummary
    {
        string IntegrationName { get; }
        string IntegrationType { get; }
        string IntegrationVersion { get; }
    }

    public interface IVideoIntegration
    {
        IDeviceConnection CreateDeviceConnection(DeviceInfo deviceInfo);
        Type RetrieveDeviceConnectionType(DeviceInfo deviceInfo);
        AudioCommand GetSupportedAudioCommands(DeviceType deviceType);
        PlaybackCommand GetSupportedPlaybackCommands(DeviceType deviceType);
        PtzCommand GetSupportedPtzCommands(DeviceType deviceType);
        ExportCommand GetSupportedExportCommands(DeviceType deviceType);
    }

    public interface ISpecifyTargetProcessorType
    {
        ProcessorType GetTargetProcessorType();
    }

    public interface ISpecifyLicenseRequirements
    {
        int RequiredVersionLicense { get; }
        List<int> RequiredFeatureLicenses { get; }
    }

    public interface ISpecifySupportedTransitions
    {
        List<Transitions> GetSupportedTransitions();
        List<Transitions> GetEnabledTransitions(DeviceInfo device);
    }

    public interface IUseDefaultConfigurationEditor
    {
        object RetrieveAttributesForDefaultEditor(DeviceInfo context);
        string SerializeDeviceAttributes(DeviceInfo context, object attributes);
        object RetrieveCustomRepositoryEditorForField(DeviceInfo context, string fieldName);
        Type RetrieveEditorType(DeviceInfo context);
    }

    public interface IHasChildDevices
    {
        List<DeviceType> GetPossibleChildTypes(DeviceType parentType);
        bool CanRefreshDevice(DeviceType deviceType);
        List<DeviceInfo> RefreshChildDevices(DeviceInfo parentInfo);
    }

    public interface IPersistedConnection
    {
        bool CanHavePersistedConnection(DeviceType deviceType);
        void BeginPersistedConnection(DeviceInfo device);
        void StopPersistedConnection(Guid deviceId);
    }

    public interface IExportCCTVFootage
    {
        ExportCCTVFootageResult Export(ExportCCTVFootageRequest request);
    }

    public interface IAdvancedCCTVPtzControl
    {
        void SendPTZCommand(AdvancedCCTVPtzControlRequest request);
    }

    public interface ICommandProvider
    {
        string SerializePluginObject(object data);
        Type RetrieveCommandEditorType(long commandId);
        List<PluginCommand> GetCommands(DeviceInfo device);
        object GetCommand(long commandId, string serializedCommandData);
        bool InvokeCommand(DeviceInfo deviceInfo, long commandId, string serializedCommandData);
    }

    public interface ILicencePlateRecognitionProvider
    {
        void InitialiseLPR(ILicencePlateRecognitionInterface lprInterface);
    }

    public interface IDeviceConnection
    {
        bool Connect(bool wait);
        bool IsConnected();
        void DestroyConnection();
    }

    public interface IViewerNotification
    {
        void NotifyClick();
        void NotifyDoubleClick();
    }

    public interface ICCTVVideoViewer : IDeviceConnection
    {
        bool InitialiseUI(Control parentPanel, IViewerNotification notifier);
        void SendLiveCommand();
        void SendPlaybackCommand(AdvancedCCTVPlaybackControlRequest request);
        void SendPlaybackCommand(PlaybackCommand command);
        void GotoPlaybackTime(DateTime time, bool startPlayback);
        PlaybackCommand GetPlaybackMode();
        ExportCCTVFootageResult Export(ExportCCTVFootageRequest request);
        void SendPTZCommand(AdvancedCCTVPtzControlRequest request);
        void SendPtzCommand(PtzCommand command, int argument);
        void GotoPtzPreset(int preset);
        DeviceCapabilities GetDeviceCapabilities(DeviceInfo deviceInfo);
    }
}
