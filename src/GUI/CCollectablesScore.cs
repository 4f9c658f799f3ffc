/*
 * Counts collected and dropped items and shows their sum as a corner label on the screen. Reset
 * must run before anything is shown: it zeroes both counts and creates the text object, and until
 * then the setters, Update and Draw all skip the text. Changing either count through its property
 * rewrites the label. UpdateScreenPositioning moves the label between the top-right and top-left
 * corners according to world state. Draw paints a translucent box behind the label with colours
 * inverted in the dead world.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SOLVEBEX.EntityTypes;

namespace SOLVEBEX.GUI
{
    public class CCollectablesScore
    {
        int m_NumDropped = 0;
        public int NumDropped
        {
            get { return m_NumDropped; }
            set 
            { 
                m_NumDropped = value;
                UpdateDisplayedText();
            }
        }
        int m_NumCollected = 0;

        
        public int NumCollected
        {
            get { return m_NumCollected; }
            set 
            { 
                m_NumCollected = value;
                UpdateDisplayedText();
            }
        }

        /// <summary>
        /// Dropped items add to the total rather than subtract; for example, 3 collected and 2
        /// dropped give 5.
        /// </summary>
        public int Score
        {
            get { return m_NumCollected + m_NumDropped; }
        }


        CSpriteText m_DisplayText = null;

        public CCollectablesScore()
        {


        }

        public void Reset()
        {
            // The fields are written directly, so no text refresh happens, and the label shows an
            // empty string until a count property is next set.
            m_NumCollected = 0;
            m_NumDropped = 0;
            Vector2 window_dimensions = Game1.GetWindowDimensions(); 

            // Anchored 32 pixels in from the right edge and 32 down from the top. With right
            // alignment set below, longer text grows leftward from that point.
            m_DisplayText = 
                new CSpriteText(
                    Game1.Instance.TitleFont,
                    "",
                    new Vector2(window_dimensions.X - 32.0f, 32.0f));

            m_DisplayText.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.RIGHT_ALIGN;
            m_DisplayText.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
            m_DisplayText.Scale = 1.0f;
        }

        private void UpdateDisplayedText()
        {
            if (m_DisplayText != null)
            {
                m_DisplayText.Text = GetScoreText();
            }
        }
        
        public String GetScoreText()
        {
            return GUIConstants.SCORE + (m_NumCollected + m_NumDropped).ToString();
        }

        /// <summary>
        /// Requires Reset to have run first, because the text object is used without a null check.
        /// Only X changes here; the vertical position is kept.
        /// </summary>
        public void UpdateScreenPositioning()
        {
            if (Game1.Instance.IsWorldDead)
            {
                m_DisplayText.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.LEFT_ALIGN;
                Vector2 position = m_DisplayText.Position;
                position.X = 32.0f;
                m_DisplayText.Position = position;
                m_DisplayText.TargetPosition = position;
            }
            else
            {
                m_DisplayText.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.RIGHT_ALIGN;
                Vector2 window_dimensions = Game1.GetWindowDimensions();
                Vector2 position = m_DisplayText.Position;
                position.X = window_dimensions.X - 32.0f;
                m_DisplayText.Position = position;
                m_DisplayText.TargetPosition = position;
            }
        }

        public void Update(GameTime game_time)
        {
            // If we've somehow missed our initialization, cross our fingers because it's too late...
            if ((Game1.Instance != null) && (m_DisplayText != null))
            {
                m_DisplayText.Update(game_time);
            }
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            if (m_DisplayText != null)
            {
                // Begins and ends its own batch, so it must be called outside any Begin/End pair
                // the caller has open.
                sprite_batch.Begin();
                Vector2 text_bounds = m_DisplayText.StringDimensions;
                // Subtracting the scaled text origin from the anchor gives the top-left corner of
                // the drawn text, which becomes the corner of the background box.
                Vector2 text_origin = m_DisplayText.Position - (m_DisplayText.Scale * m_DisplayText.TextOrigin);
                Rectangle text_rect = new Rectangle((int) text_origin.X, (int) text_origin.Y, (int) text_bounds.X, (int) text_bounds.Y);
  
                Color filler_color = (Game1.Instance.IsWorldDead) ? Color.Black : Color.White;
                // Multiplying the colour by 0.6 makes the box 60% opaque, so the scene shows
                // faintly behind the label.
                filler_color *= 0.6f;
                Utils.DrawBoxFilled(sprite_batch, text_rect, filler_color);

                m_DisplayText.Color = (Game1.Instance.IsWorldDead) ? Color.White : Color.Black;
                m_DisplayText.Draw(sprite_batch);
                sprite_batch.End();
            }
        }
    }
}
