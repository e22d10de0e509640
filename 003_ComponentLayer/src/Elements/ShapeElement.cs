/*
 * Models a polygon whose points are kept in local coordinates; Width and Height are the extents of
 * those points. Hit and overlap tests map the points through the transform before comparing.
 * IsNormalized is cleared by AddPoint and by any indexer access.
 */
using System;
using System.Collections.Generic;
using ComponentLayer;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;
using ComponentLayer.Helpers;
using ComponentLayer.Elements.Interface;
namespace ComponentLayer.Elements
{
    public class ShapeElement : CanvasElement, IPolygonElement
    {
        public bool IsNormalized;

        public virtual List<EVector> Points
        {
            get;
            set;
        }
        public virtual EVector this[int index]
        {
            get
            {
                // Even a read clears IsNormalized, because the returned point can be changed in
                // place. Adding straight to Points does not clear it.
                IsNormalized = false;
                return Points[index];
            }
            set
            {
                IsNormalized = false;
                Points[index] = value;
            }
        }

        public virtual void AddPoint(TELVAREN.Tools.Maths.EVector p)
        {
            Points.Add(p);
            IsNormalized = false;
        }

        public override string ToString()
        {
            // The name depends only on the point count, so any four-point shape reads as
            // "Rectangle".
            switch (Points.Count)
            {
                case 4: return "Rectangle";
                case 3: return "Triangle";
                case 2: return "Line";
                default: return "Polygon";
            }
        }

        public override double Width
        {
            get
            {
                return ListHelper.GetMinMaxDiffX(Points);
            }
        }

        public override double Height
        {
            get
            {
                return ListHelper.GetMinMaxDiffY(Points);
            }
        }

        public ShapeElement()
        {
            Points = new List<EVector>();
        }


        public override bool HitTest(TELVAREN.Tools.Maths.EVector point)
        {
                return EGeometryHelper.PointInPolygon(point, 
                    Transform.Transform(Points));

        }

        public override bool IntersectsWith(List<EVector> polygon)
        {
            return EGeometryHelper.Intersect(polygon, Transform.Transform(Points));
        }
    }
}
