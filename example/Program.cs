// The host's part: loads the plug-in as the host program does, prints what it describes, then
// initialises it with the stand-in host, which refuses every licence, so it stops there.
using System;
using System.Linq;
using DWSpectrum;
using HostStubs;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 when every descriptor initialises, and 1 at the first Initialize that throws,
        /// leaving any later descriptors unlisted.
        /// </summary>
        public static int Main()
        {
            foreach (var plugin in new DWSpectrumPluginHost().GetPluginDescriptors())
            {
                // A descriptor lacking one of the interfaces cast here ends the program with
                // InvalidCastException before anything of it is printed.
                var licences = (ISpecifyLicenseRequirements)plugin;
                var commands = (ICommandProvider)plugin;
                Console.WriteLine($"{plugin.PluginName} ({plugin.PluginId})");
                Console.WriteLine($"Integration type: {((IIntegrationSummary)plugin).IntegrationType}");
                Console.WriteLine($"Target processor: {((ISpecifyTargetProcessorType)plugin).GetTargetProcessorType()}");
                Console.WriteLine($"Licences: version {licences.RequiredVersionLicense}, features {string.Join(", ", licences.RequiredFeatureLicenses)}");
                // Each creatable type is listed with the child types the plug-in allows under it.
                foreach (var type in plugin.GetCreatableDeviceTypes())
                    Console.WriteLine($"Creatable: {type}, children: {string.Join(", ", ((IHasChildDevices)plugin).GetPossibleChildTypes(type))}");
                Console.WriteLine($"Transitions: {string.Join(", ", ((ISpecifySupportedTransitions)plugin).GetSupportedTransitions())}");
                // Commands are requested with a bare DeviceInfo whose only set field is the device
                // type.
                foreach (var type in new[] { DeviceType.Connector, DeviceType.Gate })
                    Console.WriteLine($"Commands for a {type}: {string.Join(", ", commands.GetCommands(new DeviceInfo { DeviceType = type }).Select(c => c.CommandId + " " + c.Name))}");

                try
                {
                    plugin.Initialize(new StandInHost());
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Initialize refused: {ex.Message}");
                    return 1;
                }
            }
            return 0;
        }
    }
}
