/*
 * Checks CSaveLoad persistence and its best-score rule. A back-buffer size and best score saved by
 * one game must be read back by a new CSaveLoad. A missing or truncated save file must leave every
 * default in place. The save folder is found from XDG_DATA_HOME, which
 * CTestGame.UseFreshSaveFolder prepares before the load test writes its own file there.
 */
using System;
using System.IO;
using SOLVEBEX.SaveLoad;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CSaveLoadTests
    {
        [Fact]
        public void BestScoreAndDisplaySettingsSurviveARestart()
        {
            using (CTestGame test = new CTestGame())
            {
                test.Game.GraphicsDeviceManager.PreferredBackBufferWidth = 1600;
                test.Game.GraphicsDeviceManager.PreferredBackBufferHeight = 900;
                test.Game.SaveLoad.UpdateScoreData("Content/MapData/a_level.bbg", 12, 30.5f);
                test.Game.SaveLoad.SaveGame();
                // Saving must already be finished when SaveGame returns, so the file is complete
                // before the game is disposed and read back below.
                Assert.False(test.Game.SaveLoad.IsLoadingOrSaving);
            }

            // A new CSaveLoad, created after the game is gone, plays the part of a restart.
            CSaveLoad loaded = new CSaveLoad();
            loaded.LoadGame();
            Assert.Equal(1600, loaded.SaveData.m_Resolution.X);
            Assert.Equal(900, loaded.SaveData.m_Resolution.Y);
            CScoreData score = loaded.GetScoreDataForLevel("Content/MapData/a_level.bbg");
            Assert.Equal(12, score.m_Score);
            Assert.Equal(30.5f, score.m_Age);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<CSaveData><m_FullScreen>true</m_FullScreen><m_Resolution><X>16")]
        public void LoadingWithNoSaveOrAnUnreadableOneKeepsTheDefaults(string save_text)
        {
            CTestGame.UseFreshSaveFolder();
            if (save_text != null)
            {
                string folder = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "SOLVEBEX", "Trail");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "SaveData"), save_text);
            }
            CSaveLoad save_load = new CSaveLoad();
            save_load.LoadGame();
            Assert.False(save_load.IsLoadingOrSaving);
            Assert.Equal(1280, save_load.SaveData.m_Resolution.X);
            Assert.Equal(720, save_load.SaveData.m_Resolution.Y);
            Assert.False(save_load.SaveData.m_FullScreen);
            Assert.False(save_load.SaveData.m_PlayedFirstLevel);
            // An unknown level yields an empty score record rather than null, so m_LevelPath can
            // be read without a null check.
            Assert.Equal("", save_load.GetScoreDataForLevel("any").m_LevelPath);
        }

        [Fact]
        public void AHigherScoreOrAnEqualScoreWithAGreaterAgeReplacesTheBest()
        {
            CSaveLoad save_load = new CSaveLoad();
            // Worked sequence: 10 at age 20 stays best against 8 at age 50. An equal 10 at age 25
            // replaces it, while 10 at age 5 does not. Then 11 at age 1 wins on score alone. Only
            // one record is kept for the level throughout.
            save_load.UpdateScoreData("level", 10, 20f);
            save_load.UpdateScoreData("level", 8, 50f);
            Assert.Equal(10, save_load.GetScoreDataForLevel("level").m_Score);
            Assert.Equal(20f, save_load.GetScoreDataForLevel("level").m_Age);

            save_load.UpdateScoreData("level", 10, 25f);
            Assert.Equal(25f, save_load.GetScoreDataForLevel("level").m_Age);
            save_load.UpdateScoreData("level", 10, 5f);
            Assert.Equal(25f, save_load.GetScoreDataForLevel("level").m_Age);

            save_load.UpdateScoreData("level", 11, 1f);
            Assert.Equal(11, save_load.GetScoreDataForLevel("level").m_Score);
            Assert.Equal(1f, save_load.GetScoreDataForLevel("level").m_Age);
            Assert.Single(save_load.SaveData.m_ScoreData);
        }
    }
}
