/*
 * Draws a jagged line between Position and TargetPosition that damages the player who touches it,
 * and switches it on and off by a repeating timetable. m_DisplayTiming holds visible or hidden
 * periods in seconds, which UpdateDisplayTiming cycles through in order. IsVisible reads the
 * current period, and that result gates drawing, damage and a looping hum placed at the line's
 * midpoint. Update advances the timetable, then the sound, then the hit test, so all three see the
 * same period. A hit costs DamagePerHit health, plays a zap and blocks further hits for 0.2 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.EntityTypes;

namespace SOLVEBEX.EntityTypes
{
    public class CLightningTrapEntity : CBaseEntity
    {
        public Vector2 m_TargetPosition = new Vector2();
        /// <summary>
        /// Periods run in list order and wrap around; an empty list makes the trap always visible.
        /// </summary>
        public List<CLightningVisibilityTiming> m_DisplayTiming = new List<CLightningVisibilityTiming>();
        private int m_CurrentDisplayPeriod = 0;
        private double m_TimeInCurrentDisplayPeriod = 0;

        /// <summary>
        /// While this is true, Draw skips the green and red endpoint markers.
        /// </summary>
        private static bool HIDE_DEBUG = true;

        public Vector2 TargetPosition
        {
            get { return m_TargetPosition; }
            set { m_TargetPosition = value; }
        }

        private double m_TimeLeftBeforeCanDamagePlayerAgain = 0;
        private float m_DamagePerHit = .1f;
        /// <summary>
        /// Length of each zigzag segment in Draw; the jitter on each axis reaches at most half of
        /// it either way.
        /// </summary>
        private static float PIXELS_PER_LINE = 5f;
        public float DamagePerHit { get { return m_DamagePerHit; } set { m_DamagePerHit = value; } }
        private int m_HummingSoundHandle = Sound.CSoundManager.INVALID_SOUND_HANDLE;

        public CLightningTrapEntity()
        {
            m_Type = EntityTypes.LIGHTNING_TRAP;
            this.Position = Vector2.Zero;
            this.TargetPosition = Vector2.Zero;
            // Update's hit test does not use this rectangle; it checks the endpoints and the
            // segment instead.
            m_BasicCollisionRect = new Rectangle(0, 0, 0, 0);
        }

        public CLightningTrapEntity(Vector2 start_pos, Vector2 end_pos)
            : this()
        {
            Position = start_pos;
            TargetPosition = end_pos;
            PopulateDefaultDisplayPattern();
        }

        public CLightningTrapEntity(Vector2 start_pos, Vector2 end_pos, XMLDataTypes.CEditorLightningTrapDisplayPattern pattern)
            : this(start_pos, end_pos)
        {
            // The default pattern added by the chained constructor is dropped before copying, so
            // an empty pattern leaves the trap always on.
            m_DisplayTiming.Clear();
            foreach (var period in pattern.Pattern)
            {
                m_DisplayTiming.Add(new CLightningVisibilityTiming(period.Visible, period.DisplayPeriodInSeconds));
            }
        }

        private void PopulateDefaultDisplayPattern()
        {
            // Default cycle: visible for 3 s, then hidden for 1 s.
            m_DisplayTiming.Add(new CLightningVisibilityTiming(true, 3));
            m_DisplayTiming.Add(new CLightningVisibilityTiming(false, 1));
        }

        private void UpdateAudioEffect()
        {
            // Outside the PLAYING state nothing changes, so a hum is neither started nor stopped.
            if (Game1.Instance.CurrentGameState == Game1.GameState.PLAYING)
            {
                if (IsVisible())
                {
                    // An invalid handle means no hum is playing, which keeps a second looping cue
                    // from starting each frame.
                    if (m_HummingSoundHandle == Sound.CSoundManager.INVALID_SOUND_HANDLE)
                    {
                        // These two steps give the midpoint: start (0, 0) and target (100, 40)
                        // yield (50, 20).
                        Vector2 hum_position = this.Position - TargetPosition;
                        hum_position = this.Position - 0.5f * hum_position;
                        m_HummingSoundHandle = Sound.CSoundManager.PlayCueStaticAtPosition("ElectricHum", hum_position, true, false);

                    }
                }
                else
                {
                    // The hum stops at once when the trap hides, and the handle is reset so the
                    // next visible period starts a new one.
                    if (m_HummingSoundHandle != Sound.CSoundManager.INVALID_SOUND_HANDLE)
                    {
                        Sound.CSoundManager.RemoveSoundWithHandleStatic(m_HummingSoundHandle, Microsoft.Xna.Framework.Audio.AudioStopOptions.Immediate);
                        m_HummingSoundHandle = Sound.CSoundManager.INVALID_SOUND_HANDLE;
                    }
                }
            }
        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);
            // Timing advances before the sound and the hit test, so both use this frame's period.
            UpdateDisplayTiming(game_time);
            UpdateAudioEffect();
            if (m_TimeLeftBeforeCanDamagePlayerAgain > 0)
            {
                m_TimeLeftBeforeCanDamagePlayerAgain -= game_time.ElapsedGameTime.TotalSeconds;
                return;
            }
            Rectangle player_rect;
            if (IsVisible() && Game1.GetPlayerCollisionRectangleSmall(out player_rect))
            {
                // A hit is the player's rectangle holding either endpoint or crossing the segment
                // between them; the endpoint checks truncate to whole pixels.
                if (player_rect.Contains((int)Position.X, (int)Position.Y) ||
                    player_rect.Contains((int)TargetPosition.X, (int)TargetPosition.Y) ||

                    Utils.DoesLineBetweenPointsIntersectWithRectangle(ref m_Position, ref m_TargetPosition, ref player_rect))
                {
                    DamageAndImplementTimer();
                }
            }
        }
        private void DamageAndImplementTimer()
        {
            Game1.ModifyPlayerHealth(-DamagePerHit);
            Sound.CSoundManager.PlayCueStatic("Zap", false);
            // With 0.2 s between hits, steady contact deals DamagePerHit about five times a
            // second.
            m_TimeLeftBeforeCanDamagePlayerAgain = 0.2;
        }

        private void UpdateDisplayTiming(GameTime game_time)
        {
            int num_timings = m_DisplayTiming.Count;
            if (num_timings > 0)
            {
                m_TimeInCurrentDisplayPeriod += game_time.ElapsedGameTime.TotalSeconds;
                // Time past the end of a period is discarded, and at most one period advances per
                // frame. With the default pattern the trap hides at 3 s and shows again at 4 s.
                if (m_TimeInCurrentDisplayPeriod >= m_DisplayTiming[m_CurrentDisplayPeriod].m_DisplayPeriodInSeconds)
                {
                    m_TimeInCurrentDisplayPeriod = 0;
                    m_CurrentDisplayPeriod++;
                    if (m_CurrentDisplayPeriod >= num_timings)
                    {
                        m_CurrentDisplayPeriod = 0;
                    }
                }
            }
        }
        private bool IsVisible()
        {
            // An empty timetable counts as visible.
            return (m_DisplayTiming.Count == 0 || m_DisplayTiming[m_CurrentDisplayPeriod].m_Visible);
        }

        public override void Draw(SpriteBatch sprite_batch)
        {
            base.Draw(sprite_batch);

            bool showEvenIfDead = false;

            if (IsVisible() || showEvenIfDead)
            {
                List<Vector2> lines = new List<Vector2>();
                Vector2 diff = Position - TargetPosition;
                // A 102 px line gives 20 steps; lines shorter than 15 px give at most 2 and are
                // drawn as one straight segment.
                int num_of_intersections = (int)(diff.Length() / PIXELS_PER_LINE);
                lines.Add(Position);

                if (num_of_intersections > 2)
                {
                    float ratio = PIXELS_PER_LINE / diff.Length();
                    for (int i = 0; i < num_of_intersections; i++)
                    {
                        // Each point moves 5 px from the previous jittered point toward the
                        // target, then up to 2.5 px on each axis. Fresh random points each frame
                        // make the line flicker, and the last segment joins TargetPosition
                        // exactly.
                        Vector2 next_pos = lines[lines.Count - 1] - diff * ratio;
                        next_pos.X += Rand.GetRandomFloat(-PIXELS_PER_LINE / 2, PIXELS_PER_LINE / 2);
                        next_pos.Y += Rand.GetRandomFloat(-PIXELS_PER_LINE / 2, PIXELS_PER_LINE / 2);
                        lines.Add(next_pos);
                    }
                }

                lines.Add(TargetPosition);

                // A dead world gives white over a black underlay, otherwise black over white; the
                // 6 px underlay, scaled to 30%, is drawn before the 4 px main line.
                Color main_color = Game1.Instance.IsWorldDead || showEvenIfDead ? Color.White : Color.Black;
                Color underline_color = Game1.Instance.IsWorldDead || showEvenIfDead ? Color.Black : Color.White;
                underline_color *= 0.3f;

                for (int i = 0; i < lines.Count - 1; i++)
                {
                    Utils.DrawLine(sprite_batch, lines[i], lines[i + 1], underline_color, 6, 0);
                    Utils.DrawLine(sprite_batch, lines[i], lines[i + 1], main_color, 4, 0);
                }
            }

            if (!HIDE_DEBUG)
            {
                Rectangle r = new Rectangle((int)Position.X - 5, (int)Position.Y - 5, 10, 10);
                Rectangle r2 = new Rectangle((int)TargetPosition.X - 5, (int)TargetPosition.Y - 5, 10, 10);

                Utils.DrawBoxFilled(sprite_batch, r, Color.Green);
                Utils.DrawBoxFilled(sprite_batch, r2, Color.Red);
            }
        }
    }
}
