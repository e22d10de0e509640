/*
 * Interpolation and smoothing helpers for 2-D points and scalar samples. The scalar curves take a
 * parameter mu or t, where 0 yields the start value and 1 the end value. The Point versions apply
 * a scalar formula to X and Y separately and convert to int. The least-squares methods fit a line
 * or parabola to (x, y) pairs and evaluate it at the last x. The average methods take the mean of
 * the newest entries, and InertiaCurve projects the next point from three recent ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Utils.Smoothing
{
    static public class Interpolation
    {
        /// <summary>
        /// Catmull-Rom segment from p1 to p2, with p0 and p3 shaping the tangents: t=0 gives p1 and
        /// t=1 gives p2. Here t1 is t squared and t2 is t cubed. The int cast truncates toward zero
        /// rather than rounding.
        /// </summary>
        static public Point CatmullRomInterpolate(Point p0, Point p1, Point p2, Point p3, float t)
        {
            Point res = new Point();

            float t1 = t * t;
            float t2 = t1 * t;
            res.X = (int)((0.5f) * ((2.0f * p1.X) + (-p0.X + p2.X) * t +
               (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t1 +
               (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * t2));
            res.Y = (int)((0.5f) * ((2.0f * p1.Y) + (-p0.Y + p2.Y) * t +
               (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t1 +
               (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * t2));
            return res;
        }

        static public IList<Point> CanonicalSplineInterpolate(Point pt0, Point pt1, Point pt2, Point pt3, double T1, double T2, double tolerance)
        {
            IList<Point> ret = new List<Point>();
            // Tangents at pt1 and pt2 are T1 and T2 times the chord between their neighbours; with
            // both at 0.5 these are the Catmull-Rom tangents. The coefficients below make t=0 give
            // pt1 and t=1 give pt2.
            double Cx1 = T1 * (pt2.X - pt0.X); //(1)
            double Cy1 = T1 * (pt2.Y - pt0.Y); //(2)
            double Cx2 = T2 * (pt3.X - pt1.X); //(3)
            double Cy2 = T2 * (pt3.Y - pt1.Y); //(4)
            double ax = Cx1 + Cx2 + 2 * pt1.X - 2 * pt2.X;  //(1.1)
            double ay = Cy1 + Cy2 + 2 * pt1.Y - 2 * pt2.Y;  //(1.2)
            double bx = -2 * Cx1 - Cx2 - 3 * pt1.X + 3 * pt2.X; //(1.3)
            double by = -2 * Cy1 - Cy2 - 3 * pt1.Y + 3 * pt2.Y; //(1.4)
            double f1x = Cx1; //(1.5)
            double f1y = Cy1; //(1.6)
            double f2x = pt1.X;//(1.7)
            double f2y = pt1.Y;//(1.8)
            // Step count is the Manhattan distance from pt1 to pt2 divided by tolerance. For (0,0)
            // to (10,0) with tolerance 2 that is 5 steps, so t takes 0.25, 0.5, 0.75 and 1 and
            // four points come back. pt1 itself is never emitted, and fewer than two steps give an
            // empty list.
            int steps = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);

            for (int i = 1; i < steps; i++)
            {
                double t = (double)i / (steps - 1);
                Point npt = new Point((int)(ax * t * t * t + bx * t * t + f1x * t + f2x), (int)(ay * t * t * t + by * t * t + f1y * t + f2y));            //(2)
                ret.Add(npt);
            }
            return ret;
        }

        static public double CosineInterpolate(double y1, double y2, double mu)
        {
            double mu2;

            // Cosine easing: mu 0.5 stays 0.5 but mu 0.25 becomes about 0.146, so the value moves
            // slowly near both ends.
            mu2 = (1 - Math.Cos(mu * Math.PI)) / 2;
            return (y1 * (1 - mu2) + y2 * mu2);
        }

        static public double CubicInterpolate(double y0, double y1, double y2, double y3, double mu)
        {
            double a0, a1, a2, a3;

            double mu2 = mu * mu;
            // Cubic through the middle pair: mu 0 gives a3 = y1, and mu 1 gives a0+a1+a2+a3 = y2.
            // y0 and y3 only bend the curve.
            a0 = y3 - y2 - y0 + y1;
            a1 = y0 - y1 - a0;
            a2 = y2 - y0;
            a3 = y1;

            return (a0 * mu * mu2 + a1 * mu2 + a2 * mu + a3);
        }


        static public double CubicInterpolate2(double start, double end, double mu)
        {
            // mu is clamped to 0..1 and then eased by 3mu²-2mu³. For example, mu 0.25 becomes
            // 0.15625, so start 0 and end 100 give 15.625.
            mu = (mu > 1 ? 1 : mu); mu = (mu < 0 ? 0 : mu);
            mu = mu * mu * (3 - 2 * mu);
            return start + (end - start) * mu;
        }

        static public double CubicInterpolate3(double y0, double y1, double y2, double y3, double mu)
        {
            // Catmull-Rom in nested form, the double counterpart of CatmullRomInterpolate: mu 0
            // gives y1 and mu 1 gives y2.
            return y1 + 0.5 * mu * (y2 - y0 + mu * (2.0 * y0 - 5.0 * y1 + 4.0 * y2 - y3 + mu * (3.0 * (y1 - y2) + y3 - y0)));
        }

        static public double LinearInterpolate(double y1, double y2, double mu)
        {
            // No clamping, so mu outside 0..1 extrapolates: y1 0, y2 10 and mu 1.5 give 15.
            return (y1 * (1 - mu) + y2 * mu);
        }
        static public double HermiteInterpolate(double y0, double y1, double y2, double y3, double mu, double tension, double bias)
        {
            double m0, m1;
            double mu2 = mu * mu;
            double mu3 = mu2 * mu;
            // Each tangent blends the slopes on either side. A bias above 0 weights the earlier
            // slope and below 0 the later one, and tension 1 makes both tangents zero. With
            // tension and bias both 0, m0 is (y2-y0)/2, as in Catmull-Rom.
            m0 = (y1 - y0) * (1.0 + bias) * (1 - tension) / 2.0;
            m0 += (y2 - y1) * (1.0 - bias) * (1 - tension) / 2.0;
            m1 = (y2 - y1) * (1.0 + bias) * (1 - tension) / 2.0;
            m1 += (y3 - y2) * (1.0 - bias) * (1 - tension) / 2.0;

            // Hermite basis functions: at mu 0 only a0 is 1 and at mu 1 only a3 is 1, so the
            // result runs from y1 to y2.
            double a0 = 2 * mu3 - 3 * mu2 + 1;
            double a1 = mu3 - 2 * mu2 + mu;
            double a2 = mu3 - mu2;
            double a3 = -(2 * mu3) + 3 * mu2;

            return a0 * y1 + a1 * m0 + a2 * m1 + a3 * y2;
        }

        static public Point CosinePointInterpolate(Point p1, Point p2, double mu)
        {
            double x = CosineInterpolate(p1.X, p2.X, mu);
            double y = CosineInterpolate(p1.Y, p2.Y, mu);

            // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Point((int)Math.Round(x), (int)Math.Round(y));
        }

        static public Point CubicPointInterpolate(Point p1, Point p2, Point p3, Point p4, double mu)
        {
            double x = CubicInterpolate(p1.X, p2.X, p3.X, p4.X, mu);
            double y = CubicInterpolate(p1.Y, p2.Y, p3.Y, p4.Y, mu);
            return new Point((int)Math.Round(x), (int)Math.Round(y));
        }

        static public Point HermitePointInterpolate(Point p1, Point p2, Point p3, Point p4, double mu, double tension, double bias)
        {
            double x = HermiteInterpolate(p1.X, p2.X, p3.X, p4.X, mu, tension, bias);
            double y = HermiteInterpolate(p1.Y, p2.Y, p3.Y, p4.Y, mu, tension, bias);
            return new Point((int)Math.Round(x), (int)Math.Round(y));
        }
        /// <summary>
        /// Interpolates a sample using Least Squares Regression - order 1.
        /// </summary>
        /// <param name="sample">An IList of double[] with 2 values per array</param>
        /// <returns>The last X value of the sample and the fitted Y value at that X</returns>
        static public double[] LeastSquaresOrder1Interpolate(IList<double[]> sample)
        {
            double[] ret = new double[2];
            #region Variables
            double sumy = 0;
            double sumxy = 0;
            int n = sample.Count;
            double sumx = 0;
            double sumxx = 0;
            double denominator = 5;
            #endregion
            for (int i = 0; i < n; i++)
            {
                var y = sample[i][1];
                var x = sample[i][0];
                sumy += y;
                sumxy += x * y;
                sumx += x;
                sumxx += x * x;
            }

            //n=# of samples
            //Ay: sum of all samples 1
            //Axy: sum of x,y
            //Ax: sum of x
            //Axx: sum of x^2

            double Bn = n;
            double Bx = sumx;
            double By = sumxx;
            // This is n·Σx² − (Σx)², the determinant of the normal equations. It is zero when all
            // x values are equal, and the divisions then give non-finite coefficients.
            denominator = Bn * By - Bx * Bx;

            //Bo=(By/denom)*[(Bn*Axx)-(Bx*Axy)]+(Bx/denom)*[(Bx*Ay)-(Bn*Axy)]
            //B1=(Bn/denom)*[(Bx*Ay)-(Bn*Axy)]+(By/denom)*[(Bx*Axy)-(By*Ay)]
            ret[0] = ((By / denominator) * sumy) - ((Bx / denominator) * sumxy);
            // ret[0] is the intercept and ret[1] the slope. For (0,1),(1,3),(2,5) the sums are n
            // 3, Σx 3, Σx² 5, Σy 9 and Σxy 13, and the denominator is 6. The intercept is
            // (45−39)/6 = 1 and the slope (39−27)/6 = 2.
            ret[1] = ((Bn / denominator) * sumxy) - ((Bx / denominator) * sumy);

            //y'=Bo+B1(x')
            var final_x = sample.Last()[0];
            // In that example the last x is 2 and the fitted y is 1+2·2 = 5. An empty sample makes
            // Last throw InvalidOperationException.
            var final_y = ret[0] + ret[1] * final_x;
            return new double[] { final_x, final_y };
        }

        /// <summary>
        /// Interpolates a sample using Least Squares Regression - order 2.
        /// </summary>
        /// <param name="sample">An IList of double[] with 2 values per array</param>
        /// <returns>The last X value of the sample and the fitted Y value at that X</returns>
        static public double[] LeastSquaresOrder2Interpolate(IList<double[]> sample)
        {
            double[] ret = new double[3];
            #region Variables
            double sumy = 0;
            double sumxy = 0;
            double sumx2y = 0;
            int n = sample.Count;
            double sumx = 0;
            double sumx2 = 0;
            double sumx3 = 0;
            double sumx4 = 0;
            double denominator = 6;

            #endregion
            #region Sum Calc
            for (int i = 0; i < n; i++)
            {
                double x = sample[i][0];
                double x2 = x * x;
                sumx += x;
                sumx2 += x2;
                sumx3 += x2 * x;
                sumx4 += x2 * x2;


                double y = sample[i][1];
                sumy += y;
                sumxy += x * y;
                sumx2y += x2 * y;
            }
            #endregion

            //Matrix of the normal equations
            double A00 = n;
            double A01 = sumx;
            double A02 = sumx2;
            double A10 = sumx;
            double A11 = sumx2;
            double A12 = sumx3;
            double A20 = sumx2;
            double A21 = sumx3;
            double A22 = sumx4;
            denominator = A00 * A11 * A22 + A02 * A10 * A21 * 2 - A02 * A11 * A20 - A01 * A10 * A22 - A00 * A12 * A21;

            //Inverse of the matrix
            double I00 = (A11 * A22 - A12 * A21) / denominator;
            double I01 = (A02 * A21 - A01 * A22) / denominator;
            double I02 = (A01 * A12 - A02 * A11) / denominator;
            double I10 = (A12 * A20 - A10 * A22) / denominator;
            double I11 = (A00 * A22 - A02 * A20) / denominator;
            double I12 = (A02 * A10 - A00 * A12) / denominator;
            double I20 = (A10 * A21 - A11 * A20) / denominator;
            double I21 = (A01 * A20 - A00 * A21) / denominator;
            double I22 = (A00 * A11 - A01 * A10) / denominator;

            // Coefficients of y = ret[0] + ret[1]x + ret[2]x². For (0,0),(1,1),(2,4) the normal
            // equations solve to 0, 0, 1, so the fitted y at the last x, 2, is 4.
            ret[0] = I00 * sumy + I01 * sumxy + I02 * sumx2y;
            ret[1] = I10 * sumy + I11 * sumxy + I12 * sumx2y;
            ret[2] = I20 * sumy + I21 * sumxy + I22 * sumx2y;
            //y'=Bo+B1(x')+B2(x'^2)
            var final_x = sample.Last()[0];
            var final_y = ret[0] + (ret[1] * final_x) + (ret[2] * final_x * final_x);
            return new double[] { final_x, final_y };
        }

        static public double[] AverageSmooth(IList<double[]> list, int amount)
        {
            double[] ret = new double[2];
            if (list.Count > 0)
            {
                ret[0] = 0;
                ret[1] = 0;
                // amount is capped at the list size, and the loop walks back from the newest
                // entry, so 5 entries with amount 2 average indices 4 and 3. An empty list returns
                // {0, 0}. An amount of 0 on a non-empty list divides zero by zero and gives NaN.
                if (amount > list.Count)
                    amount = list.Count;
                for (int i = list.Count - 1; i >= list.Count - amount; i--)
                {
                    ret[0] += list[i][0];
                    ret[1] += list[i][1];
                }
                ret[0] /= amount;
                ret[1] /= amount;
            }
            return new double[] { ret[0], ret[1] };
        }
        /// <summary>
        /// Provides an expected interpolated vector given 3 points.
        /// </summary>
        /// <param name="p1">Earliest Point</param>
        /// <param name="p2">Second Point</param>
        /// <param name="p3">Most Recent Point</param>
        /// <param name="responsiveness">The responsiveness of the interpolated projection</param>
        /// <returns>A projected point for when the next data point of the curve should be</returns>
        static public Point InertiaCurve(Point p1, Point p2, Point p3, double responsiveness)
        {

            Point ps1 = p1;
            Point ps2 = p2;
            Point cur = p3;

            // dsp is the second difference p3 + p1 − 2·p2 and vsp is the step from p1 to p2. The
            // result starts at p2 and adds vsp·r + dsp·r². For X values 0, 10, 30, r = 1 gives 30,
            // exactly p3, and r = 2 gives 10 + 20 + 40 = 70.
            double dspx = (cur.X + ps1.X - (ps2.X * 2)); //inertia on X axis
            double dspy = (cur.Y + ps1.Y - (ps2.Y * 2)); //inertia on Y axis
            double vspx = (ps2.X - ps1.X); //velocity on X axis
            double vspy = (ps2.Y - ps1.Y); //velocity on Y axis

            double cx = ps2.X;
            double cy = ps2.Y;


            //Use the responsiveness to weight the X and Y values.
            {
                cx = cx + (vspx * responsiveness) + (dspx * (System.Math.Pow(responsiveness, 2)));
                cy = cy + (vspy * responsiveness) + (dspy * System.Math.Pow(responsiveness, 2));
            }

            return new Point((int)cx, (int)cy);
        }

        static public Point AvgSmooth(IList<Point> list)
        {
            IList<double[]> lst = new List<double[]>();
            foreach (Point p in list)
                lst.Add(new double[] { p.X, p.Y });

            // Averages every point in the list and truncates the result to int; an empty list
            // gives (0, 0).
            double[] avg = AvgSmooth(lst);
            return new Point((int)avg[0], (int)avg[1]);
        }

        static public double[] AvgSmooth(IList<double[]> list)
        {
            return AvgSmooth(list, list.Count);
        }

        static public double[] AvgSmooth(IList<double[]> list, int amount)
        {
            double[] ret = new double[2];
            if (list.Count > 0)
            {
                ret[0] = 0;
                ret[1] = 0;
                if (amount > list.Count)
                    amount = list.Count;
                // Same windowed mean as AverageSmooth, but it returns its working array directly.
                for (int i = list.Count - 1; i >= list.Count - amount; i--)
                {
                    ret[0] += list[i][0];
                    ret[1] += list[i][1];
                }
                ret[0] /= amount;
                ret[1] /= amount;
            }
            return ret;
        }
    }
}
