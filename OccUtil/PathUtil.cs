/*
 * Fills an OccEvent's magnitude, diameter, path-width, stellar-altitude and path-uncertainty
 * fields from one Occelmnt prediction record. The asteroid's orbital error ellipse is turned into
 * a covariance matrix with Stats.CovE2CovM, and the star's squared position errors are added to
 * it. Stats.CovM2CoveE turns the sum back into an ellipse. That ellipse is rotated into the
 * direction of motion to give a width sigma, which becomes the ORank probability, and an
 * along-track sigma, which becomes a timing sigma. When the event carries a Miriade error ellipse,
 * the first results are kept in the Auto fields and the same chain runs again with the Miriade
 * matrix added.
 */
#region Usings

using System;
using System.Linq;

#endregion

namespace OccUtil
{
    /// <summary>
    /// Utilities for calculating path information from Occelmnt records
    /// </summary>
    public static class PathUtil
    {
        /// <summary>
        /// Populate the OccEvent's path information using an Occelmnt record
        /// </summary>
        /// <param name="oEvent"></param>
        /// <param name="occRecord"></param>
        public static void GetOccelmnt(OccEvent oEvent, Occelmnt occRecord)
        {
            // A zero delta or diameter stops the method before any field of oEvent is written, so
            // the event is left unchanged.
            if (occRecord.dblDelta == 0)
            {
                // We should not get here anymore because of the way we determine whether or not
                // the new Occelmnt-based method of getting event info will be free lance or have
                // database entry
                throw new Exception("Delta value (asteroid parallax) not present in Occelmnt file.");
            }
            if (occRecord.dblAsteroidDiamKM == 0)
            {
                // We should not get here anymore because of the way we determine whether or not
                // the new Occelmnt-based method of getting event info will be free lance or have
                // database entry
                throw new Exception("Asteroid diameter not present in Occelmnt file.");
            }

            // Get MaxDuration
            oEvent.MaxDuration = occRecord.dblDuration;

            // Get dRA and dDE
            oEvent.dRA = occRecord.dbldRA;
            oEvent.dDE = occRecord.dbldDE;

            double dblSpeed, dblDistance;
            // Delta is in AU; the km distance is used below to convert the star and asteroid sizes
            // between mas and km.
            dblDistance = occRecord.dblDelta * Astronomy.cAUkm; // AU to KM
            double dblP1, dblZ1, dblQ1, dblQ2, dblZ2, dblP2, dblU1, dblU2;
            double dblAxx, dblAxy, dblAct, dblUnc;
            double dblSM, dblSm, dblSPA, dblAdRA, dblAdEC, dblSwRA;
            double dblSwEC;
            double dbldTheta;
            double dblGradient;
            double dblAdCov, dblPathMajor, dblPathMinor, dblPathPA;
            double dblMirXX, dblMirYY, dblMirXY;

            // Get the size of the asteroid
            if (occRecord.dblAsteroidMag < 0)
            {
                // A negative magnitude in the record means none is given, so both the magnitude
                // and the magnitude drop are cleared.
                oEvent.AstMag = null;
                oEvent.DeltaMag = null;
            }
            else
            {
                oEvent.AstMag = occRecord.dblAsteroidMag;
                // For a close pair with a known companion magnitude, the drop is measured from the
                // asteroid and companion brightness combined by AddMag, rather than from the
                // asteroid alone.
                if (oEvent.blnClose && oEvent.CompVMag != null)
                    oEvent.DeltaMag = Astronomy.DeltaMag(
                        Astronomy.AddMag((double)oEvent.AstMag, (double)oEvent.CompVMag), oEvent.StarVMag);
                else
                    oEvent.DeltaMag = Astronomy.DeltaMag((double)oEvent.AstMag, oEvent.StarVMag);
            }

            // Get Diameter
            oEvent.StarDiamMas = occRecord.dblStarDiam;

            // Convert Star Diameter from Mas to Km so we can adjust the asteroid's Diameter
            dblUnc = Astronomy.MasToKm(occRecord.dblStarDiam, dblDistance);

            // The star's diameter, converted to km at the asteroid's distance, is subtracted from
            // the record's diameter, and the result is converted back to mas at the same distance.
            oEvent.AstDiamKM = occRecord.dblAsteroidDiamKM - dblUnc;
            oEvent.AstDiamMas = Astronomy.KmToMas((double)oEvent.AstDiamKM, dblDistance);

            // Path width of event (adjustment to diameter based on the shadow projection factor
            // Assuming Circular Orbit, as such, SPF = 1/sqrt(1 - (sin i sin u) ^2)
            // Since Occelmnt does not support orbital fitting we can make the assumption of Circular Orbit
            dblUnc = Math.Sqrt(occRecord.dblXatMin * occRecord.dblXatMin +
                occRecord.dblYatMin * occRecord.dblYatMin);
            // Example: XatMin 0.36 and YatMin 0.48 give a radius of 0.6, so the factor is 1/sqrt(1
            // - 0.36) = 1.25. At a radius of 1 or more the factor stays 1, which also keeps the
            // square root real.
            if (dblUnc < 1)
                dblUnc = 1d / Math.Sqrt(1 - dblUnc * dblUnc);
            else
                dblUnc = 1;

            // Uses the record's diameter, not the star-reduced AstDiamKM set above.
            oEvent.PathWidthKM = occRecord.dblAsteroidDiamKM * dblUnc;

            // Get Maximum Stellar Altitude
            dblUnc = Math.Sqrt(occRecord.dblXatMin * occRecord.dblXatMin +
                occRecord.dblYatMin * occRecord.dblYatMin);
            // With the same radius r, the altitude is 90 minus asin(r) in degrees, so r = 0.5
            // gives 60; r at or beyond 1 gives 0.
            if (dblUnc >= 1)
                oEvent.MaxStarAlt = 0;
            else
                oEvent.MaxStarAlt = 90 - Math.Asin(dblUnc) * Trig.RAD2DEG;


            // Square the star's position errors so they can be added to the
            // asteroid's orbital error
            dblZ1 = oEvent.eDE ?? 0;
            // Missing star errors count as zero, so then only the orbit ellipse contributes.
            dblQ1 = oEvent.eRA ?? 0;

            dblZ2 = dblZ1 * dblZ1;
            dblQ2 = dblQ1 * dblQ1;

            // The star errors add no covariance term; only the variances grow.
            dblP1 = 0;

            // Convert asteroid's orbital error ellipse into a covariance matrix
            if (oEvent.AstOrbit.SigMajor == null)
            {
                // With no major sigma the orbit contributes nothing, and the minor sigma and PA
                // are not read.
                dblAxx = 0;
                dblAxy = 0;
                dblAct = 0;
            }
            else
            {
                dblSM = (double)oEvent.AstOrbit.SigMajor;
                dblSm = (double)oEvent.AstOrbit.SigMinor;
                dblSPA = (double)oEvent.AstOrbit.SigPA;

                // VarX comes back in dblAxx and VarY in dblAxy; below, dblAxx is paired with the
                // declination error and dblAxy with the RA error.
                Stats.CovE2CovM(dblSM, dblSm, dblSPA, out dblAxx, out dblAxy, out dblAct);
            }

            // Add to asteroid's orbital error, the star's position error
            dblAdEC = dblAxx + dblZ2;
            dblAdRA = dblAxy + dblQ2;
            dblAdCov = dblAct + dblP1;

            // These square roots are the Dec and RA sigmas stored as PathSigDE and PathSigRA.
            dblSwEC = Math.Sqrt(dblAdEC);
            dblSwRA = Math.Sqrt(dblAdRA);

            // Convert the covariance matrix to an equatorial ellipse
            Stats.CovM2CoveE(dblAdEC, dblAdRA, dblAdCov, out dblPathMajor, out dblPathMinor, out dblPathPA);
            // Folds the angle into 0..180, since an ellipse is the same after a half turn; for
            // example, -30 becomes 330 and then 150.
            dblPathPA = Trig.Make360Deg(dblPathPA);
            if (dblPathPA > 180)
                dblPathPA -= 180;

            oEvent.PathSigMajor = dblPathMajor;
            oEvent.PathSigMinor = dblPathMinor;
            oEvent.PathSigPA = dblPathPA;
            oEvent.PathSigRA = dblSwRA;
            oEvent.PathSigDE = dblSwEC;
            
            // Direction of motion in degrees 0..360, measured from the dDE axis toward the dRA
            // axis.
            dbldTheta = Trig.Make360Deg(Math.Atan2(oEvent.dRA, oEvent.dDE) * Trig.RAD2DEG);

            // Convert equatorial ellipse to path ellipse
            Stats.CovE2CovM(dblPathMajor, dblPathMinor,
                dblPathPA - dbldTheta, out dblU1, out dblU2, out dblUnc);

            // The ellipse has been rotated by its PA minus the motion direction. The square root
            // of the second variance is the width sigma, and the square root of the first is the
            // along-track sigma.
            dblP2 = Math.Sqrt(dblU2);
            dblGradient = Math.Sqrt(dblU1);

            // The ratio of the path error to the asteroid/star diameter
            oEvent.PathSigWidth = dblP2 / ((double)oEvent.AstDiamMas + (oEvent.StarDiamMas ?? 0));

            // PathSigWidth is in units of the combined asteroid and star diameter; dividing 0.875
            // by it gives the z-score used next.
            dblUnc = 0.875 / oEvent.PathSigWidth;
            // ORank is the normal probability between -z and +z; a PathSigWidth of 0.875 gives z =
            // 1 and an ORank of about 0.683.
            oEvent.ORank = Stats.NormalPDF(dblUnc) - Stats.NormalPDF(-dblUnc);

            // Example: dRA 3 and dDE 4 give 5, and 5 times 1000 divided by 3600 is about 1.389, so
            // an along-track sigma of 2 gives a PathSigTime of about 1.44.
            dblSpeed = Math.Sqrt(oEvent.dRA * oEvent.dRA + oEvent.dDE * oEvent.dDE) * 1000;
            dblSpeed /= 3600;
            oEvent.PathSigTime = dblGradient / dblSpeed;

            // The Auto fields keep the result without the Miriade error, so they still hold it
            // after the block below replaces the PathSig values.
            oEvent.AutoPathSigMajor = oEvent.PathSigMajor;
            oEvent.AutoPathSigMinor = oEvent.PathSigMinor;
            oEvent.AutoPathSigPA = oEvent.PathSigPA;
            oEvent.AutoPathSigWidth = oEvent.PathSigWidth;

            // All three Miriade values must be present; otherwise the first results stand.
            if ((oEvent.PathMiriadeErrMajor != null) &&
                (oEvent.PathMiriadeErrMinor != null) &&
                (oEvent.PathMiriadeErrPA != null))
            {  // Add the Miriade error to the Occult error
                Stats.CovE2CovM((double)oEvent.PathMiriadeErrMajor, (double)oEvent.PathMiriadeErrMinor,
                    (double)oEvent.PathMiriadeErrPA, out dblMirXX, out dblMirYY, out dblMirXY);
                // The Miriade matrix is added in place to the orbit matrix before the star
                // variances are added again, so the second pass equals the first plus the Miriade
                // terms.
                dblAxx += dblMirXX;
                dblAxy += dblMirYY;
                dblAct += dblMirXY;

                dblAdEC = dblAxx + dblZ2;
                dblAdRA = dblAxy + dblQ2;
                dblAdCov = dblAct + dblP1;

                dblSwEC = Math.Sqrt(dblAdEC);
                dblSwRA = Math.Sqrt(dblAdRA);

                Stats.CovM2CoveE(dblAdEC, dblAdRA, dblAdCov, out dblPathMajor, out dblPathMinor, out dblPathPA);
                dblPathPA = Trig.Make360Deg(dblPathPA);
                if (dblPathPA > 180)
                    dblPathPA -= 180;

                oEvent.PathSigMajor = dblPathMajor;
                oEvent.PathSigMinor = dblPathMinor;
                oEvent.PathSigPA = dblPathPA;

                oEvent.PathSigRA = dblSwRA;
                oEvent.PathSigDE = dblSwEC;

                
                dbldTheta = Trig.Make360Deg(Math.Atan2(oEvent.dRA, oEvent.dDE) * Trig.RAD2DEG);

                // Convert equatorial ellipse to path ellipse
                Stats.CovE2CovM(dblPathMajor, dblPathMinor,
                    dblPathPA - dbldTheta, out dblU1, out dblU2, out dblUnc);

                dblP2 = Math.Sqrt(dblU2);
                dblGradient = Math.Sqrt(dblU1);

                oEvent.PathSigWidth = dblP2 / ((double)oEvent.AstDiamMas + (oEvent.StarDiamMas ?? 0));
                
                dblUnc = 0.875 / oEvent.PathSigWidth;

                oEvent.ORank = Stats.NormalPDF(dblUnc) - Stats.NormalPDF(-dblUnc);

                dblSpeed = Math.Sqrt(oEvent.dRA * oEvent.dRA + oEvent.dDE * oEvent.dDE) * 1000;
                dblSpeed /= 3600;
                oEvent.PathSigTime = dblGradient / dblSpeed;
            }
        }
    }
}
