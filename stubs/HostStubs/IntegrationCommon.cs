// Stand-in for the maker's shared video-control library (Integration.Common): the error label over
// the video and the digital PTZ that crops the picture, with the members that the viewer calls only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using IR.Integriti.Integration.Interface.InterfaceTypes;
using LibVLCSharp.WinForms;

namespace Integration.Common
{
    public class VideoErrorControl
    {
        private Label _label;
        private string _message;

        /// <summary>The label is made here, not before, so a message shown earlier waits for it.</summary>
        public void Initialise(Control parent)
        {
            _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, BackColor = Color.Black };
            parent.Controls.Add(_label);
            ShowMessage();
        }

        public void Show(string message)
        {
            _message = message;
            ShowMessage();
        }

        public void Hide()
        {
            _message = null;
            ShowMessage();
        }

        private void ShowMessage()
        {
            if (_label == null)
                return;
            _label.Text = _message;
            _label.Visible = _message != null;
            _label.BringToFront();
        }
    }

    public class DigitalPtzController
    {
        private const int StepMilliseconds = 100;
        private const double ZoomStep = 1.05;
        private const double MaxZoom = 8;
        private const double PanStep = 0.02;

        // Direction of each pan as (x, y), y growing downwards as in the picture.
        private static readonly Dictionary<PtzCommand, int[]> PanDirections = new Dictionary<PtzCommand, int[]>
        {
            { PtzCommand.PanUp, new[] { 0, -1 } }, { PtzCommand.PanUpRight, new[] { 1, -1 } },
            { PtzCommand.PanRight, new[] { 1, 0 } }, { PtzCommand.PanDownRight, new[] { 1, 1 } },
            { PtzCommand.PanDown, new[] { 0, 1 } }, { PtzCommand.PanDownLeft, new[] { -1, 1 } },
            { PtzCommand.PanLeft, new[] { -1, 0 } }, { PtzCommand.PanUpLeft, new[] { -1, -1 } },
        };

        private readonly VideoView _view;
        private readonly System.Threading.Timer _timer;
        private PtzCommand _command;
        private double _zoom = 1, _centreX = 0.5, _centreY = 0.5;

        public DigitalPtzController(VideoView view)
        {
            _view = view;
            _timer = new System.Threading.Timer(_ => Step());
        }

        public bool IsSupportedCommand(PtzCommand command) =>
            command == PtzCommand.ZoomIn || command == PtzCommand.ZoomOut || PanDirections.ContainsKey(command);

        public void DigitalPtzCommand(PtzCommand command, int start)
        {
            _command = command;
            _timer.Change(start != 0 ? 0 : Timeout.Infinite, StepMilliseconds);
        }

        public void ResetDigitalPTZ()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            lock (_timer)
            {
                _zoom = 1;
                _centreX = _centreY = 0.5;
                if (_view.MediaPlayer != null)
                    _view.MediaPlayer.CropGeometry = string.Empty;
            }
        }

        public void Stop() => _timer.Dispose();

        private void Step()
        {
            lock (_timer)
            {
                if (_command == PtzCommand.ZoomIn)
                    _zoom = Math.Min(MaxZoom, _zoom * ZoomStep);
                else if (_command == PtzCommand.ZoomOut)
                    _zoom = Math.Max(1, _zoom / ZoomStep);
                else
                {
                    _centreX += PanDirections[_command][0] * PanStep / _zoom;
                    _centreY += PanDirections[_command][1] * PanStep / _zoom;
                }

                var half = 0.5 / _zoom;
                _centreX = Math.Min(1 - half, Math.Max(half, _centreX));
                _centreY = Math.Min(1 - half, Math.Max(half, _centreY));

                uint width = 0, height = 0;
                var player = _view.MediaPlayer;
                if (player == null || !player.Size(0, ref width, ref height) || width == 0)
                    return;
                player.CropGeometry = $"{(uint)(width / _zoom)}x{(uint)(height / _zoom)}+{(uint)(width * (_centreX - half))}+{(uint)(height * (_centreY - half))}";
            }
        }
    }
}
