/*
 * Plays the first level through CTestGame and checks movement against the level's collision data.
 * It covers walk and run speeds, a jump that lands where it started, following a slope, choosing
 * between overlapping and crossing paths, wall slide and wall jump, and the trail and memory
 * mechanics with their messages. InFirstLevel and Velocity are helpers shared with the pause
 * tests. Private fields such as m_Velocity, m_PathIndex and m_WallState are read by name through
 * reflection, so renaming them breaks these tests only at run time.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SOLVEBEX.EntityTypes;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CPlayTests
    {
        /// <summary>
        /// Moves a new game to the splash screen and then starts a level, in that order. The caller
        /// owns the returned game and must dispose it.
        /// </summary>
        internal static CTestGame InFirstLevel()
        {
            CTestGame test = new CTestGame();
            test.ToSplashScreen();
            test.StartLevel();
            return test;
        }

        /// <summary>
        /// Reads the player's private m_Velocity by reflection, so speed can be asserted directly
        /// instead of being inferred from position.
        /// </summary>
        internal static Vector2 Velocity(CTestGame test)
        {
            return test.Field<Vector2>(test.Player, "m_Velocity");
        }

        [Fact]
        public void WalkRunAndJumpOnTheFloor()
        {
            using (CTestGame test = InFirstLevel())
            {
                // The player starts standing at about y 600, and every floor check here allows one
                // unit either way.
                Assert.InRange(test.Player.PositionY, 599f, 601f);
                test.Hold(Keys.Right);
                test.Frames(30);
                // Thirty frames of Right reach the walking speed of 400. Adding LeftShift raises
                // it to 600 within fifteen frames, and releasing both brings it to 0 within two
                // frames.
                Assert.Equal(400f, Velocity(test).X);
                test.Hold(Keys.LeftShift);
                test.Frames(15);
                Assert.Equal(600f, Velocity(test).X);
                test.Release(Keys.LeftShift);
                test.Release(Keys.Right);
                test.Frames(2);
                Assert.Equal(0f, Velocity(test).X);
                Assert.InRange(test.Player.PositionY, 599f, 601f);

                // The jump has no horizontal input, so x must be unchanged on landing.
                float start_x = test.Player.PositionX;
                test.Hold(Keys.Space);
                test.Frames(20);
                Assert.True(test.Player.PositionY < 560f);
                test.Release(Keys.Space);
                // Waits until the player is back at floor height, then lets two more frames settle
                // before the floor check.
                test.FramesUntil(() => test.Player.PositionY >= 599f, 3);
                test.Frames(2);
                Assert.InRange(test.Player.PositionY, 599f, 601f);
                Assert.Equal(start_x, test.Player.PositionX);
            }
        }

        [Fact]
        public void TheSlopedPathCarriesThePlayerAtItsHeight()
        {
            using (CTestGame test = InFirstLevel())
            {
                test.PutPlayerAt(2700, 400, 60);
                Assert.Equal(525f, test.Player.PositionY, 0);
                test.Hold(Keys.Right);
                test.Frames(20);
                // The expected height falls along a line from y 600 at x 2500, dropping 150 over
                // 400 units. At x 2700 that gives 600 - 150 * 200 / 400 = 525, which matches the
                // check made before walking.
                Assert.Equal(600f - 150f * (test.Player.PositionX - 2500f) / 400f, test.Player.PositionY, 0);
            }
        }

        /// <summary>
        /// Takes flattened coordinate pairs, so 100, 598, 500, 598 is a line from (100, 598) to
        /// (500, 598). Each path is appended after the level's own paths.
        /// </summary>
        private static void AddPath(CTestGame test, params float[] x_y)
        {
            CPath path = new CPath();
            for (int i = 0; i < x_y.Length; i += 2)
            {
                path.m_Points.Add(new Vector2(x_y[i], x_y[i + 1]));
            }
            test.Game.CurrentLevel.CollisionLayer.Paths.Add(path);
        }

        [Fact]
        public void PathsJustAboveABlockAndAtACrossingTakeThePlayerOnTheUpperOne()
        {
            using (CTestGame test = InFirstLevel())
            {
                test.PutPlayerAt(300, 590);
                AddPath(test, 100, 598, 500, 598);
                AddPath(test, 250, 597, 350, 597);
                test.Frames(1);
                // Paths are appended after the level's own, so indices 1 and 3 in this test name
                // the first and third paths it adds.
                Assert.Equal(1, test.Field<int>(test.Player, "m_PathIndex"));
                Assert.Equal(598f, test.Player.PositionY);

                // A rising path crosses the first one at x 450; the first test of the crossing and
                // the stored one both move the player onto it.
                test.Player.PositionX = 452;
                // This path rises 40 over 100 units, 0.4 per unit. At x 450 it is at 602 - 4 =
                // 598, crossing the first path. At x 452 it is at 602 - 4.8 = 597.2, the height
                // asserted below.
                AddPath(test, 440, 602, 540, 562);
                for (int i = 0; i < 2; ++i)
                {
                    test.Frames(1);
                    Assert.Equal(3, test.Field<int>(test.Player, "m_PathIndex"));
                    Assert.Equal(597.2f, test.Player.PositionY, 3);
                    // Puts the player back on path 1 at y 598 by writing the private index, so the
                    // second pass starts from the same state as the first.
                    typeof(CGameCharacter).GetField("m_PathIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(test.Player, 1);
                    test.Player.PositionY = 598;
                }
            }
        }

        [Fact]
        public void WallSlideAndWallJumpOnlyOnSlidableRectangles()
        {
            using (CTestGame test = InFirstLevel())
            {
                test.PutPlayerAt(2160, 350, 1);
                test.Hold(Keys.Left);
                test.FramesUntil(() => CTestGame.Get(test.Player, "m_WallState").ToString() == "ON_WALL_LEFT", 1);
                test.Release(Keys.Left);
                test.Hold(Keys.Space);
                test.Frames(3);
                // A jump off the left wall must push right, hence the positive x velocity.
                Assert.True(Velocity(test).X > 0f);
                Assert.True(test.Field<bool>(test.Player, "m_IsWallJumping"));
                test.Release(Keys.Space);

                // Here the player runs into a rectangle that blocks but does not allow sliding.
                // The player stays left of x 600 and the wall state stays NONE.
                test.PutPlayerAt(560, 380, 1);
                test.Hold(Keys.Right);
                test.Frames(10);
                Assert.True(test.Player.PositionX < 600f);
                Assert.Equal("NONE", CTestGame.Get(test.Player, "m_WallState").ToString());
            }
        }

        [Fact]
        public void MovingLeavesFadingTrailsThatDropMemoriesWhichHurtOnceWithAMessage()
        {
            using (CTestGame test = InFirstLevel())
            {
                // A hundred frames of walking must leave trails and drop at least one memory. The
                // game's drop counter must equal the number of memory entities.
                test.Hold(Keys.Right);
                test.Frames(100);
                test.Release(Keys.Right);
                Assert.Contains(test.Game.CurrentLevel.EntityManager.Entities, e => e is CPlayerTrail);
                CCollectable[] memories = test.Game.CurrentLevel.EntityManager.Entities.OfType<CCollectable>().ToArray();
                Assert.NotEmpty(memories);
                Assert.True(memories[0].FirstDropped);
                Assert.Equal(memories.Length, test.Game.CollectablesCounter.NumDropped);
                // Trails fade and are removed by themselves; this waits for the last one to go.
                test.FramesUntil(() => !test.Game.CurrentLevel.EntityManager.Entities.Any(e => e is CPlayerTrail), 3);

                test.Frames(120);
                test.PutPlayerAt(memories[0].Position.X, 600f, 3);
                // Touching the first dropped memory must leave health at 0.9 and show its message.
                Assert.Equal(0.9f, test.Health, 3);
                Assert.Equal("Sometimes it is hard to revisit the past.", test.Field<string>(test.Game.MessageManager, "m_Message"));

                // A message shown directly replaces the memory's message in the manager.
                test.Game.MessageManager.ShowMessage("another", 5);
                test.Frames(40);
                Assert.Equal(0.8f, test.Health, 3);
                Assert.Equal("another", test.Field<string>(test.Game.MessageManager, "m_Message"));

                // A message shown while the last one fades still fades out in its own time.
                test.PutPlayerAt(1100, 590);
                test.FramesUntil(() => test.Field<bool>(test.Game.MessageManager, "m_Fading"), 6);
                test.Game.MessageManager.ShowMessage("one more", 1);
                test.Frames(70);
                // Seventy frames later the text is mid-fade, with alpha strictly between fully
                // transparent and fully opaque. It is later cleared to null.
                Assert.InRange(test.Field<CSpriteText>(test.Game.MessageManager, "m_MessageText").CurAlpha, 1, 254);
                test.FramesUntil(() => test.Field<CSpriteText>(test.Game.MessageManager, "m_MessageText") == null, 2);
            }
        }
    }
}
