/*
 * Hurts the player on contact by testing a padded copy of its sprite's bounds against the player's
 * small collision rectangle on each update. A hit subtracts Damage from player health and starts a
 * two-second cooldown during which no test runs. The sprite is cut from a sprite sheet by texture
 * name, and a dead world adds a suffix to that name. ChangeWorldType swaps the sprite's source
 * region when the world changes, and PostLoad rebuilds the sprite from the sheet.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX.EntityTypes
{
    public class CDeathBlock : CBaseEntity
    {
        string m_TextureName = "";
        string m_SpriteSheetName = "";
        float m_Damage;
        CSprite m_Sprite;
        /// <summary>
        /// Seconds left in the cooldown after a hit; while above zero, Update counts it down and
        /// skips the hit test.
        /// </summary>
        double m_TimeLeftBeforeCanDamagePlayerAgain = 0;

        public string TextureName
        {
            get
            {
                return m_TextureName;
            }
            set
            {
                m_TextureName = value;
            }
        }
        public string SpriteSheetPath
        {
            get
            {
                return m_SpriteSheetName;
            }
            set
            {
                m_SpriteSheetName = value;
            }
        }
        public float Damage
        {
            get
            {
                return m_Damage;
            }
            set
            {
                m_Damage = value;
            }
        }

        public CDeathBlock() : base()
        {
            m_Type = EntityTypes.DEATH_BLOCK;
        }

        public CDeathBlock(ref Vector2 mouse_pos, ref XMLDataTypes.CEditorDeathBlockType data) : this()
        {
            SpriteSheetPath = data.SpriteSheetPath;
            TextureName = data.TextureName;
            Damage = data.RatioDamage;

            // The sprite is built before positioning because the centring offsets need its
            // bounding box size.
            SetupTexturesFromSpritesheetData();

            //Align it to centre of mouse_pos.
            Vector2 tmp_pos = mouse_pos;
            // Example: a 64 by 32 box placed at mouse (100, 100) ends at position (68, 84).
            int vertical_offset = m_Sprite.BoundingBoxRect.Height / 2;
            int horz_offset = m_Sprite.BoundingBoxRect.Width / 2;
            tmp_pos.Y -= vertical_offset;
            tmp_pos.X -= horz_offset;
            Position = tmp_pos;
            m_Sprite.Position = Position;
            // The rectangle taken in SetupTexturesFromSpritesheetData used the old position, so it
            // is read again after the move.
            m_BasicCollisionRect = m_Sprite.BoundingBoxRect;
        }

        private string GetCurrentTextureName()
        {
            if (Game1.Instance.IsWorldDead)
            {
                return m_TextureName + DEAD_WORLD_TEXTURE_PATH_ADDITION;
            }
            else
            {
                return m_TextureName;
            }
        }

        private void SetupTexturesFromSpritesheetData()
        {
            // Loads the sheet only if it is not already loaded; when no sheet reference comes
            // back, m_Sprite and the collision rectangle keep their previous values.
            if (Game1.HasSpriteSheetBeenLoaded(SpriteSheetPath) || Game1.LoadSpriteSheet(SpriteSheetPath))
            {
                SpriteSheetRuntime.SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (sprite_sheet != null)
                {
                    Rectangle source = sprite_sheet.SourceRectangle(GetCurrentTextureName());
                    m_Sprite = new CSprite(Position, sprite_sheet.Texture, source, Vector2.Zero, 0);
                    m_BasicCollisionRect = m_Sprite.BoundingBoxRect;
                }
            }
        }
        
        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            if (m_TimeLeftBeforeCanDamagePlayerAgain > 0)
            {
                m_TimeLeftBeforeCanDamagePlayerAgain -= game_time.ElapsedGameTime.TotalSeconds;
                return;
            }

            Rectangle player_rect;
            if (Game1.GetPlayerCollisionRectangleSmall(out player_rect))
            {
                // The paddings apply only while hit_box is read and are reset to zero at once, so
                // later reads of the bounding box see it unpadded.
                m_Sprite.BoundingXPadding = -11;
                m_Sprite.BoundingYPadding = -5;
                Rectangle hit_box = m_Sprite.BoundingBoxRect;
                m_Sprite.BoundingXPadding = 0;
                m_Sprite.BoundingYPadding = 0;
                if (player_rect.Intersects(hit_box))
                {
                    // Damage is passed negated, and the two-second cooldown keeps one contact from
                    // hitting on every frame.
                    Game1.ModifyPlayerHealth(-Damage);
                    m_TimeLeftBeforeCanDamagePlayerAgain = 2.0;
                }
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

        public override void PostLoad(CLevel new_level)
        {
            base.PostLoad(new_level);
            SetupTexturesFromSpritesheetData();
        }

        public override void ChangeWorldType(bool world_dead)
        {
            base.ChangeWorldType(world_dead);
            // The region is chosen from Game1.Instance.IsWorldDead, not from the world_dead
            // argument; only Source changes, so position and collision rectangle stay as they are.
            SpriteSheetRuntime.SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
            if (sprite_sheet != null)
            {
                m_Sprite.Source = sprite_sheet.SourceRectangle(GetCurrentTextureName());
            }
        }
    }
}
