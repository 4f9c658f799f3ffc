/*
 * Advances a position linearly by a stored velocity: for velocity (100,0) and 0.5 elapsed, (10,10)
 * becomes (60,10).
 */
using Microsoft.Xna.Framework;


namespace SOLVEBEX.ComponentClasses
{
    public class CSpriteBasicMotionController
    {
        //Local vars
        Vector2 m_Velocity = Vector2.Zero;

        //Constructors
        public CSpriteBasicMotionController()
        { }

        //Setters/Getters
        public Vector2 Velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }


        //Functions
        public Vector2 GetNewPosition(Vector2 current_pos, double elapsed_time)
        {
            // Elapsed time is cast to float before scaling, matching Vector2's float components.
            return Velocity * (float)elapsed_time + current_pos;
        }
    }
}
