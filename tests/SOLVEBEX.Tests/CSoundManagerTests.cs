/*
 * Tests the sound manager by reading its private m_ActiveSounds list and each entry's m_Cue field
 * through reflection; the pause tests reuse these helpers. UpdateFor steps the manager against the
 * wall clock, so cues can finish and fades can run. The tests check that every named cue plays and
 * is removed when it ends, that positional cues take their volume from distance, and that fading
 * the music removes only the named cue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SOLVEBEX.Sound;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CSoundManagerTests
    {
        /// <summary>
        /// Every name must exist in the sound data, since each must return a valid handle when
        /// played.
        /// </summary>
        private static readonly string[] CUES = { "Menu", "DeadWind", "Footstep", "PickupMemory", "Ouch", "Crack", "Thump", "ThumpSolid", "ElectricHum", "Zap" };

        public static IList ActiveSounds(CSoundManager manager)
        {
            return (IList)typeof(CSoundManager).GetField("m_ActiveSounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        }

        public static IEnumerable<string> ActiveCueNames()
        {
            return ActiveSounds(CSoundManager.Instance).Cast<object>().Select(info => CueOf(info).Name);
        }

        public static Cue CueOf(object sound_info)
        {
            return (Cue)sound_info.GetType().GetField("m_Cue").GetValue(sound_info);
        }

        /// <summary>
        /// Calls Update every 15 ms of real time until the given seconds pass or until returns
        /// true. Each call reports a fixed 1/60 s frame, while the sleep lets cue playback advance
        /// in real time.
        /// </summary>
        private static void UpdateFor(CSoundManager manager, double seconds, Func<bool> until)
        {
            Stopwatch clock = Stopwatch.StartNew();
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0));
            while (clock.Elapsed.TotalSeconds < seconds && !until())
            {
                manager.Update(frame);
                System.Threading.Thread.Sleep(15);
            }
        }

        [Fact]
        public void EveryCueTheCodeNamesPlaysAndEnds()
        {
            // The asserts expect the static PlayCueStatic calls to reach the manager just
            // constructed.
            CSoundManager manager = new CSoundManager();
            foreach (string cue in CUES)
            {
                Assert.NotEqual(CSoundManager.INVALID_SOUND_HANDLE, CSoundManager.PlayCueStatic(cue));
            }
            Assert.Equal(CUES.Length, ActiveSounds(manager).Count);
            Assert.All(ActiveSounds(manager).Cast<object>(), info => Assert.True(CueOf(info).IsPlaying));

            // Waits up to ten seconds for every cue to end and be dropped from the list.
            UpdateFor(manager, 10, () => ActiveSounds(manager).Count == 0);
            Assert.Empty(ActiveSounds(manager));
        }

        [Fact]
        public void APositionalCueTakesItsVolumeFromTheDistanceToThePlayer()
        {
            CSoundManager manager = new CSoundManager();
            manager.PlayCueAtPosition("ElectricHum", new Vector2(750, 0));
            manager.PlayCueAtPosition("Zap", new Vector2(0, 3000));
            // Volume is still 0 until the first Update sets it from the distance to the player.
            Assert.Equal(0f, CueOf(ActiveSounds(manager)[0]).GetVariable("Volume"));

            manager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60.0)));
            // After one update, the cue at x 750 has volume 50, and the cue 3000 units away is
            // silent.
            Assert.Equal(50f, CueOf(ActiveSounds(manager)[0]).GetVariable("Volume"), 3);
            Assert.Equal(0f, CueOf(ActiveSounds(manager)[1]).GetVariable("Volume"));
        }

        [Fact]
        public void FadingOutTheMusicStopsTheNamedCueOnceTheCategoryIsSilent()
        {
            CSoundManager manager = new CSoundManager();
            CSoundManager.PlayCueStatic("Menu");
            CSoundManager.PlayCueStatic("DeadWind");
            CSoundManager.FadeInMusic(0.1f);
            UpdateFor(manager, 0.3, () => false);

            // Both cues are still active 0.2 s into the 0.5 s fade. Within a further second Menu
            // is removed, while DeadWind, which was not named, keeps playing.
            CSoundManager.FadeOutMusic("Menu", 0.5f);
            UpdateFor(manager, 0.2, () => false);
            Assert.Equal(2, ActiveSounds(manager).Count);
            UpdateFor(manager, 1, () => ActiveSounds(manager).Count == 1);
            Cue left = CueOf(Assert.Single(ActiveSounds(manager).Cast<object>()));
            Assert.Equal("DeadWind", left.Name);
        }
    }
}
