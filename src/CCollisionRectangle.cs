/*
 * Pairs an integer rectangle with a flag saying whether it can be slid along as a wall. It exposes
 * the rectangle's edges, position and centre directly so callers need not unwrap it.
 */
using Microsoft.Xna.Framework;

namespace SOLVEBEX
{
    public class CCollisionRectangle
    {
        #region properties
        private Rectangle m_Rectangle;
        private bool m_IsWallSlidable;

        public CCollisionRectangle()
        {
            // A default instance is an empty rectangle at the origin and counts as wall-slidable.
            m_Rectangle = Rectangle.Empty;
            m_IsWallSlidable = true;
        }

        public CCollisionRectangle(int x, int y, int width, int height, bool is_wall_slidable)
        {
            m_Rectangle = new Rectangle(x, y, width, height);
            m_IsWallSlidable = is_wall_slidable;
        }

        public Rectangle Rectangle
        {
            get { return m_Rectangle; }
            set { m_Rectangle = value; }
        }

        public bool IsWallSlidable
        {
            get { return m_IsWallSlidable; }
            set { m_IsWallSlidable = value; }
        }

        public int Top
        {
            get { return m_Rectangle.Top; }
        }

        public int Bottom
        {
            get { return m_Rectangle.Bottom; }
        }

        public int Left
        {
            get { return m_Rectangle.Left; }
        }

        public int Right
        {
            get { return m_Rectangle.Right; }
        }

        public int X
        {
            get { return m_Rectangle.X; }
            // Rectangle is a struct, so X and Y write the stored field in place. Changing X on the
            // value returned by the Rectangle property would only alter a copy.
            set { m_Rectangle.X = value; }
        }

        public int Y
        {
            get { return m_Rectangle.Y; }
            set { m_Rectangle.Y = value; }
        }

        public Point Center
        {
            // The centre uses integer halves, so a 5-wide rectangle at X 0 has a centre X of 2.
            get { return m_Rectangle.Center; }
        }
        #endregion
    } // end of CCollisionRectangle 
}
