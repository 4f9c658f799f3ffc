/*
 * Moves an alpha value between a start and a target over game time, either stopping at the target
 * or bouncing between the two ends. StartFading sets the start, current and target values, the
 * mode and the rate. HandleFading must then be called each frame to advance CurAlpha, which
 * callers read as a byte or as 0 to 1 through CurAlphaAsZeroToOne. The step timing lives in
 * m_TimeStartedFading, which is restamped only when a step moves the alpha by at least one unit,
 * so slow rates build up time across frames.
 */
using Microsoft.Xna.Framework;

namespace SOLVEBEX.ComponentClasses
{
    public class CFadeAnimController
    {
        /// <summary>
        /// FromAlpha and ToAlpha are the two ends of the fade, and CurAlpha is the value
        /// HandleFading moves between them.
        /// </summary>
        protected byte m_FromAlpha = 255;
        protected byte m_ToAlpha = 255;
        protected byte m_CurAlpha = 255;
        /// <summary>
        /// Fraction of the full 0 to 255 range covered per second: 0.1 moves 25.5 units a second,
        /// so a full fade from 255 to 0 takes about ten seconds.
        /// </summary>
        protected float m_AlphaChangeTime = 0.1f;
        protected FadeType m_FadeType;

        /// <summary>
        /// Second at which the current step interval began; a negative value makes the next
        /// HandleFading call stamp the current time first.
        /// </summary>
        double m_TimeStartedFading = -1;

        public enum FadeType
        {
            FADE_TO_AND_STOP, 
            BOUNCE
        }
        public byte FromAlpha
        {
            get
            {
                return m_FromAlpha;
            }
            set
            {
                if (value >= 0 && value <= 255)
                    m_FromAlpha = value;
            }
        }
        public byte ToAlpha
        {
            get
            {
                return m_ToAlpha;
            }
            set
            {
                if (value >= 0 && value <= 255)
                    m_ToAlpha = value;
                // A new target times its fade from the next HandleFading call.
                m_TimeStartedFading = -1;
            }
        }
        public byte CurAlpha
        {
            get
            {
                return m_CurAlpha;
            }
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
        public float CurAlphaAsZeroToOne
        {
            get
            {
                // Divides by 255 in float, so 128 gives about 0.502 and 255 gives 1.
                return (float)CurAlpha / 255;
            }
        }
        public float AlphaChangeTime
        {
            get
            {
                return m_AlphaChangeTime;
            }
            set
            {
                m_AlphaChangeTime = value;
            }
        }

        /// <summary>
        /// Adds change in an int and clamps to 0 to 255 so the byte never wraps: 250 plus 10 gives
        /// 255, and 3 minus 10 gives 0.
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

        /// <summary>
        /// In BOUNCE mode this is true while moving up toward ToAlpha and false while moving down
        /// toward FromAlpha; StartFading leaves it as it was.
        /// </summary>
        bool m_FadingTo = true;

        public void HandleFading(GameTime game_time)
        {
            if (m_TimeStartedFading < 0)
            {
                m_TimeStartedFading = game_time.TotalGameTime.TotalSeconds;
            }

            // Equal ends mean there is nothing to fade, and CurAlpha keeps its value.
            if (FromAlpha != ToAlpha)
            {
                switch (m_FadeType)
                {
                    case FadeType.FADE_TO_AND_STOP:
                        if (CurAlpha != ToAlpha)
                        {
                            double elapsed = (game_time.TotalGameTime.TotalSeconds - m_TimeStartedFading);
                            // Truncation turns small frame times into no change: at 0.1 per second
                            // with 1/60 s frames, one frame gives 0.425, so 0, and the timestamp
                            // is kept; by the third frame 0.05 s gives 1.275, a step of 1.
                            int alpha_change = (int)(m_AlphaChangeTime * elapsed * 255);
                            if (ToAlpha < FromAlpha)
                            {
                                alpha_change *= -1;
                            }
                            this.UpdateAlpha(CurAlpha, out m_CurAlpha, alpha_change);
                            // A step that passes the target stops on it.
                            if ((ToAlpha < FromAlpha && CurAlpha < ToAlpha) || (ToAlpha > FromAlpha && CurAlpha > ToAlpha))
                            {
                                CurAlpha = ToAlpha;
                            }
                            if (alpha_change != 0)
                            {
                                // Restamping only after a real step lets time pile up across
                                // frames; the fraction lost to truncation is dropped.
                                m_TimeStartedFading = game_time.TotalGameTime.TotalSeconds;
                            }
                        }
                        break;
                    case FadeType.BOUNCE:

                        // target is the end the bounce is heading for, chosen by m_FadingTo.
                        byte target = m_FadingTo ? ToAlpha : FromAlpha;
                        {
                            double elapsed = (game_time.TotalGameTime.TotalSeconds - m_TimeStartedFading);
                            int alpha_change = (int)((m_FadingTo ? m_AlphaChangeTime : -m_AlphaChangeTime) * elapsed * 255);
                            UpdateAlpha(CurAlpha, out m_CurAlpha, alpha_change);
                            if (alpha_change != 0)
                            {
                                m_TimeStartedFading = game_time.TotalGameTime.TotalSeconds;
                            }
                            // On reaching or passing the target, the value is pinned to it and the
                            // direction flips, so the next calls head back toward the other end.
                            if ((!m_FadingTo && CurAlpha <= target) || (m_FadingTo && CurAlpha >= target))
                            {
                                CurAlpha = target;
                                m_FadingTo = !m_FadingTo;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets From and Cur to initial_value; setting the target restarts the fade timer.
        /// </summary>
        public void StartFading(byte initial_value, byte target_value, FadeType fade_type, float ratio_change_per_second = .1f)
        {
            this.FromAlpha = initial_value;
            this.CurAlpha = initial_value;
            this.ToAlpha = target_value;
            m_FadeType = fade_type;
            m_AlphaChangeTime = ratio_change_per_second;
        }
    }
}
