/*
 * Draws a colour over the whole viewport and moves its alpha from a start value toward a target
 * over time. Each Update measures the time since the last alpha step, turns it into whole alpha
 * levels, and clamps the result so it stops on the target. FinishedFading reports when that target
 * has been reached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.ComponentClasses;

namespace SOLVEBEX
{
    public class CSpriteFadeOut : CSprite
    {
        protected byte m_FromAlpha = 255;
        public byte FromAlpha
        {
            get { return m_FromAlpha; }
            set
            {
                if (value >= 0 && value <= 255)
                {
                    m_FromAlpha = value;
                }
            }
        }

        protected byte m_ToAlpha = 255;
        public byte ToAlpha
        {
            get { return m_ToAlpha; }
            set
            {
                if (value >= 0 && value <= 255)
                {
                    m_ToAlpha = value;
                }
            }
        }

        protected byte m_CurAlpha = 255;
        public byte CurAlpha
        {
            get { return m_CurAlpha; }
            set
            {
                if (value >= 0 && value <= 255)
                {
                    m_CurAlpha = value;
                }
                else if (value > 255)
                {
                    m_CurAlpha = 255;
                }
                else if (value < 0)
                {
                    value = 0;
                }
            }
        }

        Color m_Color;

        // how long it takes to change one alpha level (in seconds)
        protected float m_AlphaChangeTime = 0.1f;
        
        // functions
        public CSpriteFadeOut(Vector2 location, Texture2D texture, Rectangle initial_frame, byte initial_alpha, byte target_alpha, float ratio_change_per_second, Color color)
        : base(location, texture, initial_frame, Vector2.Zero, 0)
        {
            m_Color = color;
            FromAlpha = initial_alpha;
            CurAlpha = initial_alpha;
            ToAlpha = target_alpha;
            // This value is used as the fraction of the full 0 to 255 range covered per second. At
            // 0.5, one second of fading changes alpha by 127.
            m_AlphaChangeTime = ratio_change_per_second;
        }

        /// <summary>
        /// This stays negative until the first Update records the current game time as the start,
        /// so that first call changes nothing.
        /// </summary>
        double m_TimeStartedFading = -1;
        public override void Update(GameTime game_time)
        {
            base.Update(game_time);
            HandleFading(game_time);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // fill in the screen
            Viewport viewport = Game1.Instance.GraphicsDevice.Viewport;
            Color temp = m_Color * (CurAlpha / 255f);
            // The texture's frame is stretched over the full viewport. The colour is scaled by
            // CurAlpha/255, so at 0 it becomes fully transparent black.
            spriteBatch.Draw(Texture, new Rectangle(0, 0, viewport.Width, viewport.Height), m_Frame, temp);
        }

        /// <summary>
        /// Adds change to in_alpha in int arithmetic and clamps the sum to 0 to 255 before
        /// narrowing to a byte, so 250 plus 12 gives 255 rather than wrapping. The out parameter
        /// lets the caller write m_CurAlpha directly, bypassing the CurAlpha setter.
        /// </summary>
        private void UpdateAlpha(byte in_alpha, out byte alpha_to_update, int change)
        {
            alpha_to_update = in_alpha;

            int new_alpha = alpha_to_update;
            new_alpha += change;
            if (new_alpha > 255)
            {
                alpha_to_update = 255;
            }
            else if (new_alpha < 0)
            {
                alpha_to_update = 0;
            }
            else
            {
                alpha_to_update = (byte)new_alpha;
            }
        }

        public bool FinishedFading()
        {
            return CurAlpha == ToAlpha;
        }

        private void HandleFading(GameTime game_time)
        {
            if (m_TimeStartedFading < 0)
            {                
                m_TimeStartedFading = game_time.TotalGameTime.TotalSeconds;
            }

            // Nothing happens when start and target are equal or the target has already been
            // reached.
            if (FromAlpha != ToAlpha && CurAlpha != ToAlpha)
            {
                double time_diff = game_time.TotalGameTime.TotalSeconds - m_TimeStartedFading;
                // Elapsed time is converted to whole levels and truncated. At a rate of 0.5, 0.1
                // seconds gives 12.75, so 12.
                int alpha_change = (int)((m_AlphaChangeTime * time_diff) * 255.0);

                if (ToAlpha < FromAlpha)
                {
                    alpha_change = alpha_change * -1;
                }

                UpdateAlpha(CurAlpha, out m_CurAlpha, alpha_change);
                // A step that passes the target stops on it.
                if ((ToAlpha < FromAlpha && CurAlpha < ToAlpha) || (ToAlpha > FromAlpha && CurAlpha > ToAlpha))
                {
                    CurAlpha = ToAlpha;
                }

                // When too little time has passed for one whole level, the start time is kept, so
                // time accumulates until a step is taken. Once a step is taken, any fraction of a
                // level left over is dropped when the start time resets. Each step also scales
                // TintColor by the new alpha fraction, on top of earlier scaling, though Draw does
                // not read TintColor.
                if (alpha_change != 0)
                {
                    float value = (CurAlpha / 255f);
                    Color updated = TintColor * value;
                    TintColor = updated;
                    m_TimeStartedFading = game_time.TotalGameTime.TotalSeconds;
                }
            }
        }

    } // end of CSpriteFadeOut
}
