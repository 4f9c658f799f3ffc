/*
 * Holds one map tile's placement and draw settings and draws it from a sprite sheet that is looked
 * up by path through Game1.GetSpriteSheetTexture on every draw. Each tile carries two source
 * rectangles: Draw uses the live one and DrawDead uses the dead one. Both share the same position,
 * rotation, origin, scale, tint, effects and depth. The sheet must already be in Game1's loaded
 * sheets before drawing, because the lookup returns null for a path that has not been loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX
{
    /// <summary>
    /// Class that manages the loading and lookup of Maptxtures in the maptexture palette
    /// </summary>
    public class CMapTexture
    {
        #region members
        /// <summary>
        /// A string describing the path to the sprite sheet that this sprite is on. This is to support multiple sprite sheets.
        /// </summary>
        string m_SpriteSheetPath = "";
        /// <summary>
        /// Region of the sprite sheet drawn by Draw.
        /// </summary>
        public Rectangle m_SourceRectangle;
        /// <summary>
        /// Region drawn by DrawDead. It reuses every other draw setting of the live tile, including
        /// the origin worked out from the live rectangle.
        /// </summary>
        public Rectangle m_SourceRectangleDead;
        public float m_Rotation;
        /// <summary>
        /// Passed straight to SpriteBatch.Draw as the layer depth. The second constructor takes it
        /// as an int.
        /// </summary>
        public float m_Depth;
        public Vector2 m_Position;
        public Vector2 m_Scale;
        /// <summary>
        /// Point inside the source region that position, rotation and scale are measured from.
        /// </summary>
        public Vector2 m_Origin;
        public Color m_TintColour;
        public SpriteEffects m_SpriteEffects;
        #endregion members

        #region accessors / properties

        public string SpriteSheetPath
        {
            get { return m_SpriteSheetPath; }
            set { m_SpriteSheetPath = value; }
        }

        protected virtual Rectangle SourceRectangle
        {
            get { return m_SourceRectangle; }
            set { m_SourceRectangle = value; }
        }
    
        protected virtual Rectangle SourceRectangleDead
        {
            get { return m_SourceRectangleDead; }
            set { m_SourceRectangleDead = value; }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Leaves both source rectangles empty, the origin at the top-left corner and the scale at
        /// 1. The sprite sheet path must be set before drawing.
        /// </summary>
        public CMapTexture()
        {
            SourceRectangle = new Rectangle();
            SourceRectangleDead = new Rectangle();
            m_Position = Vector2.Zero;
            m_Depth = 0;
            m_Rotation = 0f;
            m_Scale = new Vector2(1, 1);
            m_Origin = Vector2.Zero;
            m_TintColour = Color.White;
        }

        /// <summary>
        /// The position is taken by ref but only copied into the field. The sprite effects keep
        /// their default of none.
        /// </summary>
        public CMapTexture(string path, Rectangle source_rect, Rectangle dead_source_rect, ref Vector2 position, int depth)
        {
            SpriteSheetPath = path;
            SourceRectangle = source_rect;
            SourceRectangleDead = dead_source_rect;

            m_Position = position;
            m_Depth = depth;
            m_Rotation = 0f;
            m_Scale = new Vector2(1, 1);
            // Centres the origin on the live rectangle, so m_Position marks the tile's centre. For
            // example, a 32x16 rectangle gives an origin of (16, 8).
            m_Origin = new Vector2(source_rect.Width / 2.0f, source_rect.Height / 2.0f);
            m_TintColour = Color.White;
        }
        #endregion

        #region methods
        /// <summary>
        /// Draws the sprite with the given parameters
        /// </summary>
        public void Draw(SpriteBatch sprite_batch)
        {
            // The sheet texture is fetched by path on each call rather than cached on the tile.
            sprite_batch.Draw(Game1.GetSpriteSheetTexture(m_SpriteSheetPath), m_Position, SourceRectangle, m_TintColour, m_Rotation, m_Origin, m_Scale, m_SpriteEffects, m_Depth);
        }

        /// <summary>
        /// Draws the sprite with the given parameters
        /// </summary>
        public void DrawDead(SpriteBatch sprite_batch)
        {
            sprite_batch.Draw(Game1.GetSpriteSheetTexture(m_SpriteSheetPath), m_Position, SourceRectangleDead, m_TintColour, m_Rotation, m_Origin, m_Scale, m_SpriteEffects, m_Depth);
        }
        #endregion methods
    }
}
