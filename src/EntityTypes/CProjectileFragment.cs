/*
 * An entity that shows one quarter of a sprite-sheet texture for a fixed lifetime. The constructor
 * picks that quarter's source rectangle, shifts the start position to match, and uses the
 * dead-world texture if the world is dead when it is built. Update moves and spins the sprite and
 * removes the entity once its time is up. ChangeWorldType swaps between the live and dead versions
 * of the same quarter.
 */
using System;

using SpriteSheetRuntime;

using SOLVEBEX.ComponentClasses;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX.EntityTypes
{
    public class CProjectileFragment : CBaseEntity
    {
        private CSprite m_Sprite;

        /// <summary>
        /// Seconds before removal, summed from ElapsedGameTime in Update.
        /// </summary>
        public double LIFETIME = 2;
        private double m_TimeBeenAlive;

        private string m_Texture = "";
        private string m_SpriteSheet = "";
        /// <summary>
        /// 0 is top-left, 1 top-right, 2 bottom-left and 3 bottom-right. Any other value gets no
        /// offset, so it acts as 0.
        /// </summary>
        private int m_Quadrant = 0;

        public CProjectileFragment(String spritesheet, String texture, Vector2 position, int quadrant, Vector2 velocity, float rotation)
        {
            m_Type = EntityTypes.PROJECTILE_FRAGMENT;
            m_Texture = texture;
            m_SpriteSheet = spritesheet;
            m_Quadrant = quadrant;
                     
            // With no loaded sheet, m_Sprite stays null. Update, Draw and ChangeWorldType all
            // check for this, and the fragment still expires.
            if (Game1.HasSpriteSheetBeenLoaded(spritesheet))
            {
                SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(spritesheet);                
                string texture_name = m_Texture;

                // If the world is dead grab the dead world version instead, dead world version can either be the same version
                // of a shared texture, or a version exclusive to that object
                if (Game1.Instance.IsWorldDead)
                {
                    texture_name = texture_name + DEAD_WORLD_TEXTURE_PATH_ADDITION;
                }

                Rectangle quad = GetQuadrantFrame(texture_name);
                Vector2 adjusted_position = AdjustPositionForQuadrantAndRotation(quad, position, rotation);

                // The velocity is scaled by ten before it goes to the sprite.
                m_Sprite = new CSprite(adjusted_position, sprite_sheet.Texture, GetQuadrantFrame(texture_name), velocity * 10.0f, 0);
                m_Sprite.Rotation = rotation;
            }
        }

        private Vector2 AdjustPositionForQuadrantAndRotation(Rectangle frame, Vector2 position, float rotation)
        {

            Vector2 fragment_position = position;    
            int x_offset = 0;
            int y_offset = 0;

            // Shifts by one quarter's size. A 15 by 10 quarter in quadrant 3 starts 15 right of
            // position and 10 below it.
            if (m_Quadrant == 1 || m_Quadrant == 3)
            {
                x_offset = frame.Width;
            }

            if (m_Quadrant == 2 || m_Quadrant == 3)
            {
                y_offset = frame.Height;
            }

            fragment_position.X += x_offset;
            fragment_position.Y += y_offset;

            return fragment_position;
        }

        private Rectangle GetQuadrantFrame(string texture_name)
        {
            Rectangle quadrant_frame = new Rectangle();

            if (Game1.HasSpriteSheetBeenLoaded(m_SpriteSheet))
            {
                SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(m_SpriteSheet);
                quadrant_frame = sprite_sheet.SourceRectangle(texture_name);
                // Integer halving: a 31 by 21 frame gives a 15 by 10 quarter, so the odd column
                // and row are dropped.
                quadrant_frame.Width = quadrant_frame.Width / 2;
                quadrant_frame.Height = quadrant_frame.Height / 2;

                int x_offset = 0;
                int y_offset = 0;

                if (m_Quadrant == 1 || m_Quadrant == 3)
                {
                    x_offset = quadrant_frame.Width;
                }

                if (m_Quadrant == 2 || m_Quadrant == 3)
                {
                    y_offset = quadrant_frame.Height;
                }

                // A frame at (64, 32), 30 by 20, in quadrant 3 becomes (79, 42), 15 by 10. An
                // unloaded sheet gives an empty rectangle.
                quadrant_frame.Offset(x_offset, y_offset);
            }

            return quadrant_frame;
        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            if (m_Sprite != null)
            {
                m_Sprite.Update(game_time);
                // Spin is added per Update call, not per second, so its speed follows the update
                // rate.
                m_Sprite.Rotation += 0.075f;
            }

            m_TimeBeenAlive += game_time.ElapsedGameTime.TotalSeconds;

            // The check is strictly greater, so removal comes on the first update past the
            // lifetime.
            if (m_TimeBeenAlive > LIFETIME)
            {
                RemoveSelf();
            }
        }
        
        public override void ChangeWorldType(bool world_dead)
        {
            if (m_Sprite == null)
            {
                return;
            }

            if(world_dead)
            {
                // The same quarter as before, taken from the dead-world version of the texture.
                m_Sprite.Source = GetQuadrantFrame(m_Texture + DEAD_WORLD_TEXTURE_PATH_ADDITION);
            }
            else
            {
                m_Sprite.Source = GetQuadrantFrame(m_Texture);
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

    }
}
