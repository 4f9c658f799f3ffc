/*
 * End-to-end tests of the dead world, the state the game enters once the player's health reaches
 * zero. InDeadWorld plays the first level until memories have been dropped, then empties the
 * player's health. The tests check the message, sound, health drain and particles, and that other
 * memories move and heal when touched. They also check that touching the first memory wins and
 * saves the score, that dying again loses, and that the ending text depends on the share collected
 * and the age.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SOLVEBEX.EntityTypes;
using SOLVEBEX.GUI;
using SOLVEBEX.Particles;
using SOLVEBEX.SaveLoad;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CDeadWorldTests
    {
        private const string FIRST_LEVEL = "Content/MapData/a_level.bbg";

        /// <summary>
        /// The first level after a walk that dropped memories, then the player's health at zero.
        /// </summary>
        private static CTestGame InDeadWorld(out CCollectable[] memories)
        {
            // The walk right and the idle frames after it must leave at least two memories in the
            // level, since the tests use both the first and the second.
            CTestGame test = CPlayTests.InFirstLevel();
            test.Hold(Keys.Right);
            test.Frames(110);
            test.Release(Keys.Right);
            test.Frames(60);
            memories = test.Game.CurrentLevel.EntityManager.Entities.OfType<CCollectable>().ToArray();
            Assert.True(memories.Length >= 2);
            // Taking 1.0 from full health brings it to zero; the two frames let the game switch to
            // the dead world.
            test.Player.ModifyPlayerHealth(-1.0f);
            test.Frames(2);
            return test;
        }

        internal static bool HasActiveParticles(CParticleSystem particles)
        {
            // Reads the private particle list and each element's Active property by reflection, so
            // the check needs no access to the particle type.
            return ((System.Collections.IEnumerable)CTestGame.Get(particles, "m_Particles")).Cast<object>().Any(p => (bool)p.GetType().GetProperty("Active").GetValue(p));
        }

        [Fact]
        public void HealthAtZeroTurnsTheWorldDeadWhereMemoriesHealAndParticlesShow()
        {
            CCollectable[] memories;
            using (CTestGame test = InDeadWorld(out memories))
            {
                Assert.True(test.Game.IsWorldDead);
                Assert.StartsWith("When I was a child", test.Field<string>(test.Game.MessageManager, "m_Message"));
                Assert.Contains(CSoundManagerTests.ActiveCueNames(), name => name == "DeadWind");
                // Forty frames into the dead world, health reads just under full, between 0.9 and
                // 0.999, so it has been refilled and is draining; later rises are measured against
                // this value.
                test.Frames(40);
                float drained = test.Health;
                Assert.InRange(drained, 0.9f, 0.999f);

                Assert.True(HasActiveParticles(test.Field<CParticleSystem>(test.Player, "m_Particles")));
                CFirstCollectableParticles first = test.Field<CFirstCollectableParticles>(test.Game.CurrentLevel.EntityManager, "m_FirstCollectableParticles");
                Assert.True(HasActiveParticles(test.Field<CParticleSystem>(first, "m_Particles")));

                CCollectable other = memories[1];
                // With the player 200 pixels to its right, this memory's X must fall within 20
                // frames, so it moves away from the player.
                test.PutPlayerAt(other.Position.X + 200, 590, 1);
                float start_x = other.Position.X;
                test.Frames(20);
                Assert.True(other.Position.X < start_x);

                // Standing on the memory collects it: health rises, the counter reaches 1, the
                // entity leaves the level and the message changes.
                test.PutPlayerAt(other.Position.X, 600, 3);
                Assert.True(test.Health > drained);
                Assert.Equal(1, test.Game.CollectablesCounter.NumCollected);
                Assert.DoesNotContain(other, test.Game.CurrentLevel.EntityManager.Entities);
                Assert.Equal("Our past can give us the strength to go on.", test.Field<string>(test.Game.MessageManager, "m_Message"));
            }
        }

        [Fact]
        public void ReachingTheFirstMemoryWinsStoresTheBestScoreAndSpaceStartsTheNextLife()
        {
            CCollectable[] memories;
            using (CTestGame test = InDeadWorld(out memories))
            {
                // Reaching the first memory finishes the game, with a score equal to the number of
                // memories gathered plus one.
                test.PutPlayerAt(memories[0].Position.X, 600, 3);
                Assert.Equal(Game1.GameState.FINISHED, test.Game.CurrentGameState);
                int score = test.Game.CollectablesCounter.Score;
                Assert.Equal(memories.Length + 1, score);

                // A fresh CSaveLoad reads from storage, showing that the score and the
                // played-first-level flag were written.
                CSaveLoad saved = new CSaveLoad();
                saved.LoadGame();
                Assert.Equal(score, saved.GetScoreDataForLevel(FIRST_LEVEL).m_Score);
                Assert.True(saved.SaveData.m_PlayedFirstLevel);

                test.Frames(250);
                test.Tap(Keys.Space);
                CSpriteText end_message = test.Field<CSpriteText>(test.Field<CEndMessageScreen>(test.Game, "m_EndScreen"), "m_MessageText");
                // Alpha strictly between 0 and 255 means the end message is mid-fade when Space is
                // read.
                Assert.InRange(end_message.CurAlpha, 1, 254);
                test.FramesUntil(() => test.Game.CurrentGameState == Game1.GameState.PLAYING, 5);
                Assert.False(test.Game.IsWorldDead);
                Assert.Equal(0, test.Game.CollectablesCounter.Score);
                // With the first level now played, the next life starts on another level, as the
                // front-end picking test also shows.
                Assert.Equal("Content/MapData/short_climb.bbg", test.Game.CurrentLevel.LevelPath);
            }
        }

        [Fact]
        public void HealthAtZeroInTheDeadWorldLoses()
        {
            CCollectable[] memories;
            using (CTestGame test = InDeadWorld(out memories))
            {
                test.Frames(40);
                // A second drop to zero while the world is dead finishes the game, and the world
                // stays dead.
                test.Player.ModifyPlayerHealth(-1.0f);
                test.Frames(2);
                Assert.Equal(Game1.GameState.FINISHED, test.Game.CurrentGameState);
                Assert.True(test.Game.IsWorldDead);
            }
        }

        [Fact]
        public void TheEndMessageFollowsTheShareCollectedAndTheAge()
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                CEndMessageScreen end_screen = test.Game.EndScreen;
                // The text is wrapped to the screen, which changes its white space only.
                string Words(string text)
                {
                    // Splitting with a null separator array splits on any white space, so runs of
                    // spaces and line breaks compare as single spaces.
                    return string.Join(" ", text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries));
                }
                string Message(bool won, int collected, float age)
                {
                    // Ten dropped makes the collected count a share out of ten; for example, 9 is
                    // 90 percent.
                    test.Game.CollectablesCounter.NumDropped = 10;
                    test.Game.CollectablesCounter.NumCollected = collected;
                    test.Game.PlayerAge.PlayerAge = age;
                    end_screen.ShowEndingMessage(won);
                    return Words(test.Field<CSpriteText>(end_screen, "m_MessageText").Text);
                }

                // Each case expects a text from the set list for its outcome and collected share,
                // at an entry that varies with the age given.
                Assert.Equal(Words(GUIConstants.GREAT_SCORES_WON[1]), Message(true, 9, 30f));
                Assert.Equal(Words(GUIConstants.TERRIBLE_SCORES_WON[0]), Message(true, 1, 10f));
                Assert.Equal(Words(GUIConstants.GOOD_SCORES_LOST[3]), Message(false, 6, 500f));
                Assert.Equal(Words(GUIConstants.OK_SCORES_LOST[2]), Message(false, 4, 50f));
                Assert.Equal(Words(GUIConstants.BAD_SCORES_LOST[0]), Message(false, 2, 0f));
            }
        }
    }
}
