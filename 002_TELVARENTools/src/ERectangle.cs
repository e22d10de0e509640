/*
 * Models an axis-aligned rectangle as a corner plus a size in doubles. Size and Position are views
 * onto the same four fields, and Quad.Bounds builds one from a quad's corners. The overlap and
 * point tests treat edges as inclusive.
 */
using System.Collections.Generic;
using TELVAREN.Tools.Maths;

namespace TELVAREN.Tools
{
    public class ERectangle
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public ESize Size
        {
            get
            {
                // Returns a new ESize built from the current values, so changing the returned
                // object does not resize the rectangle.
                return new ESize(Width, Height);
            }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public EVector Position
        {
            get
            {
                return new EVector(X, Y);
            }
            set
            {
                // Copies the coordinates, so later changes to the passed EVector do not move the
                // rectangle.
                X = value.X;
                Y = value.Y;
            }
        }

        public ERectangle(EVector position, ESize size)
        {
            Position = position;
            Size = size;
        }

        public ERectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public ERectangle()
        {
        }

        /// <summary>
        /// Grows the rectangle by amount on every side, so Expand(2) makes it 4 wider and higher.
        /// </summary>
        public void Expand(double amount)
        {
            // A negative amount shrinks the rectangle, and nothing keeps Width or Height at zero
            // or above: Expand(-6) on width 10 gives -2.
            X -= amount;
            Y -= amount;
            Width += amount * 2;
            Height += amount * 2;
        }

        /// <summary>
        /// True when the two rectangles overlap or touch.
        /// </summary>
        public bool Intersects(ERectangle other)
        {
            // Touching counts as overlapping: (0,0,10,10) and (10,0,5,5) share only the line x=10
            // and still return true. A null other returns false.
            return other != null && X <= other.X + other.Width && other.X <= X + Width
                && Y <= other.Y + other.Height && other.Y <= Y + Height;
        }

        public bool Contains(EVector point)
        {
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }

        /// <summary>
        /// The four corners, clockwise from the top left.
        /// </summary>
        public List<EVector> ToPolygon()
        {
            // Lists (X,Y), (X+Width,Y), (X+Width,Y+Height), (X,Y+Height), the same corner order as
            // Quad.Points.
            return new List<EVector>() { new EVector(X, Y), new EVector(X + Width, Y),
                new EVector(X + Width, Y + Height), new EVector(X, Y + Height) };
        }
    }
}
