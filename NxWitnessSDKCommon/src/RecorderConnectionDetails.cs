using IR.Integration.Util;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// The recorder's address and credentials, edited through the host's default editor.
    /// </summary>
    public class RecorderConnectionDetails
    {
        public string Address { get; set; }

        public int Port { get; set; } = 7001;

        public string Name { get; set; }

        public string Password { get; set; }

        public OracleLogItem.Level LogVerbosity { get; set; } = OracleLogItem.Level.Information;

        public FileFormat ExportFormat { get; set; } = FileFormat.MKV;
    }
}
