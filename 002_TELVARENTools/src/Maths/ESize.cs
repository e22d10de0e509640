namespace TELVAREN.Tools.Maths
{
    /// <summary>
    /// Width and height of an area, beside EVector for its position.
    /// </summary>
    public class ESize
    {
        public double Width { get; set; }
        public double Height { get; set; }

        public ESize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public ESize()
        {
        }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
