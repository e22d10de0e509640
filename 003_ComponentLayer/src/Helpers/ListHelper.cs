using System.Collections.Generic;
using System.Linq;
using TELVAREN.Tools.Maths;

namespace ComponentLayer.Helpers
{
    public static class ListHelper
    {
        /// <summary>
        /// The extent of the points along X (largest less smallest); 0 for no points.
        /// </summary>
        public static double GetMinMaxDiffX(List<EVector> points)
        {
            return points.Count == 0 ? 0 : points.Max(p => p.X) - points.Min(p => p.X);
        }

        public static double GetMinMaxDiffY(List<EVector> points)
        {
            return points.Count == 0 ? 0 : points.Max(p => p.Y) - points.Min(p => p.Y);
        }
    }
}
