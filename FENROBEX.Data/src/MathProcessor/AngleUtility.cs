/*
 * Normalizes radian angles into [0, 2π) or (−π, π] and converts between degrees and radians. The
 * degree-to-radian conversion also wraps its result into [0, 2π), while the radian-to-degree
 * conversion applies no wrapping.
 */
using System;

namespace FENROBEX.Data.MathProcessor
{
    public static class AngleUtility
    {
        private static double TWOPI = 2 * Math.PI;

        public static double GetAngleBetweenZeroAnd2PI(double angle)
        {
            // C# % keeps the sign of the dividend, so −π/2 stays −π/2 here, and the loop below
            // adds 2π to give 3π/2.
            angle = angle % TWOPI;

            while (angle < 0)
            {
                angle = angle + TWOPI;
            }
            return angle;
        }

        public static double GetAngleBetweenMinusPIToPI(double angle)
        {
            while (angle <= -1 * Math.PI)
            {
                angle = angle + TWOPI;
            }

            while (angle > Math.PI)
            {
                angle = angle - TWOPI;
            }
            return angle;
        }

        public static double ConvertAngleFromDegreesToRadians(double angleDeg)
        {
            return GetAngleBetweenZeroAnd2PI((angleDeg / 360) * TWOPI);
        }

        public static double ConvertAngleFromRadiansToDegrees(double angleRad)
        {
            return angleRad * (180 / Math.PI);
        }
    }
}
