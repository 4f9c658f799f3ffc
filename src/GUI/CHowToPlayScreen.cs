/*
 * A full-screen help page built from five centred text blocks stacked down the screen: title,
 * introduction, controls title, controls and a return hint. Setting Visible rebuilds the list
 * every time. It always clears the list, then refills it only when visible, so each showing
 * creates fresh text that fades in, and hiding drops all of it. Layout uses a running height that
 * advances by a fixed gap plus each block's measured height. Update and Draw simply forward to
 * every block, and Draw opens no batch of its own, so the caller must have one open.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SOLVEBEX.ComponentClasses;

namespace SOLVEBEX.GUI
{
    class CHowToPlayScreen
    {
        private List<CSpriteText> m_Text = new List<CSpriteText>();

        private bool m_Visible = false;
        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                m_Visible = value;
                UpdateForVisibility();
            }
        }

        /// <summary>
        /// Read only while the text is being rebuilt, so a change takes effect the next time
        /// Visible is set.
        /// </summary>
        private bool m_UseBlackText = true;
        public bool UseBlackText
        {
            get { return m_UseBlackText; }
            set { m_UseBlackText = value; }
        }

        public CHowToPlayScreen(bool use_black_text)
        {
            m_UseBlackText = use_black_text;
        }

        public void Update(GameTime game_time)
        {
            foreach (CSpriteText text in m_Text)
            {
                text.Update(game_time);
            }
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            foreach (CSpriteText text in m_Text)
            {
                text.Draw(sprite_batch);
            }
        }

        /// <summary>
        /// Calling this again while visible rebuilds every block at the current window size and
        /// restarts the fades.
        /// </summary>
        public void UpdateForVisibility()
        {
            m_Text.Clear();

            if (Visible)
            {
                Vector2 window_dimensions = Game1.GetWindowDimensions();
                SpriteFont title_font = Game1.Instance.TitleFont;
                Color text_color = (m_UseBlackText) ? Color.Black : Color.White;

                // Running top edge for the next block. For example, a title 40 pixels tall puts
                // the introduction at 16 + 32 + 40 = 88.
                float starting_height = 16.0f;
                CSpriteText title_text = new CSpriteText(
                    title_font,
                    GUIConstants.HOW_TO_PLAY_TITLE,
                    new Vector2(window_dimensions.X / 2.0f, starting_height));

                title_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                title_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                title_text.Scale = 1.0f;
                // Wraps each block to 95% of the window width, so long text grows downward, and
                // the running height accounts for this through the measured height.
                title_text.MaxWidth = window_dimensions.X * 0.95f;
                title_text.Color = text_color;
                title_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);
                m_Text.Add(title_text);

                starting_height += 32.0f + title_text.StringDimensions.Y;

                CSpriteText intro_text = new CSpriteText(
                    title_font,
                    GUIConstants.HOW_TO_PLAY,
                    new Vector2(window_dimensions.X / 2.0f, starting_height));

                intro_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                intro_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                intro_text.Scale = 0.8f;
                intro_text.MaxWidth = window_dimensions.X * 0.95f;
                intro_text.Color = text_color;
                intro_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);
                m_Text.Add(intro_text);

                // A larger 64-pixel gap separates the introduction from the controls section.
                starting_height += 64.0f + intro_text.StringDimensions.Y;

                CSpriteText control_title_text = new CSpriteText(
                    title_font,
                    GUIConstants.CONTROLS_TITLE,
                    new Vector2(window_dimensions.X / 2.0f, starting_height));

                control_title_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                control_title_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                control_title_text.Scale = 1.0f;
                control_title_text.MaxWidth = window_dimensions.X * 0.95f;
                control_title_text.Color = text_color;
                control_title_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);


                // The block's position is fixed at construction, so advancing the height before
                // adding it to the list does not affect its placement.
                starting_height += 32.0f + control_title_text.StringDimensions.Y;
                m_Text.Add(control_title_text);

                CSpriteText control_text = new CSpriteText(
                    title_font,
                    GUIConstants.CONTROLS_TEXT,
                    new Vector2(window_dimensions.X / 2.0f, starting_height));

                control_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                control_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                control_text.Scale = 0.8f;
                control_text.MaxWidth = window_dimensions.X*0.95f;
                control_text.Color = text_color;
                control_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);

                starting_height += 32.0f + control_text.StringDimensions.Y;
                m_Text.Add(control_text);

                CSpriteText go_back_text = new CSpriteText(
                    title_font,
                    GUIConstants.ESCAPE_INSTRUCTION,
                    new Vector2(window_dimensions.X / 2.0f, starting_height));

                go_back_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                go_back_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                go_back_text.Scale = 0.8f;
                go_back_text.MaxWidth = window_dimensions.X * 0.95f;
                go_back_text.Color = text_color;
                // The return hint uses a bouncing fade with a different first argument from the
                // other blocks, while the other four fade once and stop.
                go_back_text.StartFading(20, 255, CFadeAnimController.FadeType.BOUNCE, 0.5f);
                m_Text.Add(go_back_text);
            }
        }
    }
}
