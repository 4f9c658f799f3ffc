/*
 * The pause overlay shows a title and instructions and plays menu music. While it is open the
 * player can toggle the how-to-play page, quit with Q, or resume with the pause input. The Visible
 * setter does the main work, and only on an actual change: it pauses or resumes active sounds,
 * builds or clears the text, and starts or fades the menu cue. Update runs each paused frame. It
 * records when the menu was first updated, counts down a delay on the how-to toggle, then checks
 * that toggle before the resume input, so one frame never does both. Time stamps from opening and
 * closing keep a single press from both opening and closing the menu.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SOLVEBEX.Input;
using SOLVEBEX.Sound;

namespace SOLVEBEX.GUI
{
    class CPauseMenu
    {
        /// <summary>
        /// Seconds after opening the menu or toggling the how-to page before that page can be
        /// toggled again.
        /// </summary>
        private const double TIME_TIL_CAN_TOGGLE_HOW_TO_PLAY = 0.5;


        private List<CSpriteText> m_Text = new List<CSpriteText>();

        private bool m_Visible = false;
        public bool Visible
        {
            get {return m_Visible;}
            set 
            {
                // Setting the same value again does nothing, so sounds are not paused twice and
                // text is not built twice.
                if (m_Visible != value)
                {
                    m_Visible = value;
                    CSoundManager.Instance.TogglePauseOnActiveSounds(value);
                    if (m_Visible)
                    {
                        Show();
                        // An invalid handle means no menu cue is playing; this keeps repeated opens
                        // from stacking cues.
                        if (m_MusicHandle == CSoundManager.INVALID_SOUND_HANDLE)
                        {
                            m_MusicHandle = CSoundManager.PlayCueStatic("Menu", false);
                            CSoundManager.FadeInMusic(0.5f);
                        }
                        // Every opening restarts the delay before the how-to page can be toggled.
                        m_TimeTilCanToggleHowToPlayScreen = TIME_TIL_CAN_TOGGLE_HOW_TO_PLAY;
                    }
                    else
                    {
                        // Hiding the page also clears its text, so reopening rebuilds it with the
                        // current colours.
                        if (m_HowToPlayScreen.Visible)
                        {
                            m_HowToPlayScreen.Visible = false;
                        }
                        Hide();
                        CSoundManager.FadeOutMusic("Menu", 3.0f);
                        // The handle is cleared at once even while the cue is still fading, so the
                        // next opening starts a new cue.
                        m_MusicHandle = CSoundManager.INVALID_SOUND_HANDLE;
                    }
                }
            }
        }

        public SpriteFont TitleFont
        {
            get { return m_TitleFont; }
            set { m_TitleFont = value; }
        }
        
        /// <summary>
        /// Seconds that must pass after opening, or after the last close, before the pause input
        /// counts again.
        /// </summary>
        private double m_MinimumTimeOpen = 0.5;
        /// <summary>
        /// -1 means no Update has run since the last Hide; the first Update stores the current game
        /// time here.
        /// </summary>
        private double m_TimeOfFirstUpdate = -1.0;
        /// <summary>
        /// Starts at -1 so the first opening is never blocked: -1 + 0.5 is below any non-negative
        /// game time.
        /// </summary>
        private double m_TimeLastClosed = -1.0;
        private SpriteFont m_TitleFont = null;
        
        private int m_MusicHandle = CSoundManager.INVALID_SOUND_HANDLE;

        private CHowToPlayScreen m_HowToPlayScreen = new CHowToPlayScreen(true);
        private double m_TimeTilCanToggleHowToPlayScreen = TIME_TIL_CAN_TOGGLE_HOW_TO_PLAY;

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public CPauseMenu(bool visible)
        {
            // Goes through the setter, so passing false matches the default and does nothing.
            Visible = visible;
        }
        
        
        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public bool CanTogglePauseScreen(GameTime game_time, ref CInputState current_input_state)
        {
            if (current_input_state.IsPauseGame())
            {
                if (Visible)
                {
                    return (m_TimeOfFirstUpdate + m_MinimumTimeOpen < game_time.TotalGameTime.TotalSeconds);
                }
                else
                {
                    return (m_TimeLastClosed + m_MinimumTimeOpen < game_time.TotalGameTime.TotalSeconds);
                }
            }
            else
            {
                return false;
            }
        }


        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public void LoadContent()
        {
            
        }        

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public void Show()
        {
            Vector2 window_dimensions = Game1.GetWindowDimensions();

            CSpriteText title_text = new CSpriteText(
                TitleFont,
                GUIConstants.PAUSED_TITLE,
                new Vector2(window_dimensions.X / 2.0f, 48.0f)
            );
            title_text.Color = (Game1.Instance.IsWorldDead) ? Color.White : Color.Black;
            title_text.OutlineColor = (Game1.Instance.IsWorldDead) ? Color.Black : Color.White;
            m_Text.Add(title_text);

            CSpriteText how_to_text = new CSpriteText(
                TitleFont,
                GUIConstants.PAUSE_SHOW_HOW_TO_PLAY,
                new Vector2(window_dimensions.X / 2.0f, 64.0f + title_text.StringDimensions.Y)
                );
            how_to_text.Scale = 0.8f;
            how_to_text.Color = (Game1.Instance.IsWorldDead) ? Color.White : Color.Black;
            how_to_text.OutlineColor = (Game1.Instance.IsWorldDead) ? Color.Black : Color.White;
            m_Text.Add(how_to_text);

            CSpriteText quit_text = new CSpriteText(
                TitleFont,
                GUIConstants.PAUSE_QUIT_INSTRUCTIONS,
                new Vector2(window_dimensions.X / 2.0f, 64.0f + title_text.StringDimensions.Y + how_to_text.StringDimensions.Y)
                );
            quit_text.Scale = 0.8f;
            quit_text.Color = (Game1.Instance.IsWorldDead) ? Color.White : Color.Black;
            quit_text.OutlineColor = (Game1.Instance.IsWorldDead) ? Color.Black : Color.White;
            m_Text.Add(quit_text);

            // Only sets the colour choice; the how-to page uses it the next time it is made
            // visible.
            m_HowToPlayScreen.UseBlackText = !Game1.Instance.IsWorldDead;
        }


        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public void Hide()
        {
            m_Text.Clear();
            m_TimeOfFirstUpdate = -1.0;
        }

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public void Update(GameTime game_time, ref CInputState current_input_state)
        {

            // Q quits only while the how-to page is hidden.
            if (!m_HowToPlayScreen.Visible)
            {
                if (current_input_state.HasKeyBeenPressedAndReleased(Keys.Q))
                {
                    Game1.Instance.Exit();
                }
            }

            // Runs before the toggle checks, so the open-time test in CanTogglePauseScreen never
            // sees the -1 sentinel when called from here.
            if (m_TimeOfFirstUpdate < 0.0)
            {
                m_TimeOfFirstUpdate = (float) game_time.TotalGameTime.TotalSeconds;
            }

            if (m_TimeTilCanToggleHowToPlayScreen > 0.0)
            {
                m_TimeTilCanToggleHowToPlayScreen -= game_time.ElapsedGameTime.TotalSeconds;
            }

            m_HowToPlayScreen.Update(game_time);

            // The page toggles once the delay has expired on Space, gamepad Back, or Escape while
            // the page is shown. Because of the else, a frame that toggles the page cannot also
            // resume the game.
            if (m_TimeTilCanToggleHowToPlayScreen <= 0.0 && ((m_HowToPlayScreen.Visible && current_input_state.HasKeyBeenPressedAndReleased(Keys.Escape)) || current_input_state.HasKeyBeenPressedAndReleased(Keys.Space) || current_input_state.HasButtonBeenPressedAndReleased(Buttons.Back)))
            {
                m_HowToPlayScreen.Visible = !m_HowToPlayScreen.Visible;
                m_TimeTilCanToggleHowToPlayScreen = TIME_TIL_CAN_TOGGLE_HOW_TO_PLAY;
            }
            else if (CanTogglePauseScreen(game_time, ref current_input_state))
            {
                // Resuming switches the game state, stamps the close time for the reopen delay,
                // then hides the menu, which resumes sounds and fades out the menu music.
                Game1.Instance.CurrentGameState = Game1.GameState.PLAYING;
                m_TimeLastClosed = game_time.TotalGameTime.TotalSeconds;
                Visible = false;
            }

            foreach (CSpriteText text in m_Text)
            {
                text.Update(game_time);
            }

        }

        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public void Draw(SpriteBatch sprite_batch, GraphicsDevice graphics_device)
        {
            // Clears before the batch begins, filling the screen behind the page with the colour
            // opposite to its text.
            if (m_HowToPlayScreen.Visible)
            {
                graphics_device.Clear(m_HowToPlayScreen.UseBlackText ? Color.White : Color.Black);
            }

            sprite_batch.Begin();

            // Either the how-to page or the pause text is drawn, never both.
            if (m_HowToPlayScreen.Visible)
            {
                m_HowToPlayScreen.Draw(sprite_batch);
            }
            else
            {
                foreach (CSpriteText text in m_Text)
                {
                    text.Draw(sprite_batch);
                }
            }
            sprite_batch.End();
        }

    }
}
