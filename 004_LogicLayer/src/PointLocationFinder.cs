/*
 * Hit tests that decide whether a point p lies on a shape drawn in a box given by a corner pos and
 * a size. Every test but the ellipse ones treats pos as the box's lowest-coordinate corner. Each
 * test reduces to an inclusive rectangle check, the area-sum triangle check or an ellipse
 * equation. The hollow and line variants keep points inside the outer shape but outside an inner
 * shape or two corner triangles, which are set in by rebatePoints.
 */
using System;
using TELVAREN.Tools.Maths;

namespace LogicLayer
{
    public class PointLocationFinder
    {
        /// <summary>
        /// Band width in coordinate units; the field is static, so changing it changes every hollow
        /// and line test at once.
        /// </summary>
        private static double _rebatePoints = 10;
        public static double rebatePoints
        {
            get { return _rebatePoints; }
            set { _rebatePoints = value; }
        }
        public static bool checkPointInLineTLBR(EVector p, EVector pos, EVector size)
        {
            // The two cut-off triangles stop rebatePoints short of the diagonal from pos to
            // pos+size, leaving a band around it. With pos (0,0), size (100,100) and 10: (50,50)
            // lies in neither triangle and hits, while (10,80) falls in the lower triangle and
            // misses.
            if (CheckPointInsideRectange(p, pos, size) &&
                !CheckPointInsideTriangle(p, new EVector(pos.X, pos.Y + rebatePoints), new EVector(pos.X, pos.Y + size.Y), new EVector(pos.X + size.X - rebatePoints, pos.Y + size.Y)) &&
                !CheckPointInsideTriangle(p, new EVector(pos.X + rebatePoints, pos.Y), new EVector(pos.X + size.X, pos.Y), new EVector(pos.X + size.X, pos.Y + size.Y - rebatePoints)))
            {
                return true;
            }
            return false;
        }

        public static bool checkPointInLineBLTR(EVector p, EVector pos, EVector size)
        {
            // This is the same band test along the other diagonal, from (pos.X, pos.Y+size.Y) to
            // (pos.X+size.X, pos.Y).
            if (CheckPointInsideRectange(p, pos, size) &&
                !CheckPointInsideTriangle(p, new EVector(pos.X, pos.Y), new EVector(pos.X, pos.Y + size.Y - rebatePoints), new EVector(pos.X + size.X - rebatePoints, pos.Y)) &&
                !CheckPointInsideTriangle(p, new EVector(pos.X + rebatePoints, pos.Y + size.Y), new EVector(pos.X + size.X, pos.Y + size.Y), new EVector(pos.X + size.X, pos.Y + rebatePoints)))
            {
                return true;
            }
            return false;
        }

        private static double CalculateTriangleArea(EVector p1, EVector p2, EVector p3)
        {
            // Uses the shoelace formula; Math.Abs makes vertex order irrelevant, and collinear
            // points give 0.
            return Math.Abs((p1.X * (p2.Y - p3.Y) + p2.X * (p3.Y - p1.Y) + p3.X * (p1.Y - p2.Y)) / 2);
        }

        private static bool CheckPointInsideTriangle(EVector p, EVector p1, EVector p2, EVector p3)
        {
            // For an inside point the three sub-triangles tile the whole; outside, they overlap.
            // For (0,0),(4,0),(0,4), area 8: (1,1) gives 4+2+2 = 8, inside, and (4,4) gives 8+8+8
            // = 24, outside. Points on an edge count as inside.
            double tArea = CalculateTriangleArea(p1, p2, p3);
            double tP23 = CalculateTriangleArea(p, p2, p3);
            double t13P = CalculateTriangleArea(p1, p, p3);
            double t12P = CalculateTriangleArea(p1, p2, p);

            // The point is inside when the three sub-areas add up to the whole, up to rounding.
            if (tP23 + t13P + t12P - tArea < 1e-6) return true;
            return false;
        }
        public static bool CheckPointInsideTriangle(EVector p, EVector pos, EVector size) {
            // The base lies along the edge at pos.Y+size.Y and the apex sits at the middle of the
            // edge at pos.Y.
            EVector p1 = new EVector(pos.X, pos.Y + size.Y);
            EVector p2 = new EVector(pos.X + size.X / 2, pos.Y);
            EVector p3 = new EVector(pos.X + size.X, pos.Y + size.Y);

            return CheckPointInsideTriangle(p, p1, p2, p3);
        }

