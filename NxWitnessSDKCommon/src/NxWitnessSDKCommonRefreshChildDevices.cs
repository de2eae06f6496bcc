/*
 * Reads the connection details from the recorder's attributes, asks the recorder for its camera
 * list and returns one channel device per camera, with the camera's id and name and the recorder
 * as parent. The list is built before the request manager is disposed, and a request failure
 * passes to the caller.
 */
using IR.Integration.Util;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using System.Collections.Generic;
using System.Linq;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Lists a recorder's cameras as its channels.
    /// </summary>
    public static class NxWitnessSDKCommonRefreshChildDevices
    {
        public static List<DeviceInfo> RefreshChildDevices(DeviceInfo recorder, IHostInterface host, string integrationName)
        {
            var details = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(recorder.Attributes).Details;

            using (var requestManager = new NxWitnessSDKCommonRequestManager(details, new LoggingOracle(integrationName, host, details.LogVerbosity)))
            {
                return requestManager.GetCameras().Select(camera => new DeviceInfo
                {
                    DeviceId = camera.id,
                    Name = camera.name,
                    DeviceType = DeviceType.DwRecorderChannel,
                    ParentDevice = recorder
                }).ToList();
            }
        }
    }
}
