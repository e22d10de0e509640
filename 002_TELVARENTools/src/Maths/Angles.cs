/*
 * Converts between degrees and radians; EVector's rotation and angle methods rely on it.
 */
using System;

namespace TELVAREN.Tools.Maths
{
    public class Angles
    {
        public static double ToRadians(double angle)
        {
            return (Math.PI * angle) / 180.0;
        }

        public static double ToDegrees(double radian)
        {
            return radian * 180.0 / Math.PI;

        }
    }
}
