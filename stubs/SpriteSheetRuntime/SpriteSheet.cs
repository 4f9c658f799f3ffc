// Stand-in for the runtime part of XNA's sprite sheet sample, written from the game's calls: one
// texture holding many named sprites, read from content built by stubs/SpriteSheetPipeline.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        private Texture2D m_Texture;
        private Dictionary<string, Rectangle> m_SourceRectangles = new Dictionary<string, Rectangle>();

        internal SpriteSheet(Texture2D texture)
        {
            m_Texture = texture;
        }

        public Texture2D Texture
        {
            get { return m_Texture; }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name the sheet lacks.
        /// </summary>
        public Rectangle SourceRectangle(string name)
        {
            return m_SourceRectangles[name];
        }

        public bool ContainsTexture(string name)
        {
            return m_SourceRectangles.ContainsKey(name);
        }

        internal void Add(string name, Rectangle rectangle)
        {
            m_SourceRectangles[name] = rectangle;
        }
    }

    /// <summary>
    /// Reads the texture, then the count of sprites, then each name and rectangle.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existing_instance)
        {
            SpriteSheet sheet = new SpriteSheet(input.ReadObject<Texture2D>());
            int count = input.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                string name = input.ReadString();
                sheet.Add(name, input.ReadObject<Rectangle>());
            }
            return sheet;
        }
    }
}
