/*
 * Defines the base type shared by level entities, plus two concrete entities: a fading afterimage
 * of the player and a cannon that fires cannonballs on a timer. The base class holds a position, a
 * plain collision rectangle and a type tag. It offers empty virtual Update, Draw, PostLoad and
 * ChangeWorldType hooks for subclasses to override, and classifies entities by switching on the
 * tag. The cannon builds its base and barrel sprites from named regions of a sprite sheet, in its
 * constructors or again in PostLoad, and derives its collision rectangle from them. Entities leave
 * the level by scheduling their deletion with the current level's entity manager rather than
 * removing themselves directly.
 */
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XMLDataTypes;

using SOLVEBEX.ComponentClasses;
using SOLVEBEX.Sound;

namespace SOLVEBEX.EntityTypes
{
    /// <summary>
    /// These attributes let XmlSerializer write and read the listed subclasses through CBaseEntity
    /// references, so any new subclass stored that way needs its own entry here.
    /// </summary>
    [XmlInclude(typeof(CCannon))]
    [XmlInclude(typeof(CLightningTrapEntity))]
    [XmlInclude(typeof(CCollectable))]
    [XmlInclude(typeof(CDeathBlock))]
    [XmlInclude(typeof(CPlayerTrail))]
    [XmlInclude(typeof(CCannonBall))]
    [XmlInclude(typeof(CPoundingBlock))]
    [XmlInclude(typeof(CMovingPlatform))]
    public class CBaseEntity
    {
        /// <summary>
        /// Appended to a sprite-sheet region name to select the dead-world variant of that region,
        /// as CCannon.ChangeWorldType does.
        /// </summary>
        public const string DEAD_WORLD_TEXTURE_PATH_ADDITION = "_dead";
        
        protected Vector2 m_Position; //! The absolute position of the entity in the world. The CollisionRectangle x and y values are the absolute positions of the top left corner of the collision rectangle.
        protected Rectangle m_BasicCollisionRect; //! Basic collision rect - ie can be used as is, no hooping about with offsets or sprites etc. More complicated entities will want to use non-rectangular collision techniques (and so will not use this).
        /// <summary>
        /// Subclass constructors set this tag, and IsMovingSceneryObject,
        /// DoesObjectPreventWallSliding and IsProjectile all switch on it.
        /// </summary>
        protected EntityTypes m_Type;

        virtual public Vector2 Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        /// <summary>
        /// Virtual so that a subclass can supply a derived rectangle; the base version just stores
        /// and returns the field.
        /// </summary>
        virtual public Rectangle CollisionRectangle
        {
            get
            {
                return m_BasicCollisionRect;
            }
            set
            {
                m_BasicCollisionRect = value;
            }
        }

        virtual public EntityTypes EntityType
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// Starts at the origin with an empty collision rectangle, and m_Type keeps its default
        /// enum value until a subclass sets it.
        /// </summary>
        public CBaseEntity()
        {
            m_Position = new Vector2(0.0f, 0.0f);
            m_BasicCollisionRect = new Rectangle(0, 0, 0, 0);
        }

        virtual public void Update(GameTime game_time)
		{

		}

        virtual public void Draw(SpriteBatch sprite_batch)
        {

        }

        /// <summary>
        /// Receives the level and does nothing here; CCannon overrides it to rebuild its sprites
        /// from its stored sprite-sheet names.
        /// </summary>
        virtual public void PostLoad(CLevel new_level)
        {
            
        }

