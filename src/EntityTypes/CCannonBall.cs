/*
 * A projectile entity that flies at a fixed velocity with a spinning sprite. It damages the player
 * on contact and breaks against level geometry or against entities that block projectiles.
 * Construction loads the sprite sheet if needed and builds a sprite that carries the velocity.
 * Update then advances the sprite, tests for collisions and removes the ball once its lifetime has
 * passed. Position and the collision box read from the sprite once it exists, and from the base
 * entity before that. A level load removes the ball at once, and a change of world type swaps
 * between the normal and dead-world textures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SOLVEBEX.Sound;


namespace SOLVEBEX.EntityTypes
{
    public class CCannonBall : CBaseEntity
    {

        /// <summary>
        /// Seconds of flight before scenery hits count, which gives the ball time to clear whatever
        /// fired it. Player hits are not delayed.
        /// </summary>
        private static double DONT_COLLIDE_WITH_SCENERY_TIME = 1.0f;
        /// <summary>
        /// Seconds before the ball removes itself even if it never hits anything.
        /// </summary>
        private static double LIFETIME = 60.0f;

        private CSprite m_Sprite = null;
        private string m_SpriteSheet;
        private string m_Texture;

        /// <summary>
        /// Set after a hit so later frames stop moving the sprite and stop testing collisions,
        /// which keeps one hit from triggering repeated removals and damage.
        /// </summary>
        private bool m_Collided = false;

        private float m_Damage = 0.0f;

        /// <summary>
        /// Skipped in the entity pass of the scenery test, so the ball cannot break on the entity
        /// that fired it.
        /// </summary>
        private CBaseEntity m_Parent = null;
        private double m_TimeBeenAlive = 0.0;

        private Vector2 m_VelocityPerSecond = new Vector2(0.0f, 0.0f);
        private Vector2 Velocity
        {
            get { return m_VelocityPerSecond; }
            set { m_VelocityPerSecond = value; }
        }

        /// <summary>
        /// The setter writes both the base value and the sprite so they stay in step. In the full
        /// constructor the sprite does not exist yet, so only the base position is set, and the
        /// sprite is then built from it.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                if (m_Sprite != null)
                {
                    return m_Sprite.Position;
                }
                else
                {
                    return base.Position;
                }
            }
            set
            {
                base.Position = value;
                if (m_Sprite != null)
                {
                    m_Sprite.Position = value;
                }
            }
        }

        /// <summary>
        /// The setter stores only the base value, which the getter ignores once a sprite exists.
        /// </summary>
        public override Rectangle CollisionRectangle
        {
            get
            {
                if (m_Sprite != null)
                {
                    return m_Sprite.BoundingBoxRect;
                }
                else
                {
                    return base.CollisionRectangle;
                }
            }
            set
            {
                base.CollisionRectangle = value;
            }
        }


        /// <summary>
        /// Leaves the ball without a sprite, so Update advances only its lifetime, Draw draws
        /// nothing extra, and removal spawns no fragments.
        /// </summary>
        public CCannonBall()
        {
            m_Type = EntityTypes.CANNONBALL;
        }

        public CCannonBall(CBaseEntity parent, string spritesheet, string texture, ref Vector2 pos, ref Vector2 direction, float pixels_per_second, float damage)
        {
            m_Parent = parent;
            m_Type = EntityTypes.CANNONBALL;
            m_SpriteSheet = spritesheet;
            m_Texture = texture;
            Position = pos;
            m_Damage = damage;
            // The length of direction scales the speed, so a unit vector gives exactly
            // pixels_per_second.
            m_VelocityPerSecond = direction*pixels_per_second;
            // Must come after the position and velocity assignments, because the sprite is built
            // from both.
            SetupSpriteFromTextureData();
        }

        
        /// <summary>
        /// Used by constructors to set up the sprite for this cannon ball.
        /// </summary>
        private void SetupSpriteFromTextureData()
        {
            // Short-circuit evaluation loads the sheet only when it is not already loaded. If
            // loading fails, m_Sprite stays null and the ball does nothing until its lifetime
            // ends.
            if (Game1.HasSpriteSheetBeenLoaded(m_SpriteSheet) || Game1.LoadSpriteSheet(m_SpriteSheet))
            {
                var sprite_sheet = Game1.GetSpriteSheetReference(m_SpriteSheet);
                if (sprite_sheet != null)
                {
                    var source_rect = sprite_sheet.SourceRectangle(m_Texture);

                    // In the dead world the texture name gets the dead-world suffix, so the sprite
                    // starts with the matching look.
                    if (Game1.Instance.IsWorldDead)
                    {
                        source_rect = sprite_sheet.SourceRectangle(m_Texture + DEAD_WORLD_TEXTURE_PATH_ADDITION);
                    }

                    m_Sprite = new CSprite(
                        Position,
                        sprite_sheet.Texture,
                        source_rect,
                        m_VelocityPerSecond,
                        0
                    );
                }
            }
            
        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            m_TimeBeenAlive += game_time.ElapsedGameTime.TotalSeconds;

            // After a hit the sprite stops updating and spinning. The spin is a fixed 0.05 radians
            // per frame, so it tracks frame rate rather than time.
            if (m_Sprite != null && !m_Collided)
            {
                m_Sprite.Update(game_time);
                CheckCollisionsAgainstWorldAndPlayer();
                m_Sprite.Rotation -= 0.05f;            
            }
            
            // Strictly greater than, so the ball lives slightly past 60 seconds before removing
            // itself.
            if (m_TimeBeenAlive > LIFETIME)
            {
                RemoveSelf();
            }
        }

        public override void Draw(SpriteBatch sprite_batch)
        {
            base.Draw(sprite_batch);
            if (m_Sprite != null)
            {
                m_Sprite.Draw(sprite_batch);
            }
        }

        /// <summary>
        /// Every removal, including timeout and level load, plays the crack and spawns fragments
        /// where the ball has a sprite.
        /// </summary>
        public override void RemoveSelf()
        {
            base.RemoveSelf();

            CSoundManager.PlayCueStaticAtPosition("Crack", Position, true, false);

            // A ball with no sprite has nothing to break into.
            for (int i = 0; m_Sprite != null && i < 4; i++)
            {
                // Each fragment's direction starts from i quarter-turns plus a random offset of up
                // to pi. The resulting vector is then scaled per axis by independent random
                // factors in [-10, 10], which can flip or shrink either component.
                Vector2 projectile_velocity = Utils.ConvertRadiansToVector(MathHelper.PiOver4 * i + Rand.GetRandomFloat(0.0f, MathHelper.Pi)) * new Vector2(Rand.GetRandomFloat(-10f, 10f), Rand.GetRandomFloat(-10f, 10f));
                // Each fragment receives its index and the ball's current spin, so the pieces
                // start aligned with the ball as drawn.
                CProjectileFragment new_projectile = new CProjectileFragment( m_SpriteSheet, m_Texture, Position, i, projectile_velocity, m_Sprite.Rotation);
                Game1.Instance.CurrentLevel.EntityManager.AddEntity(new_projectile);
            }

        }

        /// <summary>
        /// Every check depends on the player rectangle being available. When it is not, scenery is
        /// not tested in that frame either.
        /// </summary>
        private void CheckCollisionsAgainstWorldAndPlayer()
        {
            Rectangle player_hit_box;
            
            if (Game1.GetPlayerCollisionRectangleSmall(out player_hit_box))
            {
                if (m_Sprite.BoundingBoxRect.Intersects(player_hit_box))
                {
                    // The damage is negated because this call changes health by a signed amount.
                    Game1.ModifyPlayerHealth(-m_Damage);
                    CSoundManager.PlayCueStatic("Thump", false);
                    RemoveSelf();
                    
                    m_Collided = true;
                }
                else if (m_TimeBeenAlive > DONT_COLLIDE_WITH_SCENERY_TIME)
                {
                    // Tested only when the player was not hit and the scenery grace period has
                    // passed.
                    if (CollidesWithScenery())
                    {
                        RemoveSelf();
                        m_Collided = true;
                    }
                }
            }
        }


        /// <summary>
        /// Checks static collision rectangles first, then every entity that reports it blocks
        /// projectiles, excluding this ball and its parent. It returns on the first overlap found.
        /// </summary>
        private bool CollidesWithScenery()
        {
            Rectangle our_collider = m_Sprite.BoundingBoxRect;

            foreach (var collision_rectangle in Game1.Instance.CurrentLevel.CollisionLayer.CollisionRectangles)
            {
                if (collision_rectangle.Rectangle.Intersects(our_collider))
                {
                    return true;
                }
            }

            foreach (var e in Game1.Instance.CurrentLevel.EntityManager.Entities)
            {
                if (e != this && e != m_Parent && e.CollidesWithProjectiles() && our_collider.Intersects(e.CollisionRectangle))
                {
                    return true;
                }
            }

            return false;
        }

        public override void PostLoad(CLevel new_level)
        {
            base.PostLoad(new_level);
            // A ball carried into a newly loaded level is removed immediately after the base
            // post-load work.
            RemoveSelf();
        }

        public override void ChangeWorldType(bool world_dead)
        {
            // Switches to the dead texture only when the sheet contains that variant; otherwise
            // the current source is kept. Returning to the living world always restores the base
            // texture.
            if (world_dead)
            {
                var sprite_sheet = Game1.GetSpriteSheetReference(m_SpriteSheet);
                if (sprite_sheet != null && sprite_sheet.ContainsTexture(m_Texture + DEAD_WORLD_TEXTURE_PATH_ADDITION))
                {
                    Rectangle source_rect = sprite_sheet.SourceRectangle(m_Texture + DEAD_WORLD_TEXTURE_PATH_ADDITION);
                    m_Sprite.Source = source_rect;
                }
            }
            else
            {
                var sprite_sheet = Game1.GetSpriteSheetReference(m_SpriteSheet);
                if (sprite_sheet != null)
                {
                    var source_rect = sprite_sheet.SourceRectangle(m_Texture);
                    m_Sprite.Source = source_rect;
                }
            }
        }

    }
}
