/*
 * Angle helpers: degree and radian conversion constants, splitting degrees into sexagesimal degree
 * or hour parts, and reducing angles into one turn. It also measures an ellipse's radius and its
 * sampled extent along a direction. Make360Deg underpins the angle handling in Stats and PathUtil.
 */
#region Usings

using System;
using System.Linq;

#endregion

namespace OccUtil
{
    /// <summary>
    /// Trigonometric routines
    /// </summary>
    public static class Trig
    {
        public const double DEG2RAD = 0.0174532925199433;
        public const double MAS2RAD = 4.84813681109536e-09;
        public const double RAD2DEG = 57.2957795130823;

        /// <summary>
        /// Convert Degrees to Degrees/Minutes/Seconds
        /// </summary>
        /// <param name="dblDeg">Degrees</param>
        /// <param name="intDeg">Degrees</param>
        /// <param name="intMin">Minutes</param>
        /// <param name="dblSec">Seconds</param>
        public static void DegToDMS(double dblDeg, out int intDeg, out int intMin,
            out double dblSec)
        {
            double tot;

            // The sign is dropped, so -12.5 and 12.5 both give 12, 30, 0; callers must keep the
            // sign themselves.
            if (dblDeg < 0)
                tot = -dblDeg;
            else
                tot = dblDeg;

            intDeg = (int)(Math.Floor(tot));
            tot = (tot - intDeg) *
                60;
            intMin = (int)(Math.Floor(tot));
            dblSec = (tot - intMin) * 60;
        }

        /// <summary>
        /// Convert Degrees to Hours/Minutes/Seconds
        /// </summary>
        /// <param name="dblDeg">Degree</param>
        /// <param name="intHrs">Hrs</param>
        /// <param name="intMin">Min</param>
        /// <param name="dblSec">Sec</param>
        public static void DegToHMS(double dblDeg, out int intHrs, out int intMin,
            out double dblSec)
        {
            double tot;

            // A negative angle is wrapped by one added turn, so -15 becomes 345 and gives 23 h 0 m
            // 0 s.
            if (dblDeg < 0)
                tot = 360 + dblDeg;
            else
                tot = dblDeg;
            // At 15 degrees per hour, 187.5 gives 12.5 h, that is, 12 h 30 m 0 s.
            tot /= 15;

            intHrs = (int)(Math.Floor(tot));
            tot = (tot - intHrs) * 60;
            intMin = (int)(Math.Floor(tot));
            dblSec = (tot - intMin) * 60;
        }

        /// <summary>
        /// Convert any degree value to a position angle (0 to 360)
        /// </summary>
        /// <param name="Deg">Degrees</param>
        /// <returns>Degrees from 0 to 360</returns>
        public static double Make360Deg(double Deg)
        {
            // Floor keeps the result in 0 up to but not including 360 for either sign: -30 gives
            // 330, and 720 gives 0.
            return Deg - 360 * Math.Floor(Deg / 360);
        }

        /// <summary>
        /// Convert any radian value to a radian value from 0 to 2PI
        /// </summary>
        /// <param name="Rad">Radians</param>
        /// <returns>Radians from 0 to 2 PI</returns>
        public static double Make2Pi(double Rad)
        {
            // The same reduction in radians, into 0 up to but not including 2 pi.
            return Rad - 2 * Math.PI * Math.Floor(Rad / (2 * Math.PI));
        }

        /// <summary>
        /// Get the ellipse radius at some angle
        /// </summary>
        /// <param name="Theta">Angle from major</param>
        /// <param name="Major">Major axis of ellipse</param>
        /// <param name="Minor">Minor axis of ellipse</param>
        /// <param name="PA">Position Angle</param>
        /// <returns>Radius at the given point on the ellipse</returns>
        public static double EllipseRadius(double Theta, double Major, double Minor, double PA)
        {
            // Angles are in radians; Theta equal to PA gives Major, and a quarter turn away gives
            // Minor.
            double x = Major * Math.Sin(Theta - PA);
            double y = Minor * Math.Cos(Theta - PA);
            return Major * Minor / Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Get the maximum radius of an object perpendicular to its orientation
        /// </summary>
        /// <param name="Major">Major axis of object</param>
        /// <param name="Minor">Minor axis of object</param>
        /// <param name="Theta">Orientation</param>
        /// <returns>Maximum extent perpendicular to orientation</returns>
        public static double EllipseMaxExtent(double Major, double Minor, double Theta)
        {
            double alpha, min, end;

            // A Theta of pi or more is reduced only once, so min lies below pi only when Theta is
            // below 2 pi.
            if (Theta < Math.PI)
                min = Theta;
            else
                min = Theta - Math.PI;

            double rad, max = 0;

            // Samples half a turn in one-degree steps with the ellipse at PA 0, projecting each
            // radius onto the direction min. The absolute value makes half a turn cover both
            // sides, and the result is the largest sample, not an exact maximum; a circle of
            // radius 1 gives 1 at the first step.
            for (alpha = min, end = min + Math.PI; alpha < end; alpha += Math.PI / 180)
            {
                rad = EllipseRadius(alpha, Major, Minor, 0);
                rad = Math.Abs(rad * Math.Cos(alpha - min));
                if (rad > max)
                    max = rad;
            }

            return max;
        }
    }
}
