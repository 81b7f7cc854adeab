/*
 * Holds the elements of one occultation: the shadow path polynomial, star and asteroid data, and
 * error-ellipse values. CopyFrom duplicates another instance field by field, giving the moon list
 * its own copy. MinFPDistance searches the path polynomial for the time at which the path comes
 * closest to a given point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace OccUtil
{
    /// <summary>
    /// A plain field holder; units, where known, are given beside each field.
    /// </summary>
    public class Occelmnt
    {
        public string strSource;
        public DateTime dteEventDay;
        public double dblDuration;  // in seconds
        public double dblMidTime;   // in hours
        public double dblXatMin;    // in arc seconds
        public double dblYatMin;    // in arc seconds
        public double dbldX;        // in arc seconds/hour
        public double dbldY;        // in arc seconds/hour
        public double dbld2X;        // in arc seconds/hour^2
        public double dbld2Y;        // in arc seconds/hour^2
        public double dbld3X;
        public double dbld3Y;
        public double dblSubstellarLong;
        public double dblSubstellarLat;
        public double dblSubsolarLong;
        public double dblSubsolarLat;
        public string strStarName;
        public Nullable<double> dblStarMagV;
        public Nullable<double> dblStarMagB;
        public Nullable<double> dblStarMagR;
        public double dblRA;        // decimal degrees
        public double dblDE;        // decimal degrees
        public double dblStarDiam;  // in milli-arc seconds
        public string strDoubleCode;
        public string strK2;
        public Nullable<double> dblApparentRA;     // decimal degrees
        public Nullable<double> dblApparentDE;     // decimal degrees
        public long lngAsteroidNumber;
        public string strAsteroidName;
        public double dblAsteroidMag;
        public double dblAsteroidDiamKM;
        public double dblDelta;
        public double dbldRA;    // in arc seconds/hour
        public double dbldDE;    // in arc seconds/hour
        public int NumRings;
        public int NumMoons;
            public string strClasses;
        public List<string> lstMoons;
        public string strOrbitInfo;
        public string strMflag;
        public double dblErrorMajor;
        public double dblErrorMinor;
        public double dblErrorPA;
        public double dblErrorPW;
        public double dblErrorSigma;
        //
        public string strFilePrefix;
        public double dblCreationMJD;
        //
        public string strRaw;
        //
        public Occelmnt()
        {
            // The moon list is created here so that CopyFrom can always walk a default-built
            // instance's list.
            lstMoons = new List<string>();
            strOrbitInfo = string.Empty;
            strClasses = string.Empty;
            dblApparentRA = null;
            dblApparentDE = null;
        }
        public void CopyFrom(Occelmnt occFrom)
        {
            // A null source is rejected before any field is copied, so the target stays unchanged.
            if (occFrom == null)
            {
                throw new ArgumentException("Null pointer to CopyFrom (occelmnt)");
            }
            strSource = occFrom.strSource;
            dteEventDay = occFrom.dteEventDay;
            dblDuration = occFrom.dblDuration;
            dblMidTime = occFrom.dblMidTime;
            dblXatMin = occFrom.dblXatMin;
            dblYatMin = occFrom.dblYatMin;
            dbldX = occFrom.dbldX;
            dbldY = occFrom.dbldY;
            dbld2X = occFrom.dbld2X;
            dbld2Y = occFrom.dbld2Y;
            dbld3X = occFrom.dbld3X;
            dbld3Y = occFrom.dbld3Y;
            dblSubstellarLong = occFrom.dblSubstellarLong;
            dblSubstellarLat = occFrom.dblSubstellarLat;
            dblSubsolarLong = occFrom.dblSubsolarLong;
            dblSubsolarLat = occFrom.dblSubsolarLat;
            strStarName = occFrom.strStarName;
            dblStarMagV = occFrom.dblStarMagV;
            dblStarMagB = occFrom.dblStarMagB;
            dblStarMagR = occFrom.dblStarMagR;
            dblRA = occFrom.dblRA;        // decimal degrees
            dblDE = occFrom.dblDE;        // decimal degrees
            dblStarDiam = occFrom.dblStarDiam;  // in milli-arc seconds
            strDoubleCode = occFrom.strDoubleCode;
            strK2 = occFrom.strK2;
            dblApparentRA = occFrom.dblApparentRA;     // decimal degrees
            dblApparentDE = occFrom.dblApparentDE;     // decimal degrees
            lngAsteroidNumber = occFrom.lngAsteroidNumber;
            strAsteroidName = occFrom.strAsteroidName;
            dblAsteroidMag = occFrom.dblAsteroidMag;
            dblAsteroidDiamKM = occFrom.dblAsteroidDiamKM;
            dblDelta = occFrom.dblDelta;
            dbldRA = occFrom.dbldRA;    // in arc seconds/hour
            dbldDE = occFrom.dbldDE;    // in arc seconds/hour
            NumRings = occFrom.NumRings;
            NumMoons = occFrom.NumMoons;
            // A new list is built so the copy and the source never share one list; the other
            // fields are values or immutable strings.
            lstMoons = new List<string>();
            foreach (string sMoon in occFrom.lstMoons)
            {
                lstMoons.Add(sMoon);
            }
            strClasses = occFrom.strClasses;
            strOrbitInfo = occFrom.strOrbitInfo;
            strMflag = occFrom.strMflag;
            dblErrorMajor = occFrom.dblErrorMajor;
            dblErrorMinor = occFrom.dblErrorMinor;
            dblErrorPA = occFrom.dblErrorPA;
            dblErrorPW = occFrom.dblErrorPW;
            dblErrorSigma = occFrom.dblErrorSigma;
            //
            strFilePrefix = occFrom.strFilePrefix;
            dblCreationMJD = occFrom.dblCreationMJD;
            //
            strRaw = occFrom.strRaw;
        }
        public void MinFPDistance(double pX, double pY, double GuessH, out double MinH, out double MinX, out double MinY)
        {
            // Starts at GuessH, in hours, and moves along a quadratic path (the third-order terms
            // aren't used) until the offset from the point is at right angles to the path
            // velocity.
            double currentH = GuessH;
            double dX, dY, fdX, fdY,den,diff;
            int iterations = 0;
            bool bAnswer = false;
            do
            {
                // The path position minus the target point at the current hour.
                dX = dblXatMin + dbldX * currentH + dbld2X * currentH * currentH - pX;
                dY = dblYatMin + dbldY * currentH + dbld2Y * currentH * currentH - pY;
                fdX = dbldX + 2.0 * dbld2X * currentH;
                fdY = dbldY + 2.0 * dbld2Y * currentH;
                den = fdX * fdX + fdY * fdY;
                // Moves the hour by the offset's projection on the velocity divided by speed
                // squared. With dblXatMin 0, dbldX 1, all else 0, the point (0.5, 2) and a guess
                // of 0: dX is -0.5, the step is -0.5 and the hour becomes 0.5. The next step is 0,
                // so it stops.
                diff = (dX * fdX + dY * fdY) / den;
                // Limits each step to one hour, so a poor guess can't jump far along the path.
                if(Math.Abs(diff)>1.0) diff=Math.Sign(diff);
                iterations++;
                // On convergence currentH is left unchanged, so MinH matches the dX and dY just
                // computed.
                if (Math.Abs(diff) < 0.0001)
                    bAnswer = true;
                else
                    currentH -= diff;
                // Gives up after 31 evaluations.
                if (iterations > 30)
                {
                    break;
                }
            } while (!bAnswer);
            // Failure throws and leaves the out values unused, so callers must catch
            // InvalidOperationException.
            if (!bAnswer)
            {
                InvalidOperationException ex = new InvalidOperationException("No convergence to min path distance.");
                throw ex;
            }
            // Adding the point back turns the offsets into path coordinates in the same units as
            // dblXatMin and dblYatMin.
            MinH = currentH;
            MinX = dX + pX;
            MinY = dY + pY;
        }
        //
    }
}
