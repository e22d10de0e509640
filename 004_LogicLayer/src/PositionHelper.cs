using System.Collections.Generic;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;

namespace LogicLayer
{
    public static class PositionHelper
    {
        /// <summary>
        /// Moves the points in place so that their smallest X and Y become 0, and returns the
        /// offset removed, e.g. (3,5),(7,2) become (0,3),(4,0) and (3,2) is returned.
        /// </summary>
        public static EVector NormalizePoints(List<EVector> points)
        {
            if (points.Count == 0) return new EVector();
            List<EVector> normalized = PolygonHelper.Normalize(points);
            EVector offset = points[0].Sub(normalized[0]);
            for (int i = 0; i < points.Count; i++)
            {
                points[i].X = normalized[i].X;
                points[i].Y = normalized[i].Y;
            }
            return offset;
        }
    }
}
