// Content step of the video stand-in (stubs/Video): a small XML description of the placeholder
// video's length and size, written for Microsoft.Xna.Framework.Media.VideoReader in the game.
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SpriteSheetPipeline
{
    public class VideoDescription
    {
        public float DurationInSeconds;
        public int Width;
        public int Height;
    }

    [ContentTypeWriter]
    public class VideoDescriptionWriter : ContentTypeWriter<VideoDescription>
    {
        protected override void Write(ContentWriter output, VideoDescription value)
        {
            output.Write(value.DurationInSeconds);
            output.Write(value.Width);
            output.Write(value.Height);
        }

        public override string GetRuntimeReader(TargetPlatform target_platform)
        {
            return "Microsoft.Xna.Framework.Media.VideoReader, SOLVEBEX";
        }
    }
}
