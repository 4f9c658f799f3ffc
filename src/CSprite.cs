/*
 * Represents a textured sprite with a position, a source frame within its texture, and a basic
 * motion controller that moves it each update. Center, the bounding box and the draw position are
 * all derived from Position plus the frame size captured at construction. Collision can be tested
 * either as axis-aligned boxes or as circles around Center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.ComponentClasses;

namespace SOLVEBEX
{
    public class CSprite
    {
        private Texture2D m_Texture;
        public Texture2D Texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>
        /// These sizes are captured once from the initial frame. Later changes to Source do not
        /// update them, so Center and BoundingBoxRect keep the original size.
        /// </summary>
        private int m_FrameWidth;
        private int m_FrameHeight;

        private float m_Rotation;

        protected Vector2 m_Position = Vector2.Zero;
        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        private float m_Depth;

        protected CSpriteBasicMotionController m_BasicMotionController = new CSpriteBasicMotionController();
        public CSpriteBasicMotionController MotionController
        {
            get { return m_BasicMotionController; }
        }

        public float Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        private Color m_TintColor = Color.White;
        public Color TintColor
        {
            get { return m_TintColor; }
            set { m_TintColor = value; }
        }

        // Collision detection
        private int m_CollisionRadius;
        public int CollisionRadius
        {
            get { return m_CollisionRadius; }
            set { m_CollisionRadius = value; }
        }

        // center of the sprite.
        public Vector2 Center
        {
            // Integer division halves the frame, so a 33-wide frame puts Center 16 to the right of
            // Position.
            get { return m_Position + new Vector2(m_FrameWidth / 2, m_FrameHeight / 2); }
        }

        protected Vector2 m_Origin = Vector2.Zero;
        public Vector2 Origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Rectangle BoundingBoxRect
        {
            get
            {
                // Insets the frame by the padding on every side and truncates the position to
                // whole units. For example, Position (10.7, 20), a 32x32 frame and padding 4 give
                // X 14, Y 24, width 24 and height 24.
                return new Rectangle((int)m_Position.X + m_BoundingXPadding, (int)m_Position.Y + m_BoundingYPadding, m_FrameWidth - (m_BoundingXPadding * 2), m_FrameHeight - (m_BoundingYPadding * 2));
            }
        }

        public Rectangle m_Frame = new Rectangle();
        public virtual Rectangle Source
        {
            get { return m_Frame; }
            set { m_Frame = value; }
        }



        private float m_Scale = 1f;
        public float Scale
        {
            get { return m_Scale; }
            set { m_Scale = value; }
        }

        public float Depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public int FrameHeight { get { return m_FrameHeight; }}

        public int FrameWidth { get { return m_FrameWidth; } }
        
        private int m_BoundingXPadding;
        public int BoundingXPadding
        {
            get { return m_BoundingXPadding; }
            set { m_BoundingXPadding = value; }
        }

        private int m_BoundingYPadding;
        public int BoundingYPadding
        {
            get { return m_BoundingYPadding; }
            set { m_BoundingYPadding = value; }
        }

        protected SpriteEffects m_SpriteEffect;
        public SpriteEffects SpriteEffect
        {
            get { return m_SpriteEffect; }
            set { m_SpriteEffect = value; }
        }

        public CSprite()
        {
            // The default frame is an empty rectangle, so both sizes start at 0 and Origin stays
            // at zero.
            m_FrameHeight = m_Frame.Height;
            m_FrameWidth = m_Frame.Width;
        }

        public CSprite(Vector2 location, Texture2D texture, Rectangle initial_frame, Vector2 velocity, int depth = 0)
        {
            m_Depth = depth;
            m_Position = location;
            Texture = texture;
            m_BasicMotionController.Velocity = velocity;
            m_Frame = initial_frame;
            m_FrameWidth = initial_frame.Width;
            m_FrameHeight = initial_frame.Height;
            // Origin at the frame's centre pairs with Draw placing the sprite at Center. At scale
            // 1 the frame's top-left lands on Position, and rotation turns the sprite about its
            // middle.
            m_Origin = new Vector2(m_FrameWidth / 2, m_FrameHeight / 2);
        }

        public bool IsBoxColliding(Rectangle other_box)
        {
            return this.BoundingBoxRect.Intersects(other_box);
        }

        public bool IsCircleColliding(Vector2 other_center, float other_radius)
        {
            // The test is strict, so circles whose centres lie exactly the sum of the radii apart
            // do not count as colliding.
            if (Vector2.Distance(this.Center, other_center) < m_CollisionRadius + other_radius)
                return true;
            return false;
        }

        public virtual void Update(GameTime game_time)
        {
            // The controller is handed this frame's elapsed seconds and returns the new position.
            m_Position = m_BasicMotionController.GetNewPosition(m_Position, game_time.ElapsedGameTime.TotalSeconds);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Nothing is drawn until a texture is assigned.
            if (Texture != null)
            {
                spriteBatch.Draw(Texture, this.Center, Source, m_TintColor, m_Rotation, Origin, Scale, m_SpriteEffect, m_Depth);
            }
        }

        public virtual void Move(int x_delta, int y_delta)
        {
            // Position is read into a local, changed and written back, because a Vector2 returned
            // by a property is a copy.
            Vector2 new_pos = Position;
            new_pos.X += x_delta;
            new_pos.Y += y_delta;
            Position = new_pos;
        }

        public virtual void SetXPos(float x_pos)
        {
            Vector2 new_pos = Position;
            new_pos.X = x_pos;
            Position = new_pos;
        }

        public virtual void SetYPos(float y_pos)
        {
            Vector2 new_pos = Position;
            new_pos.Y = y_pos;
            Position = new_pos;
        }
    }
}
