/*
 * Holds the affine placement of an element on the page, plus an orientation enum and the callback
 * type for reporting changes. Read-only properties derive scale, angle, translation and the
 * inverse from the six numbers, and Transform maps points and bounds. The Do methods change this
 * instance in place and return it, with rotations and scales composed through Append about a
 * center. Each Do method raises TransformChanged with its own step rather than the resulting
 * matrix, while Clone and Reset copy values through Set and raise nothing.
 */
using System;
using System.Collections.Generic;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;

namespace ComponentLayer.Attributes
{
    public enum EOrientation
    { Horizontal, Vertical }

    /// <summary>
    /// Carries one Do step: translation deltas, scale factors and the angle in degrees, with
    /// controlPoint as the center; a step that does not translate sends 0, 0 and one that does not
    /// scale sends 1, 1.
    /// </summary>
    public delegate void TransformChangedEventHandler
        (object sender,
                        double deltaX, double deltaY,
                        double scaleX, double scaleY,

        double angle, EVector controlPoint );

    /// <summary>
    /// A 2-D affine transform from an element's own coordinates to the page: a point (x, y) goes
    /// to (x*M11 + y*M21 + OffsetX, x*M12 + y*M22 + OffsetY). Angles are in degrees, as in
    /// EVector.Rotate. The Do methods change the transform in page coordinates (DoTranslateInTrans
    /// in the element's own), return it for chaining and raise TransformChanged with the change.
    /// </summary>
    [Serializable]
    public class ETransform
    {
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }

        /// <summary>
        /// Handlers are not serialized and Clone does not copy them, so copies start with none.
        /// </summary>
        [field: NonSerialized]
        public event TransformChangedEventHandler TransformChanged;

        public ETransform()
        {
            M11 = 1;
            M22 = 1;
        }

        /// <summary>
        /// Length of the image of local (1, 0), which is (M11, M12); a scale of 2 combined with any
        /// rotation still gives 2.
        /// </summary>
        public double ScaleX
        {
            get { return Math.Sqrt(M11 * M11 + M12 * M12); }
        }

        public double ScaleY
        {
            get { return Math.Sqrt(M21 * M21 + M22 * M22); }
        }

        /// <summary>
        /// Direction of the local x axis from Math.Atan2, so it lies between -180 and 180; after
        /// DoRotate(90) on an identity it is 90.
        /// </summary>
        public double Angle
        {
            get { return Angles.ToDegrees(Math.Atan2(M12, M11)); }
        }

        public EVector Translation
        {
            get { return new EVector(OffsetX, OffsetY); }
        }

        public EVector Scale
        {
            get { return new EVector(ScaleX, ScaleY); }
        }

        public ETransform Inverse
        {
            // Adjugate over determinant, with the offsets negated and sent through the inverted
            // matrix, so the determinant must be nonzero. Scale 2 with offset (10, 0) inverts to
            // M11 0.5 and OffsetX -5, which takes page x 30 back to 10.
            get
            {
                double det = M11 * M22 - M12 * M21;
                ETransform inv = new ETransform();
                inv.M11 = M22 / det;
                inv.M12 = -M12 / det;
                inv.M21 = -M21 / det;
                inv.M22 = M11 / det;
                inv.OffsetX = (M21 * OffsetY - M22 * OffsetX) / det;
                inv.OffsetY = (M12 * OffsetX - M11 * OffsetY) / det;
                return inv;
            }
        }

        public EVector Transform(EVector point)
        {
            return new EVector(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);
        }

        public List<EVector> Transform(List<EVector> points)
        {
            return points.ConvertAll(p => Transform(p));
        }

        /// <summary>
        /// The axis-aligned rectangle around the transformed corners of bounds.
        /// </summary>
        public ERectangle TransformBounds(ERectangle bounds)
        {
            List<EVector> corners = Transform(bounds.ToPolygon());
            // Min and max start at the first point, so the polygon cannot be empty. For corners
            // (0, 0), (2, 0), (2, 1), (0, 1) under a 90° rotation, (x, y) goes to (-y, x), giving
            // x -1, y 0, width 1, height 2.
            double minx = corners[0].X, miny = corners[0].Y, maxx = minx, maxy = miny;
            foreach (EVector c in corners)
            {
                minx = Math.Min(minx, c.X);
                miny = Math.Min(miny, c.Y);
                maxx = Math.Max(maxx, c.X);
                maxy = Math.Max(maxy, c.Y);
            }
            return new ERectangle(minx, miny, maxx - minx, maxy - miny);
        }

