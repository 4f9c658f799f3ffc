/*
 * Shows one message at a time near the bottom centre of the screen over a translucent backing box,
 * then fades it out and drops it. ShowMessage replaces any current message and restarts its timer.
 * Update counts display time and drives the fade, and Draw does nothing once the text is cleared.
 * Each frame the text and box colours follow the world state and are set opposite to each other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX.GUI
{
    public class CPlayerMessageManager
    {
        string m_Message = "";
        CSpriteText m_MessageText = null;

        double m_DisplayTime;
        double m_TimeBeenDisplaying;
        bool m_Fading;

        public CPlayerMessageManager()
        {
        }

        public void Update(GameTime game_time)
        {
            if (m_MessageText != null)
            {
                //Set the font color
                m_MessageText.Color = Game1.Instance.IsWorldDead ? Color.White : Color.Black;

                m_MessageText.Update(game_time);

                //Check if we should fade it out
                m_TimeBeenDisplaying += game_time.ElapsedGameTime.TotalSeconds;
                // There are two phases once the display time is reached. The first pass starts a
                // fade to alpha 0 with change time 1.0. Later passes wait for CurAlpha to reach 0
                // and then clear the text, so Draw and Update stop.
                if (m_TimeBeenDisplaying >= m_DisplayTime)
                {
                    if (m_Fading)
                    {
                        //Check the spritetext has faded to 0
                        if (m_MessageText.CurAlpha == 0)
                        {
                            m_MessageText = null;
                            m_Fading = false;
                        }
                    }
                    else
                    {
                        m_Fading = true;
                        m_MessageText.ToAlpha = 0;
                        m_MessageText.AlphaChangeTime = 1.0f;
                    }
                }
            }
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            if (m_MessageText != null)
            {
                //Create a slighty transparent backing box
                Vector2 stringSize = m_MessageText.StringDimensions;
                // The origin is multiplied by 0.6, the same value ShowMessage gives the text
                // Scale.
                Vector2 boxTopLeft = m_MessageText.Position - (0.6f * m_MessageText.TextOrigin);

                Rectangle backingBox = new Rectangle((int)boxTopLeft.X, (int)boxTopLeft.Y, (int)stringSize.X, (int)stringSize.Y);
                Color backingColor = Game1.Instance.IsWorldDead ? Color.Black : Color.White;
                // Multiplying a Color scales all four channels, giving a box at 60% opacity under
                // premultiplied-alpha blending.
                backingColor *= .6f;

                Utils.DrawBoxFilled(sprite_batch, backingBox, backingColor);
                m_MessageText.Draw(sprite_batch);
            }
        }

        public void ShowMessage(string message_text, double display_time)
        {
            m_Message = message_text;
            m_DisplayTime = display_time;
            m_TimeBeenDisplaying = 0.0;
            m_Fading = false;

            Vector2 screenDimensions = Game1.GetWindowDimensions();
            // A 1280x720 window, for example, puts the text anchor at (640, 704) with MaxWidth
            // 960; the bottom alignment keeps the text above that line.
            m_MessageText = new CSpriteText(Game1.Instance.TitleFont, m_Message, new Vector2(screenDimensions.X / 2.0f, screenDimensions.Y - 16.0f));

            m_MessageText.VerticalAlignment = CSpriteText.VerticalAlignmentType.BOTTOM;
            m_MessageText.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
            m_MessageText.Color = Game1.Instance.IsWorldDead ? Color.White : Color.Black;
            m_MessageText.Scale = 0.6f;
            m_MessageText.MaxWidth = screenDimensions.X * 0.75f;
        }
    }
}
