/*
 * Holds a four-cornered polygon as four EVector corners and derives order, area, tilt, bounds and
 * containment from them. Parse labels four unordered points by splitting them into left and right
 * pairs by X. It then relabels them when the top edge comes out longer than the left edge, and
 * flips columns or rows that are out of place. Points lists the corners as TopLeft, TopRight,
 * BottomRight, BottomLeft, and Area, Bounds, Normalize and Contains work through that list.
 * _Rotate changes the corner objects in place; Rotate and Normalize return new quads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.Tools.Maths;

namespace TELVAREN.Tools
{
    public class Quad
    {
        public EVector TopLeft { get; set; }
        public EVector TopRight { get; set; }
        public EVector BottomLeft { get; set; }
        public EVector BottomRight { get; set; }

        public List<EVector> Points
        {
            get
            {
                return new List<EVector>() { TopLeft, TopRight, BottomRight, BottomLeft };
            }
            set
            {
                // A list with fewer than four points is ignored and the corners stay as they are;
                // points after the fourth are dropped.
                if (value.Count > 3)
                {
                    TopLeft = value[0];
                    TopRight = value[1];
                    BottomRight = value[2];
                    BottomLeft = value[3];
                }
            }
        }

        public Quad Clone
        {
            get
            {
                // Each corner is cloned, so the copy shares no EVector with this quad. Note the
                // constructor's order: bottom right comes before bottom left.
                return new Quad(TopLeft.Clone, TopRight.Clone, BottomRight.Clone, BottomLeft.Clone);
            }
        }

        public Quad(EVector topLeft, EVector topRight, EVector bottomRight, EVector bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }

        public Quad(List<EVector> list)
        {
            Parse(list);
        }

        public Quad()
        {
        }

        public void Parse(List<EVector> list)
        {
            //Parse the point starting from the top left going clockwise
            if (list.Count == 4)
            {
                // Sorting by X puts the two leftmost points first. In each pair the smaller Y
                // becomes the top corner. For (0,0),(10,0),(10,5),(0,5) this gives TopLeft (0,0),
                // TopRight (10,0), BottomLeft (0,5), BottomRight (10,5). Lists of any size other
                // than four leave the corners unchanged.
                TopLeft = (from k in (from k in list orderby k.X select k).Take(2) orderby k.Y select k).Take(1).First();
                TopRight = (from k in (from k in list orderby k.X select k).Skip(2) orderby k.Y select k).Take(1).First();
                BottomLeft = (from k in (from k in list orderby k.X select k).Take(2) orderby k.Y descending select k).Take(1).First();
                BottomRight = (from k in (from k in list orderby k.X select k).Skip(2) orderby k.Y descending select k).Take(1).First();

                //Unskew
                //Shifts the points left if unskewed incorrectly
                if ((TopLeft - TopRight).Length > (TopLeft - BottomLeft).Length)
                {
                    // In that example the top edge is 10 long and the left edge 5, so every label
                    // moves one corner. TopLeft becomes (10,0), TopRight (10,5), BottomRight (0,5)
                    // and BottomLeft (0,0), so the long side now runs from TopLeft to BottomLeft.
                    ShiftLeft();
                }
                // Columns swap if TopLeft lies right of TopRight, and rows swap if TopLeft lies
                // below BottomLeft. In the example neither swap happens, because the compared
                // values are equal.
                TryFlipLeftRight();
                TryFlipTopBottom();

            }
        }

        private void ShiftLeft()
        {
            var old_TopLeft = TopLeft.Clone;
            var old_TopRight = TopRight.Clone;
            var old_BottomLeft = BottomLeft.Clone;
            var old_BottomRight = BottomRight.Clone;
            TopLeft = old_TopRight;
            TopRight = old_BottomRight;
            BottomRight = old_BottomLeft;
            BottomLeft = old_TopLeft;
        }

        private void TryFlipTopBottom()
        {
            if (TopLeft.Y > BottomLeft.Y)
            {
                var tmp = TopLeft;
                TopLeft = BottomLeft;
                BottomLeft = tmp;
                tmp = TopRight;
                TopRight = BottomRight;
                BottomRight = tmp;
            }
        }

        private void TryFlipLeftRight()
        {
            if (TopLeft.X > TopRight.X)
            {
                var tmp = TopLeft;
                TopLeft = TopRight;
                TopRight = tmp;
                tmp = BottomLeft;
                BottomLeft = BottomRight;
                BottomRight = tmp;
            }
        }

        public double Area
        {
            get
            {
                // Shoelace sum over the closed corner loop. For (0,0),(10,0),(10,5),(0,5) the
                // terms are 0, 0, -100 and 0, giving |-100|/2 = 50. The absolute value makes
                // winding direction irrelevant.
                return Math.Abs(Points.Select((p, i) => (Points[(i + 1) % Points.Count].X - p.X) * (Points[(i + 1) % Points.Count].Y + p.Y)).Sum() / 2);
            }
        }

        public double Angle
        {
            get
            {
                // Gives the top edge's tilt against the X axis, folded into -90..90 degrees. An
                // edge of (10,10) gives 45, and (10,-10) gives -45 because its Y is negative. An
                // edge of (-10,10) first gives 135, which folds to 45. A zero-length edge gives 0,
                // because AngleBetween maps NaN to 0.
                var ret = Math.Abs((TopRight - TopLeft).AngleBetween(new EVector(1, 0)));

                if (ret > 90) ret = 180 - ret;

                if ((TopRight - TopLeft).Y < 0)
                {
                    ret = -ret;
                }
                return ret;
            }
        }

        public void _Rotate(double angle, EVector center)
        {
            // Rotates the existing corner objects, so any caller holding one of them sees it move
            // too.
            TopLeft._Rotate(angle, center);
            TopRight._Rotate(angle, center);
            BottomLeft._Rotate(angle, center);
            BottomRight._Rotate(angle, center);
        }

        public Quad Rotate(double angle, EVector center)
        {
            Quad ret = this.Clone;
            // Each corner is shifted into the center's frame, rotated about the origin by angle
            // degrees, and shifted back; the clone leaves this quad unchanged.
            ret.TopLeft = ((ret.TopLeft - center).Rotate(angle) + center);
            ret.TopRight = ((ret.TopRight - center).Rotate(angle) + center);
            ret.BottomLeft = ((ret.BottomLeft - center).Rotate(angle) + center);
            ret.BottomRight = ((ret.BottomRight - center).Rotate(angle) + center);
            return ret;
        }

        public ERectangle Bounds
        {
            get
            {
                var ps = Points;

                double minx = ps[0].X;
                double miny = ps[0].Y;
                double maxx = ps[0].X;
                double maxy = ps[0].Y;
                foreach (var p in ps)
                {
                    if (p.X < minx) minx = p.X;
                    if (p.Y < miny) miny = p.Y;
                    if (p.X > maxx) maxx = p.X;
                    if (p.Y > maxy) maxy = p.Y;
                }

                return new ERectangle(minx, miny, maxx - minx, maxy - miny);
            }
        }

        public Quad Normalize()
        {
            Quad ret = Clone;
            // The clone's corners are replaced only if PolygonHelper.Normalize returns at least
            // four points, because of the Points setter.
            ret.Points = PolygonHelper.Normalize(ret.Points);
            return ret;
        }

        public bool Contains(EVector point)
        {
            return GeometryHelper.PointInPolygon(point, Points.ToArray());
        }

        public override string ToString()
        {
            return "Top Left: " + TopLeft + " Top Right: " + TopRight + " Bottom Left: " + BottomLeft + " Bottom Right: " + BottomRight;
        }

    }
}
