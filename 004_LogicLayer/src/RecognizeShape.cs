/*
 * Classifies a drawn stroke as a line, triangle, rectangle or ellipse by where its points fall
 * inside their bounding box. For each stroke, the constructor computes the box and endpoints,
 * shifts the points so the box's top-left is the origin, and evaluates them. Strokes whose
 * endpoints span the box get only the line test. Other strokes are counted in zones of the box and
 * tried against the triangle, rectangle and ellipse rules; if none matches, the probability fields
 * decide, where lower means a closer fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements;
using ComponentLayer.Attributes;

namespace LogicLayer
{
    public class RecognizeShape
    {
        public EVector Position { get; set; }
        public EVector Size { get; set; }

        public EVector StartPoint { get; set; }
        public EVector EndPoint { get; set; }

        /// <summary>
        /// Set when the triangle test runs for a stroke with no points in the bottom corner zones.
        /// </summary>
        public bool IsFlipped = false;

        public Shape RecognizedAs { get; set; }

        List<EVector> NormalizeList;

        /// <summary>
        /// These scores keep their defaults until computed: LineProb for every evaluated stroke,
        /// the others only on the zone-counting path.
        /// </summary>
        public double LineProb = 100;
        public double EllipseProb = 100;
        public double RectangleProb = 100;
        public double TriangleProb = 100;

        /// <summary>
        /// Only groups are examined; for any other element every result keeps its default. Each
        /// stroke the callback receives resets RecognizedAs and IsFlipped and overwrites the box,
        /// so the fields describe the last stroke handled.
        /// </summary>
        public RecognizeShape(ICanvasElement element)
        {
            if (element is IElementGroup)
            {
                element.Execute(delegate(ICanvasElement args)
                {
                    if (args is IStrokeElement)
                    {
                        List<EVector> pointList = (args as IStrokeElement).Points;
                        ProcessListForInitialization(pointList);
                        ListNormalizer(pointList);
                        RecognizedAs = Shape.None;
                        IsFlipped = false;
                        EvaluateShape();
                    }
                });
            }

        }

        /// <summary>
        /// Expects at least one point, since the first is read before the loop. Example: points
        /// (10,20), (50,80), (30,40) give Position (10,20), Size (40,60), StartPoint (0,0) and
        /// EndPoint (20,20).
        /// </summary>
        private void ProcessListForInitialization(List<EVector> list)
        {
                double minValX, minValY, maxValX, maxValY;
                minValX = list[0].X;
                minValY = list[0].Y;
                maxValX = list[0].X;
                maxValY = list[0].Y;

                foreach (EVector p in list)
                {
                    if (minValX > p.X)
                    {
                        minValX = p.X;
                    }
                    if (minValY > p.Y)
                    {
                        minValY = p.Y;
                    }
                    if (maxValX < p.X)
                    {
                        maxValX = p.X;
                    }
                    if (maxValY < p.Y)
                    {
                        maxValY = p.Y;
                    }
                }

                Position = new EVector(minValX, minValY);
                Size = new EVector(maxValX - minValX, maxValY - minValY);

                StartPoint = new EVector(list[0].X - Position.X, list[0].Y - Position.Y);
                EndPoint = new EVector(list[list.Count - 1].X - Position.X, list[list.Count - 1].Y - Position.Y);

        }

        /// <summary>
        /// Builds a new list shifted by Position, so every coordinate lies between zero and Size;
        /// the stroke's own list is not modified.
        /// </summary>
        private void ListNormalizer(List<EVector> list)
        {
            NormalizeList = new List<EVector>();
            foreach (EVector p in list)
            {
                NormalizeList.Add(new EVector(p.X - Position.X, p.Y - Position.Y));
            }
        }

        private void EvaluateShape()
        {
            if (NormalizeList != null)
            {
                double diffX = Math.Abs(StartPoint.X - EndPoint.X);
                double diffY = Math.Abs(StartPoint.Y - EndPoint.Y);

                // LineProb is how far the endpoint span falls short of the box, summed over both
                // axes.
                LineProb = Math.Abs(diffX - Size.X) + Math.Abs(diffY - Size.Y);

                // Endpoints spanning at least 95% of the box both ways (Size minus a twentieth)
                // send the stroke only to the line test, and a failure there leaves RecognizedAs
                // as None. Example: Size (200,100) with endpoints 195 and 98 apart passes (195 ≥
                // 190, 98 ≥ 95), and LineProb is 5 + 2 = 7.
                if (diffX >= Size.X - Size.X / 20 && diffY >= Size.Y - Size.Y / 20)
                {

                    CheckForLine(diffX, diffY);
                }
                else
                {
                    CheckForShape();
                }
            }
        }

        private void CheckForLine(double width,double height)
        {
            bool isTL = false;
             int length=0;
             // This tolerance is a static value shared with the other checks, so it stays in
             // effect until another check sets it again.
             PointLocationFinder.rebatePoints = 15;
            // A box 5 or less in either direction skips counting, leaving zero outliers, so such
            // thin strokes are always lines.
            if (Size.X > 5 && Size.Y > 5)
            {
                // Endpoints that rise or fall together on both axes mean the top-left to
                // bottom-right diagonal; otherwise the bottom-left to top-right diagonal is
                // tested.
                if ((StartPoint.X < EndPoint.X && StartPoint.Y < EndPoint.Y) || (StartPoint.X > EndPoint.X && StartPoint.Y > EndPoint.Y))
                {
                    isTL = true;
                }

                if (isTL)
                {
                    foreach (EVector p in NormalizeList)
                    {
                        if (!PointLocationFinder.checkPointInLineTLBR(p, new EVector(0, 0), this.Size))
                        {
                            length++;
                        }
                    }
                }
                else
                {
                    foreach (EVector p in NormalizeList)
                    {
                        if (!PointLocationFinder.checkPointInLineBLTR(p, new EVector(0, 0), this.Size))
                        {
                            length++;
                        }
                    }
                }
           }

            // Up to 15 points off the diagonal are tolerated.
            if (length <= 15)
            {
                RecognizedAs = Shape.Line;
             
            }
            System.Console.WriteLine("Line : oP " + length + " TL " + isTL);
        }

        /// <summary>
        /// Counts points in zones measured in fractions of the box: in the corners of the top third
        /// and of the bottom third, among others.
        /// </summary>
        private void CheckForShape()
        {
            // With frac 7, the four corner zones and the outer edge band are a seventh of each
            // side. The looser band uses fifths, the corner squares eighths, and the top and
            // bottom zones thirds and quarters.
            int frac = 7;
            int outerEdge = 0;
            int xMid = 0;
            int edgeMid = 0;
            int bottomCornerCounter = 0;
            int topCornerCounter = 0;
            int counterForTopRight = 0;
            int counterForTopLeft = 0;
            int counterForBottomRight = 0;
            int counterForBottomLeft = 0;
            foreach (EVector p in NormalizeList)
            {
                if (p.X <= Size.X / frac && p.Y <= Size.Y / frac)
                {
                    counterForTopLeft++;
                }
                if (p.X <= Size.X / frac && p.Y >= (frac - 1) * Size.Y / frac)
                {
                    counterForBottomLeft++;
                }
                if (p.X >= (frac - 1) * Size.X / frac && p.Y <= Size.Y / frac)
                {
                    counterForTopRight++;
                }
                if (p.X >= (frac - 1) * Size.X / frac && p.Y >= (frac - 1) * Size.Y / frac)
                {
                    counterForBottomRight++;
                }

                // Counts points within a seventh of any side; an outline that follows its box puts
                // every point here.
                if (p.X <= Size.X / frac || p.X >= (frac - 1) * Size.X / frac || p.Y <= Size.Y / frac || p.Y >= (frac - 1) * Size.Y / frac)
                {
                    outerEdge++;
                }

                // The same test with a band a fifth wide, loose enough that a rounded outline can
                // still place every point in it.
                if (p.X <= Size.X / 5 || p.X >= 4 * Size.X / 5 || p.Y <= Size.Y / 5 || p.Y >= 4 * Size.Y / 5)
                {

                    xMid++;
                }
              

                // Counts points in the four corner squares an eighth of a side wide.
                if ((p.X < Size.X / 8 && (p.Y < Size.Y / 8 || p.Y > 7 * Size.Y / 8)) || (p.X > 7 * Size.X / 8 && (p.Y < Size.Y / 8 || p.Y > 7 * Size.Y / 8)))
                {
                    edgeMid++;
                }

                if (p.Y < Size.Y / 3)
                {
                    if (p.X < Size.X / 4 || p.X > 3*Size.X / 4)
                    {
                        topCornerCounter++;
                    }
                }
                if (p.Y > 2*Size.Y / 3)
                {
                    if (p.X < Size.X / 4 || p.X > 3 * Size.X / 4)
                    {
                        bottomCornerCounter++;
                    }
                }
            }
            // TriangleProb is the smaller of the two corner counts. RectangleProb counts points
            // missing the seventh band, and EllipseProb counts points missing the fifth band plus
            // the corner-square points.
            TriangleProb = topCornerCounter < bottomCornerCounter ? topCornerCounter : bottomCornerCounter;
            RectangleProb = Math.Abs(outerEdge - NormalizeList.Count);
            EllipseProb = Math.Abs(xMid - NormalizeList.Count) + edgeMid;

            // An empty top or bottom corner zone goes to the triangle test first. A rectangle
            // needs every point on the seventh band, more than 4 corner-square points and at least
            // one point in each corner. The ellipse test needs every point on the fifth band and
            // corner-square points fewer than a quarter of the total, using integer division.
            if (topCornerCounter == 0)
            {
                CheckForTriangle(false);
            }
            else if (bottomCornerCounter == 0)
            {
                CheckForTriangle(true);
            }
            else if (outerEdge == NormalizeList.Count  && edgeMid >4 && counterForTopLeft >0 && counterForTopRight>0 && counterForBottomLeft>0 &&counterForBottomRight>0)
            {
                RecognizedAs = Shape.Rectangle;
           
            }
            else if (xMid == NormalizeList.Count && edgeMid < NormalizeList.Count/4)
            {

                CheckForEllipse();
             
            }
            if (RecognizedAs == Shape.None)
            {
                Console.WriteLine("lineProb: " + LineProb + " triangleProb: " + TriangleProb + " rectangleProb: " + RectangleProb + " ellipseProb: " + EllipseProb);
                // Fallback when no rule matched: a LineProb under a quarter of the longer side
                // gives Line. Otherwise the smallest score wins; Triangle must be strictly below
                // both others, and a rectangle–ellipse tie gives Ellipse. Example: Size (200,100)
                // with LineProb 30 gives Line, since 30 < 50.
                if (LineProb < (Size.X < Size.Y ? Size.Y : Size.X) / 4)
                {
                    RecognizedAs = Shape.Line;
                }
                else if (TriangleProb < RectangleProb && TriangleProb < EllipseProb)
                {
                    RecognizedAs = Shape.Triangle;
                }
                else if (RectangleProb < EllipseProb)
                {
                    RecognizedAs = Shape.Rectangle;
                }
                else
                {
                    RecognizedAs = Shape.Ellipse;
                }
            }
        }

        private void CheckForTriangle(bool isFlipped)
        {
            // Counts points inside a rectangle set by fractions of the box, placed differently for
            // each orientation.
            int columnCounter = 0;
            if (isFlipped)
            {
                // IsFlipped is set before the count, so it stays true even when the triangle is
                // rejected.
                IsFlipped = true;
                foreach (EVector p in NormalizeList)
                {
                    if (PointLocationFinder.CheckPointInsideRectange(p, new EVector (Size.X/4,Size.Y/5), new EVector(Size.X/4,Size.Y/5)))
                    {
                        columnCounter++;
                    }
                }
            }
          else
            {
                foreach (EVector p in NormalizeList)
                {
                    if (PointLocationFinder.CheckPointInsideRectange(p, new EVector(Size.X/4, (2.5 * Size.Y / 4)), new EVector(Size.X/2, Size.Y/3)))
                    {
                        columnCounter++;
                    }
                }
            }
            System.Console.WriteLine("Triangle : In " + columnCounter);
            // At most 10 points in the region, or a box under 50 in both directions, accepts the
            // triangle.
            if (columnCounter <= 10 || (Size.X < 50 && Size.Y < 50))
            {
                RecognizedAs = Shape.Triangle;
            }
        }

        private void CheckForEllipse()
        {
            int columnCounter = 0;
            PointLocationFinder.rebatePoints = 10;
            if (Size.X > 100 && Size.Y > 100)
            {
                if (Size.X > Size.Y)
                {
                    // Widens the ellipse band tolerance to a tenth of the longer side on larger
                    // drawings; smaller ones keep the band of 10.
                    PointLocationFinder.rebatePoints = Size.X / 10;
                }
                else
                {
                    PointLocationFinder.rebatePoints = Size.Y / 10;
                }
            }
            // Counts points outside a hollow ellipse centred in the box, whose size argument is
            // the box enlarged by a tenth, using the band width set above.
            foreach (EVector p in NormalizeList)
            {
                if (!PointLocationFinder.CheckPointInsideHollowEllipse(p, new EVector ( Size.X/2, Size.Y/2), new EVector(Size.X + Size.X/10, Size.Y + Size.Y/10)))
                {
                    columnCounter++;
                }
            }
            // At most half the points may miss the band (integer division, so 25 points allow 12),
            // and boxes under 100 in both directions are accepted outright.
            if (columnCounter <= NormalizeList.Count / 2 || (Size.X < 100 && Size.Y < 100))
            {
                RecognizedAs = Shape.Ellipse;
                
            }
        }

        private void CheckForPentagon()
        {
            int columnCounter = 0;
            foreach (EVector p in NormalizeList)
            {
                if (PointLocationFinder.CheckPointInsideRectange(p, new EVector(Size.X / 4, Size.Y / 3), new EVector(Size.X / 2, Size.Y / 2)))
                {
                    columnCounter++;
                }
            }
            if (columnCounter == 0)
            {
                RecognizedAs = Shape.Pentagon;
            }
        }
        private void CheckForHexagon()
        {
            System.Console.WriteLine("HexaGon");
            RecognizedAs = Shape.Hexagon;
        }
    }
}
