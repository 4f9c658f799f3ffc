// Stand-in for Microsoft.Xna.Framework.Media.Video: MonoGame DesktopGL has no video playback.
// Compiled into the game, where it takes the place of MonoGame's class (warning CS0436). The asset
// carries only a length and a size; its one frame is plain black.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        public TimeSpan Duration { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        internal Texture2D Frame { get; set; }
    }

    /// <summary>
    /// Reads what the content step of stubs/SpriteSheetPipeline writes for a video description.
    /// </summary>
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existing_instance)
        {
            Video video = new Video();
            video.Duration = TimeSpan.FromSeconds(input.ReadSingle());
            video.Width = input.ReadInt32();
            video.Height = input.ReadInt32();

            IGraphicsDeviceService graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            video.Frame = new Texture2D(graphics.GraphicsDevice, video.Width, video.Height);
            Color[] black = new Color[video.Width * video.Height];
            Array.Fill(black, Color.Black);
            video.Frame.SetData(black);
            return video;
        }
    }
}
