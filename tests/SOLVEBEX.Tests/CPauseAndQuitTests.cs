/*
 * Drives a test game through the pause menu and both quit paths. It checks the game state, the
 * pause text, the how-to-play toggle, and that a cue playing before the pause is paused and later
 * resumed. The pause and Q tests start from CPlayTests.InFirstLevel. The shift-escape test uses a
 * bare CTestGame, so that quit does not depend on a level being loaded. Each game is disposed by
 * its using block.
 */
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using SOLVEBEX.GUI;
using SOLVEBEX.Sound;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CPauseAndQuitTests
    {
        [Fact]
        public void PauseShowsItsTextTogglesTheInstructionsAndResumesWithTheSounds()
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                CSoundManager.PlayCueStatic("DeadWind");
                // The wind cue is taken as the last entry of the manager's active list, read
                // through reflection, so it is the cue just started and the pause checks below
                // apply to exactly that cue.
                Cue wind = CSoundManagerTests.CueOf(CSoundManagerTests.ActiveSounds(CSoundManager.Instance).Cast<object>().Last());
                test.Tap(Keys.Escape);
                Assert.Equal(Game1.GameState.PAUSED, test.Game.CurrentGameState);
                CPauseMenu pause = test.Field<CPauseMenu>(test.Game, "m_PauseMenu");
                Assert.Equal("Paused", test.Field<System.Collections.Generic.List<CSpriteText>>(pause, "m_Text")[0].Text);
                Assert.True(wind.IsPaused);

                // Input while paused must not move the player: after forty frames of holding
                // Right, the player is still expected at x 200.
                test.Hold(Keys.Right);
                test.Frames(40);
                test.Release(Keys.Right);
                Assert.Equal(200f, test.Player.PositionX);

                CHowToPlayScreen how_to_play = test.Field<CHowToPlayScreen>(pause, "m_HowToPlayScreen");
                test.Tap(Keys.Space);
                Assert.True(how_to_play.Visible);
                test.Frames(40);
                test.Tap(Keys.Space);
                Assert.False(how_to_play.Visible);

                // P, not Escape, resumes here, and resuming must unpause the same wind cue that
                // the pause stopped.
                test.Tap(Keys.P);
                Assert.Equal(Game1.GameState.PLAYING, test.Game.CurrentGameState);
                Assert.False(wind.IsPaused);
            }
        }

        [Fact]
        public void QInThePauseMenuQuits()
        {
            using (CTestGame test = CPlayTests.InFirstLevel())
            {
                bool exiting = false;
                // The flag records whether the game raised Exiting, which is what the quit tests
                // assert.
                test.Game.Exiting += (sender, args) => exiting = true;
                test.Tap(Keys.Escape);
                test.Tap(Keys.Q);
                Assert.True(exiting);
            }
        }

        [Fact]
        public void EscapeWithLeftShiftHeldQuitsAtAnyTime()
        {
            using (CTestGame test = new CTestGame())
            {
                bool exiting = false;
                test.Game.Exiting += (sender, args) => exiting = true;
                test.Hold(Keys.LeftShift);
                test.Hold(Keys.Escape);
                // A single frame with both keys held is enough for the quit check to fire.
                test.Frames(1);
                Assert.True(exiting);
            }
        }
    }
}
