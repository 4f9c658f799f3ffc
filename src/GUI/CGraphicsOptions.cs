/*
 * Builds and runs a display options screen with two rows, screen size and fullscreen, whose values
 * the player cycles before applying them to the game's graphics device manager. The constructor
 * collects the distinct supported resolutions of at least 1280x720. Setting Visible rebuilds all
 * text sprites through UpdateForVisibility, which first reads the live settings back with
 * UpdateFromCurrentSettings. Each frame, Update animates the text and calls HandleInput, which
 * changes only the pending m_FullScreen and m_CurrentListIndex until a selection calls
 * ChangeSettings. After a change is applied, the text is rebuilt for the new window size and the
 * game is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using SOLVEBEX.ComponentClasses;

using SpriteSheetRuntime;

using SOLVEBEX.Input;

namespace SOLVEBEX.GUI
{
    /// <summary>
    /// Keeps three sprite text lists split by row so HandleInput can recolor or retext one row
    /// without touching the other; all three are empty whenever the screen is hidden.
    /// </summary>
    public class CGraphicsOptions
    {
        /// <summary>
        /// The rows the player moves between; with only two values, scrolling either way toggles
        /// between them.
        /// </summary>
        enum SelectedOption
        {
            SCREEN_SIZE,
            FULLSCREEN,

        }

        /// <summary>
        /// Seconds that must pass after an accepted input before the next is read. Movement checks
        /// use held keys, so holding Left or Right steps once every 0.25 seconds instead of once
        /// per frame.
        /// </summary>
        private const double TIME_BETWEEN_INPUT = 0.25;
        /// <summary>
        /// Display modes narrower than 1280 or shorter than 720 are not offered.
        /// </summary>
        private const int MIN_WIDTH = 1280;
        private const int MIN_HEIGHT = 720;

        private bool m_Visible;

        /// <summary>
        /// Pending fullscreen choice shown on screen; it reaches the device only in ChangeSettings.
        /// </summary>
        private bool m_FullScreen;
        /// <summary>
        /// Set true after ChangeSettings applies a change; nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool m_MadeChanges;
        /// <summary>
        /// Index into m_AvailableScreenSizes of the size being shown, kept in range by the
        /// wraparound in HandleInput.
        /// </summary>
        private int m_CurrentListIndex;

        private List<CSpriteText> m_GeneralText = new List<CSpriteText>();
        private List<CSpriteText> m_FullScreenText = new List<CSpriteText>();
        private List<CSpriteText> m_ScreenSizeText = new List<CSpriteText>();

        /// <summary>
        /// Distinct width and height pairs in the order the adapter lists its modes; the
        /// constructor's fallback means it is never empty afterwards.
        /// </summary>
        private List<Point> m_AvailableScreenSizes = new List<Point>();

        /// <summary>
        /// Countdown in seconds; input is read only once it has reached zero or gone below it.
        /// </summary>
        double m_TimeUntilNextInput;

        SelectedOption m_CurrentSelection;

        SpriteFont m_Font;

        SpriteSheet m_SpriteSheet;

        public bool Visible
        {
            get
            {
                return m_Visible;
            }

            // Every assignment, even of the same value, clears and rebuilds the text and resets
            // the selection and the input delay.
            set
            {
                m_Visible = value;
                UpdateForVisibility();
            }
        }

        public bool MadeChanges
        {
            get
            {
                return m_MadeChanges;
            }
            set
            {
                m_MadeChanges = value;
            }
        }

        public CGraphicsOptions(SpriteFont font, SpriteSheet sprite_sheet)
        {
            m_Font = font;
            m_SpriteSheet = sprite_sheet;
            // The pending flag starts from the device's actual state, so an unchanged toggle
            // applies nothing.
            m_FullScreen = Game1.Instance.GraphicsDeviceManager.IsFullScreen;


            // Modes can share a size with different formats or refresh rates, so the Contains
            // check keeps each width and height pair once. If no mode is at least 1280x720 the
            // current size is the only one offered.
            foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes) 
            {
                if ((mode.Height >= MIN_HEIGHT) && (mode.Width >= MIN_WIDTH))
                {
                    Point point = new Point(mode.Width, mode.Height);

                    if (!m_AvailableScreenSizes.Contains(point))
                    {
                        m_AvailableScreenSizes.Add(point);
                    }
                }

            }

            if (m_AvailableScreenSizes.Count == 0)
            {
                m_AvailableScreenSizes.Add(new Point(Game1.Instance.GraphicsDeviceManager.PreferredBackBufferWidth, Game1.Instance.GraphicsDeviceManager.PreferredBackBufferHeight));
            }
        }


        /// <summary>
        /// While hidden the lists are empty, so the loops do nothing and only HandleInput's
        /// countdown does work.
        /// </summary>
        public void Update(GameTime game_time)
        {
            foreach (CSpriteText text in m_GeneralText)
            {
                text.Update(game_time);
            }
            foreach (CSpriteText text in m_FullScreenText)
            {
                text.Update(game_time);
            }
            foreach (CSpriteText text in m_ScreenSizeText)
            {
                text.Update(game_time);
            }
            HandleInput(game_time);
        }

        /// <summary>
        /// Draw order follows list order: title and instructions first, then the fullscreen row,
        /// then the screen size row.
        /// </summary>
        public void Draw(SpriteBatch sprite_batch)
        {
            if (Visible)
            {
                foreach (CSpriteText text in m_GeneralText)
                {
                    text.Draw(sprite_batch);
                }
                foreach (CSpriteText text in m_FullScreenText)
                {
                    text.Draw(sprite_batch);
                }
                foreach (CSpriteText text in m_ScreenSizeText)
                {
                    text.Draw(sprite_batch);
                }
            }
        }

        /// <summary>
        /// Matches the current back buffer size against the list. The list holds no duplicates, so
        /// at most one index matches; if none does, m_CurrentListIndex keeps its previous value,
        /// which starts at 0.
        /// </summary>
        public void UpdateFromCurrentSettings()
        {
            m_FullScreen = Game1.Instance.GraphicsDeviceManager.IsFullScreen;

            Point point = new Point(
                    Game1.Instance.GraphicsDeviceManager.PreferredBackBufferWidth,
                    Game1.Instance.GraphicsDeviceManager.PreferredBackBufferHeight);

            for (int i = 0; i < m_AvailableScreenSizes.Count(); i++)
            {
                if (m_AvailableScreenSizes[i] == point)
                {
                    m_CurrentListIndex = i;
                }
            }
        }

        public void UpdateForVisibility()
        {
            // Clearing first means a hidden screen has no sprites to draw or animate, and showing
            // it never stacks a second set of text.
            m_GeneralText.Clear();
            m_FullScreenText.Clear();
            m_ScreenSizeText.Clear();

            // A zero delay lets input be read on the next frame; HandleInput sets the delay again
            // after its calls that end up here, which overrides this zero.
            m_TimeUntilNextInput = 0;
            m_CurrentSelection = SelectedOption.SCREEN_SIZE;

            if (Visible)
            {
                UpdateFromCurrentSettings();
                Vector2 window_size = Game1.GetWindowDimensions();

                Color selected_color = Color.White;

                // Color multiplication scales all four channels, so the unselected color is white
                // at 0.6 strength with alpha included: 255 * 0.6 = 153 per channel.
                Color unselected_color = selected_color;
                unselected_color *= .6f;

                // Running vertical position in pixels: the title starts 16 from the top and each
                // row advances by 32 plus the height of the text above it.
                float height_so_far = 16;

                CSpriteText title_text = new CSpriteText(
                    m_Font,
                    GUIConstants.DISPLAY_OPTIONS_TITLE,
                    new Vector2(window_size.X / 2, height_so_far));

                title_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                title_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                title_text.Scale = 1f;
                title_text.MaxWidth = (window_size.X * 95) / 100;

                title_text.Color = selected_color;
                title_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, .5f);

                m_GeneralText.Add(title_text);

                // For example, a title 40 pixels high puts the screen size row at 16 + 32 + 40 =
                // 88.
                height_so_far += (32 + title_text.StringDimensions.Y);

                // Labels are right aligned to 16 pixels left of centre and values left aligned at
                // this plus 32, which is 16 right of centre. In a 1280 wide window that leaves a
                // gap between x 624 and x 656, with each side capped at 45% of the width, 576
                // pixels.
                float option_horizontal_centre = (window_size.X / 2) - 16;

                CSpriteText screen_size_text = new CSpriteText(
                    m_Font,
                    GUIConstants.SCREEN_SIZE_TITLE,
                    new Vector2(option_horizontal_centre, height_so_far));

                screen_size_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                screen_size_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.RIGHT_ALIGN;
                screen_size_text.Scale = 1f;
                screen_size_text.MaxWidth = (window_size.X * 45) / 100;

                // The selection was reset to SCREEN_SIZE above, so this row always starts
                // highlighted and the fullscreen row dimmed.
                screen_size_text.Color = (m_CurrentSelection == SelectedOption.SCREEN_SIZE) ? selected_color : unselected_color;
                screen_size_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, .5f);

                m_ScreenSizeText.Add(screen_size_text);

                // m_CurrentListIndex was just set by UpdateFromCurrentSettings, so this shows the
                // live back buffer size whenever that size is in the list.
                string current_screen_size_str = m_AvailableScreenSizes[m_CurrentListIndex].X + "x" + m_AvailableScreenSizes[m_CurrentListIndex].Y;

                CSpriteText current_screen_size_text = new CSpriteText(
                    m_Font,
                    current_screen_size_str,
                    new Vector2(option_horizontal_centre + 32 , height_so_far));

                current_screen_size_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                current_screen_size_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.LEFT_ALIGN;
                current_screen_size_text.Scale = 1f;
                current_screen_size_text.MaxWidth = (window_size.X * 45) / 100;

                current_screen_size_text.Color = (m_CurrentSelection == SelectedOption.SCREEN_SIZE) ? selected_color : unselected_color;
                current_screen_size_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, .5f);

                m_ScreenSizeText.Add(current_screen_size_text);

                // Only the label's height advances the layout; the value text shares the same
                // line.
                height_so_far += (32 + screen_size_text.StringDimensions.Y);

                CSpriteText fullscreen_text = new CSpriteText(
                    m_Font,
                    GUIConstants.FULLSCREEN_TITLE_TEXT,
                    new Vector2(option_horizontal_centre, height_so_far));

                fullscreen_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                fullscreen_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.RIGHT_ALIGN;
                fullscreen_text.Scale = 1f;
                fullscreen_text.MaxWidth = (window_size.X * 45) / 100;

                fullscreen_text.Color = (m_CurrentSelection == SelectedOption.FULLSCREEN) ? selected_color : unselected_color;
                fullscreen_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, .5f);

                m_FullScreenText.Add(fullscreen_text);

                // Shown as "true" or "false", lowered from bool.ToString's "True" or "False".
                CSpriteText current_fullscreen_text = new CSpriteText(
                    m_Font,
                    m_FullScreen.ToString().ToLower(),
                    new Vector2(option_horizontal_centre + 32, height_so_far));

                current_fullscreen_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                current_fullscreen_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.LEFT_ALIGN;
                current_fullscreen_text.Scale = 1f;
                current_fullscreen_text.MaxWidth = (window_size.X * 45) / 100;

                current_fullscreen_text.Color = (m_CurrentSelection == SelectedOption.FULLSCREEN) ? selected_color : unselected_color;
                current_fullscreen_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, .5f);

                m_FullScreenText.Add(current_fullscreen_text);


                // Anchored by its bottom edge at 95% of the window height, independent of
                // height_so_far.
                CSpriteText input_text = new CSpriteText(
                    m_Font,
                    GUIConstants.INSTRUCTIONS,
                    new Vector2(window_size.X / 2, (window_size.Y * 95) / 100));

                input_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.BOTTOM;
                input_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                input_text.Scale = .8f;
                input_text.MaxWidth = (window_size.X * 95) / 100;

                input_text.Color = selected_color;
                input_text.StartFading(120, 255, CFadeAnimController.FadeType.BOUNCE, .2f);

                m_GeneralText.Add(input_text);

            }
        }

        public void HandleInput(GameTime game_time)
        {
            // The countdown runs before the visibility check, so the delay keeps expiring while
            // the screen is hidden.
            m_TimeUntilNextInput -= game_time.ElapsedGameTime.TotalSeconds;
            
            if (!Visible || m_TimeUntilNextInput > 0)
            {
                return;
            }

            CInputState input_state = Game1.Instance.CurrentInputState;

            // Left and Right test held state, so the delay set below is what limits them to one
            // step per 0.25 seconds.
            if (input_state.IsPlayerMoveLeftActionSelected(null))
            {
                
                if (m_CurrentSelection == SelectedOption.SCREEN_SIZE)
                {
                    // Wraps backward: with 3 sizes, stepping left from index 0 goes to index 2.
                    m_CurrentListIndex--;
                    if (m_CurrentListIndex < 0)
                    {
                        m_CurrentListIndex = m_AvailableScreenSizes.Count - 1;
                    }
                }

                else if (m_CurrentSelection == SelectedOption.FULLSCREEN)
                {
                    // Both directions flip the flag because it has only two values.
                    m_FullScreen = !m_FullScreen;
                }

                // Only the value texts change; nothing reaches the device until a selection is
                // made.
                UpdateSettingsText();

                m_TimeUntilNextInput = TIME_BETWEEN_INPUT;
            }

            else if (input_state.IsPlayerMoveRightActionSelected(null))
            {

                if (m_CurrentSelection == SelectedOption.SCREEN_SIZE)
                {
                    m_CurrentListIndex++;
                    if (m_CurrentListIndex >= m_AvailableScreenSizes.Count)
                    {
                        m_CurrentListIndex = 0;
                    }
                }

                else if (m_CurrentSelection == SelectedOption.FULLSCREEN)
                {
                    m_FullScreen = !m_FullScreen;
                }

                UpdateSettingsText();

                m_TimeUntilNextInput = TIME_BETWEEN_INPUT;
            }

            else if (input_state.IsScrollDownActionSelected(null) ||
                input_state.IsScrollUpActionSelected(null))
            {
                // Both rows start white and the one losing focus is dimmed below; the existing
                // sprites are recolored in place rather than rebuilt.
                Color screen_size_color = Color.White;
                Color fullscreen_color = screen_size_color;

                // The colors chosen here must match those in UpdateForVisibility: white for the
                // selected row and 0.6 of white for the other.
                if (m_CurrentSelection == SelectedOption.FULLSCREEN)
                {
                    m_CurrentSelection = SelectedOption.SCREEN_SIZE;
                    fullscreen_color *= .6f;
                }
                else if (m_CurrentSelection == SelectedOption.SCREEN_SIZE)
                {
                    m_CurrentSelection = SelectedOption.FULLSCREEN;
                    screen_size_color *= .6f;
                }

                m_TimeUntilNextInput = TIME_BETWEEN_INPUT;
                
                foreach (CSpriteText text in m_FullScreenText)
                {
                    text.Color = fullscreen_color;
                }
                foreach (CSpriteText text in m_ScreenSizeText)
                {
                    text.Color = screen_size_color;
                }
            }
            else if (input_state.IsSelectionBeingMade(null))
            {
                ChangeSettings();
                
                // Setting the delay after ChangeSettings overrides the zero left by its call to
                // UpdateForVisibility when a change was applied.
                m_TimeUntilNextInput = TIME_BETWEEN_INPUT;
            }

            else if (
                input_state.HasButtonBeenPressedAndReleased(Buttons.B, null) ||
                input_state.HasKeyBeenPressedAndReleased(Keys.Escape, null)
            )
            {
                // Assigning the property rather than the field runs UpdateForVisibility, which
                // empties every text list so nothing is drawn.
                Visible = false;
                m_TimeUntilNextInput = TIME_BETWEEN_INPUT;
            }

        }

        private void UpdateSettingsText()
        {
            // Index 1 is the value text; index 0 is the label. Both lists get their two entries
            // only in UpdateForVisibility, so this needs the screen to be visible first.
            m_FullScreenText[1].Text = m_FullScreen.ToString().ToLower();

            // The size text is only rewritten while the index lies inside the list.
            if (m_AvailableScreenSizes.Count > m_CurrentListIndex)
            {
                m_ScreenSizeText[1].Text = m_AvailableScreenSizes[m_CurrentListIndex].X + "x" + m_AvailableScreenSizes[m_CurrentListIndex].Y;
            }

        }

        /// <summary>
        /// Writes only values that differ from the device, so ApplyChanges, the rebuild and the
        /// save run only when something changed; selecting the current settings does nothing.
        /// </summary>
        private void ChangeSettings()
        {
            GraphicsDeviceManager graphics = Game1.Instance.GraphicsDeviceManager;

            Point point = m_AvailableScreenSizes[m_CurrentListIndex];

            bool changes_made = false;

            if (graphics.PreferredBackBufferWidth != point.X)
            {
                graphics.PreferredBackBufferWidth = point.X;
                changes_made = true;
            }

            if (graphics.PreferredBackBufferHeight != point.Y)
            {
                graphics.PreferredBackBufferHeight = point.Y;
                changes_made = true;
            }

            if (graphics.IsFullScreen != m_FullScreen)
            {
                graphics.IsFullScreen = m_FullScreen;
                changes_made = true;
            }

            if (changes_made)
            {
                graphics.ApplyChanges();
                // The rebuild reads the new window dimensions, so text positions follow the new
                // resolution; it also returns the highlight to the screen size row.
                UpdateForVisibility();
                MadeChanges = true;
                Game1.SaveGame();
            }

        }
    }
}
