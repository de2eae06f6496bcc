namespace NxWitnessSDKCommon
{
    /// <summary>
    /// What the viewer is showing. None comes first so that a new viewer is not yet Live and its
    /// first Live command starts the stream.
    /// </summary>
    public enum StreamMode
    {
        None,
        Live,
        Playback
    }
}
