namespace ComponentLayer
{
    /// <summary>
    /// A colour as alpha, red, green and blue, each 0 to 255. The static colours give a new
    /// instance on every read, so changing one never changes another.
    /// </summary>
    public class EColor
    {
        public int A { get; set; }
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }

        public EColor(int a, int r, int g, int b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public EColor()
        {
        }

        public EColor Clone
        {
            get { return new EColor(A, R, G, B); }
        }

        public static EColor Black { get { return new EColor(255, 0, 0, 0); } }
        public static EColor White { get { return new EColor(255, 255, 255, 255); } }
        public static EColor Gray { get { return new EColor(255, 128, 128, 128); } }
        public static EColor Green { get { return new EColor(255, 0, 128, 0); } }
        public static EColor Orange { get { return new EColor(255, 255, 165, 0); } }
        public static EColor Red { get { return new EColor(255, 255, 0, 0); } }
        public static EColor Transparent { get { return new EColor(0, 255, 255, 255); } }

        public override string ToString()
        {
            return A + "," + R + "," + G + "," + B;
        }
    }
}
