/*
 * Holds the constants given to string.Format across the integration. Each template's numbered
 * placeholders must match the arguments its callers pass, e.g. RequestFailedMessage takes the
 * address, port, numeric status and reason phrase in that order.
 */
namespace NxWitnessSDKCommon
{
    /// <summary>
    /// The fixed strings of the integration: messages, URL parts and the recorder's API names.
    /// </summary>
    public static class Strings
    {
        public const string FullStop = ".";
        public const string ParameterLiteralParamTemplate = "{0}";

        public const string MissingPrerequisitesVLCRuntimesError = "The {0} video viewer cannot start: the VLC runtime folder is missing.";
        public const string VLCInitializedMessage = "VLC initialised.";
        public const string MediaPlayerPlayingMessage = "Media player is playing the camera ";
        public const string NxWitnessSDKCommonVideoViewerInitialisePlaybackMessage = "Playing camera ";
        public const string NxWitnessSDKCommonVideoViewerInitialisePlaybackMessageMid = " from ";
        public const string NxWitnessSDKCommonVideoViewerSendPlaybackCommandExceptionMessage = "The playback command {0} is not supported for camera {1}.";

        /// <summary>
        /// Scheme of the request manager's base address, so requests go over plain HTTP.
        /// </summary>
        public const string HttpTransportProtocolScheme = "http";
        public const string BasicAuthenticationScheme = "Basic";
        public const string CameraStreamURIPathTemplate = "/media/{0}.mkv";
        public const string NxWitnessPlaybackTimeUrlParameter = "pos";
        public const string NxWitnessPlaybackSpeedUrlParameter = "speed";
        public const string NxWitnessPlaybackSpeedMaxSpeed = "5";

        public const string GetCamerasPath = "/ec2/getCamerasEx";
        /// <summary>
        /// The from value is milliseconds since 1970, the poller's event cursor.
        /// </summary>
        public const string GetEventsPathTemplate = "/api/getEvents?from={0}";
        public const string CreateEventPathTemplate = "/api/createEvent?source={0}&caption={1}&description={2}";
        /// <summary>
        /// The placeholders are camera id, container, and start and end in milliseconds since 1970.
        /// </summary>
        public const string MediaPathTemplate = "/media/{0}.{1}?pos={2}&endPos={3}";
        public const string MkvContainer = "mkv";
        public const string MpegTsContainer = "mpegts";
        /// <summary>
        /// Path and first two query parameters of every PTZ call. The parameter templates below
        /// begin with &amp; so they can be appended, e.g. a move at 0.5, 0, 0 adds
        /// &amp;xSpeed=0.5&amp;ySpeed=0&amp;zSpeed=0.
        /// </summary>
        public const string PtzPathTemplate = "/api/ptz?command={0}&cameraId={1}";
        public const string GetPresetsPtzCommand = "GetPresetsPtzCommand";
        public const string GetToursPtzCommand = "GetToursPtzCommand";
        public const string ContinuousMovePtzCommand = "ContinuousMovePtzCommand";
        public const string ContinuousMoveParametersTemplate = "&xSpeed={0}&ySpeed={1}&zSpeed={2}";
        public const string ContinuousFocusPtzCommand = "ContinuousFocusPtzCommand";
        public const string ContinuousFocusParametersTemplate = "&speed={0}";
        public const string ActivatePresetPtzCommand = "ActivatePresetPtzCommand";
        public const string ActivatePresetParametersTemplate = "&presetId={0}&speed={1}";
        public const string ActivateTourPtzCommand = "ActivateTourPtzCommand";
        public const string ActivateTourParametersTemplate = "&tourId={0}";
        /// <summary>
        /// Name of the camera parameter whose integer value is cast to PtzCapabilities.
        /// </summary>
        public const string PtzCapabilitiesParameter = "ptzCapabilities";
        /// <summary>
        /// Error code that replies carry on success; every reply check compares against it as a
        /// string.
        /// </summary>
        public const string NoError = "0";

        public const string RequestMessage = "Requesting ";
        public const string RequestFailedMessage = "The recorder at {0}:{1} answered {2} {3}.";
        public const string RecorderErrorMessage = "The recorder refused {0}: {1}";
        public const string PollFailedMessage = "Polling the recorder {0} failed: {1}";
        public const string PtzCommandNotSentMessage = "The PTZ command {0} has no recorder call, so it is not sent.";
        /// <summary>
        /// Device name, an underscore, the start time as year-month-day_hour-minute-second, then
        /// the extension with no separator.
        /// </summary>
        public const string ExportFileNameTemplate = "{0}_{1:yyyyMMdd_HHmmss}{2}";
        public const string ExportSucceededMessage = "Exported footage of {0} to {1}.";
        public const string ExportFailedMessage = "The export of {0} failed: {1}";
        public const string DeviceNotFoundMessage = "No device has the id {0}.";
        public const string CommandDataInvalidMessage = "The command {0} was given no data of its type.";
        public const string CommandFailedMessage = "The command {0} failed: {1}";
    }
}