        public ETransform Clone()
        {
            ETransform t = new ETransform();
            t.Set(this);
            return t;
        }

        public void Reset()
        {
            Set(new ETransform());
        }

        public ETransform DoTranslate(double dx, double dy)
        {
            // Adds to the offsets only, so the shift is in page units whatever the scale or
            // rotation.
            OffsetX += dx;
            OffsetY += dy;
            OnChanged(dx, dy, 1, 1, 0, new EVector());
            return this;
        }

        public ETransform DoTranslate(EVector delta)
        {
            return DoTranslate(delta.X, delta.Y);
        }

        /// <summary>
        /// Moves by a delta given in the element's own axes, so on a rotated element it moves
        /// along the rotated axes.
        /// </summary>
        public ETransform DoTranslateInTrans(double dx, double dy)
        {
            // The delta goes through the matrix without the offsets: after a 90° rotation (M12 1,
            // M21 -1), a local (1, 0) moves the page position by (0, 1).
            return DoTranslate(dx * M11 + dy * M21, dx * M12 + dy * M22);
        }

        public ETransform DoTranslateInTrans(EVector delta)
        {
            return DoTranslateInTrans(delta.X, delta.Y);
        }

        public ETransform DoRotate(double angle)
        {
            return DoRotate(angle, new EVector());
        }

        public ETransform DoRotate(double angle, EVector center)
        {
            double rad = Angles.ToRadians(angle);
            Append(Math.Cos(rad), Math.Sin(rad), -Math.Sin(rad), Math.Cos(rad), center);
            OnChanged(0, 0, 1, 1, angle, center);
            return this;
        }

        public ETransform DoScale(double sx, double sy)
        {
            return DoScale(sx, sy, new EVector());
        }

        public ETransform DoScale(EVector scale)
        {
            return DoScale(scale.X, scale.Y);
        }

        public ETransform DoScale(double sx, double sy, EVector center)
        {
            // With offset (10, 0), scaling by 2 about (10, 0) keeps the offset and moves local (1,
            // 0) from page (11, 0) to (12, 0).
            Append(sx, 0, 0, sy, center);
            OnChanged(0, 0, sx, sy, 0, center);
            return this;
        }

        /// <summary>
        /// Follows this transform by the linear map (a b / c d) about center, in page coordinates.
        /// </summary>
        private void Append(double a, double b, double c, double d, EVector center)
        {
            // The clone keeps the old values, since each line below overwrites a value that later
            // lines still read, such as M11 for M12.
            ETransform t = Clone();
            // The offset is made relative to center, mapped and shifted back, so a page point at
            // center stays put.
            double ox = t.OffsetX - center.X, oy = t.OffsetY - center.Y;
            M11 = t.M11 * a + t.M12 * c;
            M12 = t.M11 * b + t.M12 * d;
            M21 = t.M21 * a + t.M22 * c;
            M22 = t.M21 * b + t.M22 * d;
            OffsetX = ox * a + oy * c + center.X;
            OffsetY = ox * b + oy * d + center.Y;
        }

        private void Set(ETransform t)
        {
            M11 = t.M11;
            M12 = t.M12;
            M21 = t.M21;
            M22 = t.M22;
            OffsetX = t.OffsetX;
            OffsetY = t.OffsetY;
        }

        private void OnChanged(double dx, double dy, double sx, double sy, double angle, EVector center)
        {
            if (TransformChanged != null) TransformChanged(this, dx, dy, sx, sy, angle, center);
        }

        public override string ToString()
        {
            return "[" + M11 + " " + M12 + " " + M21 + " " + M22 + " " + OffsetX + " " + OffsetY + "]";
        }
    }
}