        /// <summary>
        /// True only for moving platforms, pounding blocks and death blocks; every other tag falls
        /// through to false.
        /// </summary>
        public bool IsMovingSceneryObject()
        {
            switch (m_Type)
            {
                case EntityTypes.MOVING_PLATFORM:
                case EntityTypes.POUNDING_BLOCK:
                case EntityTypes.DEATH_BLOCK:
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the same three types as IsMovingSceneryObject, but the two lists are separate,
        /// so a type added to one is not added to the other.
        /// </summary>
        public bool DoesObjectPreventWallSliding()
        {
            switch (m_Type)
            {
                case EntityTypes.MOVING_PLATFORM:
                case EntityTypes.POUNDING_BLOCK:
                case EntityTypes.DEATH_BLOCK:
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsProjectile()
        {
            // Both cannonballs and the fragments of projectiles count as projectiles.
            return (m_Type == EntityTypes.CANNONBALL || m_Type == EntityTypes.PROJECTILE_FRAGMENT);
        }

        /// <summary>
        /// Receives true for the dead world and false for the normal one; the base does nothing.
        /// </summary>
        virtual public void ChangeWorldType(bool world_dead)
        {

        }

        /// <summary>
        /// Defaults to true, so projectiles hit every entity unless a subclass overrides this.
        /// </summary>
        virtual public bool CollidesWithProjectiles()
        {
            return true;
        }

        virtual public void RemoveSelf()
        {
            //! Schedule ourselves for deletion so the entity manager cleans us up in an orderly manner.
            Game1.Instance.CurrentLevel.EntityManager.ScheduleEntityDeletion(this);
        }
    }

    public class CPlayerTrail : CBaseEntity
    {
        private float m_Alpha;

        private Rectangle m_PlayerSourceRect;
        private SpriteEffects m_SpriteEffect;

        public CPlayerTrail()
        {
        }

        /// <summary>
        /// Copies the player's current frame, position and flip, so the afterimage keeps showing
        /// that pose after the player moves on; it starts fully opaque.
        /// </summary>
        public CPlayerTrail(ref Rectangle source_rect, ref Vector2 player_pos, SpriteEffects sprite_effect)
		{
            m_Type = EntityTypes.PLAYER_TRAIL;
            m_Position = player_pos;
            m_PlayerSourceRect = source_rect;
            m_SpriteEffect = sprite_effect;

            m_Alpha = 1.0f;
		}

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            // The fade runs per Update call, not per second: starting from 1.0 and losing 0.02
            // each call, alpha reaches 0.4 after about 30 calls and zero after about 50.
            m_Alpha -= 0.02f;
            if (m_Alpha <= 0.0f)
            {
                Game1.Instance.CurrentLevel.EntityManager.ScheduleEntityDeletion(this);
            }
            else if (m_Alpha <= 0.4f)
            {
                // In each call between roughly alpha 0.4 and zero (about 20 calls), the game tries
                // to spawn a collectable at the trail's position.
                Game1.TryAndCreateCollectable(ref m_Position);
            }
        }

        public override void Draw(SpriteBatch sprite_batch)
        {
            base.Draw(sprite_batch);

            // The origin is the frame's centre, so m_Position marks the middle of the afterimage.
            // Multiplying white by alpha fades the sprite out.
            sprite_batch.Draw(Game1.GetSpriteSheetTexture(CPlayer.RUNNING_MAN_SPRITESHEET), m_Position, m_PlayerSourceRect, Color.White * m_Alpha, 0.0f, new Vector2(m_PlayerSourceRect.Width / 2, m_PlayerSourceRect.Height / 2), 1.0f, m_SpriteEffect, 0.0f);
        }
    }

    public class CCannon : CBaseEntity
    {
        private string m_SpriteSheetPath;
        private string m_CannonBaseTexturePath; //! The name of the base texture in the sprite sheet.
        private string m_CannonBarrelTexturePath; //! The name of the barrel texture in the sprite sheet.
        private string m_CannonBallTexturePath; //! The name of the cannonball texture in the sprite sheet.

        private float m_BarrelRotation; //! In radians.
        private float m_PeriodBetweenShots; //! In seconds.
        /// <summary>
        /// Default speed that both constructors which take cannon data overwrite.
        /// </summary>
        private float m_CannonBallVelocity = 200.0f; //! In Pixels/Second.
        private float m_CannonBallDamage;

        /// <summary>
        /// Counts from zero at creation, so the first shot comes one PeriodBetweenShots after the
        /// cannon exists.
        /// </summary>
        private double m_TimeSinceLastFired = 0.0; //! In seconds.

        private CSprite m_BaseSprite;
        private CSprite m_BarrelSprite;

        public string SpriteSheetPath
        {
            get { return m_SpriteSheetPath; }
            set { m_SpriteSheetPath = value; }
        }

        public string CannonBaseTexturePath
        {
            get { return m_CannonBaseTexturePath; }
            set { m_CannonBaseTexturePath = value; }
        }
		
        public string CannonBarrelTexturePath
        {
            get { return m_CannonBarrelTexturePath; }
            set { m_CannonBarrelTexturePath = value; }
        }
		
        public string CannonBallTexturePath
        {
            get { return m_CannonBallTexturePath; }
            set { m_CannonBallTexturePath = value; }
        }

        public float BarrelRotation
        {
            get { return m_BarrelRotation; }
            set { m_BarrelRotation = value; }
        }
		
        public float PeriodBetweenShots
        {
            get { return m_PeriodBetweenShots; }
            set { m_PeriodBetweenShots = value; }
        }
		
        public float CannonBallVelocity
        {
            get { return m_CannonBallVelocity; }
            set { m_CannonBallVelocity = value; }
        }

        public float CannonBallDamage
        {
            get { return m_CannonBallDamage; }
            set { m_CannonBallDamage = value; }
        }
        
        /// <summary>
        /// Private, so XmlSerializer does not store the sprites; they are rebuilt from the path
        /// fields by SetupTexturesFromSpritesheetData.
        /// </summary>
        private CSprite BaseSprite
        {
            get { return m_BaseSprite; }
        }
		
        private CSprite BarrelSprite
        {
            get { return m_BarrelSprite; }
        }

        /// <summary>
        /// Used for deserialisation. It creates placeholder sprites so the fields are not null
        /// before PostLoad replaces them.
        /// </summary>
        public CCannon()
        {
            m_Type = EntityTypes.CANNON;

            m_BaseSprite = new CSprite();
            m_BarrelSprite = new CSprite();
        }

        /// <summary>
        /// Editor placement: copies the cannon settings, converts the barrel angle from degrees,
        /// then builds the sprites at the placement point before centring them on it.
        /// </summary>
        public CCannon(ref Vector2 mouse_pos, ref CEditorCannonType cannon_data)
        {
            m_Type = EntityTypes.CANNON;
            Position = mouse_pos;

            SpriteSheetPath = cannon_data.SpriteSheetPath;
            
            CannonBallTexturePath = cannon_data.CannonBallPath;
            CannonBarrelTexturePath = cannon_data.CannonBarrelPath;
            CannonBaseTexturePath = cannon_data.CannonBasePath;

            PeriodBetweenShots = cannon_data.PeriodBetweenShots;
            CannonBallVelocity = cannon_data.CannonBallVelocityInPixelsPerSecond;
            BarrelRotation = MathHelper.ToRadians(cannon_data.BarrelRotationInDegrees);
            m_CannonBallDamage = cannon_data.CannonBallDamage;

            SetupTexturesFromSpritesheetData();
            
            // Moves the cannon so the placement point becomes its centre. The sprites and the
            // collision rectangle were built at the old position, so they are moved by the same
            // amount.
            Vector2 pos = mouse_pos;
            // Example: a 64×48 base placed at (200,100) gives offsets of 32 and 24, so Position
            // becomes (168,76), and both sprites and the collision rectangle shift by the same
            // amount.
            int y_offset = m_BaseSprite.BoundingBoxRect.Height / 2;
            int x_offset = m_BaseSprite.BoundingBoxRect.Width / 2;
            pos.Y -= y_offset;
            pos.X -= x_offset;
            Position = pos;
            m_BaseSprite.Move(-x_offset, -y_offset);
            m_BarrelSprite.Move(-x_offset, -y_offset);
            m_BasicCollisionRect.Offset(-x_offset, -y_offset);
        }

		/// <summary>
		/// Unlike the editor constructor, this keeps the given position as the top-left and leaves
		/// CannonBallDamage at its default.
		/// </summary>
		public CCannon(Vector2 position, string sprite_sheet_path, string base_path, string barrel_path, string cannon_ball_path, float barrel_rotation_in_degrees, float period_between_shots, float velocity_in_pixels_per_second)
		{
            m_Type = EntityTypes.CANNON;
            Position = position;

            this.SpriteSheetPath = sprite_sheet_path;
            this.CannonBallTexturePath = cannon_ball_path;
            this.CannonBaseTexturePath = base_path;
            this.CannonBarrelTexturePath = barrel_path;
            this.BarrelRotation = MathHelper.ToRadians(barrel_rotation_in_degrees);
            this.PeriodBetweenShots = period_between_shots;
            this.CannonBallVelocity = velocity_in_pixels_per_second;

            this.SetupTexturesFromSpritesheetData();
		}

        /// <summary>
        /// Loads the sheet only if it is not already loaded, because || short-circuits. If no sheet
        /// is available, the sprites and the collision rectangle keep their previous values.
        /// </summary>
        private void SetupTexturesFromSpritesheetData()
        {
            if (Game1.HasSpriteSheetBeenLoaded(SpriteSheetPath) || Game1.LoadSpriteSheet(SpriteSheetPath))
            {
                SpriteSheetRuntime.SpriteSheet sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (sheet != null)
                {
                    Rectangle src_rect = sheet.SourceRectangle(CannonBaseTexturePath);
                    m_BaseSprite = new CSprite(Position, sheet.Texture, src_rect, Vector2.Zero);

                    src_rect = sheet.SourceRectangle(CannonBarrelTexturePath);
                    float width_modifier = 1.5f;
                    // A rotation outside 0..π, such as -π/2, flips the base and lowers the
                    // barrel's offset: for a 32-pixel-tall barrel the y offset drops from
                    // 32/1.5≈21.3 to 32/3.5≈9.1.
                    if (BarrelRotation > MathHelper.Pi || BarrelRotation < 0)
                    {
                        m_BaseSprite.SpriteEffect = SpriteEffects.FlipHorizontally;
                        width_modifier = 3.5f;
                    }
                    Vector2 barrel_pos = Position + new Vector2(16.0f, src_rect.Height / width_modifier);
                    m_BarrelSprite = new CSprite(barrel_pos, sheet.Texture, src_rect, Vector2.Zero);
                    // The origin sits at the middle of the barrel's right edge, so rotation pivots
                    // there and the barrel extends away from that end.
                    m_BarrelSprite.Origin = new Vector2(m_BarrelSprite.m_Frame.Width, m_BarrelSprite.m_Frame.Height / 2);
                    m_BarrelSprite.Rotation = BarrelRotation;

                    // Built at the current Position; the editor constructor moves it afterwards
                    // together with the sprites.
                    this.m_BasicCollisionRect = Rectangle.Union(m_BarrelSprite.BoundingBoxRect, m_BaseSprite.BoundingBoxRect);
                }
            }
        }

		public override void Update(GameTime game_time)
		{
			base.Update(game_time);

            // At most one ball is fired per Update, and any time past the period is discarded when
            // the timer resets to zero.
            m_TimeSinceLastFired += game_time.ElapsedGameTime.TotalSeconds;

            if (m_TimeSinceLastFired >= PeriodBetweenShots)
            {
                //! Create a new cannon ball - we need to give it it's texture path, it's initial position and direction and velocity. In addition to the cannon pointer.
                //! The cannonball should do everything else.
                float rad = MathHelper.WrapAngle(this.BarrelRotation + MathHelper.ToRadians(180));
                // The barrel extends opposite its rotation from the pivot, so adding π points
                // along it. For example, rotation 0 gives the direction (-1,0), which is to the
                // left.
                Vector2 direction = Utils.ConvertRadiansToVector(rad); //! Normalised direction is quite handy.
                // Example: a barrel 40 wide, a base centre of (200,100) and direction (-1,0) give
                // (160,100), and the adjustment below moves that to (140,100).
                Vector2 start_pos = (direction * m_BarrelSprite.m_Frame.Width) + m_BaseSprite.Center;

                //! Make up for coming from the central normal.
                if (direction.X <= 0)
                {
                    start_pos.X -= (m_BarrelSprite.m_Frame.Width * 0.5f);
                }

                // The ball receives this cannon and the cannon's sprite sheet, and then drives
                // itself.
                CCannonBall cannon_ball = new CCannonBall(this, m_SpriteSheetPath, m_CannonBallTexturePath, ref start_pos, ref direction, CannonBallVelocity, m_CannonBallDamage);
                Game1.Instance.CurrentLevel.EntityManager.AddEntity(cannon_ball);

                m_TimeSinceLastFired = 0.0;
            }
		}


        public override void Draw(SpriteBatch sprite_batch)
        {
            base.Draw(sprite_batch);

            // The barrel is drawn first, so where draw order decides overlap the base covers the
            // barrel's pivot end.
            m_BarrelSprite.Draw(sprite_batch);
            m_BaseSprite.Draw(sprite_batch);
        }

        public override void PostLoad(CLevel new_level)
        {
            base.PostLoad(new_level);
            // Rebuilds the unserialised sprites at the stored Position, which is used as the
            // top-left without the centring that the editor constructor applies.
            SetupTexturesFromSpritesheetData();
        }

        /// <summary>
        /// Only swaps the source regions, so the sheet must contain a "_dead" region for each name.
        /// If no sheet reference comes back, both sprites keep their current frames.
        /// </summary>
        public override void ChangeWorldType(bool world_dead)
        {
            if (world_dead)
            {
                SpriteSheetRuntime.SpriteSheet spritesheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (spritesheet != null)
                {
                    m_BarrelSprite.Source = spritesheet.SourceRectangle(CannonBarrelTexturePath + DEAD_WORLD_TEXTURE_PATH_ADDITION);
                    m_BaseSprite.Source = spritesheet.SourceRectangle(CannonBaseTexturePath + DEAD_WORLD_TEXTURE_PATH_ADDITION);
                }
            }
            else
            {
                SpriteSheetRuntime.SpriteSheet spritesheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (spritesheet != null)
                {
                    m_BarrelSprite.Source = spritesheet.SourceRectangle(CannonBarrelTexturePath);
                    m_BaseSprite.Source = spritesheet.SourceRectangle(CannonBaseTexturePath);
                }
            }
        }
    }
}
