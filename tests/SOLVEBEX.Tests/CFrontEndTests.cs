/*
 * Front-end tests driven through a CTestGame with simulated key taps. They cover the logo and
 * splash sequence with its menu music, the instructions screen, and the graphics options that
 * change, apply and save the screen size. They also cover starting the first level and choosing
 * another level once the first has been played. Menu states are compared by name as strings.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SOLVEBEX.EntityTypes;
using SOLVEBEX.GUI;
using SOLVEBEX.SaveLoad;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CFrontEndTests
    {
        private const string FIRST_LEVEL = "Content/MapData/a_level.bbg";

        [Fact]
        public void StartShowsLogoThenSplashWithMenuMusicAtSavedSize()
        {
            using (CTestGame test = new CTestGame())
            {
                // The game opens at 1280 by 720.
                Assert.Equal(new Vector2(1280, 720), test.Game.WindowDimensions);
                Assert.Equal("LOGO_SCREEN", test.MenuState);
                // The logo is still showing after 60 frames; ToSplashScreen then moves on to the
                // splash screen.
                test.Frames(60);
                Assert.Equal("LOGO_SCREEN", test.MenuState);
                test.ToSplashScreen();
                Assert.Equal(4, test.Field<List<CSpriteText>>(test.Game.FrontEnd, "m_Text").Count);
                Assert.Contains(CSoundManagerTests.ActiveCueNames(), name => name == "Menu");
            }
        }

        [Fact]
        public void EscapeOpensTheInstructionsAndEscapeReturns()
        {
            using (CTestGame test = new CTestGame())
            {
                test.ToSplashScreen();
                // Escape opens the instructions from the splash screen and returns from them.
                test.Tap(Keys.Escape);
                Assert.Equal("HOW_TO_PLAY", test.MenuState);
                Assert.True(test.Field<CHowToPlayScreen>(test.Game.FrontEnd, "m_HowToPlayScreen").Visible);
                test.Tap(Keys.Escape);
                Assert.Equal("SPLASH_SCREEN", test.MenuState);
            }
        }

        [Fact]
        public void DisplayOptionsApplyAScreenSizeSaveItAndLayTheSplashOutAgain()
        {
            using (CTestGame test = new CTestGame())
            {
                test.ToSplashScreen();
                test.Tap(Keys.O);
                Assert.Equal("GRAPHICS_OPTIONS", test.MenuState);
                CGraphicsOptions options = test.Field<CGraphicsOptions>(test.Game.FrontEnd, "m_GraphicsOptions");
                List<Point> sizes = test.Field<List<Point>>(options, "m_AvailableScreenSizes");
                Assert.NotEmpty(sizes);
                // Every listed size is at least 1280 by 720, the size the game starts at.
                Assert.All(sizes, size => Assert.True(size.X >= 1280 && size.Y >= 720));

                // Down moves the selection to the fullscreen row, then Up goes back to the size
                // row, where Right steps to another size; the 15-frame waits separate the taps.
                test.Tap(Keys.Down);
                Assert.Equal("FULLSCREEN", CTestGame.Get(options, "m_CurrentSelection").ToString());
                test.Frames(15);
                test.Tap(Keys.Up);
                test.Frames(15);
                test.Tap(Keys.Right);
                // The chosen size is read from the list at the current index, before Enter applies
                // it.
                Point chosen = sizes[test.Field<int>(options, "m_CurrentListIndex")];
                test.Frames(15);
                test.Tap(Keys.Enter);
                Assert.Equal(new Vector2(chosen.X, chosen.Y), test.Game.WindowDimensions);
                Assert.True(options.MadeChanges);

                test.Frames(15);
                test.Tap(Keys.Escape);
                Assert.Equal("SPLASH_SCREEN", test.MenuState);
                CSpriteText title = test.Field<List<CSpriteText>>(test.Game.FrontEnd, "m_Text")[0];
                // The title is laid out again at half the new width; for example, a 1600-wide
                // screen puts it at 800.
                Assert.Equal(chosen.X / 2.0f, title.Position.X);

                CSaveLoad saved = new CSaveLoad();
                // Reading a fresh save shows that the resolution was stored.
                saved.LoadGame();
                Assert.Equal(chosen, saved.SaveData.m_Resolution);
            }
        }

        [Fact]
        public void SpaceStartsTheFirstLevelWithItsShapesAndEntitiesThenShowsTheControlsAndBestScore()
        {
            using (CTestGame test = new CTestGame())
            {
                // A best score of 7 at age 12 is stored for the first level before play, and is
                // shown later as Score: 7 and Age: 12 years old.
                test.Game.SaveLoad.UpdateScoreData(FIRST_LEVEL, 7, 12f);
                test.ToSplashScreen();
                test.Tap(Keys.Space);
                CLevel level = test.Game.CurrentLevel;
                Assert.Equal(FIRST_LEVEL, level.LevelPath);
                Assert.Equal(Game1.GameState.PLAYING, test.Game.CurrentGameState);
                Assert.All(level.Layers, layer => Assert.NotEmpty(layer.TextureItems));
                Assert.NotEmpty(level.Layers[(int)Constants.LayerTypes.BACKGROUND_NEAR].AnimatedTextureItems);
                // Counts the first level's contents: 8 collision rectangles, one death rectangle,
                // one path, and five entities in load order.
                Assert.Equal(8, level.CollisionLayer.CollisionRectangles.Count);
                Assert.Single(level.CollisionLayer.DeathRectangles);
                Assert.Single(level.CollisionLayer.Paths);
                Assert.Equal(new[] { typeof(CMovingPlatform), typeof(CCannon), typeof(CPoundingBlock), typeof(CDeathBlock), typeof(CLightningTrapEntity) },
                    level.EntityManager.Entities.Select(e => e.GetType()));
                // PostLoad sets up each entity's sprite, which gives it its size; the lightning trap is a line.
                Assert.All(level.EntityManager.Entities.Where(e => !(e is CLightningTrapEntity)), e => Assert.NotEqual(Rectangle.Empty, e.CollisionRectangle));
                Assert.Equal(200f, test.Player.PositionX);

                // Once the front end hides, the camera sits on the player's X, and the controls
                // message and the best score show.
                test.FramesUntil(() => !test.Game.FrontEnd.Visible, 15);
                Assert.Equal(test.Player.PositionX, test.Field<CGameCamera>(test.Game, "m_GameCamera").Position.X);
                Assert.StartsWith("Arrow Keys", test.Field<string>(test.Game.MessageManager, "m_Message"));
                CBestPreviousScore best_score = test.Field<CBestPreviousScore>(test.Game, "m_BestPreviousScore");
                Assert.True(best_score.IsVisible);
                Assert.Equal(new[] { "Best Score For This Life", "Score: 7", "Age: 12 years old." },
                    test.Field<List<CSpriteText>>(best_score, "m_Text").Select(t => t.Text));
            }
        }

        [Fact]
        public void OnceTheFirstLevelWasPlayedAnUnplayedLevelIsPicked()
        {
            using (CTestGame test = new CTestGame())
            {
                test.ToSplashScreen();
                // Before the first level is marked as played, PickLevel gives it.
                test.Game.FrontEnd.PickLevel();
                Assert.Equal(FIRST_LEVEL, test.Game.FrontEnd.GetSelectedLevel());

                // Both the flag in the save data and the mark in the level list are set, after
                // which another level is picked.
                test.Game.SaveLoad.SaveData.m_PlayedFirstLevel = true;
                test.Game.FrontEnd.LevelList.SetLevelAsPlayed(FIRST_LEVEL);
                test.Game.FrontEnd.PickLevel();
                Assert.Equal("Content/MapData/short_climb.bbg", test.Game.FrontEnd.GetSelectedLevel());
            }
        }
    }
}
