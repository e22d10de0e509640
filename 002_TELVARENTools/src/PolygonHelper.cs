/*
 * Shifts a polygon's points so its smallest X and smallest Y both become zero, returning the
 * shifted points in a new list.
 */
using System.Collections.Generic;
using System.Linq;
using TELVAREN.Tools.Maths;

namespace TELVAREN.Tools
{
    public class PolygonHelper
    {
        public static List<EVector> Normalize(List<EVector> poly)
        {
            List<EVector> result = new List<EVector>();
            // Min throws on an empty list, so poly needs a point; (3,5),(4,7) becomes (0,0),(1,2).
            double minx = poly.Min(k => k.X);
            double miny = poly.Min(k => k.Y);
            foreach(EVector e in poly)
            {
                result.Add(new EVector(e.X - minx, e.Y - miny));
            }
            return result;
        }
    }
}
