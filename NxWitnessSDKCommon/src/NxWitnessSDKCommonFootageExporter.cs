/*
 * Builds the export path from the channel name, the start time and the extension of the configured
 * format, then downloads the range into that file through a short-lived request manager. Failure
 * is logged and returned as an unsuccessful result with the exception message; success is logged
 * and returns the path.
 */
using IR.Integration.Util;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using System;
using System.ComponentModel;
using System.IO;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Downloads a channel's footage of a time range into the export folder.
    /// </summary>
    public static class NxWitnessSDKCommonFootageExporter
    {
        public static ExportCCTVFootageResult Export(ExportCCTVFootageRequest request, RecorderConnectionDetails details, LoggingOracle oracle)
        {
            // The format's display label is its file extension.
            var extension = TypeDescriptor.GetConverter(typeof(FileFormat)).ConvertToString(details.ExportFormat);
            var filePath = Path.Combine(request.ExportFolder, string.Format(Strings.ExportFileNameTemplate, request.DeviceInfo.Name, request.StartTime, extension));

            try
            {
                using (var requestManager = new NxWitnessSDKCommonRequestManager(details, oracle))
                {
                    // Both times are converted to UTC before becoming milliseconds since 1970, so
                    // local and UTC inputs for the same instant ask for the same footage; the Guid
                    // cast throws inside the try when DeviceId holds no Guid.
                    requestManager.DownloadFootage((Guid)request.DeviceInfo.DeviceId, details.ExportFormat,
                        new DateTimeOffset(request.StartTime.ToUniversalTime()).ToUnixTimeMilliseconds(),
                        new DateTimeOffset(request.EndTime.ToUniversalTime()).ToUnixTimeMilliseconds(), filePath);
                }
            }
            catch (Exception ex)
            {
                oracle.WriteToLog(OracleLogItem.Level.Error, string.Format(Strings.ExportFailedMessage, request.DeviceInfo.Name, ex.Message));
                return new ExportCCTVFootageResult { Success = false, ErrorMessage = ex.Message };
            }

            oracle.WriteToLog(OracleLogItem.Level.Information, string.Format(Strings.ExportSucceededMessage, request.DeviceInfo.Name, filePath));
            return new ExportCCTVFootageResult { Success = true, FilePath = filePath };
        }
    }
}
