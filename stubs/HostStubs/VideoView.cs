// Stand-in for LibVLCSharp.WinForms (not served by the registry): the control that the player draws
// into.
using System;
using System.Windows.Forms;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WinForms
{
    public class VideoView : Control
    {
        private MediaPlayer _mediaPlayer;

        public MediaPlayer MediaPlayer
        {
            get { return _mediaPlayer; }
            set
            {
                _mediaPlayer = value;
                Attach();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Attach();
        }

        /// <summary>Hands this control's window to the player once both exist.</summary>
        private void Attach()
        {
            if (_mediaPlayer == null || !IsHandleCreated)
                return;
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                _mediaPlayer.XWindow = (uint)Handle.ToInt64();
            else
                _mediaPlayer.Hwnd = Handle;
        }
    }
}
