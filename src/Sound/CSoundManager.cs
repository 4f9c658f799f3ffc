/*
 * Plays XACT cues and keeps each one in a list under an integer handle so it can later be stopped,
 * paused or resumed. The constructor loads the engine and banks and publishes itself as the static
 * Instance; the static wrappers use it and do nothing when it is null. Update pumps the audio
 * engine, steps any music fade, replays stopped looping cues and sets the volume of positional
 * cues from the player's distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace SOLVEBEX.Sound
{
    /// <summary>
    /// Per-cue record; its handle stays fixed even when a looping sound's cue object is replaced.
    /// </summary>
    class CSoundInfo
    {
        public Cue m_Cue;
        public int m_Handle;
        public Boolean m_Loop;
        public Boolean m_UsePosition;
        public Vector2 m_Position;

        public CSoundInfo(Cue new_cue, int handle, ref Vector2 pos, Boolean loop, bool use_pos)
        {
            m_Cue = new_cue;
            m_Handle = handle;
            m_Loop = loop;
            m_Position = pos;
            m_UsePosition = use_pos;
        }
    }

    public class CSoundManager
    {
        public const int INVALID_SOUND_HANDLE = -1;
        /// <summary>
        /// At or beyond this distance a positional cue gets volume 0.
        /// </summary>
        static float MAX_DISTANCE_TO_PLAY_SOUNDS = 1500.0f;
        private AudioEngine m_Engine;
        private SoundBank m_SoundBank;
        private WaveBank m_WaveBank;

        private List<CSoundInfo> m_ActiveSounds = new List<CSoundInfo>();
        /// <summary>
        /// Next handle to issue; 0 and -1 are never issued.
        /// </summary>
        private int m_HandleIndex = 1;

        private AudioCategory m_MusicCategory;
        /// <summary>
        /// Starts at 0 and moves toward m_TargetMusicVolume by m_FadeAmountPerSecond; a positive
        /// rate lowers the volume and a negative one raises it.
        /// </summary>
        private float m_MusicVolume;
        private float m_TargetMusicVolume;
        private float m_FadeAmountPerSecond;
        private String m_MusicToStopPlayingWhenFaded = "";

        public static CSoundManager Instance = null;

        public static int PlayCueStatic(String cue_name, Boolean loop = false)
        {
            if (Instance != null)
            {
                // Positional volume is disabled here, so the cue keeps whatever volume the sound
                // bank gives it.
                return Instance.PlayCueAtPosition(cue_name, Vector2.Zero, false, loop);
            }

            return INVALID_SOUND_HANDLE;
        }
        public static int PlayCueStaticAtPosition(String cue_name, Vector2 position, Boolean use_pos = true, Boolean loop = false)
        {
            if (Instance != null)
            {
                return Instance.PlayCueAtPosition(cue_name, position, use_pos, loop);
            }

            return INVALID_SOUND_HANDLE;
        }

        public static void RemoveSoundWithHandleStatic(int handle, AudioStopOptions stop_option = AudioStopOptions.Immediate)
        {
            if (Instance != null)
            {
                Instance.RemoveSoundWithHandle(handle, stop_option);
            }
        }

        /// <summary>
        /// The rate covers the full scale in time_to_take seconds, so 2 seconds gives 0.5 per
        /// second. The 0.0001 floor avoids dividing by zero and makes a zero time fade almost at
        /// once. The named cue is stopped when the volume reaches 0.
        /// </summary>
        public static void FadeOutMusic(String music_name, float time_to_take)
        {
            if (Instance != null)
            {
                Instance.m_TargetMusicVolume = 0.0f;
                time_to_take = Math.Max(time_to_take, 0.0001f);
                Instance.m_FadeAmountPerSecond = (1.0f / time_to_take);
                Instance.m_MusicToStopPlayingWhenFaded = music_name;
            }
        }
        public static void FadeInMusic(float time_to_take)
        {
            if (Instance != null)
            {
                Instance.m_TargetMusicVolume = 1.0f;
                time_to_take = Math.Max(time_to_take, 0.0001f);
                // The rate is negative because HandleMusicFading subtracts it, so the volume rises
                // toward 1.
                Instance.m_FadeAmountPerSecond = -(1.0f / time_to_take);
            }
        }
        public CSoundManager()
        {
            // The most recently constructed manager becomes the one the static methods use.
            Instance = this;
            m_Engine = new AudioEngine("Content\\Sounds\\Sounds.xgs");
            m_SoundBank = new SoundBank(m_Engine, "Content\\Sounds\\Sound Bank.xsb");
            m_WaveBank = new WaveBank(m_Engine, "Content\\Sounds\\Wave Bank.xwb");
            m_MusicCategory = m_Engine.GetCategory("Music");
        }

        public int PlayCueAtPosition(String cue_name, Vector2 position, Boolean use_pos = true, Boolean loop = false)
        {
            int ret = INVALID_SOUND_HANDLE;
            try
            {
                Cue new_cue = m_SoundBank.GetCue(cue_name);
                if (use_pos)
                {
                    // Positional cues start silent and get their distance-based volume on the next
                    // Update instead of sounding at full level first.
                    new_cue.SetVariable("Volume", 0);
                }
                new_cue.Play();

                m_ActiveSounds.Add(new CSoundInfo(new_cue, m_HandleIndex, ref position, loop, use_pos));

                ret = m_HandleIndex;

                // Wraps to 1 after Int32.MaxValue - 1 has been issued, so the counter never
                // overflows; after wrapping, older handles can be issued again.
                if (m_HandleIndex < Int32.MaxValue - 1)
                {
                    m_HandleIndex++;
                }
                else
                {
                    m_HandleIndex = 1;
                }
            }
            catch (Exception e)
            {
                // Failures from GetCue or Play are logged and leave ret at -1 without using up a
                // handle.
                Utils.DumpException(e);
            }

            return ret;
        }

        private void HandleMusicFading(GameTime game_time)
        {
            //Fading in or out?
            if (m_MusicVolume != m_TargetMusicVolume)
            {
                // Fading out over 2 s at 60 frames per second, for example, lowers the volume
                // about 0.0083 per frame. The clamp makes it land exactly on 0 or 1, so the
                // equality test ends the fade.
                m_MusicVolume -= m_FadeAmountPerSecond * (float)game_time.ElapsedGameTime.TotalSeconds;
                m_MusicVolume = MathHelper.Clamp(m_MusicVolume, 0.0f, 1.0f);
                m_MusicCategory.SetVolume(m_MusicVolume);

                // Only a completed fade-out with a music name set stops a cue. The first active
                // cue with that name is stopped and removed, and the break leaves the loop before
                // the changed list is enumerated again.
                if (m_MusicVolume == m_TargetMusicVolume &&
                    m_MusicVolume == 0.0f &&
                    m_MusicToStopPlayingWhenFaded != "")
                {
                    foreach (CSoundInfo info in m_ActiveSounds)
                    {
                        if (info.m_Cue.Name == m_MusicToStopPlayingWhenFaded)
                        {
                            info.m_Cue.Stop(AudioStopOptions.Immediate);
                            m_ActiveSounds.Remove(info);
                            break;
                        }
                    }
                }
            }

        }

        public void Update(GameTime game_time)
        {
            //Calls the update method.
            m_Engine.Update();

            HandleMusicFading(game_time);

            //Keep track of the sounds we have to remove
            List<CSoundInfo> sounds_to_remove = new List<CSoundInfo>();

            //Get the player's position and use it to calculate the volume
            Vector2 player_pos = Game1.GetPlayerPosition();

            //Loop through the list playing sounds
            foreach (CSoundInfo info in m_ActiveSounds)
            {
                // A stopped XNA cue cannot be played again, so a looping sound gets a fresh cue by
                // name under the same handle. A stopped one-shot is queued for removal, since
                // removing it now would break the enumeration.
                if (info.m_Cue.IsStopped)
                {
                    if (info.m_Loop)
                    {
                        try
                        {
                            //Restart the cue if it's looping
                            info.m_Cue = m_SoundBank.GetCue(info.m_Cue.Name);
                            info.m_Cue.Play();
                        }
                        catch (Exception e)
                        {
                            Utils.DumpException(e);
                        }
                    }
                    else
                    {
                        //Not looping, mark the sound for deletion
                        sounds_to_remove.Add(info);
                    }
                }
                else if (info.m_UsePosition)
                {
                    //Use the distance calc to change the sound
                    float distance_to_player = (player_pos - info.m_Position).Length();
                    // The fall-off is linear: 375 units away gives 1 - 375/1500 = 0.75, which is
                    // sent to the cue's "Volume" variable as 75. Beyond 1500 the volume is 0.
                    distance_to_player = MathHelper.Max(distance_to_player, 0.01f);
                    float sound_vol = (distance_to_player > MAX_DISTANCE_TO_PLAY_SOUNDS) ? 0.0f : 1.0f - (distance_to_player / MAX_DISTANCE_TO_PLAY_SOUNDS);
                    sound_vol *= 100.0f;
                    sound_vol = MathHelper.Clamp(sound_vol, 0.0f, 100.0f);
                    info.m_Cue.SetVariable("Volume", sound_vol);
                }
            }

            //Remove all the sounds which aren't playing anymore
            foreach (CSoundInfo info in sounds_to_remove)
            {
                m_ActiveSounds.Remove(info);
            }
        }

        public void RemoveSoundWithHandle(int handle, AudioStopOptions stop_option = AudioStopOptions.Immediate)
        {
            //Get the sound with that handle, stop playing it and remove it from the list
            foreach (CSoundInfo info in m_ActiveSounds)
            {
                // Removal happens inside the foreach, so the break is required; an unknown handle
                // does nothing.
                if (info.m_Handle == handle)
                {
                    info.m_Cue.Stop(stop_option);
                    m_ActiveSounds.Remove(info);
                    break;
                }
            }
        }

        public void TogglePauseOnActiveSounds(bool pause)
        {
            foreach (CSoundInfo info in m_ActiveSounds)
            {
                if (pause)
                {
                    // Pausing skips cues already paused, stopped or stopping, and resuming only
                    // touches paused cues that are not stopped.
                    if (!info.m_Cue.IsPaused && !info.m_Cue.IsStopped && !info.m_Cue.IsStopping)
                        info.m_Cue.Pause();
                }
                else
                {
                    if (info.m_Cue.IsPaused && !info.m_Cue.IsStopped && !info.m_Cue.IsStopping)
                        info.m_Cue.Resume();
                }
            }
        }

        /// <summary>
        /// Stops every cue still running at once and empties the list, so earlier handles no longer
        /// match anything.
        /// </summary>
        public void RemoveAllActiveSounds()
        {
            foreach (CSoundInfo info in m_ActiveSounds)
            {
                
                    if (!info.m_Cue.IsStopped)
                        info.m_Cue.Stop(AudioStopOptions.Immediate);
            }
            m_ActiveSounds.Clear();
        }
    }
}