        private static bool CheckPointInsideHollowTriangle(EVector p, EVector outerP1, EVector outerP2, EVector outerP3, EVector innerP1, EVector innerP2, EVector innerP3)
        {
            if (CheckPointInsideTriangle(p, outerP1, outerP2, outerP3) && !CheckPointInsideTriangle(p, innerP1, innerP2, innerP3))
            {
                return true;
            }
            return false;
        }

        public static bool CheckPointInsideHollowTriangle(EVector p, EVector outerPos, EVector outerSize)
        {
            EVector p1 = new EVector(outerPos.X, outerPos.Y + outerSize.Y);
            EVector p2 = new EVector(outerPos.X + outerSize.X / 2, outerPos.Y);
            EVector p3 = new EVector(outerPos.X + outerSize.X, outerPos.Y + outerSize.Y);

            // Inner base corners move rebatePoints inward in X and rebatePoints/2 toward the apex;
            // the inner apex moves rebatePoints/2 toward the base.
            return CheckPointInsideHollowTriangle(p, p1, p2, p3, new EVector(p1.X + rebatePoints, p1.Y - rebatePoints / 2), new EVector(p2.X, p2.Y + rebatePoints / 2), new EVector(p3.X - rebatePoints, p3.Y - rebatePoints / 2));
        }

        public static bool CheckPointInsideHollowInvertTriangle(EVector p, EVector outerPos, EVector outerSize)
        {
            EVector p1 = new EVector(outerPos.X, outerPos.Y);
            EVector p2 = new EVector(outerPos.X + outerSize.X, outerPos.Y);
            EVector p3 = new EVector(outerPos.X + outerSize.X / 2, outerPos.Y + outerSize.Y);

            // In this inverted case the base is at pos.Y and the apex at the bottom middle; the
            // inner apex moves a full rebatePoints toward the base.
            return CheckPointInsideHollowTriangle(p, p1, p2, p3, new EVector(p1.X + rebatePoints, p1.Y + rebatePoints / 2), new EVector(p2.X - rebatePoints, p2.Y + rebatePoints / 2), new EVector(p3.X, p3.Y - rebatePoints));
        }

        public static bool CheckPointInsideRectange(EVector p, EVector pos, EVector size)
        {
            // Bounds are inclusive, so border points count; a negative size component matches no
            // point.
            if (p.X <= pos.X + size.X && p.X >= pos.X && p.Y <= pos.Y + size.Y && p.Y >= pos.Y)
            {
                return true;
            }
            return false;
        }

        private static bool CheckPointInsideHollowRectange(EVector p, EVector outerPos, EVector outerSize, EVector innerPos, EVector innerSize)
        {
            if (CheckPointInsideRectange(p, outerPos, outerSize) && !CheckPointInsideRectange(p, innerPos, innerSize))
            {
                return true;
            }
            return false;
        }
        public static bool CheckPointInsideHollowRectange(EVector p, EVector outerPos, EVector outerSize)
        {
            // The inset is rebatePoints per side; a side shorter than 2·rebatePoints gives a
            // negative inner size, so the whole box counts.
            return CheckPointInsideHollowRectange(p, outerPos, outerSize, new EVector(outerPos.X + rebatePoints, outerPos.Y + rebatePoints), new EVector(outerSize.X - 2 * rebatePoints, outerSize.Y - 2 * rebatePoints));
        }

        public static bool CheckPointInsideEllipse(EVector p, EVector pos, EVector size)
        {
            // Here pos is the center and size the full width and height. With pos (0,0) and size
            // (20,10), (10,0) scores exactly 1 and counts.
            if (Math.Pow(p.X - pos.X, 2) / Math.Pow((size.X) / 2, 2) + Math.Pow(p.Y - pos.Y, 2) / Math.Pow((size.Y) / 2, 2) <= 1)
            {
                return true;
            }
            return false;
        }

        private static bool CheckPointInsideHollowEllipse(EVector p, EVector outerPos, EVector outerSize, EVector innerPos, EVector innerSize)
        {
            if (CheckPointInsideEllipse(p, outerPos, outerSize) && !CheckPointInsideEllipse(p, innerPos, innerSize))
            {
                return true;
            }
            return false;
        }

        public static bool CheckPointInsideHollowEllipse(EVector p, EVector outerPos, EVector outerSize)
        {
            // The inner ellipse shares the center, with each radius cut by rebatePoints: size
            // (100,60) with 10 gives radii 40,20. Offset (45,0) scores 0.81 in the outer and above
            // 1 in the inner, so it hits.
            return CheckPointInsideHollowEllipse(p, outerPos, outerSize, outerPos, new EVector(outerSize.X - 2 * rebatePoints, outerSize.Y - 2 * rebatePoints));
        }


    }
}
