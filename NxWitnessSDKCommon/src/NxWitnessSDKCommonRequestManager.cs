/*
 * Wraps one HttpClient whose base address and Basic credentials are set once from the connection
 * details, and exposes each recorder operation as a blocking method. Typed calls go through Get,
 * which sends the request, reads the whole body as text and deserialises it with Json.NET. PTZ
 * calls build the PTZ path from the command and camera id, then append their own query parameters.
 * Send logs each path at Verbose level and turns a non-success status into an exception after
 * disposing the response.
 */
using IR.Integration.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace NxWitnessSDKCommon
{
    /// <summary>
    /// Every call to the recorder goes through here: one HTTP client with the recorder's address
    /// and credentials. Calls are synchronous; an HTTP failure throws naming the address and status.
    /// </summary>
    public class NxWitnessSDKCommonRequestManager : IDisposable
    {
        private readonly RecorderConnectionDetails _details;
        private readonly LoggingOracle _oracle;
        private readonly HttpClient _client;

        public NxWitnessSDKCommonRequestManager(RecorderConnectionDetails details, LoggingOracle oracle)
        {
            _details = details;
            _oracle = oracle;
            // Scheme, host and port become the base that every relative path below resolves
            // against.
            _client = new HttpClient { BaseAddress = new UriBuilder(Strings.HttpTransportProtocolScheme, details.Address, details.Port).Uri };
            // Name and Password are joined by a colon, UTF-8 encoded, then Base64 encoded, and
            // sent with every request.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Strings.BasicAuthenticationScheme,
                Convert.ToBase64String(Encoding.UTF8.GetBytes(details.Name + ":" + details.Password)));
        }

        public List<Camera> GetCameras()
        {
            return Get<List<Camera>>(Strings.GetCamerasPath);
        }

        public EventReply GetEvents(long fromMilliseconds)
        {
            return Get<EventReply>(string.Format(Strings.GetEventsPathTemplate, fromMilliseconds));
        }

        public PtzCapabilities GetCameraPtzCapabilities(Guid cameraId)
        {
            // Fetches the whole camera list and picks this camera's ptzCapabilities parameter; a
            // missing camera, parameter list or parameter gives NoPtzCapability, while a value
            // that is not an integer makes int.Parse throw.
            var value = GetCameras().FirstOrDefault(c => c.id == cameraId)?.addParams?
                .FirstOrDefault(p => p.name == Strings.PtzCapabilitiesParameter)?.value;
            return value == null ? PtzCapabilities.NoPtzCapability : (PtzCapabilities)int.Parse(value);
        }

        /// <summary>Null, logged, when the recorder answers with an error.</summary>
        public PresetResponse GetPtzPresetsForCamera(Guid cameraId)
        {
            var response = Ptz<PresetResponse>(Strings.GetPresetsPtzCommand, cameraId, string.Empty);
            // The error code is checked here, unlike the PTZ action methods below, which return
            // their replies for the caller to check.
            return IsRefused(Strings.GetPresetsPtzCommand, response.error, response.errorString) ? null : response;
        }

        /// <summary>Null, logged, when the recorder answers with an error.</summary>
        public TourResponse GetToursForCamera(Guid cameraId)
        {
            var response = Ptz<TourResponse>(Strings.GetToursPtzCommand, cameraId, string.Empty);
            return IsRefused(Strings.GetToursPtzCommand, response.error, response.errorString) ? null : response;
        }

        public Reply ContinuousMove(Guid cameraId, double xSpeed, double ySpeed, double zSpeed)
        {
            // InvariantCulture keeps the decimal separator a dot on any machine culture, so 0.5 is
            // sent as 0.5, not 0,5.
            return Ptz<Reply>(Strings.ContinuousMovePtzCommand, cameraId,
                string.Format(CultureInfo.InvariantCulture, Strings.ContinuousMoveParametersTemplate, xSpeed, ySpeed, zSpeed));
        }

        public Reply ContinuousFocus(Guid cameraId, double speed)
        {
            return Ptz<Reply>(Strings.ContinuousFocusPtzCommand, cameraId,
                string.Format(CultureInfo.InvariantCulture, Strings.ContinuousFocusParametersTemplate, speed));
        }

        public Reply ActivatePreset(Guid cameraId, string presetId, double speed)
        {
            // The preset id is escaped so that characters such as & or spaces cannot break the
            // query.
            return Ptz<Reply>(Strings.ActivatePresetPtzCommand, cameraId,
                string.Format(CultureInfo.InvariantCulture, Strings.ActivatePresetParametersTemplate, Uri.EscapeDataString(presetId), speed));
        }

        public Reply ActivateTour(Guid cameraId, string tourId)
        {
            return Ptz<Reply>(Strings.ActivateTourPtzCommand, cameraId,
                string.Format(Strings.ActivateTourParametersTemplate, Uri.EscapeDataString(tourId)));
        }

        public Reply CreateEvent(string source, string caption, string description)
        {
            // A null argument is sent as an empty value, and each value is escaped, e.g. the
            // caption Door open becomes Door%20open.
            return Get<Reply>(string.Format(Strings.CreateEventPathTemplate,
                Uri.EscapeDataString(source ?? string.Empty), Uri.EscapeDataString(caption ?? string.Empty), Uri.EscapeDataString(description ?? string.Empty)));
        }

        /// <summary>Writes the footage of the camera between the two times (ms since 1970) to the file.</summary>
        public void DownloadFootage(Guid cameraId, FileFormat format, long fromMilliseconds, long toMilliseconds, string filePath)
        {
            // Only MPG2 maps to the MPEG-TS container; every other format downloads as MKV.
            var container = format == FileFormat.MPG2 ? Strings.MpegTsContainer : Strings.MkvContainer;
            // Send reads only the headers, so the body streams into the file rather than being
            // held in memory; File.Create overwrites any existing file at that path.
            using (var response = Send(string.Format(Strings.MediaPathTemplate, cameraId, container, fromMilliseconds, toMilliseconds)))
            using (var file = File.Create(filePath))
            {
                response.Content.CopyToAsync(file).GetAwaiter().GetResult();
            }
        }

        private bool IsRefused(string command, string error, string errorString)
        {
            if (error == Strings.NoError)
                return false;
            _oracle.WriteToLog(OracleLogItem.Level.Warning, string.Format(Strings.RecorderErrorMessage, command, errorString));
            return true;
        }

        private T Ptz<T>(string command, Guid cameraId, string parameters)
        {
            // The parameters are appended as they are, so they must begin with &; an empty string
            // sends only command and cameraId.
            return Get<T>(string.Format(Strings.PtzPathTemplate, command, cameraId) + parameters);
        }

        private T Get<T>(string pathAndQuery)
        {
            using (var response = Send(pathAndQuery))
            {
                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }

        private HttpResponseMessage Send(string pathAndQuery)
        {
            _oracle.WriteToLog(OracleLogItem.Level.Verbose, Strings.RequestMessage + pathAndQuery);
            // Blocking on GetAsync makes each call synchronous; ResponseHeadersRead returns once
            // the headers arrive and leaves the body for the caller to read.
            var response = _client.GetAsync(pathAndQuery, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                response.Dispose();
                throw new HttpRequestException(string.Format(Strings.RequestFailedMessage, _details.Address, _details.Port, (int)response.StatusCode, response.ReasonPhrase));
            }
            return response;
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
