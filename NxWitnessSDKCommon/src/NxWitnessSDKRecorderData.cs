namespace NxWitnessSDKCommon
{
    /// <summary>
    /// What a recorder device keeps in its attributes.
    /// </summary>
    public class NxWitnessSDKRecorderData
    {
        public RecorderConnectionDetails Details { get; set; } = new RecorderConnectionDetails();
    }
}
