using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX
{
    public class CPath
    {
        public List<Vector2> m_Points;
        public List<PathIntersection> m_PathIntersections;

        public CPath()
        {
            m_Points = new List<Vector2>();
            m_PathIntersections = new List<PathIntersection>();
        }

        public bool IsValidPath()
        {
            // At least two points are needed to make one section.
            return (m_Points.Count > 1);
        }

        public void DebugDraw(SpriteBatch sprite_batch)
        {
            for (int i = 0; i < m_Points.Count - 1; i++)
            {
                Utils.DrawLine(sprite_batch, m_Points[i], m_Points[i + 1], Color.Magenta, 2, 0.0f);
            }
        }

        /// <summary>
        /// Either point order is accepted, so sections can run right to left. A shared end point
        /// goes to the earlier section; returns Constants.INVALID_INDEX when x is off the path.
        /// </summary>
        public int GetSectionContainingX(float x)
        {
            //Loop through the sections until we find on it lays in x, return -1 if the x value is invalid
            for (int i = 0; i < m_Points.Count - 1; i++)
            {
                float left = m_Points[i].X;
                float right = m_Points[i + 1].X;

                //Check if x is in the range
                if ((x >= left && x <= right) || (x <= left && x >= right))
                {
                    return i;
                }
            }

            return Constants.INVALID_INDEX;
        }

        /// <summary>
        /// Linear interpolation along section index; a vertical section with equal X at both ends
        /// divides by zero.
        /// </summary>
        public float GetInterpolatedY(int index, float x)
        {
            return ((m_Points[index + 1].Y - m_Points[index].Y) * ((x - m_Points[index].X) / (m_Points[index + 1].X - m_Points[index].X))) + m_Points[index].Y;
        }

        public Vector2 GetPositionOfPoint(int index)
        {
            // An index past the end gives Vector2.Zero rather than throwing; a negative index is
            // not checked.
            if (index < m_Points.Count)
            {
                return m_Points[index];
            }
            return Vector2.Zero;
        }

        public void AddIntersection(int path_index, bool intersects, ref Vector2 intersection_point)
        {
            m_PathIntersections.Add(new PathIntersection(path_index, intersects, ref intersection_point));
        }

        /// <summary>
        /// Returns the first stored entry for the index and fills the ref values only on a hit.
        /// </summary>
        public bool IsThereAStoredIntersection(int path_index, ref bool intersects, ref Vector2 intersection_point)
        {
            foreach (PathIntersection path in m_PathIntersections)
            {
                if (path.PathIndex == path_index)
                {
                    intersects = path.Intersects;
                    intersection_point = path.IntersectionPosition;
                    return true;
                }
            }

            return false;
        }
    }
}
