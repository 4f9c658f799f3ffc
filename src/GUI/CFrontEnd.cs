/*
 * Runs the game's front-end menu as a state machine. A logo video plays first, then a splash
 * screen with a title and prompts, from which the player can open a how-to-play screen, open
 * graphics options, or start loading a level. Update advances the current MenuState from input and
 * timers, then updates every sprite and text list; Draw renders whatever that state shows.
 * LoadContent must run before Update or Draw, because it loads the sprite sheet, level list, video
 * player and options screen they use. After gameplay starts, FadeOut and the FADE_OUT_MESSAGE
 * state lay a black fade and two fading text lines over the screen, and then the menu hides
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;
using XMLDataTypes;
using SOLVEBEX.ComponentClasses;
using SOLVEBEX.Input;
using SOLVEBEX.Sound;

namespace SOLVEBEX.GUI
{
    public class CFrontEnd
    {
        /// <summary>
        /// Minimum seconds between scroll steps in LEVEL_SELECT, so held input moves the list at
        /// most five times a second.
        /// </summary>
        private const float MIN_TIME_BETWEEN_SCROLLING_LEVEL_LIST = 0.2f;
        /// <summary>
        /// Vertical pixel spacing between level-list rows; it also sets the first row's y and, in
        /// LoadContent, how many rows fit on screen.
        /// </summary>
        private const int SPACE_BETWEEN_LEVEL_LIST_ITEMS = 82;
    
        /// <summary>
        /// Four draw lists, each updated every frame and drawn according to the state;
        /// ClearPrimitives empties all of them.
        /// </summary>
        private List<CSprite> m_BackgroundSprites = new List<CSprite>();
        private List<CSpriteFadeOut> m_FadeSprites = new List<CSpriteFadeOut>();
        private List<CSprite> m_ArrowSprites = new List<CSprite>();
        private List<CSpriteText> m_Text = new List<CSpriteText>();
        /// <summary>
        /// Seconds since the last scroll step; it grows every Update and is reset only when the
        /// list actually scrolls.
        /// </summary>
        private float m_ScrollInputTimer = 0;
        private float m_TimeBetweenInput = 0.5f; //in seconds.

        /// <summary>
        /// Set once Play has been called on the logo video, so LOGO_SCREEN then waits for the
        /// player to stop instead of starting it again.
        /// </summary>
        private bool m_StartedLogoVid = false;
        private bool m_Visible = false;
        private SpriteFont m_TitleFont;
        private SpriteSheet m_SpriteSheet = null;
        /// <summary>
        /// Starts at LOGO_SCREEN, the enum's first value.
        /// </summary>
        private MenuState m_MenuState;
        private CLevelList m_LevelList = null;
        private Video m_LogoVideo = null;
        private VideoPlayer m_VideoPlayer;
        private Texture2D m_VideoTexture;
        private CHowToPlayScreen m_HowToPlayScreen = new CHowToPlayScreen(false);
        private CGraphicsOptions m_GraphicsOptions;
        /// <summary>
        /// True until the first FadeOut; while true, becoming visible starts the menu music, and
        /// afterwards it only clears primitives.
        /// </summary>
        private bool m_InitialFrontEnd = true;

        public float TimeBetweenInput
        {
            get { return m_TimeBetweenInput; }
            set { m_TimeBetweenInput = value; }
        }
    
        public bool Visible
        {
            get { return m_Visible; }

            set
            {
                //if the visibility changes we need to
                //fade music in/put the gui to sleep
                bool update_gui_visibility = m_Visible != value;
            
                m_Visible = value;

                // Only a real change acts, so setting the same value again neither restarts the
                // cue nor wipes the sprites.
                if (update_gui_visibility)
                {
                    // Becoming visible after FadeOut and becoming hidden both fall to the else
                    // branch and drop every sprite and text entry.
                    if (m_Visible && m_InitialFrontEnd)
                    {
                        CSoundManager.PlayCueStatic("Menu", false);
                        CSoundManager.FadeInMusic(0.5f);
                    }
                    else
                    {
                        ClearPrimitives();
                    }
                }
            }
        }

        public SpriteFont TitleFont
        {
            get { return m_TitleFont; }
            set { m_TitleFont = value; }
        }

        private MenuState CurrentMenuState
        {
            get { return m_MenuState; }
            set { m_MenuState = value; }
        }

        public CLevelList LevelList
        {
            get { return m_LevelList; }
        }

        private enum MenuState
        {
            LOGO_SCREEN,
            SPLASH_SCREEN,
            HOW_TO_PLAY,
            GRAPHICS_OPTIONS,
            LEVEL_SELECT_TRANSITION_IN,
            LEVEL_SELECT,
            FADE_OUT_MESSAGE
        }

        /// <summary>
        /// m_Visible starts false, so passing true takes the setter's change path and starts the
        /// Menu cue and music fade-in at once.
        /// </summary>
        public CFrontEnd(bool visible)
        {
            Visible = visible;
        }

        /// <summary>
        /// Must run before Update or Draw: it creates the sprite sheet, level list, video player
        /// and options screen that those methods use without null checks.
        /// </summary>
        public void LoadContent()
        {
            // Set CGui sprite sheet
            m_SpriteSheet = Game1.Instance.Content.Load<SpriteSheet>(@"XMLData\SpriteSheets\MenusSpriteSheet");

            // Loading the level list xml
            m_LevelList = Game1.Instance.Content.Load<CLevelList>(@"XMLData\LevelList");
            m_LevelList.SortLevelInfos();

            Vector2 window_dims = Game1.GetWindowDimensions();
            // The height is cast to int before dividing, so a 720-pixel window gives 720 / 82 = 8,
            // minus 1 for 7 rows.
            int num_display = (int)window_dims.Y / SPACE_BETWEEN_LEVEL_LIST_ITEMS - 1;
            m_LevelList.SetMaxDisplayed(num_display);

            m_VideoPlayer = new VideoPlayer();
         

            // Uses Game1's title font directly, not this class's TitleFont property.
            m_GraphicsOptions = new CGraphicsOptions(Game1.Instance.TitleFont, m_SpriteSheet);
         
        }



        //Returns the file path that was selected for the level info
        public string GetSelectedLevel()
        {
            return m_LevelList.GetSelectedLevel();
        }

        /// <summary>
        /// Appends the title and three prompts to m_Text, each given a fade from a lower alpha to
        /// 255; does nothing while TitleFont is unset.
        /// </summary>
        private void PopulateSplashScreenText()
        {
            if (m_TitleFont != null)
            {
                Vector2 window_dims = Game1.GetWindowDimensions();

                // Title is centred, pinned 96 pixels from the top and wrapped to 95% of the window
                // width.
                CSpriteText title_info1 = new CSpriteText(m_TitleFont, GUIConstants.FRONT_END_TITLE, new Vector2(window_dims.X / 2.0f, 96));
                title_info1.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                title_info1.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                title_info1.Scale = 1f;
                title_info1.MaxWidth = window_dims.X * 0.95f;
                title_info1.Color = Color.White;
                title_info1.OutlineColor = Color.Black;
                title_info1.Outlined = true;
                title_info1.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);
                m_Text.Add(title_info1);

                // Prompts stack down from three quarters of the screen height; each later line is
                // pushed down by the previous line's measured height plus 16 pixels, so wrapped
                // lines do not overlap.
                CSpriteText title_info2 = new CSpriteText(m_TitleFont, GUIConstants.FRONT_END_START_MESSAGE, new Vector2(window_dims.X / 2.0f, window_dims.Y * 0.75f));
                title_info2.VerticalAlignment = CSpriteText.VerticalAlignmentType.BOTTOM;
                title_info2.Scale = 0.8f;
                title_info2.MaxWidth = window_dims.X * 0.8f;
                title_info2.Color = Color.White;
                title_info2.OutlineColor = Color.Black;
                title_info2.Outlined = true;
                title_info2.StartFading(20, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);
                m_Text.Add(title_info2);

                float total_offset = title_info2.StringDimensions.Y + 16;

                CSpriteText title_info3 = new CSpriteText(m_TitleFont, GUIConstants.FRONT_END_GRAPHICS_OPTIONS_MESSAGE, new Vector2(window_dims.X / 2.0f, window_dims.Y * 0.75f + total_offset));
                title_info3.VerticalAlignment = CSpriteText.VerticalAlignmentType.BOTTOM;
                title_info3.Scale = 0.8f;
                title_info3.MaxWidth = window_dims.X * 0.8f;
                title_info3.Color = Color.White;
                title_info3.OutlineColor = Color.Black;
                title_info3.Outlined = true;
                title_info3.StartFading(20, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);
                m_Text.Add(title_info3);

                total_offset += title_info3.StringDimensions.Y + 16;

                CSpriteText title_info4 = new CSpriteText(m_TitleFont, GUIConstants.FRONT_END_SHOW_HOW_TO_PLAY, new Vector2(window_dims.X / 2.0f, window_dims.Y * 0.75f + total_offset));
                title_info4.VerticalAlignment = CSpriteText.VerticalAlignmentType.BOTTOM;
                title_info4.Scale = 0.8f;
                title_info4.MaxWidth = window_dims.X * 0.8f;
                title_info4.Color = Color.White;
                title_info4.OutlineColor = Color.Black;
                title_info4.Outlined = true;
                title_info4.StartFading(20, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.5f);
                m_Text.Add(title_info4);
            }
        }

        /// <summary>
        /// Rebuilds the visible part of the level list as text rows plus scroll arrows. With
        /// transition_on_screen the rows start below the window and are sent moving to their final
        /// slots; otherwise they are placed directly.
        /// </summary>
        private void PopulateLevelSelectionText(bool transition_on_screen)
        {
            ClearText();
            m_ArrowSprites.Clear();

            if (m_TitleFont != null)
            {
                Vector2 window_dims = Game1.GetWindowDimensions();

                // Start positions sit one row spacing below the bottom edge; final positions begin
                // one spacing from the top.
                Vector2 starting_pos = new Vector2(window_dims.X / 2.0f, window_dims.Y + SPACE_BETWEEN_LEVEL_LIST_ITEMS);
                Vector2 ending_pos = new Vector2(window_dims.X / 2.0f, SPACE_BETWEEN_LEVEL_LIST_ITEMS);

                int num_levels = m_LevelList.Levels.Count;
                int num_scrolled = m_LevelList.GetCurrentScrollOffset();

                // Shows at most the configured row count, and fewer near the end: 10 levels,
                // scroll offset 5 and a maximum of 7 give Math.Min(7, 5) = 5 rows, indices 5 to 9.
                int num_to_display = Math.Min(m_LevelList.GetMaxDisplayed(), num_levels - num_scrolled);
                int last_displayed_index = 0;
                for (int i = 0; i < num_to_display; ++i)
                {
                    CLevelInfo level = m_LevelList.Levels[i + num_scrolled];
                    CSpriteText temp = new CSpriteText(m_TitleFont, level.LevelName, transition_on_screen ? starting_pos : ending_pos);
                
                    temp.VerticalAlignment = CSpriteText.VerticalAlignmentType.CENTRAL;
                    // Compares the level's LevelOrder value with the selection index, not the loop
                    // position i, so the highlighted row is found by LevelOrder wherever it sits.
                    if (level.LevelOrder == m_LevelList.GetCurrentSelectionIndex())
                    {
                        temp.Scale = 1.1f;
                        temp.Color = Color.White;
                    }
                    else
                    {
                        temp.Scale = 0.8f;
                        temp.Color = Color.SlateGray;
                    }
                    temp.OutlineColor = Color.Black;
                    temp.Outlined = true;

                    if (transition_on_screen)
                        temp.StartMovingToPosition(ending_pos, 2f);

                    m_Text.Add(temp);

                    ending_pos.Y += SPACE_BETWEEN_LEVEL_LIST_ITEMS;
                    // Start positions are spaced 72 pixels against 82 for the final ones, so each
                    // later row has 10 pixels less to travel.
                    starting_pos.Y += SPACE_BETWEEN_LEVEL_LIST_ITEMS - 10;
                    last_displayed_index = i + num_scrolled;
                }

                // Up arrow only when rows are scrolled off the top.
                if (num_scrolled > 0)
                {//top arrow
                    m_ArrowSprites.Add(new CSprite(new Vector2(window_dims.X / 2.0f - 42, 0),
                                                  m_SpriteSheet.Texture,
                                                  m_SpriteSheet.SourceRectangle("Triangle"),
                                                  Vector2.Zero,
                                                  0));
                    m_ArrowSprites[m_ArrowSprites.Count - 1].Scale = 0.75f;
                }

                // Down arrow, the same triangle rotated by Pi, only when the last level is not
                // among the shown rows.
                if (last_displayed_index < num_levels - 1)
                {//bottom arrow
                    m_ArrowSprites.Add(new CSprite(new Vector2(window_dims.X / 2.0f - 42, window_dims.Y - 128),
                                                  m_SpriteSheet.Texture,
                                                  m_SpriteSheet.SourceRectangle("Triangle"),
                                                  Vector2.Zero,
                                                  0));
                    m_ArrowSprites[m_ArrowSprites.Count - 1].Rotation = MathHelper.Pi;
                    m_ArrowSprites[m_ArrowSprites.Count - 1].Scale = 0.75f;
                }
            }
        }

        /// <summary>
        /// Prepares the splash screen once the logo video has finished.
        /// </summary>
        private void PopulateSpritesAndText()
        {
            m_BackgroundSprites.Clear();
            PopulateSplashScreenText();
        }

        private void ClearText()
        {
            m_Text.Clear();
        }

        /// <summary>
        /// Empties all four draw lists; used when the front end hides and before the black fade is
        /// set up.
        /// </summary>
        private void ClearPrimitives()
        {
            m_BackgroundSprites.Clear();
            m_FadeSprites.Clear();
            m_ArrowSprites.Clear();
            ClearText();
        }

        /// <summary>
        /// Called twice per fade-out. The first call, with no fade sprite yet, wipes the menu and
        /// adds one black fade sprite. Update calls it again once that sprite's alpha drops below
        /// 220, and the second call adds two black text lines fading from 255 to 0. Each call also
        /// starts fading out the Menu music.
        /// </summary>
        public void FadeOut()
        {
            CurrentMenuState = MenuState.FADE_OUT_MESSAGE;
            // From now on, Visible changes no longer start the menu music.
            m_InitialFrontEnd = false;

            Vector2 window_dims = Game1.GetWindowDimensions();

            if (m_FadeSprites.Count == 0)
            {
                ClearPrimitives();

                Rectangle src_rec = m_SpriteSheet.SourceRectangle("BlackTexture");
                CSpriteFadeOut new_sprite = new CSpriteFadeOut(Vector2.Zero, m_SpriteSheet.Texture, src_rec, 255, 0, 0.5f, Color.Black);
                new_sprite.TintColor = Color.White;
                m_FadeSprites.Add(new_sprite);
            }
            else //fade intitial front end messages
            {
                if (m_TitleFont != null)
                {
                    CSpriteText title_information1 = new CSpriteText(m_TitleFont, GUIConstants.FRONT_END_TITLE, new Vector2(window_dims.X / 2.0f, 96));
                    title_information1.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                    title_information1.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                    title_information1.Scale = 1f;
                    title_information1.MaxWidth = window_dims.X * 0.95f;
                    title_information1.Color = Color.Black;
                    title_information1.OutlineColor = Color.White;
                    title_information1.Outlined = false;
                    title_information1.StartFading(255, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.35f);
                    m_Text.Add(title_information1);

                    // Second line sits below the first by the first line's measured height plus 16
                    // pixels.
                    CSpriteText title_information2 = new CSpriteText(m_TitleFont, "that you collected when you died", new Vector2(window_dims.X / 2.0f, 96.0f + title_information1.StringDimensions.Y + 16 ));
                    title_information2.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                    title_information2.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                    title_information2.Scale = 1f;
                    title_information2.MaxWidth = window_dims.X * 0.95f;
                    title_information2.Color = Color.Black;
                    title_information2.OutlineColor = Color.White;
                    title_information2.Outlined = false;
                    title_information2.StartFading(255, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.35f);
                    m_Text.Add(title_information2);
                }
            }

            CSoundManager.FadeOutMusic("Menu", 5.0f); 
        }

        /// <summary>
        /// Runs the state machine for one frame, then updates every sprite and text list, so fades
        /// and moves advance whatever state is active.
        /// </summary>
        public void Update(GameTime game_time, ref CInputState current_input_state)
        {
            // Read once before the switch, so the active state sees a single selection result for
            // this frame.
            bool select_button_pressed = current_input_state.IsSelectionBeingMade(null);

            m_ScrollInputTimer += (float)game_time.ElapsedGameTime.TotalSeconds;
     
            switch (CurrentMenuState)
            {
                // Advances over successive frames: it first loads the video, starts it on a later
                // frame, then waits until the player reports Stopped before moving to the splash
                // screen.
                case MenuState.LOGO_SCREEN:
                    if (m_LogoVideo == null)
                    {
                        m_LogoVideo = Game1.Instance.Content.Load<Video>(@"Videos\trail_frontend_720");
                    }
                    else if (!m_StartedLogoVid && ( m_LogoVideo != null))
                    {
                        m_VideoPlayer.Play(m_LogoVideo);
                        m_StartedLogoVid = true;
                    }
                    else if (m_VideoPlayer.State == MediaState.Stopped)
                    {
                        CurrentMenuState = MenuState.SPLASH_SCREEN;
                        PopulateSpritesAndText();
                    }
                    break;
                case MenuState.HOW_TO_PLAY:
                    m_HowToPlayScreen.Update(game_time);

                    // Escape or Back returns to the splash screen; the same inputs on the splash
                    // screen open this one.
                    if(current_input_state.HasKeyBeenPressedAndReleased(Keys.Escape, null) || current_input_state.HasButtonBeenPressedAndReleased(Buttons.Back, null))
                    {
                        m_HowToPlayScreen.Visible = false;
                        CurrentMenuState = MenuState.SPLASH_SCREEN;
                    }
                    break;

                case MenuState.GRAPHICS_OPTIONS:
                    m_GraphicsOptions.Update(game_time);

                    // The options screen closes itself by clearing its Visible flag; this state
                    // notices that and returns to the splash.
                    if(!m_GraphicsOptions.Visible)
                    {
                        CurrentMenuState = MenuState.SPLASH_SCREEN;
                        if(m_GraphicsOptions.MadeChanges)//must recentre text
                        {
                            // ClearText comes first because PopulateSplashScreenText only appends,
                            // and the four lines would otherwise be duplicated.
                            ClearText();
                            PopulateSplashScreenText();
                        }
                    }
                    break;

                case MenuState.SPLASH_SCREEN:
                    // Checks run in order, so in a frame with several inputs Escape or Back wins
                    // over O or Y, which wins over selection.
                    if(current_input_state.HasKeyBeenPressedAndReleased(Keys.Escape, null) || current_input_state.HasButtonBeenPressedAndReleased(Buttons.Back, null))
                    {
                        CurrentMenuState = MenuState.HOW_TO_PLAY;
                        m_HowToPlayScreen.Visible = true;
                    }
                    else if(current_input_state.HasKeyBeenPressedAndReleased(Keys.O, null) || current_input_state.HasButtonBeenPressedAndReleased(Buttons.Y, null))
                    {
                        CurrentMenuState = MenuState.GRAPHICS_OPTIONS;
                        m_GraphicsOptions.Visible = true;
                    }
                    else if (select_button_pressed)
                    {
                        // PickLevel sets the list's selection, which GetSelectedLevel then
                        // reports, before the game state becomes LOADING.
                        PickLevel();
                        Game1.Instance.CurrentGameState = Game1.GameState.LOADING;
                    }
                    break;
                // Waits until the first row reaches its target position; selection is honoured
                // here only when the list produced no rows.
                case MenuState.LEVEL_SELECT_TRANSITION_IN:
                    if (m_Text.Count > 0)
                    {
                        if (m_Text[0].Position == m_Text[0].TargetPosition)
                        {
                            CurrentMenuState = MenuState.LEVEL_SELECT;
                        }
                    }
                    else if (select_button_pressed)
                    {
                        Game1.Instance.CurrentGameState = Game1.GameState.LOADING;
                    }
                    break;
                case MenuState.LEVEL_SELECT:
                    if (select_button_pressed)
                    {
                        Game1.Instance.CurrentGameState = Game1.GameState.LOADING;
                    }
                    else if (m_ScrollInputTimer >= MIN_TIME_BETWEEN_SCROLLING_LEVEL_LIST)
                    {
                        if (current_input_state.IsScrollUpActionSelected(null))
                        {
                            m_LevelList.ScrollUp();
                            m_ScrollInputTimer = 0.0f;
                            PopulateLevelSelectionText(false);
                        }
                        else if (current_input_state.IsScrollDownActionSelected(null))
                        {
                            m_LevelList.ScrollDown();
                            m_ScrollInputTimer = 0.0f;
                            PopulateLevelSelectionText(false);
                        }
                    }
                    break;
                case MenuState.FADE_OUT_MESSAGE:
                    // Triggers the second FadeOut call: the single black sprite has faded below
                    // alpha 220 and the text lines are not yet added.
                    if ((m_FadeSprites.Count == 1 && m_FadeSprites[0].CurAlpha < 220) && (m_Text.Count == 0))
                    {
                        FadeOut();
                    }

                    // Once the first text line is fully transparent, hiding the front end clears
                    // every list, so neither condition here holds on later frames.
                    if (m_Text.Count > 0 && m_Text[0].CurAlpha == 0)
                    {
                        Visible = false;
                        Game1.Instance.MessageManager.ShowMessage(GUIConstants.CONTROLS_TEXT, GUIConstants.DEFAULT_MESSAGE_TIME);
                        Game1.ShowBestPreviousScore();
                    }
                    break;
            }

            foreach (CSprite sprite in m_BackgroundSprites)
            {
                sprite.Update(game_time);
            }

            foreach(CSpriteFadeOut sprite in m_FadeSprites)
            {
                sprite.Update(game_time);
            }

            foreach (CSprite sprite in m_ArrowSprites)
            {
                sprite.Update(game_time);
            }

            foreach (CSpriteText text in m_Text)
            {
                text.Update(game_time);
            }
        }

        /// <summary>
        /// A save that has never played the first level gets index 0; otherwise the list picks a
        /// random level using the shared Rand.Random generator, passed by ref.
        /// </summary>
        public void PickLevel()
        {
            //If never played, start from top
            if (!Game1.Instance.SaveLoad.SaveData.m_PlayedFirstLevel)
            {
                m_LevelList.SetSelectedLevelIndex(0);
                return;
            }

            System.Random rand = Rand.Random;
            m_LevelList.RandomlyPickLevel(ref rand);
        }

        /// <summary>
        /// LOGO_SCREEN, HOW_TO_PLAY and GRAPHICS_OPTIONS each clear to black and draw their own
        /// content in one batch; the other states share the last branch.
        /// </summary>
        public void Draw(SpriteBatch sprite_batch, GraphicsDevice graphics_device)
        {
            if (CurrentMenuState == MenuState.LOGO_SCREEN)
            {
                graphics_device.Clear(Color.Black);

                // The texture is refreshed only while the video is not stopped, so after it ends
                // the last fetched frame stays in m_VideoTexture.
                if (m_VideoPlayer.State != MediaState.Stopped)
                    m_VideoTexture = m_VideoPlayer.GetTexture();

                sprite_batch.Begin();

                // The 1280x720 video is anchored bottom-right by the slack. For a 1920x1080
                // viewport the slack is 640 by 360, so the video covers x 640 to 1920 and y 360 to
                // 1080. Black strips 656 wide and 376 tall then cover the left and top,
                // overlapping the video by 16 pixels.
                int slack_w = graphics_device.Viewport.Width - 1280;
                int slack_h = graphics_device.Viewport.Height - 720;

                Rectangle video_location = new Rectangle(slack_w, slack_h, 1280, 720);
                Rectangle src_rec = m_SpriteSheet.SourceRectangle("BlackTexture");

                if (m_VideoTexture != null)
                {
                    sprite_batch.Draw(m_VideoTexture, video_location, Color.White);

                    if (slack_w > 0)
                    {
                        Rectangle slack_w_location = new Rectangle(0, 0, slack_w + 16, graphics_device.Viewport.Height);
                        sprite_batch.Draw(m_SpriteSheet.Texture, slack_w_location, src_rec, Color.White);
                    }

                    if (slack_h > 0)
                    {
                        Rectangle slack_h_location = new Rectangle(0, 0, graphics_device.Viewport.Width, slack_h + 16);
                        sprite_batch.Draw(m_SpriteSheet.Texture, slack_h_location, src_rec, Color.White);
                    }
                }
                else
                {
                    // Before any video frame exists, the whole viewport is filled with the black
                    // sprite-sheet region.
                    Rectangle location = new Rectangle(graphics_device.Viewport.X, graphics_device.Viewport.Y, graphics_device.Viewport.Width, graphics_device.Viewport.Height);

                    sprite_batch.Draw(m_SpriteSheet.Texture, location, src_rec, Color.White);
                }

                sprite_batch.End();
            }
            else if (CurrentMenuState == MenuState.HOW_TO_PLAY)
            {
                graphics_device.Clear(Color.Black);
                sprite_batch.Begin();
                m_HowToPlayScreen.Draw(sprite_batch);
                sprite_batch.End();
            }
            else if(CurrentMenuState == MenuState.GRAPHICS_OPTIONS)
            {
                graphics_device.Clear(Color.Black);
                sprite_batch.Begin();
                m_GraphicsOptions.Draw(sprite_batch);
                sprite_batch.End();
            }
            else
            {
                // In FADE_OUT_MESSAGE the screen is not cleared, so these sprites and text draw
                // over what was already rendered this frame.
                bool fading_out_text = (CurrentMenuState == MenuState.FADE_OUT_MESSAGE);

                if(!fading_out_text)
                    graphics_device.Clear(Color.Black);

                sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            
                Color tint_colour = Color.White;
            
                //when fading out text we don't want a black screen
                if (fading_out_text && m_Text.Count > 0)
                {
                    // Background tint follows the first text line's alpha: a CurAlpha of 128 gives
                    // 128 / 255 ≈ 0.5, halving White.
                    float scalar = m_Text[0].CurAlpha / 255.0f;
                    tint_colour *= scalar;
                }
                
                foreach (CSprite sprite in m_BackgroundSprites)
                {
                    sprite.TintColor = tint_colour;
                    sprite.Draw(sprite_batch);
                }

                foreach (CSpriteFadeOut sprite in m_FadeSprites)
                {
                    sprite.Draw(sprite_batch);
                }

                // Scroll arrows are drawn only in LEVEL_SELECT, not during the slide-in.
                if (CurrentMenuState == MenuState.LEVEL_SELECT)
                {
                    foreach (CSprite sprite in m_ArrowSprites)
                    {
                        sprite.Draw(sprite_batch);
                    }
                }
                sprite_batch.End();

                // This second batch uses SpriteBatch defaults rather than the explicit deferred
                // alpha-blend settings above.
                sprite_batch.Begin();
                //draw text after primitives
                foreach (CSpriteText text in m_Text)
                {
                    text.Draw(sprite_batch);
                }

                sprite_batch.End();
            }
        }
    };
}
