/*
 * Displays the best previous score for a level as three left-aligned lines (a title, the score and
 * the age text) for five seconds, then clears them. Show builds the lines, Update counts down the
 * time and advances their fades, and Draw renders whatever lines are held. Reset empties the list
 * and zeroes the timer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.SaveLoad;
using SOLVEBEX.ComponentClasses;

namespace SOLVEBEX.GUI
{
    public class CBestPreviousScore
    {
        private double m_TimeLeftToDisplay = 0.0;
        /// <summary>
        /// Visibility depends only on the remaining time. Text can still be held, and drawn, until
        /// the next Update clears it.
        /// </summary>
        public bool IsVisible { get { return (m_TimeLeftToDisplay > 0.0); } }
        private List<CSpriteText> m_Text = new List<CSpriteText>();

        public CBestPreviousScore() { }

        public void Reset()
        {
            m_Text.Clear();
            m_TimeLeftToDisplay = 0.0;
        }

        public void Update(GameTime game_time)
        {
            if (IsVisible)
            {
                m_TimeLeftToDisplay -= game_time.ElapsedGameTime.TotalSeconds;
                foreach (CSpriteText text in m_Text)
                {
                    text.Update(game_time);
                }
            }
            else if (m_Text.Count > 0)
            {
                // Clears the lines on the first update after the time runs out.
                Reset();
            }
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            // Draw opens and closes its own batch, so it must be called outside any other
            // Begin/End pair on the same SpriteBatch.
            sprite_batch.Begin();
            foreach (CSpriteText text in m_Text)
            {
                text.Draw(sprite_batch);
            }
            sprite_batch.End();
        }

        public void Show(CScoreData data)
        {
            // Score data with an empty level path shows nothing and leaves the timer unchanged.
            if (data.m_LevelPath != "")
            {
                m_TimeLeftToDisplay = 5.0;
                Vector2 window_dims = Game1.GetWindowDimensions();
                // The first line sits 64 pixels above the window's vertical middle, e.g. y = 296
                // for a 720-pixel-tall window. Each following line moves down by the previous
                // line's string height plus 2.
                float y = window_dims.Y / 2.0f - 64.0f;
                float fScaling = 0.7f;
                float lines_spacing = 2;

                CSpriteText text = new CSpriteText(Game1.Instance.TitleFont, GUIConstants.BEST_SCORE_TITLE, new Vector2(32.0f, y));
                text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.LEFT_ALIGN;
                text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                text.Scale = fScaling;
                text.Color = Color.Black;
                text.StartFading(255, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.2f);

                m_Text.Add(text);
                y += text.StringDimensions.Y + lines_spacing;

                text = new CSpriteText(Game1.Instance.TitleFont, GUIConstants.BEST_SCORE_SCORE_SUBTITLE + data.m_Score.ToString(), new Vector2(32.0f, y));
                text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.LEFT_ALIGN;
                text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                text.Scale = fScaling;
                text.Color = Color.Black;
                text.StartFading(255, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.2f);

                m_Text.Add(text);
                y += text.StringDimensions.Y + lines_spacing;

                // The third line is the age text looked up for the age saved with the score.
                text = new CSpriteText(Game1.Instance.TitleFont, Game1.Instance.PlayerAge.GetTextForAge(data.m_Age), new Vector2(32.0f, y));
                text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.LEFT_ALIGN;
                text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                text.Scale = fScaling;
                text.Color = Color.Black;
                text.StartFading(255, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.2f);

                m_Text.Add(text);
            }
        }
    }
}
