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
    }
}
