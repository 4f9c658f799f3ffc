/*
 * Unit tests of CLevelList that need no game: sorting by level order, scrolling a window of rows,
 * and random picking among unplayed levels. MakeList builds entries whose names and paths come
 * from each order number.
 */
using System;
using XMLDataTypes;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CLevelListTests
    {
        /// <summary>
        /// Order n gives the name Level n and the path leveln.bbg, and entries are added in the
        /// order given.
        /// </summary>
        private static CLevelList MakeList(params int[] orders)
        {
            CLevelList list = new CLevelList();
            foreach (int order in orders)
            {
                list.Levels.Add(new CLevelInfo { LevelName = "Level " + order, LevelOrder = order, LevelPath = "level" + order + ".bbg" });
            }
            return list;
        }

        [Fact]
        public void SortingOrdersByLevelOrder()
        {
            CLevelList list = MakeList(2, 0, 1);
            list.SortLevelInfos();
            Assert.Equal(new[] { 0, 1, 2 }, list.Levels.ConvertAll(l => l.LevelOrder));
            list.SetSelectedLevelIndex(1);
            Assert.Equal("level1.bbg", list.GetSelectedLevel());
        }

        [Fact]
        public void ScrollingKeepsTheSelectionAmongTheRowsShownAndStopsAtBothEnds()
        {
            CLevelList list = MakeList(0, 1, 2, 3);
            list.SetMaxDisplayed(2);

            // Scrolling up at the top keeps the selection at 0.
            list.ScrollUp();
            Assert.Equal(0, list.GetCurrentSelectionIndex());

            list.ScrollDown();
            Assert.Equal(0, list.GetCurrentScrollOffset());
            // The second Down moves the selection to 2, past the two rows shown, so the offset
            // follows to 1. Two more Downs stop at the last row, 3, with offset 2. Two Ups then
            // bring the selection to 1, the top row shown, so the offset drops to 1.
            list.ScrollDown();
            Assert.Equal(2, list.GetCurrentSelectionIndex());
            Assert.Equal(1, list.GetCurrentScrollOffset());
            list.ScrollDown();
            list.ScrollDown();
            Assert.Equal(3, list.GetCurrentSelectionIndex());
            Assert.Equal(2, list.GetCurrentScrollOffset());

            list.ScrollUp();
            list.ScrollUp();
            Assert.Equal(1, list.GetCurrentSelectionIndex());
            Assert.Equal(1, list.GetCurrentScrollOffset());
        }

        [Fact]
        public void RandomPickTakesUnplayedLevelsUntilAllArePlayedThenStartsAgain()
        {
            CLevelList list = MakeList(0, 1, 2);
            // A fixed seed keeps the picks the same on every run.
            Random rand = new Random(7);
            list.SetLevelAsPlayed("level0.bbg");
            list.SetLevelAsPlayed("level2.bbg");
            // With levels 0 and 2 played, every pick is level 1.
            for (int i = 0; i < 10; ++i)
            {
                list.RandomlyPickLevel(ref rand);
                Assert.Equal("level1.bbg", list.GetSelectedLevel());
            }

            // With all three played, picking starts again; because each pick is marked played, all
            // three are picked within 30 tries.
            list.SetLevelAsPlayed("level1.bbg");
            bool[] picked = new bool[3];
            for (int i = 0; i < 30; ++i)
            {
                list.RandomlyPickLevel(ref rand);
                picked[list.GetCurrentSelectionIndex()] = true;
                list.SetLevelAsPlayed(list.GetSelectedLevel());
            }
            Assert.All(picked, Assert.True);
        }
    }
}
