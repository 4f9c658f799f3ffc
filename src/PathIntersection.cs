/*
 * Holds one cached intersection result for a path section, which CPath stores with AddIntersection
 * and looks up by PathIndex in IsThereAStoredIntersection.
 */
using Microsoft.Xna.Framework;

namespace SOLVEBEX
{
    public class PathIntersection
    {
        public int PathIndex;
        public bool Intersects;
        public Vector2 IntersectionPosition;

        public PathIntersection()
        {
            PathIndex = 0;
            Intersects = false;
            IntersectionPosition = Vector2.Zero;
        }

        public PathIntersection(int path_index, bool intersects, ref Vector2 intersection_position)
        {
            PathIndex = path_index;
            Intersects = intersects;
            IntersectionPosition = intersection_position;
        }
    }
}
