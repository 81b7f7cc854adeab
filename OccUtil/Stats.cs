/*
 * Converts between an uncertainty ellipse, given as major sigma, minor sigma and position angle,
 * and the matching covariance matrix, in both directions. It also evaluates the standard normal
 * density and a polynomial estimate of its cumulative probability. CovE2CovM and CovM2CoveE use
 * the same angle relation, tan 2A = 2 CovXY / (VarX - VarY), so one undoes the other. For example,
 * the ellipse 2, 1, 0 degrees gives VarX 4, VarY 1 and CovXY 0, and that matrix gives back 2, 1
 * and 0. PAtoSig serves only the case where that tangent cannot be used.
 */
#region Usings

using System;
using System.Linq;

#endregion

namespace OccUtil
{
    /// <summary>
    /// Basic statistics utilities
    /// </summary>
    public static class Stats
    {
        /// <summary>
        /// Convert Covariance Ellipse to Covariance Matrix
        /// </summary>
        /// <param name="Major">Major axis of ellipse</param>
        /// <param name="Minor">Minor axis of ellipse</param>
        /// <param name="PosA">Position angle of ellipse</param>
        /// <param name="VarX">Horizontal variance</param>
        /// <param name="VarY">Vertical variance</param>
        /// <param name="CovXY">Correlator between X and Y</param>
        public static void CovE2CovM(double Major, double Minor, double PosA, out double VarX, out double VarY, out double CovXY)
        {
            double dblAX, dblAY, dblGradient;
            // The angle in degrees is reduced to 0..360 first, so the equality tests below see one
            // value per direction.
            double A = Trig.Make360Deg(PosA);

            // At 90 or 270 the major axis lies along Y, so the squared sigmas are swapped and
            // there is no covariance; the tangents below would be infinite here.
            if ((A == 90) || (A == 270))
            {
                A = 0;
                VarX = Minor * Minor;
                VarY = Major * Major;
                CovXY = 0;
            }
            else
            {
                // An ellipse is unchanged by a half turn, so the angle is moved into 0..90 or
                // 270..360, where tan(A) is finite; for example, 120 becomes 300 and 200 becomes
                // 20.
                if (A == 180)
                    A = 0;
                else if ((A > 90) && (A < 180))
                    A += 180;
                else if ((A > 180) && (A < 270))
                    A -= 180;

                double dblRadius, dblCos, dblSin;
                bool Is45;

                // At these angles tan(2A) is infinite, so the covariance is taken from PAtoSig
                // instead of from the formula below.
                if ((A == 45) || (A == 135) || (A == 225) || (A == 315))
                    Is45 = true;
                else
                    Is45 = false;

                A = A * Math.PI / 180;

                // dblAX is the ellipse radius at the derived angle, projected on X. At A = 0 that
                // angle is 0 and the radius is Major, so VarX becomes Major squared.
                dblGradient = Math.Atan2(Minor * Minor * Math.Tan(A), Major * Major);
                dblSin = Math.Sin(dblGradient);
                dblCos = Math.Cos(dblGradient);
                dblRadius = Math.Sqrt((Major * Major * Minor * Minor /
                    (Major * Major * dblSin * dblSin + Minor * Minor * dblCos * dblCos)));
                dblAX = Math.Abs(dblRadius * Math.Cos(A - dblGradient));

                // The same steps with the complementary angle give the Y extent; at A = 0 the
                // radius becomes Minor, so VarY becomes Minor squared.
                dblGradient = Math.Atan2(Minor * Minor * Math.Tan((Math.PI / 2) - A),
                    Major * Major);
                dblSin = Math.Sin(dblGradient);
                dblCos = Math.Cos(dblGradient);

                dblRadius = Math.Sqrt((Major * Major * Minor * Minor /
                    (Major * Major * dblSin * dblSin + Minor * Minor * dblCos * dblCos)));
                dblAY = Math.Abs(dblRadius * Math.Sin(A + dblGradient));

                // The covariance follows from tan 2A = 2 CovXY / (VarX - VarY), the relation that
                // CovM2CoveE inverts.
                if (!Is45)
                    CovXY = Math.Tan(2 * A) *
                        (dblAX * dblAX - dblAY * dblAY) / 2;
                else
                {
                    double dblTolX, dblTolY;

                    // Only CovXY is kept; the two sigma outputs are thrown away, and the angle
                    // passed is a fixed literal just short of 45 degrees, on A's diagonal.
                    PAtoSig(Major, Minor, Math.Sign(Math.Tan(A)) * 0.785398145944156,
                        out dblTolX, out dblTolY, out CovXY);
                }

                VarX = dblAX * dblAX;
                VarY = dblAY * dblAY;
            }
        }
        /// <summary>
        /// Repeats the extent calculation of CovE2CovM for a PA already in radians, returning the X
        /// and Y extents and the covariance from the tan 2PA relation.
        /// </summary>
        private static void PAtoSig(double Major, double Minor, double PA,
            out double SigX, out double SigY, out double SigXY)
        {
            double dblRadius, dblGradient, dblSin, dblCos;

            dblGradient = Math.Atan2(Minor * Minor * Math.Tan(PA),
                Major * Major);
            dblSin = Math.Sin(dblGradient);
            dblCos = Math.Cos(dblGradient);

            dblRadius = Math.Sqrt((Major * Major * Minor * Minor /
                (Major * Major * dblSin * dblSin + Minor * Minor * dblCos * dblCos)));

            SigX = Math.Abs(dblRadius * Math.Cos(PA - dblGradient));

            dblGradient = Math.Atan2(Minor * Minor * Math.Tan((Math.PI / 2) - PA),
                Major * Major);
            dblSin = Math.Sin(dblGradient);
            dblCos = Math.Cos(dblGradient);

            dblRadius = Math.Sqrt((Major * Major * Minor * Minor /
                (Major * Major * dblSin * dblSin + Minor * Minor * dblCos * dblCos)));

            SigY = Math.Abs(dblRadius * Math.Sin(PA + dblGradient));

            SigXY = Math.Tan(2 * PA) *
                (SigX * SigX - SigY * SigY) / 2;
        }

