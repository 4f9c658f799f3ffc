/*
 * Holds one layer's collision data: solid rectangles flagged as wall-slidable or not, plain
 * rectangles marked as deadly, and paths. The lists start empty and are filled or replaced through
 * the properties. DebugDraw overlays all three kinds: translucent fills whose alpha the
 * constructor sets, solid outlines drawn over them, and each path drawing itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX
{
    public class CCollisionLayer
    {
        private bool m_Visible = true;
        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// These are the fill colours for the two kinds of collision rectangle. The constructor
        /// lowers both alphas to 50 so the fills are translucent.
        /// </summary>
        private Color m_RectangleColour = Color.Magenta;
        private Color m_NonWallSlidableRectangleColour = Color.Yellow;

        /// <summary>
        /// Only the wall-slidable fill colour can be replaced here. A value set through it is used
        /// as given, without the alpha of 50 the constructor applies, and the magenta outline does
        /// not change with it.
        /// </summary>
        public Color Colour
        {
            get { return m_RectangleColour; }
            set { m_RectangleColour = value; }
        }

        private List<CPath> m_Paths;

        private List<CCollisionRectangle> m_Rectangles;
        public List<CCollisionRectangle> CollisionRectangles
        {
            get { return m_Rectangles; }
            set { m_Rectangles = value; }
        }

        private List<Rectangle> m_DeathRectangles;
        public List<Rectangle> DeathRectangles
        {
            get { return m_DeathRectangles; }
            set { m_DeathRectangles = value; }
        }

        public List<CPath> Paths
        {
            get { return m_Paths; }
            set { m_Paths = value; }
        }

        public CCollisionLayer()
        {
            m_Paths = new List<CPath>();
            m_Rectangles = new List<CCollisionRectangle>();
            m_DeathRectangles = new List<Rectangle>();
            m_RectangleColour.A = 50;
            m_NonWallSlidableRectangleColour.A = 50;
        }

        /// <summary>
        /// Orders two rectangles by their left edge, ascending, in the shape List.Sort accepts as a
        /// comparison. The overload below does the same for collision rectangles.
        /// </summary>
        private int CompareLeft(Rectangle a, Rectangle b)
        {
            return a.Left.CompareTo(b.Left);
        }

        private int CompareLeft(CCollisionRectangle a, CCollisionRectangle b)
        {
            return a.Left.CompareTo(b.Left);
        }

        public void DebugDraw(SpriteBatch sprite_batch)
        {
            // draw rectangles
            foreach (CCollisionRectangle rect in m_Rectangles)
            {
                // Non-slidable rectangles get the yellow fill and a yellow 2-wide outline in place
                // of magenta.
                Utils.DrawBoxFilled(sprite_batch, rect.Rectangle, rect.IsWallSlidable ? m_RectangleColour : m_NonWallSlidableRectangleColour);
                Utils.DrawBox(sprite_batch, rect.Rectangle, (rect.IsWallSlidable ? Color.Magenta : Color.Yellow), 2, 0f);
            }

            // draw all death rectangles
            foreach (Rectangle rect in m_DeathRectangles)
            {
                Utils.DrawBoxFilled(sprite_batch, rect, Color.Red);
                Utils.DrawBox(sprite_batch, rect, Color.Black, 2, 0f);
            }

            // draw all paths
            foreach (CPath path in m_Paths)
            {
                path.DebugDraw(sprite_batch);
            }
        }
    } // end of CCollisionLayer
}
