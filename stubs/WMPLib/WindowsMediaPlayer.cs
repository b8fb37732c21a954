// Stand-in for the media player library (WMPLib) that plays ring sounds: there is no sound device here, so the
// player keeps the file it was asked to play and whether it is playing.
namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        public string URL { get; set; }
        public Controls controls { get; }

        public WindowsMediaPlayer() { controls = new Controls(this); }

        public class Controls
        {
            private readonly WindowsMediaPlayer player;
            public bool Playing { get; private set; }

            public Controls(WindowsMediaPlayer player) { this.player = player; }

            public void play() { Playing = !string.IsNullOrEmpty(player.URL); }
            public void stop() { Playing = false; }
        }
    }
}
