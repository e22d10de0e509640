/*
 * Models a pen stroke as a list of local points with a pen style, an optional dash array and
 * per-point thickness values. Hit testing has two modes. An unfilled stroke, or any two-point
 * stroke, is treated as a line with a tolerance around its points. A filled stroke of any other
 * point count is treated as a filled polygon. Width and Height measure from the local origin, not
 * from the smallest point.
 */
using System;
using System.Collections.Generic;
using ComponentLayer;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using System.Linq;
using ComponentLayer.Attributes;
using ComponentLayer.Helpers;
using ComponentLayer.Elements.Interface;
namespace ComponentLayer.Elements
{
    public class StrokeElement : CanvasElement, IStrokeElement
    {
        public virtual double[] StrokeDashArray
        {
            get;
            set;
        }

        private DateTime Timestamp;
        public virtual List<EVector> Points
        {
            get;
            set;

        }

        public virtual List<double> PointThickness
        {
            get;
            set;
        }
        public virtual PenStyle Pen
        {
            get;
            set;

        }
        public StrokeElement()
        {
            // New strokes use the ball-point pen and start with empty point lists.
            Pen = PenStyle.BallPointPen;
            Points = new List<EVector>();
            PointThickness = new List<double>();
            ShapeBoundPoints = new List<EVector>();
        }
        public virtual EVector this[int index]
        {
            get
            {
                return Points[index];
            }
            set
            {
                Points[index] = value;
            }
        }

        public virtual void Add(EVector point)
        {
            Points.Add(point);
        }

        public virtual void RemoveAt(int index)
        {
            // An index past the end is ignored, but a negative index still throws.
            if (Points.Count > index) Points.RemoveAt(index);
        }

        public virtual void InsertPoint(int index, EVector point)
        {
            Points.Insert(index, point);
        }

        public override void Clear()
        {
            Points.Clear();
        }

        public virtual void CloseStroke()
        {

        }

        public virtual void FinishStroke()
        {

        }

        protected double ShapeT
        {
            get
            {
                // ShapeT is three times the stroke thickness.
                return StrokeThickness * 3.0f;
            }
        }

        protected List<EVector> ShapeBoundPoints;

        protected EVector LastShapeBoundStartPoint = new EVector(-1, -1);

        public override double Width
        {
            get
            {
                // Measured from local 0, not from the smallest X: points spanning X 10 to 50 with
                // thickness 4 give Width 54. An empty stroke has size 0.
                if (Points.Count > 0)
                    return Points.Max(k => k.X) + StrokeThickness;
                return 0;
            }
        }

        public override double Height
        {
            get
            {
                if (Points.Count > 0)
                    return Points.Max(k => k.Y) + StrokeThickness;
                return 0;
            }
        }
        public bool HitTestAsFilled(EVector point)
        {
            return EGeometryHelper.PointInPolygon(point, Transform.Transform(Points));
        }
        public override bool HitTest(EVector point)
        {
            if (Points.Count > 0)
            {
                if (Fill == null || Points.Count == 2)
                {
                    // For a line, a square search box of 1.7 times the thickness is centred on the
                    // point; thickness 10 gives a 17-wide box starting 8.5 before the point. Boxes
                    // that miss the transformed bounds are rejected before the point-by-point
                    // walk.
                    double t = StrokeThickness * 1.7f;
                    ERectangle searchBox = new 
                        ERectangle(new EVector(-t / 2, -t / 2)._Add(point), 
                        new ESize(t, t));
                    ERectangle bounds = Transform.TransformBounds(
                        new ERectangle(new EVector(), new ESize(Width, Height)));
                    if (searchBox.Intersects(bounds))
                    {
                        return IntersectsWith(searchBox.ToPolygon());
                    }
                }
                else
                    return HitTestAsFilled(point);
            }
            return false;
        }

        public override bool IntersectsWith(List<EVector> hitPoly)
        {
            if (Points.Count > 0)
            {
                if (Fill == null || Points.Count == 2)
                {
                    // lastPoint starts at the first point, so the first step has no gap. When two
                    // neighbouring points lie further apart than the thickness, points from
                    // InterpolateLinear with parameter 1.5 are also tested, so a fast stroke with
                    // sparse points can still be hit between them.
                    EVector lastPoint = Transform.Transform(Points[0]);
                    foreach (EVector p in Transform.Transform(Points))
                    {
                        if (EGeometryHelper.PointInPolygon(p, hitPoly))
                            return true;
                        if (lastPoint.Sub(p).Length > StrokeThickness)
                        {
                            foreach (EVector ip in EGeometryHelper.InterpolateLinear(
                                lastPoint, p, 1.5f))
                            {
                                if (EGeometryHelper.PointInPolygon(ip, hitPoly))
                                    return true;
                            }
                        }
                        lastPoint = p;
                    }
                }
                else return EGeometryHelper.Intersect(hitPoly, Transform.Transform(Points));
            }
            return false;
        }
    }
}
