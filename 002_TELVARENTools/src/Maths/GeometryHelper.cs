using System.Collections.Generic;

namespace TELVAREN.Tools.Maths
{
    public static class GeometryHelper
    {
        /// <summary>
        /// Even-odd ray test: a ray from the point to the right crosses the polygon's edges an odd
        /// number of times when the point lies inside. Works for concave polygons too.
        /// </summary>
        public static bool PointInPolygon(EVector point, IList<EVector> polygon)
        {
            bool inside = false;
            if (point == null || polygon == null) return false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                EVector a = polygon[i];
                EVector b = polygon[j];
                if ((a.Y > point.Y) != (b.Y > point.Y)
                    && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
