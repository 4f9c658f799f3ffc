/*
 * Hazard tests in the first level. PutPlayerAt places the player at fixed coordinates, and the
 * game is run until health drops, a platform carries the player, or a fall ends in the dead world.
 * FramesUntil polls a condition for a bounded run, with its second argument setting the limit.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SOLVEBEX.EntityTypes;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CHazardTests
    {
        [Theory]
        [InlineData(3880f, 380f)]   // onto the death block
        [InlineData(1950f, 590f)]   // into the lightning
        [InlineData(3648f, 440f)]   // under the pounding block
        public void StandingInAHazardHurts(float x, float y)
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                // Each hazard must lower health from full within the limit of 4.
                test.PutPlayerAt(x, y, 1);
                test.FramesUntil(() => test.Health < 1.0f, 4);
            }
        }

        [Fact]
        public void TheCannonFiresBallsThatHurtAndBreakIntoFragments()
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                test.PutPlayerAt(4180, 440, 1);
                List<CBaseEntity> projectiles = test.Field<List<CBaseEntity>>(test.Game.CurrentLevel.EntityManager, "m_ProjectileEntities");
                // In order, a cannon ball appears, health drops, and a fragment follows.
                test.FramesUntil(() => projectiles.Any(p => p is CCannonBall), 3);
                test.FramesUntil(() => test.Health < 1.0f, 2);
                test.FramesUntil(() => projectiles.Any(p => p is CProjectileFragment), 1);
                // RemoveSelf must not throw on a ball that was never added to a level.
                new CCannonBall().RemoveSelf();
            }
        }

        [Fact]
        public void TheMovingPlatformCarriesThePlayer()
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                Rectangle platform = test.Game.CurrentLevel.EntityManager.Entities.OfType<CMovingPlatform>().First().CollisionRectangle;
                test.PutPlayerAt(platform.Center.X, platform.Top - 5, 5);
                float start_y = test.Player.PositionY;
                test.Frames(60);
                // Over 60 frames, the player's height changes by 20 to 100 pixels, so the platform
                // moved them.
                Assert.InRange(System.Math.Abs(test.Player.PositionY - start_y), 20f, 100f);
            }
        }

        [Fact]
        public void TheDeathRectanglePutsThePlayerBackOnTheLastGround()
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                test.PutPlayerAt(1100, 590, 20);
                test.Hold(Keys.Right);
                test.Frames(40);
                test.Release(Keys.Right);
                // Walking right from 1100 reaches the death rectangle; the fall turns the world
                // dead and puts the player back near where they left the ground, with Y at most
                // 601.
                test.FramesUntil(() => test.Game.IsWorldDead, 4);
                Assert.InRange(test.Player.PositionX, 1000f, 1200f);
                Assert.True(test.Player.PositionY <= 601f);
            }
        }
    }
}
