/*
 * Curve helpers for EVector: InertiaCurve delegates to a Point-based routine, and Bezier evaluates
 * a cubic Bezier curve in polynomial form.
 */
using TELVAREN.Tools.Maths;
using System.Drawing;

namespace LogicLayer.Maths
{
    public static class EInterpolation
    {
        public static EVector InertiaCurve(EVector p0, EVector p1, EVector p2, double responsiveness)
        {
            return ToEVector(Utils.Smoothing.Interpolation.InertiaCurve(ToPoint(p0), ToPoint(p1), ToPoint(p2), responsiveness));
        }

        private static Point ToPoint(EVector point)
        {
            // Casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2. InertiaCurve
            // therefore works on and returns whole numbers.
            return new Point((int)point.X, (int)point.Y);
        }

        private static EVector ToEVector(Point point)
        {
            return new EVector(point.X, point.Y);
        }

        public static EVector Bezier(double t, EVector p0, EVector p1, EVector p2, EVector p3)
        {
            double cx = 3 * (p1.X - p0.X);
            double bx = 3 * (p2.X - p1.X) - cx;
            double ax = p3.X - p0.X - cx - bx;

            double cy = 3 * (p1.Y - p0.Y);
            double by = 3 * (p2.Y - p1.Y) - cy;
            double ay = p3.Y - p0.Y - cy - by;

            double t2 = t * t;
            double t3 = t2 * t;

            // For x with p0 to p3 at 0, 0, 1, 1 and t = 0.5: cx = 0, bx = 3 and ax = -2, so x =
            // -0.25 + 0.75 = 0.5.
            double x = ax * t3 + bx * t2 + cx * t + p0.X;
            double y = ay * t3 + by * t2 + cy * t + p0.Y;

            return new EVector(x, y);
        }



    }
}
