/*
 * Entry point the host queries for plugins; each call returns a list holding one new
 * DWSpectrumPluginDescription.
 */
using System.Collections.Generic;
using IR.Integriti.Integration.Interface;

namespace DWSpectrum
{
    public class DWSpectrumPluginHost : IPluginHost
    {
        public List<IPluginDescription> GetPluginDescriptors()
        {
            return new List<IPluginDescription>() { new DWSpectrumPluginDescription() };
        }
    }
}