        /// <summary>
        /// Convert a Covariance Matrix into a Covariance Ellipse
        /// </summary>
        /// <param name="VarX">Horizontal Variance</param>
        /// <param name="VarY">Vertical Variance</param>
        /// <param name="CovXY">Covariance of XY</param>
        /// <param name="Major">Major axis of Ellipse</param>
        /// <param name="Minor">Minor axis of Ellipse</param>
        /// <param name="PosA">Position angle of Ellipse</param>
        public static void CovM2CoveE(double VarX, double VarY, double CovXY, out double Major,
            out double Minor, out double PosA)
        {
            double dblPosA, dblConst, dblA, dblB;

            // Math.Atan2 returns -pi..pi, so the halved angle and PosA lie in -90..90 degrees;
            // VarX 1, VarY 4 and CovXY 0 give atan2(0, -3) = pi and a PosA of 90.
            dblPosA = Math.Atan2(2 * CovXY,
                (VarX - VarY)) / 2;
            PosA = dblPosA * Trig.RAD2DEG;

            // dblConst is the matrix determinant; when it is negative, the square roots below give
            // NaN.
            dblConst = VarX * VarY - CovXY * CovXY;

            dblA = Math.Cos(dblPosA) * Math.Cos(dblPosA);
            dblB = Math.Sin(dblPosA) * Math.Sin(dblPosA);

            double dblRaw;

            // The square of the distance from the ellipse's center
            dblRaw = VarY * dblA - CovXY * Math.Sin(2 * dblPosA) + VarX * dblB;
            // Example: VarX 4, VarY 1 and CovXY 0 give PosA 0, dblConst 4, a Major of sqrt(4/1) =
            // 2 and a Minor of sqrt(4/4) = 1.
            Major = Math.Sqrt(dblConst / dblRaw);

            dblRaw = VarY * dblB + CovXY * Math.Sin(2 * dblPosA) + VarX * dblA;
            Minor = Math.Sqrt(dblConst / dblRaw);
        }

        /// <summary>
        /// Using a polynomial, approximate the normal distribution function
        /// Should be accurate within 7 z-scores
        /// </summary>
        /// <param name="X">Z-Score</param>
        /// <returns>Cumulative Probability</returns>
        public static double NormalPDF(double X)
        {
            double dblZ;
            const double dblA0 = 0.31938153;
            const double dblA1 = -0.356563782;
            const double dblA2 = 1.781477937;
            const double dblA3 = -1.821255978;
            const double dblA4 = 1.330274429;

            // Outside -7..7 the factor in the rational term comes from NormalDF instead of the
            // fixed constant.
            if (X < -7)
                dblZ = NormalDF(X) / Math.Sqrt(1d + X * X);
            else if (X > 7)
                dblZ = 1 - NormalDF(-X);
            else
                dblZ = 0.2316419;

            dblZ = 1d / (1d + dblZ * Math.Abs(X));
            // Example: at X = 0 the term is 1 and the coefficients sum to about 1.2533; times
            // NormalDF(0) that gives 0.5, so the result is 0.5.
            dblZ = 1 - NormalDF(X) * (dblA0 * dblZ + dblA1 * dblZ * dblZ +
                dblA2 * dblZ * dblZ * dblZ + dblA3 * dblZ * dblZ * dblZ * dblZ +
                dblA4 * dblZ * dblZ * dblZ * dblZ * dblZ);
            // NormalDF is even and the term uses |X|, so the expression gives the cumulative value
            // at |X|; non-positive X takes the complement.
            if (X <= 0) dblZ = 1 - dblZ;

            return dblZ;
        }

        /// <summary>
        /// Normal Distribution x = 0, with a sigma of 1 (probability distribution function)
        /// </summary>
        /// <param name="X">Z-Score</param>
        /// <returns>Probability</returns>
        public static double NormalDF(double X)
        {
            // The standard normal density, exp(-X²/2) times its normalizing constant; it is even
            // in X and peaks at X = 0.
            return 0.398942280401433 * Math.Exp(-X * X * 0.5);
        }
    }
}
