/*
 * Turns the player's progress through the current level into an age and keeps the highest age
 * reached. Update measures how far the player has moved from the level's start position toward its
 * end position, along the axis on which those two lie furthest apart. It scales that distance to
 * GUIConstants.MAX_AGE and stores the result only when it rises. GetTextForAge formats an age as
 * years, plus months when under ten, and Reset clears the record.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SOLVEBEX.GUI
{
    public class CPlayerAge
    {
        float m_HighestPlayerAgeReached;
        public float PlayerAge
        {
            get { return m_HighestPlayerAgeReached; }
            set { m_HighestPlayerAgeReached = value; }
        }

        public CPlayerAge()
        {
            
        }

        // if current age is longer than previous, reset to current
        public void Update(GameTime game_time)
        {      
            // No progress is recorded while the world is dead or before a game instance exists.
            if((Game1.Instance != null) && !Game1.Instance.IsWorldDead)
            {
                Vector2 cur = Game1.GetPlayerPosition();
                Vector2 start = Game1.Instance.CurrentLevel.PlayerEndPos;  // inverted
                Vector2 goal = Game1.Instance.CurrentLevel.PlayerStartPos; // inverted
                Vector2 goal_diff = (start - goal);

                float max_offset = 0;
                float offset = 0;

                // For example, start and end lie 400 apart in X and 100 in Y, so X is used. A
                // player 100 to the right of the start position is then a quarter of the way
                // along, giving a quarter of MAX_AGE.
                Vector2 player_offset = cur - goal;

                // if start and goal are closer in y then calculate distances using x
                if (Math.Abs(goal_diff.X) >= Math.Abs(goal_diff.Y))
                {
                    max_offset = goal_diff.X;
                    offset = player_offset.X;
                }
                else
                {
                    max_offset = goal_diff.Y;
                    offset = player_offset.Y;
                }

                // A player on the far side of the start position from the end counts as having
                // made no progress.
                if(((max_offset >= 0) && (offset < 0)) || ((max_offset < 0) && (offset >= 0)))
                {
                    offset = 0;
                }

                offset = Math.Abs(offset);
                max_offset = Math.Abs(max_offset);

                if (offset > 0)
                {
                    // An age above MAX_AGE, from a player beyond the end position, is not stored,
                    // so the record keeps its previous value.
                    float cur_age = ((offset / max_offset) * GUIConstants.MAX_AGE);

                    // is highest
                    if (cur_age > m_HighestPlayerAgeReached)
                    {
                        // max age is 100 years
                        if (cur_age <= GUIConstants.MAX_AGE)
                        {
                            m_HighestPlayerAgeReached = cur_age;
                        }
                    }
                }
            }
        }

        public string GetTextForAge(float age)
        {
            string retval = GUIConstants.AGE;

            int whole_number = (int)Math.Floor(age);

            retval += whole_number.ToString() + GUIConstants.YEARS;

            // Under 10 years the months are counted up in twelfths, so 2.3 gives "2 years and 4
            // months" and 2.95 gives "2 years and 12 months".
            if (age < 10)
            {
                retval += GUIConstants.AND;

                float left = age - whole_number;
                float cur_month = 0;
                // The loop ends at the first twelfth that is not below the fractional part, so the
                // month count is that part rounded up to whole twelfths.
                for (int i = 0; i <= 12; i++)
                {
                    if (left <= cur_month)
                    {
                        retval += i.ToString() + GUIConstants.MONTHS;
                        break;
                    }

                    cur_month += 1.0f / 12.0f;
                }
            }

            retval += " old.";

            return retval;
        }

        public void Reset()
        {
            m_HighestPlayerAgeReached = 0;
        }
    }
}
