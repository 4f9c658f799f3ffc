/*
 * Runs the XNA game. It owns the top-level objects: level, player, camera, sound manager, GUI
 * screens, save data and loaded sprite sheets. It drives them through a GameState switch in Update
 * and Draw. The constructor sets the static Instance that the static helpers use, so other classes
 * can reach the player, sprite sheets, save data and world state. Those helpers return defaults
 * when Instance is null. LOADING loads the level chosen in the front end and moves to PLAYING.
 * PLAYING steps the player, camera and level. PAUSED and FINISHED update only their own screens.
 * Draw renders the level layers in a fixed order under the camera transform and overlays the
 * screen for the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SOLVEBEX.Input;
using SpriteSheetRuntime;
using SOLVEBEX.GUI;
using SOLVEBEX.Sound;
using SOLVEBEX.SaveLoad;
using SOLVEBEX.Particles;

namespace SOLVEBEX
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created with the object so it exists when Initialize calls LoadGame.
        /// </summary>
        CSaveLoad m_SaveLoad = new CSaveLoad();
        /// <summary>
        /// TOGGLE_EDITOR and EDITOR have no case in Update or Draw. In those states a frame only
        /// updates input and sound, checks for exit, and handles the front end if it is visible.
        /// </summary>
        public enum GameState
        {
            FRONT_END,
            LOADING,
            PAUSED,
            PLAYING,
            FINISHED,
            TOGGLE_EDITOR,
            EDITOR
        }

        /// <summary>
        /// Read and written through CurrentGameState. GUI classes can switch it, for example to
        /// LOADING.
        /// </summary>
        GameState m_GameState;
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SOLVEBEX.Input.CInputState m_InputState;

        CLevel m_CurrentLevel;
        CGameCamera m_GameCamera;
        CPlayer m_Player;

        CSoundManager m_SoundManager;

        // Fonts
        SpriteFont m_TitleFont;
        public SpriteFont TitleFont
        {
            get { return m_TitleFont; }
            set { m_TitleFont = value; }
        }

        // GUI - Front end
        CFrontEnd m_FrontEnd;

        // GUI - Pause Menu
        CPauseMenu m_PauseMenu;

        // GUI - In game
        CPlayerMessageManager m_PlayerMessageManager;
        CEndMessageScreen m_EndScreen;
        CPlayerAge m_PlayerAge;
        CCollectablesScore m_CollectablesDisplay;
        CBestPreviousScore m_BestPreviousScore;

        // Sprite sheets
        Dictionary<string, SpriteSheet> m_SpriteSheets;

        // Dead world state
        bool m_IsWorldDead;

        // Debug
        bool m_DebugDraw;
        Texture2D m_DebugTexture;
        SpriteFont m_DebugFont;
        /// <summary>
        /// When true, PLAYING advances the player, camera and level only on frames where O has been
        /// pressed and released.
        /// </summary>
        bool m_SingleStep;
        /// <summary>
        /// The handle returned when the dead-wind cue starts, so the cue can be stopped when the
        /// world comes back to life. An invalid handle means no cue has been started yet.
        /// </summary>
        int m_DeadWorldSoundHandle = CSoundManager.INVALID_SOUND_HANDLE;

        #region Accessors
        /// <summary>
        /// Setting true starts the DeadWind cue, keeps its handle and shows the death message.
        /// Setting false stops the cue with that handle immediately. Either way the entity manager
        /// switches its world type and the collectables display repositions. This needs the level
        /// and the collectables display, so it must only be set after Initialize. Draw also reads
        /// it to clear to black when dead and white when alive.
        /// </summary>
        public bool IsWorldDead
        {
            get { return m_IsWorldDead; }
            set
            {
                m_IsWorldDead = value;
                if (m_IsWorldDead)
                {
                    m_DeadWorldSoundHandle = CSoundManager.PlayCueStatic("DeadWind", false);

                    Instance.MessageManager.ShowMessage(GUIConstants.ON_DEATH_TEXT, GUIConstants.DEFAULT_MESSAGE_TIME);
                }
                else
                {
                    CSoundManager.RemoveSoundWithHandleStatic(m_DeadWorldSoundHandle, AudioStopOptions.Immediate);
                }

                m_CurrentLevel.EntityManager.ChangeWorldType(value);
                m_CollectablesDisplay.UpdateScreenPositioning();
            }
        }
        public SpriteFont DebugFont
        {
            get { return m_DebugFont; }
        }
        public GameState CurrentGameState
        {
            get { return m_GameState; }
            set { m_GameState = value; }
        }
        public Vector2 WindowDimensions
        {
            // Client area size of the window in pixels, rebuilt on each read.
            get { return new Vector2(Window.ClientBounds.Width, Window.ClientBounds.Height); }
        }
        public SOLVEBEX.Input.CInputState CurrentInputState
        {
            get { return m_InputState; }
        }
        public CLevel CurrentLevel
        {
            get { return m_CurrentLevel; }
        }
        public CPlayerMessageManager MessageManager
        {
            get { return m_PlayerMessageManager; }
        }
        public CEndMessageScreen EndScreen
        {
            get { return m_EndScreen; }
        }
        public CCollectablesScore CollectablesCounter
        {
            get { return m_CollectablesDisplay; }
        }
        public CFrontEnd FrontEnd
        {
            get { return m_FrontEnd; }
        }
        public CPlayerAge PlayerAge
        {
            get { return m_PlayerAge; }
        }
        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return graphics; }
        }
        public CSaveLoad SaveLoad
        {
            get { return m_SaveLoad; }
        }
        #endregion

        #region Singleton
        /// <summary>
        /// Set by the constructor. Every static helper checks it for null before use.
        /// </summary>
        public static Game1 Instance;
        #endregion

        #region Constructor and Initialization
        public Game1()
        {
            // Assigned first so objects created after this point can already reach Game1.Instance.
            Instance = this;
            CurrentGameState = GameState.FRONT_END;
            m_InputState = new CInputState();
            m_SoundManager = new CSoundManager();

            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Loads save data first, because the resolution and full-screen choice applied below
            // come from it.
            m_SaveLoad.LoadGame();

            // Must exist before any sprite sheet helper runs.
            m_SpriteSheets = new Dictionary<string, SpriteSheet>();

            ResetPlayer();
            m_CurrentLevel = new CLevel();
            m_GameCamera = new CGameCamera();
            m_FrontEnd = new CFrontEnd(false);
            m_PauseMenu = new CPauseMenu(false);
            m_PlayerMessageManager = new CPlayerMessageManager();
            m_EndScreen = new CEndMessageScreen();
            m_PlayerAge = new CPlayerAge();
            m_CollectablesDisplay = new CCollectablesScore();
            m_BestPreviousScore = new CBestPreviousScore();

            graphics.PreferredBackBufferWidth = m_SaveLoad.SaveData.m_Resolution.X;
            graphics.PreferredBackBufferHeight = m_SaveLoad.SaveData.m_Resolution.Y;
            graphics.IsFullScreen = m_SaveLoad.SaveData.m_FullScreen;
            // Applies the back buffer size and full-screen setting read from the save data.
            graphics.ApplyChanges();

            m_DebugDraw = false;
            // A 1x1 white texture that the GetDebugTexture helper returns.
            m_DebugTexture = new Texture2D(graphics.GraphicsDevice, 1, 1);
            m_DebugTexture.SetData(new Color[] { Color.White });
            m_IsWorldDead = false;
            m_SingleStep = false;
            
            // XNA's base Initialize calls LoadContent, so everything created above is ready there.
            base.Initialize();
        }

        public void ResetPlayer()
        {
            m_Player = new CPlayer(64, 44, 96);
        }
        #endregion

        #region Content
        /// <summary>
        /// Loads the fonts, then either shows the front end or, in any other state, loads a fixed
        /// map and starts the player at its start point. The pause menu is loaded either way.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            TitleFont = Content.Load<SpriteFont>("Fonts\\FrontEndTitle");
            m_DebugFont = Content.Load<SpriteFont>("Fonts\\EditorFont");

            if (CurrentGameState == GameState.FRONT_END)
            {
                m_FrontEnd.TitleFont = TitleFont;
                m_FrontEnd.LoadContent();
                m_FrontEnd.Visible = true;
            }
            else
            {
                m_CurrentLevel = CLevel.Load("Content\\MapData\\Block Test.bbg");

                if (m_CurrentLevel.HasPlayerStart)
                {
                    m_Player.StartPlayer(m_CurrentLevel.PlayerStartPos);
                    // Copied into a CGameCharacter local because a ref argument must have exactly
                    // the parameter's type.
                    CGameCharacter target = m_Player;
                    m_GameCamera.SetTrackingTarget(ref target);
                }
            }

            m_PauseMenu.TitleFont = TitleFont;
            m_PauseMenu.LoadContent();
            m_CollectablesDisplay.Reset();
        }

        protected override void UnloadContent()
        {
            m_FrontEnd.Visible = false;
        }
        #endregion

        #region Update
        protected override void Update(GameTime gameTime)
        {
            // Skips the whole update while the window is not active, including input and sound, so
            // the game freezes while unfocused.
            if (Instance.IsActive == false)
            {
                return;
            }

            m_InputState.Update();
            m_SoundManager.Update(gameTime);

            // Checked before the state switch, so holding the exit input quits from any state.
            if (m_InputState.IsExitGameBeingHeld())
            {
                this.Exit();
            }

            switch (CurrentGameState)
            {
                case GameState.PAUSED:
                {
                    m_PauseMenu.Update(gameTime, ref m_InputState);
                    break;
                }
                case GameState.LOADING:
                {
                    // Loads the level in a single frame and switches to PLAYING at once. The front
                    // end is made visible and starts fading out over the new level.
                    string level_path = m_FrontEnd.GetSelectedLevel();
                    m_CurrentLevel = CLevel.Load(level_path);
                    CurrentGameState = GameState.PLAYING;
                    m_FrontEnd.Visible = true;
                    m_FrontEnd.FadeOut();

                    if (m_CurrentLevel.HasPlayerStart)
                    {
                        m_Player.StartPlayer(m_CurrentLevel.PlayerStartPos);
                        CGameCharacter target = m_Player;
                        m_GameCamera.SetTrackingTarget(ref target);
                    }
                    break;
                }
                case GameState.FINISHED:
                {
                    m_EndScreen.Update(gameTime);
                    break;
                }
                case GameState.PLAYING:
                    m_PlayerMessageManager.Update(gameTime);
                    m_PlayerAge.Update(gameTime);
                    m_CollectablesDisplay.Update(gameTime);
                    m_BestPreviousScore.Update(gameTime);

                    // Checked first. On the frame the pause opens, the player and level are not
                    // updated.
                    if (m_PauseMenu.CanTogglePauseScreen(gameTime, ref m_InputState))
                    {
                        CurrentGameState = GameState.PAUSED;
                        m_PauseMenu.Visible = true;
                    }
                    else if (!m_SingleStep || m_InputState.HasKeyBeenPressedAndReleased(Keys.O))
                    {
                        m_Player.Update(gameTime, m_CurrentLevel);
                        m_GameCamera.UpdateUsingDebugControls(ref m_InputState);
                        m_GameCamera.Update();
                        m_CurrentLevel.Update(gameTime);
                    }
                    break;
            }

            // Runs after the state switch in any state while the front end is visible, including
            // while it fades out over a level.
            if (m_FrontEnd.Visible)
            {
                m_FrontEnd.Update(gameTime, ref m_InputState);
            }

            base.Update(gameTime);
        }
        #endregion

        #region Draw
        /// <summary>
        /// LOADING only clears to black. The front end is drawn last, after base.Draw, so it covers
        /// everything else.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            switch (CurrentGameState)
            {
                case GameState.PAUSED:
                    DrawPlaying(gameTime);
                    m_PauseMenu.Draw(spriteBatch, GraphicsDevice);
                    break;

                case GameState.PLAYING:
                    DrawPlaying(gameTime);
                    m_CollectablesDisplay.Draw(spriteBatch);
                    m_BestPreviousScore.Draw(spriteBatch);
                    break;

                case GameState.LOADING: // Clear the screen just incase for black screen
                    GraphicsDevice.Clear(Color.Black);
                    break;

                case GameState.FINISHED:
                    DrawPlaying(gameTime);
                    m_EndScreen.Draw(spriteBatch);
                    break;

                default:
                    break;
            }

            base.Draw(gameTime);
            if (m_FrontEnd.Visible)
            {
                m_FrontEnd.Draw(spriteBatch, GraphicsDevice);
            }
        }

        /// <summary>
        /// Draws back to front: far and near backgrounds, playable layer, particles, entities,
        /// player, foreground, then screen-space messages and the optional debug overlay. Each
        /// layer gets its own Deferred batch, which draws in call order, so a layer is finished
        /// before the next begins. Particles and the player are called between batches with the
        /// camera transform and are handed no open batch.
        /// </summary>
        protected void DrawPlaying(GameTime gameTime)
        {
            GraphicsDevice.Clear(IsWorldDead ? Color.Black : Color.White);

            Matrix camera_transform = m_GameCamera.GetCameraTransform(graphics.GraphicsDevice);
            SpriteSortMode sort_mode = SpriteSortMode.Deferred;

            spriteBatch.Begin(sort_mode, BlendState.AlphaBlend, null, null, null, null, camera_transform);
            m_CurrentLevel.DrawLayer(spriteBatch, Constants.LayerTypes.BACKGROUND_FAR, IsWorldDead);
            spriteBatch.End();

            spriteBatch.Begin(sort_mode, BlendState.AlphaBlend, null, null, null, null, camera_transform);
            m_CurrentLevel.DrawLayer(spriteBatch, Constants.LayerTypes.BACKGROUND_NEAR, IsWorldDead);
            spriteBatch.End();

            spriteBatch.Begin(sort_mode, BlendState.AlphaBlend, null, null, null, null, camera_transform);
            m_CurrentLevel.DrawLayer(spriteBatch, Constants.LayerTypes.PLAYABLE, IsWorldDead);
            spriteBatch.End();

            m_CurrentLevel.EntityManager.DrawParticles(spriteBatch, ref camera_transform);

            spriteBatch.Begin(sort_mode, BlendState.AlphaBlend, null, null, null, null, camera_transform);
            m_CurrentLevel.EntityManager.Draw(spriteBatch);
            spriteBatch.End();

            m_Player.Draw(spriteBatch, ref camera_transform);

            spriteBatch.Begin(sort_mode, BlendState.AlphaBlend, null, null, null, null, camera_transform);
            m_CurrentLevel.DrawLayer(spriteBatch, Constants.LayerTypes.FOREGROUND, IsWorldDead);
            spriteBatch.End();

            // Begun without the camera matrix, so messages stay fixed on screen as the camera
            // moves.
            spriteBatch.Begin();
            m_PlayerMessageManager.Draw(spriteBatch);
            spriteBatch.End();

            if (m_DebugDraw)
            {
                // Debug drawing uses texture sort mode under the camera transform and is drawn on
                // top of the level.
                spriteBatch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend, null, null, null, null, camera_transform);
                m_CurrentLevel.DebugDraw(spriteBatch);
                spriteBatch.End();
            }
        }

        #endregion

        #region Singleton static helpers
        /// <summary>
        /// Returns a zero vector when no game instance exists.
        /// </summary>
        public static Vector2 GetWindowDimensions()
        {
            if (Instance != null)
            {
                return Instance.WindowDimensions;
            }

            return new Vector2(0, 0);
        }

        public static Texture2D GetDebugTexture()
        {
            if (Instance != null)
            {
                return Instance.m_DebugTexture;
            }

            return null;
        }

        public static bool HasSpriteSheetBeenLoaded(string sprite_sheet_path)
        {
            return Instance != null && Instance.m_SpriteSheets.ContainsKey(sprite_sheet_path);
        }

        /// <summary>
        /// On the first request for a path, loads the sheet through the content manager and caches
        /// it by path. Later GetSpriteSheetTexture calls for that path then succeed. Returns an
        /// empty rectangle when there is no instance.
        /// </summary>
        public static Rectangle GetSourceRectangle(string sprite_sheet_path, string texture_name)
        {
            if (Instance != null)
            {
                if (Instance.m_SpriteSheets.ContainsKey(sprite_sheet_path))
                {
                    return Instance.m_SpriteSheets[sprite_sheet_path].SourceRectangle(texture_name);
                }
                else
                {
                    SpriteSheet new_sheet = Instance.Content.Load<SpriteSheet>(sprite_sheet_path);
                    Instance.m_SpriteSheets.Add(sprite_sheet_path, new_sheet);
                    return new_sheet.SourceRectangle(texture_name);
                }
            }

            return new Rectangle();
        }

        /// <summary>
        /// Unlike GetSourceRectangle, this never loads. It returns null for a sheet that is not yet
        /// cached.
        /// </summary>
        public static Texture2D GetSpriteSheetTexture(string sprite_sheet_path)
        {
            if (Instance != null)
            {
                if (Instance.m_SpriteSheets.ContainsKey(sprite_sheet_path))
                {
                    return Instance.m_SpriteSheets[sprite_sheet_path].Texture;
                }
            }

            return null;
        }

        public static SpriteSheet GetSpriteSheetReference(string sprite_sheet_path)
        {
            if (Instance != null)
            {
                if (Instance.m_SpriteSheets.ContainsKey(sprite_sheet_path))
                {
                    return Instance.m_SpriteSheets[sprite_sheet_path];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true only when this call loaded the sheet. It returns false when the sheet is
        /// already cached or there is no instance.
        /// </summary>
        public static bool LoadSpriteSheet(string spritesheet_name)
        {
            if (Instance != null)
            {
                if (!Instance.m_SpriteSheets.ContainsKey(spritesheet_name))
                {
                    SpriteSheet new_sheet = Instance.Content.Load<SpriteSheet>(spritesheet_name);
                    Instance.m_SpriteSheets.Add(spritesheet_name, new_sheet);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports whether a player rectangle was available. Without an instance it outputs an
        /// all-zero rectangle and returns false.
        /// </summary>
        public static bool GetPlayerCollisionRectangleSmall(out Rectangle player_rect)
        {
            if (Instance != null)
            {
                player_rect = Instance.m_Player.CollisionRectangleSmall;
                return true;
            }

            player_rect = new Rectangle(0, 0, 0, 0);
            return false;
        }

        public static Vector2 GetPlayerPosition()
        {
            if (Instance != null)
            {
                return Instance.m_Player.PositionForCollisionResolutionTest;
            }

            return Vector2.Zero;
        }

        public static void ModifyPlayerHealth(float amount)
        {
            if (Instance != null)
            {
                Instance.m_Player.ModifyPlayerHealth(amount);
            }
        }

        /// <summary>
        /// Passes the current world state to the player's collectable handling.
        /// </summary>
        public static bool CollideWithCollectable()
        {
            if (Instance != null)
            {
                Instance.m_Player.CollideWithCollectable(Instance.IsWorldDead);
            }

            return false;
        }

        /// <summary>
        /// Collectables are only created while the world is alive.
        /// </summary>
        public static void TryAndCreateCollectable(ref Vector2 position)
        {
            if (Instance != null && !Instance.IsWorldDead)
            {
                Instance.m_Player.TryAndCreateCollectable(ref position);
            }
        }

        /// <summary>
        /// Sets the played-first-level flag when the current level's path contains "a_level", then
        /// writes the save data. This needs a loaded level.
        /// </summary>
        public static void SaveGame()
        {
            if (Instance != null)
            {
                if (Instance.m_CurrentLevel.LevelPath.Contains("a_level"))
                {
                    Instance.m_SaveLoad.SaveData.m_PlayedFirstLevel = true;
                }

                Instance.m_SaveLoad.SaveGame();
            }
        }

        /// <summary>
        /// Records the current score and player age for the level's path, then marks that level as
        /// played in the front end's level list.
        /// </summary>
        public static void UpdateScoreDataForCurrentLevel()
        {
            if (Instance != null)
            {
                Instance.m_SaveLoad.UpdateScoreData(Instance.CurrentLevel.LevelPath, Instance.CollectablesCounter.Score, Instance.PlayerAge.PlayerAge);
                Instance.m_FrontEnd.LevelList.SetLevelAsPlayed(Instance.CurrentLevel.LevelPath);
            }
        }

        /// <summary>
        /// Shows the stored best score for the current level's path.
        /// </summary>
        public static void ShowBestPreviousScore()
        {
            if (Instance != null)
            {
                Instance.m_BestPreviousScore.Show(Instance.SaveLoad.GetScoreDataForLevel(Instance.CurrentLevel.LevelPath));
            }
        }
        #endregion
    }
}
