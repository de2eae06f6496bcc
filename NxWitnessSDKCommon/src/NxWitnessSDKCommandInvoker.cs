/*
 * Turns a host command into recorder calls. PTZ preset and tour commands look up the camera and
 * read the connection details from its parent recorder, then go through the PTZ controller; a
 * trigger-event command creates a generic event on the recorder named in its data. Each call opens
 * its own request manager and disposes it afterwards. Any exception on the way, including an
 * unknown device or an error reply, is caught and logged with the command type, and gives false.
 */
using IR.Integration.Util;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using System;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Runs the host's commands on the recorder. True when the recorder accepted the command;
    /// false, logged, when the data is missing, the device unknown or the recorder refuses.
    /// </summary>
    public static class NxWitnessSDKCommandInvoker
    {
        public static bool InvokeCommand(DeviceInfo deviceInfo, IHostInterface host, string integrationName, NxWitnessSDKCommandType commandType, BaseCommand commandData)
        {
            // The log level is fixed at Information here, so the recorder's LogVerbosity setting
            // does not govern these messages.
            var oracle = new LoggingOracle(integrationName, host, OracleLogItem.Level.Information);
            try
            {
                switch (commandType)
                {
                    // A case matches only when the data has the type that belongs to the command;
                    // a mismatch, or an unlisted command type, leaves the switch and ends in the
                    // invalid-data log and false.
                    case NxWitnessSDKCommandType.PtzPreset when commandData is NxWitnessSDKCommonPtzCommandData preset:
                        SendPtzCommand(host, oracle, preset.CameraId, camera => new AdvancedCCTVPtzControlRequest(camera, preset.PresetId));
                        return true;
                    case NxWitnessSDKCommandType.PtzTour when commandData is NxWitnessSDKCommonPtzTourCommandData tour:
                        // The tour id goes into the same constructor argument as a preset id; with
                        // Command set to StartTour, the controller sends PresetIdentifier to
                        // ActivateTour.
                        SendPtzCommand(host, oracle, tour.CameraId, camera => new AdvancedCCTVPtzControlRequest(camera, tour.TourId) { Command = PtzCommand.StartTour });
                        return true;
                    case NxWitnessSDKCommandType.TriggerEvent when commandData is NxWitnessSDKCommonTriggerEventCommandData trigger:
                        // Here the id names the recorder itself, so its own attributes hold the
                        // details, whereas the PTZ path reads them from the camera's parent.
                        using (var requestManager = new NxWitnessSDKCommonRequestManager(GetRecorderDetails(FindDevice(host, trigger.RecorderId)), oracle))
                        {
                            var reply = requestManager.CreateEvent(trigger.Source, trigger.Caption, trigger.Description);
                            if (reply.error != Strings.NoError)
                                throw new Exception(reply.errorString);
                        }
                        return true;
                }

                oracle.WriteToLog(OracleLogItem.Level.Error, string.Format(Strings.CommandDataInvalidMessage, commandType));
            }
            catch (Exception ex)
            {
                oracle.WriteToLog(OracleLogItem.Level.Error, string.Format(Strings.CommandFailedMessage, commandType, ex.Message));
            }
            return false;
        }

        private static void SendPtzCommand(IHostInterface host, LoggingOracle oracle, Guid cameraId, Func<DeviceInfo, AdvancedCCTVPtzControlRequest> createRequest)
        {
            var camera = FindDevice(host, cameraId);
            var details = GetRecorderDetails(camera.ParentDevice);
            using (var requestManager = new NxWitnessSDKCommonRequestManager(details, oracle))
            {
                NxWitnessSDKCommonPTZController.SendPTZCommand(oracle, details, createRequest(camera), requestManager);
            }
        }

        private static DeviceInfo FindDevice(IHostInterface host, Guid deviceId)
        {
            // An unknown id becomes an exception carrying that id, which InvokeCommand logs as a
            // failed command.
            return host.GetDevice(deviceId) ?? throw new Exception(string.Format(Strings.DeviceNotFoundMessage, deviceId));
        }

        private static RecorderConnectionDetails GetRecorderDetails(DeviceInfo recorder)
        {
            return IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(recorder.Attributes).Details;
        }
    }
}
