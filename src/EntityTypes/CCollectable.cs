using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX.EntityTypes
{
    public class CCollectable : CBaseEntity
    {
        private const string SPRITE_SHEET = @"XMLData\SpriteSheets\EntitySpriteSheet";
        private const string TEXTURE_NAME = "memory";
        private const double TIME_UNTIL_CAN_AFFECT_PLAYER = 2.0;

        /// <summary>
        /// Static, so each message shows once for all collectables for the rest of the run, not
        /// once per level.
        /// </summary>
        private static bool m_CollectedFirstCollectableDead = false;
        private static bool m_CollidedFirstCollectableAlive = false;

        private bool m_FirstDropped = false;

        private Vector2 m_PositionCreated;
        private double m_TimeSinceCreated;

        private CSprite m_Sprite;

        public bool FirstDropped
        {
            get { return m_FirstDropped; }
            set { m_FirstDropped = value; }
        }
        public CCollectable()
        {
            m_Type = EntityTypes.COLLECTABLE;
        }

        public CCollectable(ref Vector2 pos)
            : this()
        {
            Position = pos;
            m_PositionCreated = pos;
            // 30 by 30 box centred on the spawn point; the drift code below moves it with the same
            // 15 unit offset.
            CollisionRectangle = new Rectangle((int)pos.X - 15, (int)pos.Y - 15, 30, 30);
            m_TimeSinceCreated = 0.0;

            //Setup the sprite
            if (Game1.HasSpriteSheetBeenLoaded(SPRITE_SHEET) || Game1.LoadSpriteSheet(SPRITE_SHEET))
            {
                SpriteSheetRuntime.SpriteSheet sheet = Game1.GetSpriteSheetReference(SPRITE_SHEET);
                if (sheet != null)
                {
                    Rectangle src = sheet.SourceRectangle(TEXTURE_NAME);
                    // The sprite is placed by its top-left corner, so half the source size is
                    // subtracted to centre it on pos.
                    m_Sprite = new CSprite(pos - new Vector2(src.Width / 2, src.Height / 2), sheet.Texture, src, Vector2.Zero, 0);
                }
            }
        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            m_TimeSinceCreated += game_time.ElapsedGameTime.TotalSeconds;

            //See if the player's collided with us
            Rectangle player_col_rect;

            //Check player is initialized
            if (Game1.GetPlayerCollisionRectangleSmall(out player_col_rect))
            {
                if (CollisionRectangle.Intersects(player_col_rect))
                {
                    // Before the world dies, a collectable only responds once it is over 2 seconds
                    // old; once the world is dead, it responds at once.
                    if (Game1.Instance.IsWorldDead || m_TimeSinceCreated > TIME_UNTIL_CAN_AFFECT_PLAYER)
                    {
                        //We collided collect then delete ourself
                        Game1.CollideWithCollectable();

                        //We're only a collectable if the world is dead
                        if (Game1.Instance.IsWorldDead)
                        {
                            //Delete ourself
                            Game1.Instance.CurrentLevel.EntityManager.ScheduleEntityDeletion(this);

                            //See if this is the first collectable
                            if (!m_CollectedFirstCollectableDead)
                            {
                                Game1.Instance.MessageManager.ShowMessage(GUIConstants.MEMORY_LIFE_TEXT, GUIConstants.DEFAULT_MESSAGE_TIME);
                                m_CollectedFirstCollectableDead = true;
                            }

                            //Up the number collected
                            Game1.Instance.CollectablesCounter.NumCollected++;

                            //If the level said this collectable was the first one dropped then
                            //show a message
                            if (FirstDropped)
                            {
                                Game1.Instance.EndScreen.ShowEndingMessage(true);
                            }
                        }
                        else
                        {
                            //Must be the first one
                            if (!m_CollidedFirstCollectableAlive)
                            {
                                m_CollidedFirstCollectableAlive = true;
                                Game1.Instance.MessageManager.ShowMessage(GUIConstants.MEMORY_DAMAGE_TEXT, GUIConstants.DEFAULT_MESSAGE_TIME);
                            }
                        }
                    }
                }
            }
            
            //If the world's dead then drift away from the player when they get close
            if(Game1.Instance.IsWorldDead)
            {
                Vector2 playerPos = Game1.GetPlayerPosition();
                Vector2 vecToPlayer = (Position - playerPos);

                //If the player is within 300 units drift away from them
                if (vecToPlayer.Length() < 300.0f)
                {
                    // The distance is under 300 here but may be zero, and normalising a zero
                    // vector is not guarded.
                    vecToPlayer.Normalize();
                    // Moves away at 0.5 units per update whatever the frame time, so drift speed
                    // follows frame rate.
                    vecToPlayer *= 0.5f;

                    Position += vecToPlayer;
                    // The sprite has its own position, so it must get the same step to stay
                    // aligned with the entity.
                    m_Sprite.Position += vecToPlayer;
                }
                else
                {
                    //Else float back to the place we got created if we are not there
                    if (Position != m_PositionCreated)
                    {
                        vecToPlayer = (Position - m_PositionCreated);
                        float distance = vecToPlayer.Length();
                        vecToPlayer.Normalize();
                        // Returns at 0.7 units per step, the last step shortened to land on the
                        // spawn point.
                        vecToPlayer *= System.Math.Min(0.7f, distance);

                        Position -= vecToPlayer;
                        m_Sprite.Position -= vecToPlayer;
                    }
                }

                m_BasicCollisionRect.X = (int)Position.X - 15;
                m_BasicCollisionRect.Y = (int)Position.Y - 15;
            }
        }

        public override void Draw(SpriteBatch sprite_batch)
        {
            //Draw self
            base.Draw(sprite_batch);

            m_Sprite.Draw(sprite_batch);
        }

        public override bool CollidesWithProjectiles()
        {
            return false;
        }
    }
}
