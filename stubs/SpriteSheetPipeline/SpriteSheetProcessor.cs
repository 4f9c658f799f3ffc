// Stand-in for the content-pipeline part of XNA's sprite sheet sample, written from the game's
// needs: a description (the texture file and each sprite's name and rectangle, an XML asset read
// by the XmlImporter) becomes the texture, built by the standard texture processor, and the table
// of rectangles that SpriteSheetRuntime.SpriteSheetReader reads.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SpriteSheetPipeline
{
    public class SpriteDescription
    {
        public string Name = "";
        public Rectangle Rectangle;
    }

    public class SpriteSheetDescription
    {
        /// <summary>
        /// The image file, relative to the description.
        /// </summary>
        public string Texture = "";
        public List<SpriteDescription> Sprites = new List<SpriteDescription>();
    }

    public class SpriteSheetContent
    {
        public TextureContent Texture;
        public List<SpriteDescription> Sprites;
    }

    [ContentProcessor(DisplayName = "Sprite Sheet (stand-in)")]
    public class SpriteSheetProcessor : ContentProcessor<SpriteSheetDescription, SpriteSheetContent>
    {
        public override SpriteSheetContent Process(SpriteSheetDescription input, ContentProcessorContext context)
        {
            ExternalReference<TextureContent> image = new ExternalReference<TextureContent>(input.Texture, context.SourceIdentity);
            SpriteSheetContent sheet = new SpriteSheetContent();
            sheet.Texture = context.BuildAndLoadAsset<TextureContent, TextureContent>(image, nameof(TextureProcessor));
            sheet.Sprites = input.Sprites;
            return sheet;
        }
    }

    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.WriteObject(value.Texture);
            output.Write(value.Sprites.Count);
            foreach (SpriteDescription sprite in value.Sprites)
            {
                output.Write(sprite.Name);
                output.WriteObject(sprite.Rectangle);
            }
        }

        public override string GetRuntimeReader(TargetPlatform target_platform)
        {
            return "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime";
        }
    }
}
