/*
 * Models an ellipse, or an arc of one, drawn inside a RadiusX by RadiusY box, so Width and Height
 * are twice the radii (RadiusX 30 gives Width 60). Hit testing first moves the point back by the
 * transform's rotation around the ellipse centre, then tests it against the radii scaled by the
 * transform. StartAngle and EndAngle default to a full turn. A full ellipse takes a plain
 * point-in-ellipse test. Any other pair takes a branch that gates that test on an angle measured
 * against the transform.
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
    public class EllipseElement : CanvasElement, IEllipseElement
    {
        public virtual double RadiusX
        { get; set; }
        public virtual double RadiusY
        { get; set; }
        private double _StartAngle = 0.0f;
        public virtual double StartAngle { 
            get 
            {
                 return _StartAngle; 
            } 
            set 
            {
                _StartAngle = value; 
            } 
        }
        private double _EndAngle = Math.PI * 2.0f;
        public virtual double EndAngle
        {
            get
            {
                return _EndAngle;
            }
            set
            {
                _EndAngle = value;
            }
        }
        public override double Width
        {
            get
            {
                return RadiusX * 2;
            }
        }
        public override double Height
        {
            get
            {
 	            return RadiusY * 2;
            }
        }

        /// <summary>
        /// A polygon vertex inside the ellipse means an overlap. Local point (0, RadiusY) is the
        /// ellipse's leftmost point, so if it lies inside the polygon, the polygon overlaps or
        /// encloses the ellipse even when none of its vertices falls inside.
        /// </summary>
        public override bool IntersectsWith(System.Collections.Generic.List<TELVAREN.Tools.Maths.EVector> polygon)
        {
            foreach (EVector p in polygon)
            {
                if (HitTest(p)) return true;
            }

            EVector tp = new EVector(0, RadiusY);
            tp = Transform.Transform(tp);
            if (EGeometryHelper.PointInPolygon(tp, polygon))
                return true;
            
            return false;
        }
        public override bool HitTest(TELVAREN.Tools.Maths.EVector point)
        {
            bool Result = false;
            // The centre of the local box (RadiusX, RadiusY), mapped by the transform, is the
            // pivot for undoing rotation and the centre for the ellipse test.
            EVector cp = new EVector(RadiusX, RadiusY);
            cp = Transform.Transform(cp);
            point = point.Clone.Rotate(-Transform.Angle, cp);
            // StartAngle and EndAngle only choose between these branches; the partial branch reads
            // neither of them.
            if (StartAngle == 0 && (TELVAREN.Tools.Maths.Angles.ToDegrees(EndAngle) == 360))
            {
                Result = EGeometryHelper.PointInEllipse(point, cp,
                    RadiusX * Transform.ScaleX,
                    RadiusY * Transform.ScaleY);
            }
            else
            {
                // zeroAngle is the angle between the transformed horizontal direction, from local
                // (0,200) to (200,200), and the direction from the point to transformed (200,200).
                EVector zeroDegreePoint = Transform.Transform(new EVector(200, 200));
                double zeroAngle = zeroDegreePoint.Sub(Transform.Transform(new EVector(0, 200))).AngleBetween(zeroDegreePoint.Sub(point));
                // Folds the rotation into about -180..180 degrees: 270 becomes -90 and -200
                // becomes 160. Angles from 0 up to 180 take the first window, and all others take
                // the else branch.
                double rtAngle = Transform.Angle % 360.0f;
                if (rtAngle < -180.0f) rtAngle = 360 + rtAngle;
                if (rtAngle > 180.0f) rtAngle -= 360.0f;
                if ((rtAngle < 180.0f) && (rtAngle > -1))
                {
                    if ((zeroAngle < 181 - rtAngle) && zeroAngle > -1 - rtAngle)
                    {//inside                        
                        Result = EGeometryHelper.PointInEllipse(point, cp,
                        RadiusX * Transform.ScaleX,
                        RadiusY * Transform.ScaleY);
                    }
                }
                else if (((zeroAngle > -rtAngle) || (-zeroAngle > 180.0f + rtAngle)))
                {
                    Result = EGeometryHelper.PointInEllipse(point, cp,
                       RadiusX * Transform.ScaleX,
                       RadiusY * Transform.ScaleY);
                }
            }
            return Result;
        }

        public override string ToString()
        {
            return "Ellipse";
        }
    }
}
