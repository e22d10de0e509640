using System.Collections.Generic;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;

namespace ComponentLayer.Helpers
{
    public static class EGeometryHelper
    {
        /// <summary>
        /// True when the point lies in the width x height rectangle at the element's origin, after
        /// the element's transform.
        /// </summary>
        public static bool RectHitTest(double width, double height, ETransform transform, EVector point)
        {
            EVector local = transform.Inverse.Transform(point);
            return local.X >= 0 && local.Y >= 0 && local.X <= width && local.Y <= height;
        }

        public static bool PointInPolygon(EVector point, List<EVector> polygon)
        {
            return GeometryHelper.PointInPolygon(point, polygon);
        }

        /// <summary>
        /// True when the two polygons overlap: a vertex of one lies inside the other, or two edges
        /// cross. A two-point polygon is a line.
        /// </summary>
        public static bool Intersect(List<EVector> polygonA, List<EVector> polygonB)
        {
            foreach (EVector p in polygonA) if (PointInPolygon(p, polygonB)) return true;
            foreach (EVector p in polygonB) if (PointInPolygon(p, polygonA)) return true;
            for (int i = 0; i < polygonA.Count; i++)
            {
                EVector a1 = polygonA[i], a2 = polygonA[(i + 1) % polygonA.Count];
                for (int j = 0; j < polygonB.Count; j++)
                {
                    if (SegmentsCross(a1, a2, polygonB[j], polygonB[(j + 1) % polygonB.Count])) return true;
                }
            }
            return false;
        }

        private static bool SegmentsCross(EVector a1, EVector a2, EVector b1, EVector b2)
        {
            double d1 = EVector.CrossProduct(a2 - a1, b1 - a1), d2 = EVector.CrossProduct(a2 - a1, b2 - a1);
            double d3 = EVector.CrossProduct(b2 - b1, a1 - b1), d4 = EVector.CrossProduct(b2 - b1, a2 - b1);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        public static bool PointInEllipse(EVector point, EVector center, double radiusX, double radiusY)
        {
            if (radiusX <= 0 || radiusY <= 0) return false;
            double x = (point.X - center.X) / radiusX, y = (point.Y - center.Y) / radiusY;
            return x * x + y * y <= 1;
        }

        /// <summary>
        /// Points from 'from' towards 'to', one every step units, ending with 'to'.
        /// </summary>
        public static IEnumerable<EVector> InterpolateLinear(EVector from, EVector to, double step)
        {
            EVector d = to - from;
            double length = d.Length;
            for (double s = step; s < length; s += step)
            {
                yield return from + d * (s / length);
            }
            yield return to.Clone;
        }
    }
}
