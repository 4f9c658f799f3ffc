// Stand-in for Microsoft.Xna.Framework.Media.VideoPlayer: MonoGame DesktopGL has no video
// playback. Compiled into the game in place of MonoGame's class (warning CS0436). It plays for the
// video's length by the clock and shows the video's black frame meanwhile.
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoPlayer
    {
        private Video m_Video;
        private Stopwatch m_Clock = new Stopwatch();

        public MediaState State
        {
            get
            {
                if (m_Video == null || m_Clock.Elapsed >= m_Video.Duration)
                {
                    return MediaState.Stopped;
                }
                return MediaState.Playing;
            }
        }

        public void Play(Video video)
        {
            m_Video = video;
            m_Clock.Restart();
        }

        public Texture2D GetTexture()
        {
            return m_Video == null ? null : m_Video.Frame;
        }
    }
}
