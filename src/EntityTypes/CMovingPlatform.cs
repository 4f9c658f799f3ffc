/*
 * Represents a platform that travels between a start and an end position and is drawn with a frame
 * from a spritesheet. The looping motion controller owns the current position: Position reads it,
 * and Update advances it. Update then copies that position into the sprite and takes the sprite's
 * bounding box as the entity's collision rectangle. The displacement made during each update is
 * kept and returned by GetVelocity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using SOLVEBEX.ComponentClasses;
using XMLDataTypes;

namespace SOLVEBEX.EntityTypes
{
    public class CMovingPlatform : CBaseEntity
    {
        // world starting position
        protected Vector2 m_StartPosition = new Vector2(0, 0);
        /// <summary>
        /// The getter reads the controller's start rather than m_StartPosition, so the setter has
        /// to keep both in step.
        /// </summary>
        public Vector2 StartPosition 
        { 
            get 
            { 
                return m_MotionController.StartPosition;
            } 
            set 
            { 
                m_StartPosition = value;
                m_MotionController.StartPosition = value;
            }  
        }

        // world ending position
        protected Vector2 m_EndPosition = new Vector2(0, 0);
        public Vector2 EndPosition 
        { 
            get { return m_EndPosition; }
            set 
            { 
                m_EndPosition = value;
                m_MotionController.TargetPosition = value;
            } 
        }

        // the difference in position (End - Start)
        protected Vector2 m_PositionDifference = new Vector2(0, 0);
        public Vector2 PositionDifference
        {
            get { return m_PositionDifference; }
            set { m_PositionDifference = value; }
        }

        protected Vector2 m_Velocity = new Vector2(0, 0);

        /// <summary>
        /// Setting Position moves both ends together: the start becomes value and the end becomes
        /// value plus PositionDifference, so the travel offset is kept. Reading it gives the
        /// controller's current position, not the start.
        /// </summary>
        public override Vector2 Position 
        { 
            get 
            { 
                return m_MotionController.GetCurrentPosition(); 
            } 
            set 
            {
                m_MotionController.StartPosition = value;
                this.EndPosition = value + m_PositionDifference;
            }
        }

        public CSpriteLoopingMotionController m_MotionController = new CSpriteLoopingMotionController();

        protected string m_SpriteSheetPath;
        public string SpriteSheetPath
        {
            get { return m_SpriteSheetPath; }
            set {m_SpriteSheetPath = value;}
        }

        protected string m_TexturePath;
        public string TexturePath
        {
            get { return m_TexturePath; }
            set { m_TexturePath = value; }
        }

        protected CSprite m_Sprite;
        protected CSprite MainSprite
        {
            get { return m_Sprite; }
        }

        public CMovingPlatform()
        {
            m_Type = EntityTypes.MOVING_PLATFORM;
            m_Sprite = new CSprite();
        }

        public CMovingPlatform(Vector2 start_pos, Vector2 end_pos, string sprite_sheet_path, string main_texture_path, int depth)
        {
            m_Type = EntityTypes.MOVING_PLATFORM;
            // Order matters here. PositionDifference is still zero at this point, so the Position
            // setter first sets the end equal to the start. Only then does EndPosition set the
            // real end, and the difference is computed from the two; for example, start (0, 0) and
            // end (200, 0) give (200, 0).
            this.StartPosition = start_pos;
            this.Position = start_pos;
            this.EndPosition = end_pos;
            m_PositionDifference = this.EndPosition - this.StartPosition;
            this.SpriteSheetPath = sprite_sheet_path;
            this.TexturePath = main_texture_path;
            this.SetupTextureFromSpritesheetData();
        }

        public CMovingPlatform(ref Vector2 mouse_pos, ref CEditorMovingPlatformType data)
        {
            m_Type = EntityTypes.MOVING_PLATFORM;
            this.TexturePath = data.TextureName;
            this.SpriteSheetPath = data.SpriteSheetPath;
            // The sprite is set up first because its bounding box size is needed to centre the
            // platform on the mouse. For example, a 64x32 box with no padding at mouse (100, 100)
            // starts at (68, 84).
            SetupTextureFromSpritesheetData();
            
            Vector2 pos = mouse_pos;
            pos.Y -= m_Sprite.BoundingBoxRect.Height / 2;
            pos.X -= m_Sprite.BoundingBoxRect.Width / 2;
            this.StartPosition = pos;
            this.Position = pos;
            this.EndPosition = pos + data.TargetPositionChange;
            m_PositionDifference = data.TargetPositionChange;
            // Both timings come from the editor type's data.
            m_MotionController.TransitionTime = data.MotionTransitionTimePer100Pixels;
            m_MotionController.PauseTime = data.MotionPauseTime;
        }

        protected virtual void SetupTextureFromSpritesheetData()
        {
            // The sheet is loaded only if it has not been loaded already. If that load fails, the
            // current sprite is left unchanged.
            if ((Game1.HasSpriteSheetBeenLoaded(SpriteSheetPath)) || (Game1.LoadSpriteSheet(SpriteSheetPath)))
            {
                SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (sprite_sheet != null)
                {
                    // setup sprite
                    Rectangle source_rect = sprite_sheet.SourceRectangle(TexturePath);
                    // A fresh sprite is made at the controller's current position with zero
                    // velocity, because the controller, not the sprite, moves the platform. The
                    // collision rectangle then takes the new sprite's size.
                    m_Sprite = new CSprite(m_MotionController.GetCurrentPosition(), sprite_sheet.Texture, source_rect, Vector2.Zero);
                    m_BasicCollisionRect = m_Sprite.BoundingBoxRect;
                }
            }

        }

        public override void ChangeWorldType(bool world_dead)
        {
            if (world_dead)
            {
                SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (sprite_sheet != null)
                {
                    // In the dead world the frame named by the texture path plus
                    // DEAD_WORLD_TEXTURE_PATH_ADDITION is shown. Only the source frame changes;
                    // the sprite's stored frame size stays the same.
                    m_Sprite.Source = sprite_sheet.SourceRectangle(this.TexturePath + DEAD_WORLD_TEXTURE_PATH_ADDITION);
                }
            }
            else
            {
                SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (sprite_sheet != null)
                {
                    m_Sprite.Source = sprite_sheet.SourceRectangle(this.TexturePath);
                }
            }
        }
        
        public override void Update(Microsoft.Xna.Framework.GameTime game_time)
        {
            base.Update(game_time);

            // used to work out velocity
            Vector2 prev_pos = m_MotionController.GetCurrentPosition();

            m_MotionController.Update(game_time);

            // Velocity is the displacement over this one update in world units, not a rate per
            // second.
            m_Velocity = m_MotionController.GetCurrentPosition() - prev_pos;

            // The sprite has to follow the controller before the collision rectangle is read from
            // it, or the rectangle would lag one update behind.
            m_Sprite.Position = this.Position;

            //update collision rect
            m_BasicCollisionRect = m_Sprite.BoundingBoxRect;

        }

        public override void Draw(SpriteBatch sprite_batch)
        {
            base.Draw(sprite_batch);

            m_Sprite.Draw(sprite_batch);
        }

        /// <summary>
        /// After a level loads, the sprite is rebuilt from its spritesheet at the controller's
        /// current position, loading the sheet if needed.
        /// </summary>
        public override void PostLoad(CLevel new_level)
        {
            base.PostLoad(new_level);

            // reload sprite sheets
            SetupTextureFromSpritesheetData();
        }

        public Vector2 GetVelocity()
        {
            return m_Velocity;
        }
    }
}
