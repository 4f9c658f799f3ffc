using System;
using System.Collections.Generic;

namespace XMLDataTypes
{
    /// <summary>
    /// One entry of the level list: the name shown, its place in the list and the level file.
    /// </summary>
    public class CLevelInfo
    {
        public string LevelName = "";
        public int LevelOrder;
        /// <summary>
        /// Relative to the game's working folder, as CLevel.Load opens it.
        /// </summary>
        public string LevelPath = "";

        // Private, so the content pipeline neither writes nor reads it.
        private bool m_PlayedThisRun = false;
        public bool IsPlayedThisRun()
        {
            return m_PlayedThisRun;
        }
        public void SetPlayedThisRun(bool played)
        {
            m_PlayedThisRun = played;
        }
    }

    /// <summary>
    /// The levels that can be played, with the selection and the rows shown of them.
    /// </summary>
    public class CLevelList
    {
        public List<CLevelInfo> Levels = new List<CLevelInfo>();

        private int m_MaxDisplayed = 1;
        private int m_ScrollOffset = 0;
        private int m_SelectedIndex = 0;

        public void SortLevelInfos()
        {
            Levels.Sort((a, b) => a.LevelOrder.CompareTo(b.LevelOrder));
        }

        public void SetMaxDisplayed(int max_displayed)
        {
            m_MaxDisplayed = Math.Max(1, max_displayed);
        }

        public int GetMaxDisplayed()
        {
            return m_MaxDisplayed;
        }

        public int GetCurrentScrollOffset()
        {
            return m_ScrollOffset;
        }

        public int GetCurrentSelectionIndex()
        {
            return m_SelectedIndex;
        }

        public void ScrollUp()
        {
            if (m_SelectedIndex > 0)
            {
                m_SelectedIndex--;
                m_ScrollOffset = Math.Min(m_ScrollOffset, m_SelectedIndex);
            }
        }

        public void ScrollDown()
        {
            if (m_SelectedIndex < Levels.Count - 1)
            {
                m_SelectedIndex++;
                // The selection stays on the last of the rows shown.
                m_ScrollOffset = Math.Max(m_ScrollOffset, m_SelectedIndex - m_MaxDisplayed + 1);
            }
        }

        public void SetSelectedLevelIndex(int index)
        {
            m_SelectedIndex = index;
        }

        public string GetSelectedLevel()
        {
            return Levels[m_SelectedIndex].LevelPath;
        }

        /// <summary>
        /// Picks among the levels not played in this run; once all are played, among all again.
        /// </summary>
        public void RandomlyPickLevel(ref Random rand)
        {
            List<int> unplayed = new List<int>();
            for (int i = 0; i < Levels.Count; ++i)
            {
                if (!Levels[i].IsPlayedThisRun())
                {
                    unplayed.Add(i);
                }
            }

            if (unplayed.Count == 0)
            {
                for (int i = 0; i < Levels.Count; ++i)
                {
                    Levels[i].SetPlayedThisRun(false);
                    unplayed.Add(i);
                }
            }

            SetSelectedLevelIndex(unplayed[rand.Next(unplayed.Count)]);
        }

        public void SetLevelAsPlayed(string level_path)
        {
            foreach (CLevelInfo level in Levels)
            {
                if (level.LevelPath == level_path)
                {
                    level.SetPlayedThisRun(true);
                }
            }
        }
    }
}
