/*
 * Checks the plug-in description that Site.Description() hands out, as the host would see it: its
 * identity and licence numbers, the recorder-and-channel device tree, the transitions it reports,
 * its refusal to start or keep connections without a version licence, the recorder settings it
 * saves into DeviceInfo.Attributes, and the commands it offers per device type. Each test gets its
 * own description from Site.Description() and shares no fields with the others, so the tests can
 * run in any order. Only the licence test brings in StandInHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HostStubs;
using IR.Integration.Util;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using NxWitnessSDKCommon;
using Xunit;

namespace Tests
{
    public class DescriptionTests
    {
        [Fact]
        public void DescribesThePlugin()
        {
            var plugin = Site.Description();

            Assert.Equal(new Guid("{11E9E753-B2C6-44F3-9608-C9F0ED675344}"), plugin.PluginId);
            Assert.Equal("DW Spectrum Video 1.1.0.4793", plugin.PluginName);
            Assert.Equal(ProcessorType.ProController, plugin.GetTargetProcessorType());
            // The refusal test below looks for this same number, 22, in the error text that
            // Licensing.EnsureVersionLicensed builds.
            Assert.Equal(22, plugin.RequiredVersionLicense);
            Assert.Equal(new[] { 5 }, plugin.RequiredFeatureLicenses);
            Assert.Equal(new List<DeviceType> { DeviceType.DwRecorder }, plugin.GetCreatableDeviceTypes());
            Assert.Equal(DeviceType.DwRecorder, plugin.RetrieveNewDeviceType());
            // The tree is two levels deep: a recorder takes channels, and a channel takes no child
            // type.
            Assert.Equal(new List<DeviceType> { DeviceType.DwRecorderChannel }, plugin.GetPossibleChildTypes(DeviceType.DwRecorder));
            Assert.Empty(plugin.GetPossibleChildTypes(DeviceType.DwRecorderChannel));
            Assert.True(plugin.CanHavePersistedConnection(DeviceType.DwRecorder));
            Assert.False(plugin.CanHavePersistedConnection(DeviceType.DwRecorderChannel));
            foreach (var type in new[] { DeviceType.DwRecorder, DeviceType.DwRecorderChannel })
            {
                Assert.Equal(ExportCommand.Export, plugin.GetSupportedExportCommands(type));
                Assert.Equal(PtzCommand.None, plugin.GetSupportedPtzCommands(type));
                Assert.Equal(PlaybackCommand.None, plugin.GetSupportedPlaybackCommands(type));
            }
        }

        [Fact]
        public void SupportedTransitionsAreTheDefaultsTheEventsAndRecordingStartedEachOnce()
        {
            // Assert.Equal compares the lists item by item, so both order and count matter. The
            // three defaults of TransitionHelpers.GetDefaultCCTVTransitions come first and
            // recording started comes last. A transition that turned up a second time would make
            // the list longer and fail the test. The two casts are values with no member in this
            // Transitions enum, which C# allows.
            Assert.Equal(new List<Transitions>
            {
                Transitions.BecomeFault, Transitions.ProblemDetected, Transitions.Tampered, Transitions.ActivateAlarm,
                Transitions.ActivateAlarmSecondary, Transitions.BecomeFired, (Transitions)4051, Transitions.GlassBreak,
                (Transitions)4028, Transitions.ActivateFalseAlarm, Transitions.ActivateAbnormal,
                Transitions.CCTVVideoRecorder_Recording_Started
            }, Site.Description().GetSupportedTransitions());
        }

        [Fact]
        public void InitializeAndPersistedConnectionsAreRefusedWithoutLicence()
        {
            var plugin = Site.Description();
            var recorder = new DeviceInfo { DeviceId = Guid.NewGuid(), Name = "Recorder", DeviceType = DeviceType.DwRecorder };

            // StandInHost answers false to every IsVersionLicensed call, so Initialize fails. The
            // persisted connection is expected to fail with the same version-licence text,
            // "Version licence 22 is not granted", rather than EnsurePersistedConnectionAllowed's
            // message, which names the device and carries no licence number.
            Assert.Contains("licence 22", Assert.ThrowsAny<Exception>(() => plugin.Initialize(new StandInHost())).Message);
            Assert.Contains("licence 22", Assert.ThrowsAny<Exception>(() => plugin.BeginPersistedConnection(recorder)).Message);
        }

        [Fact]
        public void RecorderSettingsRoundTripThroughTheDefaultEditor()
        {
            var plugin = Site.Description();
            var recorder = new DeviceInfo { DeviceType = DeviceType.DwRecorder };
            var channel = new DeviceInfo { DeviceType = DeviceType.DwRecorderChannel };
            var details = new RecorderConnectionDetails
            {
                Address = "localhost", Port = 7011, Name = "operator", Password = "pw",
                LogVerbosity = OracleLogItem.Level.Debug, ExportFormat = FileFormat.MPG2
            };

            recorder.Attributes = plugin.SerializeDeviceAttributes(recorder, details);
            var read = (RecorderConnectionDetails)plugin.RetrieveAttributesForDefaultEditor(recorder);
            Assert.Equal(new object[] { "localhost", 7011, "operator", "pw", OracleLogItem.Level.Debug, FileFormat.MPG2 },
                new object[] { read.Address, read.Port, read.Name, read.Password, read.LogVerbosity, read.ExportFormat });

            // The test expects defaults for each of these. In the helper, DeserializeItem returns
            // default(T) for null or empty text, and also for text whose parsing throws a
            // JsonException, as "not json" does.
            foreach (var attributes in new[] { null, "", "not json" })
            {
                recorder.Attributes = attributes;
                var defaults = (RecorderConnectionDetails)plugin.RetrieveAttributesForDefaultEditor(recorder);
                Assert.Equal(new object[] { 7001, OracleLogItem.Level.Information, FileFormat.MKV }, new object[] { defaults.Port, defaults.LogVerbosity, defaults.ExportFormat });
            }

            // Only recorders carry settings. A channel gets null in both directions, and so does a
            // recorder handed an object that is not RecorderConnectionDetails.
            Assert.Null(plugin.RetrieveAttributesForDefaultEditor(channel));
            Assert.Null(plugin.SerializeDeviceAttributes(channel, details));
            Assert.Null(plugin.SerializeDeviceAttributes(recorder, "not details"));
        }

        [Fact]
        public void CommandsAreOfferedPerDeviceTypeWithTheirDataTypes()
        {
            var plugin = Site.Description();

            // In CommandHelper.GeneratePluginCommands, an enum member is kept only when its
            // CommandSupportedDeviceTypes attribute lists the device type. Its numeric value
            // becomes CommandId and its converter text becomes Name, so each expected string is
            // the value, a space, then the label.
            Assert.Equal(new[] { "1 Send Camera To PTZ Preset", "2 Run PTZ Tour On Camera" },
                plugin.GetCommands(new DeviceInfo { DeviceType = DeviceType.Connector }).Select(c => c.CommandId + " " + c.Name));
            // The Gate list holds command 3 alone, so neither PTZ command is offered for a gate.
            Assert.Equal(new long[] { 3 }, plugin.GetCommands(new DeviceInfo { DeviceType = DeviceType.Gate }).Select(c => c.CommandId));
            // In the helper, the editor type is the DataType named by the command member's
            // CommandDataType attribute.
            Assert.Equal(typeof(NxWitnessSDKCommonPtzTourCommandData), plugin.RetrieveCommandEditorType(2));

            // Stored data of the command's type comes back as it was; anything else as new data of that type.
            var stored = plugin.SerializePluginObject(new NxWitnessSDKCommonTriggerEventCommandData { Caption = "Door" });
            Assert.Equal("Door", ((NxWitnessSDKCommonTriggerEventCommandData)plugin.GetCommand(3, stored)).Caption);
            // The stored trigger-event object is not an instance of command 1's data type.
            // CommandHelper.GetCommandData's IsInstanceOfType check therefore fails, and
            // Activator.CreateInstance builds the fresh object whose type is asserted here.
            Assert.IsType<NxWitnessSDKCommonPtzCommandData>(plugin.GetCommand(1, stored));
        }
    }
}
