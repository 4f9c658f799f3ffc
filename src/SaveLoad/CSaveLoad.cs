/*
 * Holds the player's settings and best scores in a CSaveData object and writes it to or reads it
 * from a storage container as XML. SaveGame and LoadGame each open the storage device selector
 * asynchronously. The callbacks SaveToDevice and LoadFromDevice open the container, serialize or
 * deserialize CSaveData, and then clear the saving or loading flag that IsLoadingOrSaving reports.
 * UpdateScoreData and GetScoreDataForLevel work on the in-memory score list, which reaches storage
 * only on the next save.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SOLVEBEX.SaveLoad
{
    public class CScoreData
    {
        /// <summary>
        /// Public fields and parameterless constructors let XmlSerializer write and rebuild these
        /// types.
        /// </summary>
        public string m_LevelPath = "";
        public int m_Score;
        public float m_Age;
        public CScoreData()
        {

        }
        public CScoreData(string level_path, int score, float age)
        {
            m_LevelPath = level_path;
            m_Score = score;
            m_Age = age;
        }
    }
    public class CSaveData
    {
        public CSaveData()
        {
            m_PlayedFirstLevel = false;
            m_ScoreData.Clear();
        }
        public bool m_PlayedFirstLevel;
        public bool m_FullScreen = false;
        /// <summary>
        /// Default settings, which stay in use until a load replaces them.
        /// </summary>
        public Microsoft.Xna.Framework.Point m_Resolution = new Microsoft.Xna.Framework.Point(1280, 720);
        public List<CScoreData> m_ScoreData = new List<CScoreData>();
    }
    public class CSaveLoad
    {
        const string SAVE_FOLDER_NAME = @"Trail";
        const string SAVE_FILE_NAME = @"SaveData";

        CSaveData m_SaveData;
        public CSaveData SaveData
        {
            get { return m_SaveData; }
        }

        public CSaveLoad()
        {
            m_SaveData = new CSaveData();
        }

        StorageDevice m_StorageDevice;

        /// <summary>
        /// Set when a selector is opened and cleared by its callback; IsLoadingOrSaving reports
        /// either one.
        /// </summary>
        bool m_IsSaving = false;
        bool m_IsLoading = false;

        public bool IsLoadingOrSaving
        {
            get { return (m_IsSaving || m_IsLoading); }
        }

        public void SaveGame()
        {
            m_StorageDevice = null;
            // The save records the graphics settings in effect at the time of saving.
            this.UpdateGraphicsData();
            // The flag is set before the selector starts, as its callback may run at once and
            // clear it.
            m_IsSaving = true;
            StorageDevice.BeginShowSelector(Microsoft.Xna.Framework.PlayerIndex.One, new AsyncCallback(this.SaveToDevice), null);
        }

        public void UpdateGraphicsData()
        {
            var graphics = Game1.Instance.GraphicsDeviceManager;
            m_SaveData.m_Resolution.X = graphics.PreferredBackBufferWidth;
            m_SaveData.m_Resolution.Y = graphics.PreferredBackBufferHeight;
            m_SaveData.m_FullScreen = graphics.IsFullScreen;
        }

        void SaveToDevice(IAsyncResult result)
        {
            m_StorageDevice = StorageDevice.EndShowSelector(result);
            if (m_StorageDevice != null && m_StorageDevice.IsConnected)
            {
                IAsyncResult nested_result = m_StorageDevice.BeginOpenContainer(SAVE_FOLDER_NAME, null, null);
                result.AsyncWaitHandle.WaitOne();
                StorageContainer container = m_StorageDevice.EndOpenContainer(nested_result);

                // Deleting first means the new file starts empty, so no bytes of a longer earlier
                // save remain.
                if (container.FileExists(SAVE_FILE_NAME))
                {
                    container.DeleteFile(SAVE_FILE_NAME);
                }

                Stream file = container.CreateFile(SAVE_FILE_NAME);
                XmlSerializer serializer = new XmlSerializer(typeof(CSaveData));
                serializer.Serialize(file, m_SaveData);
                file.Close();
                container.Dispose();

                result.AsyncWaitHandle.Close();
            }
            // Cleared also when the selector was cancelled or the device is gone.
            m_IsSaving = false;
        }

        public void LoadGame()
        {
            // A load requested during a save is dropped, not queued.
            if (!m_IsSaving)
            {
                m_IsLoading = true;
                m_StorageDevice = null;
                StorageDevice.BeginShowSelector(Microsoft.Xna.Framework.PlayerIndex.One, new AsyncCallback(this.LoadFromDevice), null);
            }
        }

        void LoadFromDevice(IAsyncResult result)
        {
            m_StorageDevice = StorageDevice.EndShowSelector(result);
            // A cancelled selector gives no device, and the defaults stay in place.
            if (m_StorageDevice == null || !m_StorageDevice.IsConnected)
            {
                m_IsLoading = false;
                return;
            }
            IAsyncResult nested_result = m_StorageDevice.BeginOpenContainer(SAVE_FOLDER_NAME, null, null);
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container = m_StorageDevice.EndOpenContainer(nested_result);
            result.AsyncWaitHandle.Close();

            if (container.FileExists(SAVE_FILE_NAME))
            {
                Stream file = container.OpenFile(SAVE_FILE_NAME, FileMode.Open);
                XmlSerializer serializer = new XmlSerializer(typeof(CSaveData));
                // The reader refuses DTDs and resolves no external resources.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                try
                {
                    // The loaded object replaces m_SaveData as a whole, so scores added in memory
                    // since the last save are lost.
                    m_SaveData = (CSaveData)(serializer.Deserialize(XmlReader.Create(file, settings)));
                }
                catch (InvalidOperationException)
                {
                    // A save that cannot be read leaves the defaults in place.
                }
                finally
                {
                    file.Close();
                }
            }
            container.Dispose();

            // Cleared whether or not a save file existed, leaving defaults in place when none is
            // found or it cannot be read.
            m_IsLoading = false;
        }

        public void UpdateScoreData(string level_path, int score, float age)
        {
            foreach (var score_data in m_SaveData.m_ScoreData)
            {
                if (score_data.m_LevelPath == level_path)
                {
                    // A higher score wins, and on a tie the greater age wins: with 50 at age 12
                    // stored, 50 at age 15.5 replaces it and 40 does not.
                    if (score_data.m_Score < score || (score_data.m_Score == score && age > score_data.m_Age))
                    {
                        score_data.m_Score = score;
                        score_data.m_Age = age;
                    }
                    // Only the first entry with this path is considered.
                    return;
                }
            }
            // A level seen for the first time is appended.
            m_SaveData.m_ScoreData.Add(new CScoreData(level_path, score, age));
        }

        public CScoreData GetScoreDataForLevel(string level_path)
        {
            foreach (var score_data in m_SaveData.m_ScoreData)
            {
                if (score_data.m_LevelPath == level_path)
                {
                    // The stored object itself is returned, so changes to it change the save data.
                    return score_data;
                }
            }
            // An unknown level gets a new entry that is not stored, with an empty path, score 0
            // and age 0.
            return new CScoreData();
        }
    }
}
