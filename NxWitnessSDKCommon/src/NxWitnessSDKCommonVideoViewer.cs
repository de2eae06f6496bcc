/*
 * Shows one recorder camera inside a WinForms control through LibVLC, either live or from a
 * recorded time, and passes PTZ and export requests on to helper classes. The constructor reads
 * the recorder details from the parent device's attributes. InitialiseUI must run before Connect,
 * which creates the MediaPlayer and asks the recorder for presets, tours and PTZ abilities to
 * build the capability set. Each new stream is an HTTP URI for the camera, with optional time and
 * speed query parameters. The player's position is never read back; _playbackTime is estimated
 * from wall-clock time since the last command, scaled by five during fast-forward.
 */
using Integration.Common;
using IR.Integration.Util;
using IR.Integriti.Integration.Interface;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using LibVLCSharp.Shared;
using LibVLCSharp.WinForms;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace NxWitnessSDKCommon
{
    public class NxWitnessSDKCommonVideoViewer : ICCTVVideoViewer
    {
        private LoggingOracle _oracle;
        private DeviceCapabilities _deviceCapabilities;
        private StreamMode _streamMode;
        private string _integrationName;
        private IViewerNotification _notifier;
        private DeviceInfo _deviceInfo;
        private NxWitnessSDKRecorderData _recorderData;
        private NxWitnessSDKCommonRequestManager _networkManager;
        private VideoErrorControl _errorControl;
        private DigitalPtzController _digitalPtzController;

        /// <summary>
        /// Estimated recorded position, as a DateTimeOffset. It is set on a seek and advanced by
        /// Pause, PlayRegular and FastForward from the time elapsed since _lastPlaybackCommandTime.
        /// </summary>
        private DateTimeOffset _playbackTime;
        /// <summary>
        /// Wall-clock moment of the last seek or handled command, which is the base for every
        /// elapsed-time estimate.
        /// </summary>
        private DateTimeOffset _lastPlaybackCommandTime;

        /// <summary>
        /// The last command acted on. The parameterless PlayCameraAtTime sets it to Live, and
        /// SendPlaybackCommand uses it to skip repeated commands.
        /// </summary>
        private PlaybackCommand _currentPlaybackCommand;

        private LibVLC _libVLC;
        private MediaPlayer _mediaPlayer;
        private VideoView _videoView;

        private bool _vlcInitialized;
        /// <summary>
        /// Set when playback is entered or a seek is given, so that a repeated command still
        /// rebuilds the stream; only PlayRegular clears it.
        /// </summary>
        private bool _shouldReInitializePlaybackUri;

        /// <summary>
        /// Multiplies the wall-clock time spent in fast-forward to estimate recorded time passed: 4
        /// s of fast-forward moves _playbackTime on by 20 s.
        /// </summary>
        const int ThinClientPlaybackSpeedModifier = 5;

        /// <summary>
        /// The command before _currentPlaybackCommand; PlayRegular reads it to tell whether a pause
        /// followed Play.
        /// </summary>
        private PlaybackCommand _previousPlaybackCommand;
        private readonly object _vlcInitializationLockObj = new object();

        public NxWitnessSDKCommonVideoViewer(DeviceInfo deviceInfo, IHostInterface hostInterface, string integrationName)
        {
            _deviceInfo = deviceInfo;
            _integrationName = integrationName;
            // Address, port, credentials and log verbosity all come from the parent device's
            // serialized attributes, and every member below depends on them.
            _recorderData = IntegrationSerializeHelper.DeserializeItem<NxWitnessSDKRecorderData>(deviceInfo.ParentDevice.Attributes);
            _oracle = new LoggingOracle(_integrationName, hostInterface, _recorderData.Details.LogVerbosity);
            _errorControl = new VideoErrorControl();
            _networkManager = new NxWitnessSDKCommonRequestManager(_recorderData.Details, _oracle);
        }

        /// <summary>
        /// Shows the message on the overlay and then throws, so a caller never goes on past this
        /// call.
        /// </summary>
        private void Error(string message)
        {
            _errorControl.Show(message);
            throw new Exception(message);
        }

        /// <summary>
        /// A relative folder, picked by process bitness, so it is resolved against the current
        /// working directory.
        /// </summary>
        private static readonly string _libvlcPath = @"vlc\" + (Environment.Is64BitProcess ? "win-x64" : "win-x86") + @"\";

        /// <summary>
        /// Must run before Connect, which uses _libVLC and _videoView. Returns true, or throws
        /// through Error when the VLC runtimes are missing.
        /// </summary>
        public bool InitialiseUI(Control parentPanel, IViewerNotification notifier)
        {
            _notifier = notifier;
            // The native runtimes must be loaded before the LibVLC instance below is constructed.
            InitializeVLC();

            _libVLC = new LibVLC();
            _videoView = new VideoView();

            _videoView.Anchor = AnchorStyles.None;
            _videoView.Dock = DockStyle.Fill;

            parentPanel.Controls.Add(_videoView);

            _videoView.Click += VideoView_Click;
            _videoView.DoubleClick += VideoView_DoubleClick;

            // The error overlay and the digital PTZ controller are attached to this view; later
            // calls to Hide and ResetDigitalPTZ rely on this.
            _errorControl.Initialise(_videoView);
            _digitalPtzController = new DigitalPtzController(_videoView);

            _oracle.LogVideoViewerInitialised(_deviceInfo);

            return true;
        }

        private void InitializeVLC()
        {
            // The flag and the lock belong to this instance, so each viewer runs Core.Initialize
            // once at most, one thread at a time.
            lock (_vlcInitializationLockObj)
            {
                if (_vlcInitialized)
                    return;

                // Error throws, so on a missing folder Core.Initialize is skipped and the flag
                // stays false.
                if (!Directory.Exists(_libvlcPath))
                    Error(string.Format(Strings.MissingPrerequisitesVLCRuntimesError, _integrationName));

                Core.Initialize(_libvlcPath);

                _vlcInitialized = true;
                _oracle.WriteToLog(OracleLogItem.Level.Verbose, Strings.VLCInitializedMessage);
            }
        }


        private void VideoView_DoubleClick(object sender, EventArgs e)
        {
            _notifier.NotifyDoubleClick();
        }

        private void VideoView_Click(object sender, EventArgs e)
        {
            _notifier.NotifyClick();
        }

        /// <summary>
        /// In live mode, an ended stream is restarted so the view keeps showing the camera.
        /// Playback streams are left stopped at their end. LibVLC must not be called from its own
        /// event, so the restart runs on the thread pool.
        /// </summary>
        private void MediaPlayer_EndReached(object sender, EventArgs e)
        {
            if (_streamMode == StreamMode.Live)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(_ => PlayCameraAtTime());
            }
        }

        /// <summary>
        /// Creates the player, binds it to the view and builds the capability set with several
        /// recorder requests. Returns true once both the player and the view exist.
        /// </summary>
        public bool Connect(bool wait)
        {
            _mediaPlayer = new MediaPlayer(_libVLC);
            // Mouse and key input are turned off so that clicks are left to the VideoView handlers
            // wired in InitialiseUI.
            _mediaPlayer.EnableMouseInput = false;
            _mediaPlayer.EnableKeyInput = false;
            _mediaPlayer.EnableHardwareDecoding = true;
            _mediaPlayer.Playing += MediaPlayer_Playing;
            _mediaPlayer.EndReached += MediaPlayer_EndReached;
            _videoView.MediaPlayer = _mediaPlayer;

            CheckAndUpdateDeviceCapabilities();

            return IsConnected();
        }

        private void MediaPlayer_Playing(object sender, EventArgs e)
        {
            _oracle.WriteToLog(OracleLogItem.Level.Debug, Strings.MediaPlayerPlayingMessage + _deviceInfo.Name + Strings.FullStop);
        }

        /// <summary>
        /// Only checks that InitialiseUI and Connect have created their objects; it makes no
        /// network check.
        /// </summary>
        public bool IsConnected()
        {
            return _mediaPlayer != null && _videoView != null;
        }

        /// <summary>
        /// Expects InitialiseUI and Connect to have run, since every field used here is set by
        /// them. The player is stopped and detached from the view before it is disposed, and LibVLC
        /// is disposed after the player made from it.
        /// </summary>
        public void DestroyConnection()
        {
            _digitalPtzController.Stop();
            _mediaPlayer.Stop();
            _mediaPlayer.Playing -= MediaPlayer_Playing;
            _mediaPlayer.EndReached -= MediaPlayer_EndReached;
            _videoView.MediaPlayer = null;
            _mediaPlayer.Dispose();
            _libVLC.Dispose();

            _videoView.Click -= VideoView_Click;
            _videoView.DoubleClick -= VideoView_DoubleClick;

            _networkManager.Dispose();

            _oracle.LogVideoViewerDisconnected(_deviceInfo);
        }

        /// <summary>
        /// Hides any error and resets digital PTZ even when already live. The mode switches only
        /// after the live stream has been started.
        /// </summary>
        public void SendLiveCommand()
        {
            _errorControl.Hide();
            _digitalPtzController.ResetDigitalPTZ();
            if (_streamMode == StreamMode.Live || !IsConnected())
            {
                return;
            }

            _oracle.LogVideoViewerSwitchToLive(_deviceInfo);
            PlayCameraAtTime();
            _streamMode = StreamMode.Live;
        }

        /// <summary>
        /// Starts the live stream with no query parameters and records Live as the current command;
        /// EndReached also calls this to restart live view.
        /// </summary>
        private void PlayCameraAtTime()
        {
            PlayCameraAtTime(new NameValueCollection());
            _currentPlaybackCommand = PlaybackCommand.Live;
        }

        private void PlayCameraAtTime(NameValueCollection urlParameters)
        {
            Uri targetUri = GetCameraUri((Guid)_deviceInfo.DeviceId, urlParameters);
            using (Media media = new Media(_libVLC, targetUri.AbsoluteUri, FromType.FromLocation))
                _mediaPlayer.Play(media);
        }

        /// <summary>
        /// The query is built from urlParameters, so live view gets none while playback adds a time
        /// and possibly a speed.
        /// </summary>
        private Uri GetCameraUri(Guid deviceId, NameValueCollection urlParameters)
        {
            UriBuilder cameraUriBuilder = new UriBuilder(Strings.HttpTransportProtocolScheme, _recorderData.Details.Address, _recorderData.Details.Port)
            {
                Path = string.Format(Strings.CameraStreamURIPathTemplate, deviceId)
            };

            // ParseQueryString returns a collection whose ToString gives a URL-encoded query
            // string, which a plain NameValueCollection would not.
            NameValueCollection request = HttpUtility.ParseQueryString(string.Empty);

            request.Add(urlParameters);

            cameraUriBuilder.Query = request.ToString();

            // Logged before credentials are added, so the log line holds no user name or password.
            _oracle.WriteToLog(OracleLogItem.Level.Verbose, Strings.NxWitnessSDKCommonVideoViewerInitialisePlaybackMessage
                + _deviceInfo.Name
                + Strings.NxWitnessSDKCommonVideoViewerInitialisePlaybackMessageMid
                + cameraUriBuilder.Uri.AbsoluteUri
                + Strings.FullStop);

            // Escaped so that reserved characters in the name or password do not break the URI's
            // user-info part.
            cameraUriBuilder.UserName = Uri.EscapeDataString(_recorderData.Details.Name);
            cameraUriBuilder.Password = Uri.EscapeDataString(_recorderData.Details.Password);

            return cameraUriBuilder.Uri;

        }

        public void SendPlaybackCommand(AdvancedCCTVPlaybackControlRequest request)
        {
            _errorControl.Hide();
            _oracle.LogVideoViewerPlaybackCommand(_deviceInfo, request.Command);

            if (request.Command == PlaybackCommand.Live)
            {
                SendLiveCommand();
                return;
            }

            // MinValue means no seek. For example, GotoPlaybackTime(t, false) from live sets the
            // time, mode and flag here, then returns at None, so no stream starts until Play.
            if (_streamMode != StreamMode.Playback || request.GoToTime != DateTimeOffset.MinValue)
            {
                _digitalPtzController.ResetDigitalPTZ();
                _oracle.LogVideoViewerPlaybackTime(_deviceInfo, request.GoToTime);
                _playbackTime = request.GoToTime;
                _streamMode = StreamMode.Playback;
                _shouldReInitializePlaybackUri = true;
                _lastPlaybackCommandTime = DateTimeOffset.Now;
            }

            // A second Pause while paused is ignored, but a Play right after a seek gets through
            // because the flag is set.
            if (_currentPlaybackCommand == request.Command && !_shouldReInitializePlaybackUri)
                return;

            switch (request.Command)
            {
                case PlaybackCommand.None:
                    // Returns before the command is recorded, so a seek-only request keeps the
                    // previous command and leaves the flag set.
                    return;
                case PlaybackCommand.Play:
                    PlayRegular();
                    break;
                case PlaybackCommand.Pause:
                    Pause();
                    break;
                case PlaybackCommand.FastForward:
                    FastForward();
                    break;
                case PlaybackCommand.Stop:
                    _mediaPlayer.Stop();
                    break;
                default:
                    throw new Exception(string.Format(Strings.NxWitnessSDKCommonVideoViewerSendPlaybackCommandExceptionMessage, request.Command, _deviceInfo.Name));
            }
            // Recorded only after the handler ran, since each handler reads
            // _currentPlaybackCommand as the state it is leaving.
            _previousPlaybackCommand = _currentPlaybackCommand;
            _currentPlaybackCommand = request.Command;
            _lastPlaybackCommandTime = DateTimeOffset.Now;
        }

        private void PlayRegular()
        {
            // Resuming from a pause that followed Play, with no seek since, only unpauses the
            // existing media. Any other path rebuilds the stream URI from _playbackTime, because
            // the server-side position or speed may differ from what is wanted.
            if (_currentPlaybackCommand == PlaybackCommand.Pause)
            {
                if (_previousPlaybackCommand == PlaybackCommand.Play && !_shouldReInitializePlaybackUri)
                {
                    _mediaPlayer.Play();
                    return;
                }
            }
            // Leaving fast-forward catches up at the scaled rate. Fast-forward from 10:00:00
            // recorded, then Play 3 s later, restarts at 10:00:15.
            if (_currentPlaybackCommand == PlaybackCommand.FastForward)
            {
                TimeSpan timeChange = DateTimeOffset.Now - _lastPlaybackCommandTime;
                _playbackTime += TimeSpan.FromTicks(timeChange.Ticks * ThinClientPlaybackSpeedModifier);
            }

            
            // The position is sent as Unix milliseconds.
            NameValueCollection urlParameters = new NameValueCollection()
            {
                [Strings.NxWitnessPlaybackTimeUrlParameter] = string.Format(Strings.ParameterLiteralParamTemplate, _playbackTime.ToUnixTimeMilliseconds()),
            };

            PlayCameraAtTime(urlParameters);

            // Cleared only here, so after a seek that is followed by Pause or FastForward the flag
            // stays set until a Play.
            _shouldReInitializePlaybackUri = false;
        }

        /// <summary>
        /// The player is paused at once, and the estimate is advanced afterwards. Pausing while
        /// already paused adds nothing.
        /// </summary>
        private void Pause()
        {
            _mediaPlayer.Pause();

            // Scaled catch-up: 2 s of fast-forward moves the position on by 10 s.
            if (_currentPlaybackCommand == PlaybackCommand.FastForward)
            {
                var timeChange = DateTimeOffset.Now - _lastPlaybackCommandTime;
                _playbackTime += TimeSpan.FromTicks(timeChange.Ticks * ThinClientPlaybackSpeedModifier);
            }
            else if (_currentPlaybackCommand == PlaybackCommand.Play)
            {
                // Pausing after Play catches up one-to-one, as FastForward does, so a fast-forward
                // from the pause starts at the paused frame and not at the last seek.
                _playbackTime += DateTimeOffset.Now - _lastPlaybackCommandTime;
            }
        }

        /// <summary>
        /// From Play it catches up one-to-one first. From Pause, the position that Pause already
        /// advanced is used. From Live, the seek time is used. The stream is then rebuilt at that
        /// time with the max-speed parameter.
        /// </summary>
        private void FastForward()
        {
            if (_currentPlaybackCommand == PlaybackCommand.Play)
            {
                _playbackTime += DateTimeOffset.Now - _lastPlaybackCommandTime;
            }

            NameValueCollection urlParameters = new NameValueCollection()
            {
                [Strings.NxWitnessPlaybackTimeUrlParameter] = string.Format(Strings.ParameterLiteralParamTemplate, _playbackTime.ToUnixTimeMilliseconds()),
                [Strings.NxWitnessPlaybackSpeedUrlParameter] = Strings.NxWitnessPlaybackSpeedMaxSpeed
            };

            PlayCameraAtTime(urlParameters);
        }

        /// <summary>
        /// The DateTime is converted to DateTimeOffset by its Kind, with Unspecified taken as
        /// local. With startPlayback false it only seeks, and nothing plays until a Play.
        /// </summary>
        public void GotoPlaybackTime(DateTime time, bool startPlayback)
        {
            AdvancedCCTVPlaybackControlRequest request = new AdvancedCCTVPlaybackControlRequest()
            {
                Command = startPlayback ? PlaybackCommand.Play : PlaybackCommand.None,
                GoToTime = time
            };

            SendPlaybackCommand(request);
        }

        /// <summary>
        /// Sets only Command; SendPlaybackCommand treats a request as a seek only when GoToTime
        /// differs from MinValue.
        /// </summary>
        public void SendPlaybackCommand(PlaybackCommand command)
        {
            SendPlaybackCommand(new AdvancedCCTVPlaybackControlRequest { Command = command });
        }

        /// <summary>
        /// Reports None whatever the state; the state tracked here is in _currentPlaybackCommand.
        /// </summary>
        public PlaybackCommand GetPlaybackMode()
        {
            return PlaybackCommand.None;
        }

        /// <summary>
        /// Export goes straight to the recorder and does not use the player or the connection.
        /// </summary>
        public ExportCCTVFootageResult Export(ExportCCTVFootageRequest request)
        {
            return NxWitnessSDKCommonFootageExporter.Export(request, _recorderData.Details, _oracle);
        }

        public void SendPTZCommand(AdvancedCCTVPtzControlRequest request)
        {
            if (!IsConnected())
            {
                return;
            }

            _oracle.LogVideoViewerPtzCommand(_deviceInfo, request);
            // In playback, or on a camera with no pan, tilt or zoom, commands the digital
            // controller supports act on the picture; zoom-in during playback on a PTZ camera is
            // digital. Any other command falls through to the recorder.
            if (_streamMode == StreamMode.Playback || !_deviceCapabilities.SupportsPhysicalPtz)
            {
                if (_digitalPtzController.IsSupportedCommand(request.Command))
                {
                    // The movement is sent to the digital controller as 1 when it starts and 0
                    // when it stops.
                    _digitalPtzController.DigitalPtzCommand(request.Command, request.StartMovement ? 1 : 0);
                    return;
                }
            }

            NxWitnessSDKCommonPTZController.SendPTZCommand(_oracle, _recorderData.Details, request, _networkManager);
        }

        public void SendPtzCommand(PtzCommand command, int argument)
        {
            // Any nonzero argument means start movement.
            SendPTZCommand(new AdvancedCCTVPtzControlRequest(_deviceInfo, command, argument != 0));
        }

        public void GotoPtzPreset(int preset)
        {
            SendPTZCommand(new AdvancedCCTVPtzControlRequest(_deviceInfo, preset.ToString()));
        }

        /// <summary>
        /// The capability set is built fresh and assigned only at the end, so if a request throws
        /// the previous capabilities stay in place.
        /// </summary>
        private void CheckAndUpdateDeviceCapabilities()
        {
            DeviceCapabilities deviceCapabilities = new DeviceCapabilities();

            var presetsForCamera = _networkManager.GetPtzPresetsForCamera((Guid)_deviceInfo.DeviceId);
            // A null reply or an empty list adds no presets and no preset commands.
            if (presetsForCamera?.presets?.Any() == true)
            {
                foreach (var preset in presetsForCamera.presets)
                {
                    deviceCapabilities.AvailablePresets.Add(new PtzPresetDetails()
                    {
                        Identifier = string.Format(Strings.ParameterLiteralParamTemplate, preset.id),
                        DisplayName = preset.name,
                    });
                }
                // A plain assignment that starts the command set; the tour, pan, zoom and focus
                // steps below OR onto it.
                deviceCapabilities.SupportedPtzCommands = PtzCommand.GotoPreset | PtzCommand.ListPresets;
            }

            var toursForCamera = _networkManager.GetToursForCamera((Guid)_deviceInfo.DeviceId);
            if (toursForCamera?.tours?.Any() == true)
            {
                foreach (var tour in toursForCamera.tours)
                {
                    deviceCapabilities.AvailableTours.Add(new PtzPresetDetails()
                    {
                        Identifier = string.Format(Strings.ParameterLiteralParamTemplate, tour.id),
                        DisplayName = tour.name,
                    });
                }
                deviceCapabilities.SupportedPtzCommands |= PtzCommand.StartTour;
            }

            deviceCapabilities.SupportedAudioCommands = AudioCommand.None;
            deviceCapabilities.SupportedExportCommands = ExportCommand.SingleFile;
            deviceCapabilities.SupportedPlaybackCommands = PlaybackCommand.Pause | PlaybackCommand.Play | PlaybackCommand.Live | PlaybackCommand.FastForward | PlaybackCommand.Stop;
            deviceCapabilities.SupportedPlaySpeeds = new List<double>() { 0, 1, 6 };

            PtzCapabilities capabilities = _networkManager.GetCameraPtzCapabilities((Guid)_deviceInfo.DeviceId);

            // Focus alone does not count as physical PTZ, so on a focus-only camera pan and zoom
            // still go to the digital controller.
            deviceCapabilities.SupportsPhysicalPtz = capabilities.HasFlag(PtzCapabilities.Pan) || capabilities.HasFlag(PtzCapabilities.Tilt) || capabilities.HasFlag(PtzCapabilities.Zoom);

            if (capabilities.HasFlag(PtzCapabilities.Pan) || capabilities.HasFlag(PtzCapabilities.Tilt))
            {
                deviceCapabilities.SupportedPtzCommands |= PtzCommand.PanUp | PtzCommand.PanUpRight | PtzCommand.PanRight | PtzCommand.PanDownRight | PtzCommand.PanDown | PtzCommand.PanDownLeft | PtzCommand.PanLeft | PtzCommand.PanUpLeft;
            }

            if (capabilities.HasFlag(PtzCapabilities.Zoom))
            {
                deviceCapabilities.SupportedPtzCommands |= PtzCommand.ZoomIn | PtzCommand.ZoomOut;
            }

            if (capabilities.HasFlag(PtzCapabilities.Focus))
            {
                deviceCapabilities.SupportedPtzCommands |= PtzCommand.FocusToInfinity | PtzCommand.ManualFocusFar | PtzCommand.ManualFocusNear;
            }

            _deviceCapabilities = deviceCapabilities;
        }

        /// <summary>
        /// The argument is not read; returns the set built by the last Connect, which is null
        /// before Connect runs.
        /// </summary>
        public DeviceCapabilities GetDeviceCapabilities(DeviceInfo deviceInfo)
        {
            return _deviceCapabilities;
        }
    }
}
