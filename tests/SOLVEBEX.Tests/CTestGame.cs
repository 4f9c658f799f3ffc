using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SOLVEBEX;
using Xunit;

// Game1 is a singleton and MonoGame's keyboard is process-wide: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLVEBEX.Tests
{
    /// <summary>
    /// Runs the real Game1 frame by frame, with keys held and let go as a player would, and its
    /// saves in a folder of its own.
    /// </summary>
    internal sealed class CTestGame : IDisposable
    {
        public Game1 Game;
        private List<Keys> m_Keys;

        public CTestGame()
        {
            UseFreshSaveFolder();
            Game = new Game1();
            Game.RunOneFrame();
            m_Keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            m_Keys.Clear();
        }

        public static void UseFreshSaveFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "solvebex-tests-" + Guid.NewGuid().ToString("N")));
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the given seconds of game time.
        /// </summary>
        public void FramesUntil(Func<bool> condition, double seconds)
        {
            for (int i = 0; i < seconds * 60 && !condition(); ++i)
            {
                Game.RunOneFrame();
            }
            Assert.True(condition());
        }

        public void Hold(Keys key)
        {
            m_Keys.Add(key);
        }

        public void Release(Keys key)
        {
            m_Keys.Remove(key);
        }

        public void Tap(Keys key)
        {
            Hold(key);
            Frames(2);
            Release(key);
            Frames(2);
        }

        public CPlayer Player
        {
            get { return Field<CPlayer>(Game, "m_Player"); }
        }

        public float Health
        {
            get { return Field<float>(Player, "m_PlayerHealth"); }
        }

        /// <summary>
        /// Puts the player at a place of the level, then lets it settle there.
        /// </summary>
        public void PutPlayerAt(float x, float y, int frames = 10)
        {
            Player.StartPlayer(new Vector2(x, y));
            Frames(frames);
        }

        public static object Get(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }
            throw new MissingFieldException(name);
        }

        public T Field<T>(object owner, string name)
        {
            return (T)Get(owner, name);
        }

        public string MenuState
        {
            get { return typeof(SOLVEBEX.GUI.CFrontEnd).GetProperty("CurrentMenuState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.FrontEnd).ToString(); }
        }

        /// <summary>
        /// From the start to the splash screen: the logo placeholder plays for its length.
        /// </summary>
        public void ToSplashScreen()
        {
            FramesUntil(() => MenuState == "SPLASH_SCREEN", 10);
        }

        /// <summary>
        /// From the splash screen into the picked level, until the front end has faded out.
        /// </summary>
        public void StartLevel()
        {
            Tap(Keys.Space);
            FramesUntil(() => !Game.FrontEnd.Visible, 15);
        }

        public void Dispose()
        {
            m_Keys.Clear();
            // A disposed game shuts OpenAL down for the process; the next games keep using it.
            FieldInfo sound_state = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            object state = sound_state.GetValue(null);
            sound_state.SetValue(null, Enum.Parse(sound_state.FieldType, "NotInitialized"));
            Game.Dispose();
            sound_state.SetValue(null, state);
            Game1.Instance = null;
        }
    }
}
