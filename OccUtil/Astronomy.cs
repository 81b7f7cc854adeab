/*
 * Helpers for asteroid occultation prediction, built from independent static methods that pass
 * angles, times and shadow coordinates to each other. Magnitude helpers combine the star and
 * asteroid brightness. Sidereal time, obliquity and nutation feed RiseSet and Altitude.
 * Bess_FtoGeodetic and Bess_GeodeticToF convert between the shadow's fundamental-plane coordinates
 * and Earth positions. PathTimeSpan uses IsShadowOnEarth to find when the shadow touches the
 * Earth, and MinPathDistance then searches inside that span for an observer's closest approach.
 * TransformEpoch, Parallax and SolarLong move catalogue star positions to the date of the event.
 */
using System;
using System.Linq;

namespace OccUtil
{
    /// <summary>
    /// Astronomy classes.
    /// </summary>
    public static class Astronomy
    {
        /// <summary>
        /// Bessel matrix semi-major axis.
        /// </summary>
        public const double cBess_a = 6378.14;

        /// <summary>
        /// Bessel matrix semi-minor axis.
        /// </summary>
        public const double cBess_b = 6356.755;

        /// <summary>
        /// Shadow axis velocity.
        /// </summary>
        public const double cMu = 0.2625161;

        /// <summary>
        /// 1 Astronomical Unit in km.
        /// </summary>
        public const double cAUkm = 149597870;

        /// <summary>
        /// Add two magnitudes.
        /// </summary>
        /// <param name="Mag1">Magnitude 1.</param>
        /// <param name="Mag2">Magnitude 2.</param>
        /// <returns>Combined magnitude.</returns>
        public static double AddMag(double Mag1, double Mag2)
        {
            // Adds fluxes rather than magnitudes: the fainter object's flux relative to the
            // brighter one is 1/2.512^(difference), and the sum is turned back into a magnitude
            // offset from the brighter magnitude. Example: 10 and 10 give 1+1=2 and
            // 10-log10(2)/0.4, about 9.25; 12 and 10 give 1+1/6.31, about 1.158, and a combined
            // magnitude of about 9.84.
            double dblMag;

            // The branch picks the brighter (numerically smaller) magnitude as the base, so the
            // power is never raised to a negative difference; equal inputs take the else branch
            // with the same result.
            if (Mag1 > Mag2)
            {
                dblMag = 1 + 1 / Math.Pow(2.512, Mag1 - Mag2);
                // Math.Log(x)/Math.Log(10) is log10(x), and dividing by 0.4 turns the flux ratio
                // into magnitudes.
                dblMag = Mag2 - Math.Log(dblMag) / Math.Log(10) / 0.4;
            }
            else
            {
                dblMag = 1 + 1 / Math.Pow(2.512, Mag2 - Mag1);
                dblMag = Mag1 - Math.Log(dblMag) / Math.Log(10) / 0.4;
            }
            return dblMag;
        }

        /// <summary>
        /// Calculate the drop in combined magnitude.
        /// </summary>
        /// <param name="mAsteroid">Asteroid magnitude.</param>
        /// <param name="mStar">Star magntiude.</param>
        /// <returns>Drop in magnitude.</returns>
        public static double DeltaMag(double mAsteroid, double mStar)
        {
            // Subtracts the combined magnitude from the asteroid's own magnitude. Example:
            // asteroid 12 and star 10 combine to about 9.84, which gives about 2.16.
            return mAsteroid - AddMag(mAsteroid, mStar);
        }

        /// <summary>
        /// Convert diameter in km to an angular size
        /// </summary>
        /// <param name="DiameterKM">Diameter in km.</param>
        /// <param name="DistanceKM">Distance in km.</param>
        /// <returns>Angular diameter in milliarc sec.</returns>
        public static double KmToMas(double DiameterKM, double DistanceKM)
        {
            double dblDiam;

            // Atan2 of the full diameter over the distance gives the subtended angle in radians
            // and stays defined when the distance is zero. Example: 100 km at 149597870 km is
            // about 6.68e-7 rad, or about 138 mas.
            dblDiam = Math.Atan2(DiameterKM, DistanceKM);
            dblDiam = dblDiam * 180 / Math.PI * 60 * 60 * 1000; // convert to mas
            return dblDiam;
        }

        /// <summary>
        /// Convert angular diameter to diameter in km.
        /// </summary>
        /// <param name="DiameterMas">Angular dimater in mas.</param>
        /// <param name="DistanceKM">Distance in km.</param>
        /// <returns>Diameter in km.</returns>
        public static double MasToKm(double DiameterMas, double DistanceKM)
        {
            double dblDiam;

            dblDiam = DiameterMas / 1000 / 60 / 60; // to degrees
            dblDiam = dblDiam * Math.PI / 180; // to radians

            // Inverse of KmToMas: the mas value is scaled down to degrees and then radians, and
            // the tangent times the distance gives back the length.
            return DistanceKM * Math.Tan(dblDiam);
	    }

        /// <summary>
        /// Determine the Greenwich Mean Sidereal Time for a given date/time.
        /// </summary>
        /// <param name="dteDate">Date/time.</param>
        /// <returns>GMST in radians.</returns>
        public static double DateToGMST(DateTime dteDate)
        {
            TimeSpan tsDate;
            double dblT, dblT0;

            // Days are counted from noon of 2000-01-01. DateTime subtraction ignores Kind, so the
            // caller must pass UT.
            tsDate = dteDate - new DateTime(2000, 1, 1).AddHours(12);

            // Julian centuries since the same noon epoch, used only in the small quadratic and
            // cubic terms.
            dblT = tsDate.TotalDays / 36525;

            // The linear term carries almost all of the value: the daily sidereal advance in
            // degrees times the days elapsed. The result is wrapped by Trig.Make360Deg before it
            // is converted to radians.
            dblT0 = 280.46061837 + 360.98564736629 * tsDate.TotalDays;
            dblT0 = dblT0 + 0.000387933 * dblT * dblT - (dblT * dblT * dblT) / 38710000;
            dblT0 = Trig.Make360Deg(dblT0);
            return dblT0 * Math.PI / 180;
        }

        /// <summary>
        /// Calculate the mean Ecliptic Obliquity, nutation in obliquity, and nutation in longitude for a date/time.
        /// </summary>
        /// <param name="dteDate">Date/time</param>
        /// <param name="MeanObliquity">Mean Ecliptic Obliquity in radians.</param>
        /// <param name="NutationObliquity">Nutation in obliquity in radians.</param>
        /// <param name="NutationLongitude">Nutation in longitude in radians.</param>
        public static void DateToEcliptic(DateTime dteDate, out double MeanObliquity, out double NutationObliquity, out double NutationLongitude)
        {
            double dblJD, dblT;
            double dblMeanMoon, dblMeanSun, dbllonLunar;


            // The Julian date comes from DateToJD, and T counts Julian centuries from JD 2451545.
            dblJD = DateToJD(dteDate);
            dblT = (dblJD - Time.jd_J2000) / 36525;

            // dblMeanMoon, dblMeanSun and dbllonLunar are the angular arguments of the nutation
            // series below. Each is a polynomial in T given in degrees and then converted to
            // radians.
            dblMeanMoon = 125.04452 - 1934.136261 * dblT + 0.0020708 * (dblT * dblT) + dblT * dblT * dblT / 450000;
            dblMeanMoon = dblMeanMoon * Math.PI / 180;

            dblMeanSun = 280.4665 + 36000.7698 * dblT;
            dbllonLunar = 218.3165 + 481267.8813 * dblT;

            dblMeanSun = dblMeanSun * Math.PI / 180;
            dbllonLunar = dbllonLunar * Math.PI / 180;

            // The obliquity is built in arcseconds and converted with PI/3600/180. The polynomial
            // takes from the base value as T grows.
            MeanObliquity = 84381.448;
            MeanObliquity = MeanObliquity + (-46.815 * dblT - 0.00059 * (dblT * dblT) + 0.001813 * (dblT * dblT * dblT));
            MeanObliquity = MeanObliquity * Math.PI / 3600.0 / 180.0;
            MeanObliquity = Trig.Make2Pi(MeanObliquity);

            // Nutation in longitude is a four-term sine series in arcseconds, converted to radians
            // like the obliquity.
            NutationLongitude = -17.2 * Math.Sin(dblMeanMoon);
            NutationLongitude = NutationLongitude - 1.32 * Math.Sin(2 * dblMeanSun);
            NutationLongitude = NutationLongitude - 0.23 * Math.Sin(2 * dbllonLunar);
            NutationLongitude = NutationLongitude + 0.21 * Math.Sin(2 * dblMeanMoon);
            NutationLongitude = NutationLongitude * Math.PI / 3600.0 / 180.0;
            NutationLongitude = Trig.Make2Pi(NutationLongitude);
            // Trig.Make2Pi wraps the angle, so a small negative nutation comes back close to 2π.
            // Subtracting 2π restores it as a signed value near zero, which callers then add
            // directly to other angles.
            if (NutationLongitude > Math.PI) NutationLongitude -= 2 * Math.PI;

            // The obliquity nutation uses the same arguments with cosines, and its sign is
            // restored the same way afterwards.
            NutationObliquity = 9.2 * Math.Cos(dblMeanMoon);
            NutationObliquity = NutationObliquity + 0.57 * Math.Cos(2 * dblMeanSun);
            NutationObliquity = NutationObliquity + 0.1 * Math.Cos(2 * dbllonLunar);
            NutationObliquity = NutationObliquity - 0.09 * Math.Cos(2 * dblMeanMoon);
            NutationObliquity = NutationObliquity * Math.PI / 3600.0 / 180.0;
            NutationObliquity = Trig.Make2Pi(NutationObliquity);
            if (NutationObliquity > Math.PI) NutationObliquity = NutationObliquity - 2 * Math.PI;
        }

        /// <summary>
        /// Convert a date/time to Julian day number.
        /// </summary>
        /// <param name="dteDate">Date/time.</param>
        /// <returns>Julian day number.</returns>
        public static double DateToJD(DateTime dteDate)
        {
            // Adds the elapsed days to the Julian date 2452000.5 of the fixed reference date, so
            // midnight gives a .5 fraction. Example: 2001-04-02 12:00 gives 2452002.0.
            return (dteDate - new DateTime(2001, 4, 1)).TotalDays + 2452000.5;
        }

        /// <summary>
        /// Calculate the rise and set time for an object.
        /// </summary>
        /// <param name="dteDate">Day to calculate rise and set times. Enter 0 time to get entire day.</param>
        /// <param name="AltHorizon">Altitude to use as horizon, radians.</param>
        /// <param name="RA">RA of object at date/time, rad.</param>
        /// <param name="DE">DEC of object at date/time, rad.</param>
        /// <param name="ObsLat">Observer Latitude, rad.</param>
        /// <param name="ObsLong">Observer Longitude, rad.</param>
        /// <param name="RiseHr">Rise time at Observer Loc. Less than 0 if it never rises.</param>
        /// <param name="SetHr">Set time at Observer Loc. Less than 0 if it never sets.</param>
        /// <param name="TransitHr">Transit time at Observer Loc. Greater than 24 if it never transits.</param>
        public static void RiseSet(DateTime dteDate, double AltHorizon, double RA, double DE, double ObsLat, double ObsLong,
                                        out double RiseHr, out double SetHr, out double TransitHr)
        {
            DateTime dteTemp;
            double dlblMeanObliquity, dblNutationObliquity, dblNutationLongitude;
            double dblGMST, dblHour;
            double dblCosH, dblH0, dblH1, dblH2, dblTotNut;


            // Only the calendar day is used. Any time of day passed in is dropped, so sidereal
            // time and nutation are taken at 0h of that date.
            dteTemp = dteDate.Date;
            dblGMST = Astronomy.DateToGMST(dteTemp);
            Astronomy.DateToEcliptic(dteTemp, out dlblMeanObliquity, out dblNutationObliquity, out dblNutationLongitude);

            // The equation of the equinoxes, nutation in longitude times the cosine of the true
            // obliquity, turns mean sidereal time into apparent sidereal time.
            dblTotNut = dlblMeanObliquity + dblNutationObliquity;
            dblTotNut = dblNutationLongitude * Math.Cos(dblTotNut);

            dblGMST = dblGMST + dblTotNut;

            // Find Object Local rise and set times.
            dblH0 = (RA - ObsLong) - dblGMST;  // RA = Longitude where it is on the meridian. Convert to hour angle at observer location.
            // Hour angle at 0h, wrapped and turned into a fraction of a day, gives the transit
            // time in hours within [0,24), assuming Trig.Make2Pi maps into one turn.
            dblHour = Trig.Make2Pi(dblH0) / (2 * Math.PI) ; // convert to fraction of a day (even tho the last bit is fixed, need it to adjust for diff in GMST).
            TransitHr = dblHour * 24; //convert to hours.

            // Solves cos(H) = (sin(h0) - sin(lat)·sin(dec)) / (cos(lat)·cos(dec)) for the hour
            // angle at which the object crosses the horizon altitude AltHorizon.
            dblCosH = Math.Cos(ObsLat) * Math.Cos(DE);
            // At a pole or a declination of ±90° the denominator is zero. Setting 2 forces the
            // never-rises/never-sets branch below instead of dividing by zero.
            if (dblCosH == 0)
            {
                dblCosH = 2;
            }
            else
            {
                dblCosH = (Math.Sin(AltHorizon) - Math.Sin(ObsLat) * Math.Sin(DE)) / dblCosH;
            }

            // |cos H| above 1 means no hour angle reaches the horizon altitude, so the object
            // stays entirely above or entirely below it all day.
            if (Math.Abs(dblCosH) > 1)
            { // never rises or sets.
                // cos H below -1 means the object never sinks to the horizon altitude, so it is
                // circumpolar (rise 0, set -1); above 1 it never climbs to it (rise -1, set 0).
                // At a pole or a declination of ±90°, marked by 2 above, same-sign latitude and
                // declination is treated as circumpolar.
                if (dblCosH < -1 || (dblCosH == 2 && Math.Sign(ObsLat) == Math.Sign(DE)))
                { // always above the horizon, never sets.
                    RiseHr = 0;
                    SetHr = -1;
                }
                else
                { // always below the horizon, never rises.
                    RiseHr = -1;
                    SetHr = 0;
                }
            }
            else
            { // non-circumpolar
                // Acos gives the half-arc H1 in [0, π]. Rise is transit minus H1 and set is
                // transit plus H1, each wrapped into a day and converted to hours, so the set hour
                // can be smaller than the rise hour.
                dblH1 = Math.Acos(dblCosH);
                dblH2 = dblH0 - dblH1;
                dblH0 = dblH0 + dblH1;

                dblHour = Trig.Make2Pi(dblH2) / (2 * Math.PI); 
                RiseHr = dblHour * 24; //convert to hours.
                dblHour = Trig.Make2Pi(dblH0) / (2 * Math.PI); 
                SetHr = dblHour * 24; //convert to hours.
            }
        }

        /// <summary>
        /// Find attitude for an object.
        /// </summary>
        /// <param name="dteDate">Time to calculate for.</param>
        /// <param name="RA">RA of object at date/time, rad.</param>
        /// <param name="DE">DEC of object at date/time, rad.</param>
        /// <param name="ObsLat">Observer Latitude, rad.</param>
        /// <param name="ObsLong">Observer Longitude, rad.</param>
        /// <returns>Altitude of object at given location, rad.</returns>
        public static double Altitude(DateTime dteDate, double RA, double DE, double ObsLat, double ObsLong)
        {
            double dblGMST, dblLST, dblH, dblAlt;

            // Local sidereal time is GMST plus the east-positive longitude, and the hour angle is
            // LST minus RA. This uses mean sidereal time without the nutation correction that
            // RiseSet applies.
            dblGMST = Astronomy.DateToGMST(dteDate);
            dblLST = Trig.Make2Pi(dblGMST + ObsLong);
            dblH = Trig.Make2Pi(dblLST - RA); // Hour angle
            // Standard altitude formula: sin(alt) = sin(lat)·sin(dec) + cos(lat)·cos(dec)·cos(H).
            dblAlt = Math.Asin( Math.Sin(ObsLat) * Math.Sin(DE) + Math.Cos(ObsLat) * Math.Cos(DE) * Math.Cos(dblH));

            return dblAlt;
        }

        /// <summary>
        /// Convert F3 coordinates to long/lat.
        /// </summary>
        /// <param name="dblX">F3 X coordinate, kms.</param>
        /// <param name="dblY">F3 Y coordiante, kms.</param>
        /// <param name="dblRA">Right ascension of axis, rad.</param>
        /// <param name="dblDE">Declination of axis, rad.</param>
        /// <param name="dblGST">Greenwich sidereal time, rad.</param>
        /// <param name="OnEarth">True if coordinates are on earth. if false, long and lat are bad.</param>
        /// <param name="dblLong">Longitude, radians.</param>
        /// <param name="dblLat">Latitude, radians.</param>
        public static void Bess_FtoGeodetic(double dblX, double dblY, double dblRA, double dblDE, double dblGST,
                                        out bool OnEarth, out double dblLong, out double dblLat)
        {
            double dblC;
            double dblZeta, dblEta;
            double dblSineDE, dblCosDE;
            // dblESquared is used as the squared eccentricity of the reference ellipsoid in the
            // scale factors below.
            double dblESquared = 0.0066944750544892795;

            dblSineDE = Math.Sin(dblDE);
            dblCosDE = Math.Cos(dblDE);

            // Y is divided by dblC to stretch the flattened Earth outline into a unit circle in
            // the plane, so one distance test decides whether the point lies on the Earth.
            dblC = Math.Sqrt(1 - dblESquared * dblCosDE * dblCosDE);

            dblEta = dblY / dblC;

            // Zeta squared is 1 minus the squared in-plane distance, which treats X and stretched
            // Y as fractions of the Earth radius. A negative value means the point misses the
            // Earth's disc.
            dblZeta = 1 - dblX * dblX - dblEta * dblEta;

            // When the point misses, the method returns early with zero longitude and latitude,
            // and callers must read only OnEarth.
            if (dblZeta >= 0)
            {
                OnEarth = true;
            }
            else
            {
                dblLat = 0;
                dblLong = 0;
                OnEarth = false;
                return;
            }

            dblZeta = Math.Sqrt(dblZeta);

            double dblSigma, dblPhi, dblAlpha, dblCosAlpha, dblTheta;

            // dblSigma and dblAlpha rotate the (eta, zeta) pair from the shadow axis frame back
            // toward the Earth's axis, using the axis declination corrected for flattening.
            dblSigma = dblSineDE / dblC;

            dblAlpha = Math.Sqrt(1 - dblESquared) * dblCosDE / dblC;

            // Theta is the hour-angle-like angle of the point about the Earth's axis, measured
            // from the meridian that contains the shadow axis.
            dblTheta = Math.Atan2(dblX, dblZeta * dblAlpha - dblEta * dblSigma);

            dblPhi = dblEta * dblAlpha + dblZeta * dblSigma;

            dblCosAlpha = dblX / Math.Sin(dblTheta);

            dblLat = Math.Atan2(dblPhi, Math.Sqrt(1 - dblESquared) * dblCosAlpha);

            // Longitude is theta plus RA minus sidereal time, wrapped and then shifted into (-π,
            // π] so east is positive and west is negative.
            dblLong = dblTheta - dblGST + dblRA;
            dblLong = Trig.Make2Pi(dblLong);
            if (dblLong > Math.PI)
            {
                 dblLong = dblLong - 2 * Math.PI;
            }
        }

        /// <summary>
        /// Calculate F3 coordinates on Bessel matrix for given location.
        /// </summary>
        /// <param name="dblLat">Latitude, radians</param>
        /// <param name="dblLong">Longitude, radians.</param>
        /// <param name="dblHeight">Height above sea level, meters.</param>
        /// <param name="dblRA">Right ascension of axis, rad.</param>
        /// <param name="dblDE">Declination of axis, rad.</param>
        /// <param name="dblGST">Greenwich sidereal time, rad.</param>
        /// <param name="dblX">F3 x coordinate, km.</param>
        /// <param name="dblY">F3 y coordiante, km.</param>
        /// <param name="dblZ">F3 z coordinate.</param>
        public static void Bess_GeodeticToF(double dblLat, double dblLong, double dblHeight, double dblRA, double dblDE, double dblGST,
                                        out double dblX, out double dblY, out double dblZ)
        {

            double dblEcc = 0.9966471416431749;
            double dblGeoCen, dblTemp, dblRho, dblCosDE, dblSinDE;
            double dblHourAngle;

            // Converts geodetic latitude to the reduced latitude on the ellipsoid with semi-axes
            // cBess_a and cBess_b. Height, in metres, is scaled by cBess_a in km, so all outputs
            // are in Earth radii.
            dblGeoCen = Math.Atan2(cBess_b * Math.Tan(dblLat), cBess_a);

            dblTemp = dblHeight / 1000 / cBess_a;

            // dblTemp becomes the observer's distance from the equatorial plane (rho·sin of
            // geocentric latitude) and dblRho the distance from the Earth's axis, both including
            // height.
            dblTemp = dblEcc * Math.Sin(dblGeoCen) + dblTemp * Math.Sin(dblLat);

            dblRho = Math.Cos(dblGeoCen) + dblHeight / 1000 / cBess_a * Math.Cos(dblLat);

            // Hour angle of the shadow axis at the observer is sidereal time plus longitude minus
            // the axis RA. Rotating by this angle and by the axis declination gives plane
            // coordinates.
            dblHourAngle = dblGST - dblRA + dblLong;
            dblSinDE = Math.Sin(dblDE);
            dblCosDE = Math.Cos(dblDE);
            // X points east across the plane, Y toward the axis north and Z along the shadow axis.
            // A positive Z puts the observer on the hemisphere facing the axis direction, the side
            // MinPathDistance treats as visible.
            dblX = dblRho * Math.Sin(dblHourAngle);
            dblY = dblTemp * dblCosDE - dblRho * dblSinDE * Math.Cos(dblHourAngle);
            dblZ = dblTemp * dblSinDE + dblRho * dblCosDE * Math.Cos(dblHourAngle);
        }

        /// <summary>
        /// Calculates the time span of the event over the earth (assuming the event happens).
        /// </summary>
        /// <param name="Occ">Occultation details.</param>
        /// <param name="dblRA">RA of axis, radians.</param>
        /// <param name="dblDE">Declination of axis, radians.</param>
        /// <param name="EqEqnx">Equation of equinox.</param>
        /// <param name="TimeErr">Time precision, hours.</param>
        /// <param name="RadialErr">Radial precision, km.</param>
        /// <param name="OnEarth">True if it happens, false otherwise.</param>
        /// <param name="StartHrs">Time relative to time of min approach when it happens.</param>
        /// <param name="EndHrs">Time relative to time of min approach when is ends happening.</param>
        public static void PathTimeSpan(Occelmnt Occ,
                                        double dblRA, double dblDE,
                                        double EqEqnx, double TimeErr, double RadialErr,
                                        out bool OnEarth, out double StartHrs, out double EndHrs)
        {

            // Occ is read directly below, so it is checked first. The outputs keep their false and
            // zero defaults when the shadow never touches the Earth.
            if (Occ == null)
            {
                ArgumentNullException e = new ArgumentNullException("Null occelmnt record.");
                throw e;
            }

            OnEarth = false;
            StartHrs = 0;
            EndHrs = 0;

            DateTime dteMidEvent;
            double dblJD;
            double dblRadialSum, dblGST;
            double dblXpos, dblYpos;
            double dblRadius;
            bool blnStarted, blnFinished;
            double dblShadowDist;

            dteMidEvent = Occ.dteEventDay.AddHours(Occ.dblMidTime);
            dblJD = Astronomy.DateToJD(dteMidEvent);

            // Sidereal time at mid-event is mean GMST plus the caller's equation of the equinoxes,
            // and each trial time adds cMu per hour of offset from it.
            dblGST = DateToGMST(dteMidEvent) + EqEqnx;

            // The asteroid radius and the radial uncertainty are both converted to Earth radii.
            // The sum is the circle tested against the Earth's outline, so a wider error band
            // lengthens the span.
            dblRadialSum = Occ.dblAsteroidDiamKM / 2 / cBess_a;
            dblRadius = dblRadialSum + RadialErr / cBess_a;

            double dblTime;
            double dblTime2;

            // The first loop walks backward from the time of minimum separation in steps of
            // TimeErr. TimeErr must be positive, or the time never moves and the loop can only end
            // on the distance test.
            dblTime = 0;
            blnStarted = false;
            do
            {
                // Shadow position is the quadratic element model X = XatMin + dX·t + d2X·t², and
                // likewise for Y, with t in hours from minimum separation.
                dblTime2 = dblGST + dblTime * cMu;
                dblXpos = Occ.dblXatMin + Occ.dbldX * dblTime + Occ.dbld2X * dblTime * dblTime;
                dblYpos = Occ.dblYatMin + Occ.dbldY * dblTime + Occ.dbld2Y * dblTime * dblTime;
                dblShadowDist = Math.Sqrt(dblXpos * dblXpos + dblYpos * dblYpos);

                if (IsShadowOnEarth(dblXpos, dblYpos, dblRadius, dblRA, dblDE, dblTime2))
                {
                    OnEarth = true;
                }
                else
                {
                    // The first off-Earth time after any on-Earth time marks the edge. StartHrs is
                    // taken one step later, the last on-Earth sample. Example: on at -0.05 h and
                    // off at -0.06 h with TimeErr 0.01 gives StartHrs -0.05.
                    if (OnEarth)
                    {
                        blnStarted = true;
                        StartHrs = dblTime + TimeErr;
                    }
                }
                // Walking stops once the shadow centre is more than 1.25 times (1 + radius) Earth
                // radii from the axis, so a path that never touches the Earth still ends.
                dblTime = dblTime - TimeErr;
            } while (!blnStarted & dblShadowDist < 1.25 * (1 + dblRadius));

            // Reaching that distance limit while still on the Earth means no edge was sampled. The
            // method throws rather than return a span open on one side.
            if (!blnStarted & OnEarth)
            {
                InvalidOperationException e = new InvalidOperationException("No Start of Event found with range.");
                throw e;
            }

            blnFinished = false;
            // The second loop starts one step after zero and walks forward. OnEarth keeps its
            // value from the backward pass, so an event that was on the Earth at t=0 needs only
            // its end found.
            dblTime = TimeErr;
            do
            {
                dblTime2 = dblGST + dblTime * cMu;
                dblXpos = Occ.dblXatMin + Occ.dbldX * dblTime + Occ.dbld2X * dblTime * dblTime;
                dblYpos = Occ.dblYatMin + Occ.dbldY * dblTime + Occ.dbld2Y * dblTime * dblTime;
                dblShadowDist = Math.Sqrt(dblXpos * dblXpos + dblYpos * dblYpos);

                // If the backward pass never touched the Earth, the first on-Earth sample here
                // becomes the start, which covers paths that reach the Earth only after minimum
                // separation.
                if (IsShadowOnEarth(dblXpos, dblYpos, dblRadius, dblRA, dblDE, dblTime2))
                {
                    OnEarth = true;
                    if (!blnStarted)
                    {
                        blnStarted = true;
                        StartHrs = dblTime;
                    }
                }
                else
                {
                    // EndHrs is taken one step back from the first off-Earth sample, the last time
                    // the circle was still on the Earth.
                    if (OnEarth)
                    {
                        blnFinished = true;
                        EndHrs = dblTime - TimeErr;
                    }
                }
                dblTime = dblTime + TimeErr;
            } while (!blnFinished & dblShadowDist < 1.25 * (1 + dblRadius));


            // A start without an end or an end without a start is treated as an error. Both false
            // (the shadow never reaches the Earth) passes with OnEarth false.
            if (blnStarted != blnFinished)
            {
                InvalidOperationException e = new InvalidOperationException("Unexpected error find time span of event.");
                throw e;
            }
        }

        /// <summary>
        /// Determines if a given shadow circle is at least partially on earth.
        /// </summary>
        /// <param name="CenterX">Center X position, km.</param>
        /// <param name="CenterY">Center Y position, km.</param>
        /// <param name="Radius">Radius to test, km.</param>
        /// <param name="RA">RA of axis, radians.</param>
        /// <param name="DE">Declination of axis, radians.</param>
        /// <param name="GST">Greenwich Sidereal Time, radians.</param>
        /// <returns>True if any part sits over earth.</returns>
        private static bool IsShadowOnEarth(double CenterX, double CenterY, double Radius, double RA, double DE, double GST)
        {
            double dblLatitude, dblLongitude, dblDelta, dblX, dblY;
            double dblAng, dblTheta;
            bool OnEarth = false;

            // The rim is sampled every 5°, giving 72 points. A narrow contact between those points
            // can be missed.
            dblDelta = 5 * Math.PI / 180;

            // does the center spot hit the earth?
            Bess_FtoGeodetic(CenterX, CenterY, RA, DE, GST, out OnEarth, out dblLongitude, out dblLatitude);
            if (OnEarth) return true;

            // Sampling starts from the rim point facing the origin (the Earth's centre in the
            // plane), the point most likely to fall on the Earth. The loop stops at the first hit.
            dblTheta = Math.Atan2(-CenterY, -CenterX);
            dblAng = 0;
            while (dblAng < 2 * Math.PI & !OnEarth)
            {
                dblX = CenterX + Radius * Math.Cos(dblTheta + dblAng);
                dblY = CenterY + Radius * Math.Sin(dblTheta + dblAng);
                Bess_FtoGeodetic(dblX, dblY, RA, DE, GST, out OnEarth, out dblLongitude, out dblLatitude);
                dblAng = dblAng + dblDelta;
            }

            return OnEarth;
        }

        /// <summary>
        /// Find the point on the occultation path that is closest to a given location.
        /// </summary>
        /// <param name="ObsLat">Latitude, radians.</param>
        /// <param name="ObsLong">Longitude, radians.</param>
        /// <param name="ObsElev">Elevation, meters.</param>
        /// <param name="Occ">Occultation information.</param>
        /// <param name="StartH">Time span start relative to time of min separation, hours.</param>
        /// <param name="EndH">Timen span end relative to time of min separation, hours.</param>
        /// <param name="GST_Mid">GST at mid occultation, radians.</param>
        /// <param name="RA">RA of axis, radians.</param>
        /// <param name="DE">Declination of axis, radians.</param>
        /// <param name="blnVisible">True if occ is visible above local horizon.</param>
        /// <param name="MinH">Time of min approach, hour relative to time of min separation.</param>
        /// <param name="ObsDistance">Distance from center of shadow, kms.</param>
        /// <param name="ObsPA">Position angle of observer from shadow.</param>
        /// <param name="ShadowPA">Position angle of shadow center of motion.</param>
        public static void MinPathDistance(double ObsLat, double ObsLong, double ObsElev, Occelmnt Occ,
                                        double StartH, double EndH, double GST_Mid, double RA, double DE,
                                        out bool blnVisible,
                                        out double MinH, out double ObsDistance, out double ObsPA, out double ShadowPA)
        {
            double dblH0, dblH0old;
            double dblA, dblB, dblC, dblD, dblE;
            double dblTemp, dblHAngle;
            double dblMu, dblBigMu, dblBigRho;
            double dblCosSinMu;
            double dblETA, dblZeta;
            double dblMinDist;

            int iLoopCount;
            bool blnConverged;
			
			
			if (Occ == null)
			{
				ArgumentNullException e = new ArgumentNullException("Null occelmnt record.");
				throw e;
			}

            // initialize
            blnVisible = false;
            MinH = 0;
            ObsDistance = 0;
            ObsPA = 0;
            ShadowPA = 0;

            // These element values are overwritten below before they are read, so only the later
            // geometry fills dblA and dblE.
            dblA = Occ.dblXatMin;
            dblB = Occ.dblYatMin;
            dblC = Occ.dbldX;
            dblD = Occ.dbldY;
            dblE = Occ.dbld2X;

            dblTemp = Occ.dbld2Y;

            // Hour angle of the shadow axis at the observer at mid-event. Each trial time adds cMu
            // per hour to it, as in PathTimeSpan.
            dblHAngle = GST_Mid - RA + ObsLong;

            dblBigRho = ObsElev / 1000 / cBess_a;
            // Same reduction as Bess_GeodeticToF: dblBigMu becomes the observer's height above the
            // equatorial plane and dblBigRho the distance from the axis, both in Earth radii.
            dblMu = Math.Atan2(cBess_b * Math.Tan(ObsLat), cBess_a);

            dblBigMu = 0.9966471416431749 * Math.Sin(dblMu) + dblBigRho * Math.Sin(ObsLat);
            dblBigRho = Math.Cos(dblMu) + dblBigRho * Math.Cos(ObsLat);

            // From here dblCosSinMu holds cos(DE) and dblMu holds sin(DE). The names no longer
            // match their contents.
            dblCosSinMu = Math.Cos(DE);
            dblMu = Math.Sin(DE);

            // get min dist in time span.
            double dblMidHour;
            double T, dblZetaPrime;
            double theTime;


            // close enough solution would be where is it closest in time span at start, mid, or end of visible time.
            dblMinDist = 100000;

            // The mid, start and end of the span are each tested first. A positive zeta means the
            // shadow axis is above the observer's horizon there. The nearest visible one becomes
            // the starting time, and dblMinDist keeps the large initial sentinel until one is
            // visible.
            theTime = (StartH + EndH) / 2;
            dblH0old = dblHAngle + theTime * cMu;
            dblA = dblBigRho * Math.Sin(dblH0old);
            dblETA = dblBigMu * dblCosSinMu - dblBigRho * dblMu * Math.Cos(dblH0old);
            dblZeta = dblBigMu * dblMu + dblBigRho * dblCosSinMu * Math.Cos(dblH0old);

            // dblE and dblZetaPrime are reused for the shadow-minus-observer offsets in X and Y,
            // and their length is the separation in Earth radii.
            if (dblZeta > 0)
            { 
                blnVisible = true;
                dblE = Occ.dblXatMin + Occ.dbldX * theTime + Occ.dbld2X * theTime * theTime - dblA;
                dblZetaPrime = Occ.dblYatMin + Occ.dbldY * theTime + Occ.dbld2Y * theTime * theTime - dblETA;
                dblMinDist = Math.Sqrt(dblE * dblE + dblZetaPrime * dblZetaPrime);
                MinH = theTime;
            }

            // The span start is compared against the current best and replaces it only if it is
            // strictly nearer.
            theTime = StartH;
            dblH0old = dblHAngle + theTime * cMu;
            dblA = dblBigRho * Math.Sin(dblH0old);
            dblETA = dblBigMu * dblCosSinMu - dblBigRho * dblMu * Math.Cos(dblH0old);
            dblZeta = dblBigMu * dblMu + dblBigRho * dblCosSinMu * Math.Cos(dblH0old);

            if (dblZeta > 0)
            {
                blnVisible = true;
                dblE = Occ.dblXatMin + Occ.dbldX * theTime + Occ.dbld2X * theTime * theTime - dblA;
                dblZetaPrime = Occ.dblYatMin + Occ.dbldY * theTime + Occ.dbld2Y * StartH * StartH - dblETA;
                T = Math.Sqrt(dblE * dblE + dblZetaPrime * dblZetaPrime);
                if (T < dblMinDist )
                {
                    MinH = theTime;
                    dblMinDist = T;
                }
            } 

            theTime = EndH;
            dblH0old = dblHAngle + theTime * cMu;
            dblA = dblBigRho * Math.Sin(dblH0old);
            dblETA = dblBigMu * dblCosSinMu - dblBigRho * dblMu * Math.Cos(dblH0old);
            dblZeta = dblBigMu * dblMu + dblBigRho * dblCosSinMu * Math.Cos(dblH0old);


            if (dblZeta > 0)
            {
                blnVisible = true;
                dblE = Occ.dblXatMin + Occ.dbldX * theTime + Occ.dbld2X * theTime * theTime - dblA;
                dblZetaPrime = Occ.dblYatMin + Occ.dbldY * theTime + Occ.dbld2Y * theTime * theTime - dblETA;
                T = Math.Sqrt(dblE * dblE + dblZetaPrime * dblZetaPrime);
                if (T < dblMinDist)
                {
                    MinH = theTime;
                    dblMinDist = T;
                }
            }
            // When none of the three sample times has the axis above the horizon, the method
            // returns with blnVisible false and zero outputs.
            if (!blnVisible) return; // determined object is not visible above horizon during time span.

            // OK, now actually solve for the closest point using newton's method. 
            // I'll use the initial time as what th computer has found to be closest of the three points.
            // Newtons method converges slowly if you start where there are multiple solutions.

            dblH0 = MinH;

            // Gauss-Newton on the squared separation: the step is (offset · rate) / |rate|², with
            // the rate of the offset vector taken from the element derivatives minus the
            // observer's rotation.
            iLoopCount = 0;
            blnConverged = false;
            do
            {
                dblH0old = dblHAngle + dblH0 * cMu;
                dblA = dblBigRho * Math.Sin(dblH0old);

                double dblY1, dblY2, dblDY1DH0, dblDY2DH0;

                dblY1 = Occ.dblXatMin + Occ.dbldX * dblH0 + Occ.dbld2X * dblH0 * dblH0 - dblA;
                dblY2 = Occ.dblYatMin + Occ.dbldY * dblH0 + Occ.dbld2Y * dblH0 * dblH0 - dblBigMu * dblCosSinMu + dblBigRho * Math.Cos(dblH0old) * dblMu;

                // The observer term's derivative is cMu times the derivative of its hour-angle
                // expression, because the hour angle grows by cMu per hour.
                dblDY1DH0 = Occ.dbldX + 2 * Occ.dbld2X * dblH0 - cMu * dblBigRho * Math.Cos(dblH0old);
                dblDY2DH0 = Occ.dbldY + 2 * Occ.dbld2Y * dblH0 - cMu * dblBigRho * Math.Sin(dblH0old) * dblMu;

                double dblH1 = dblDY1DH0 * dblDY1DH0 + dblDY2DH0 * dblDY2DH0;
                double dblH2 = (dblY1 * dblDY1DH0 + dblY2 * dblDY2DH0) / dblH1;
                // Steps are clamped to one hour so that a small rate near a turning point cannot
                // throw the search far outside the span.
                if (Math.Abs(dblH2) > 1) dblH2 = Math.Sign(dblH2);

                iLoopCount++;

                // Convergence needs both a step under 0.1 s and a separation change under 0.1 km
                // (expressed in Earth radii). dblMinDist is updated afterwards, so the comparison
                // uses the previous iteration's distance.
                if (Math.Abs(dblH2) < .1 / 3600.0)
                { // .1 seconds
                    double dblDist = Math.Sqrt(dblY1 * dblY1 + dblY2 * dblY2);
                    if (Math.Abs(dblDist - dblMinDist) < .1 / cBess_a) blnConverged = true;
                }
                dblMinDist = Math.Sqrt(dblY1 * dblY1 + dblY2 * dblY2);

                if (!blnConverged) dblH0 = dblH0 - dblH2;

                // The search stops after 51 iterations. If it has not converged by then, the
                // exception below is thrown unless the result was clamped to the span.
                if (iLoopCount > 50)
                {
                    break;
                }
            } while (!blnConverged);
    
			
			
				// deal with converging outside of the time range.
				if (dblH0 < StartH)
				{ 
					// A minimum outside the span is replaced by the nearest span edge, which is
					// accepted as converged.
					dblH0 = StartH;
					dblH0old = dblHAngle + dblH0 * cMu;
					blnConverged = true;
				} 
				if (dblH0 > EndH)
				{
					dblH0 = EndH;
					dblH0old = dblHAngle + dblH0 * cMu;
					blnConverged = true;
				}


			// Unconverged results inside the span are reported by exception rather than as a
			// doubtful distance.
			if (!blnConverged) 
			{
				InvalidOperationException e = new InvalidOperationException("No convergence to min path distance.");
				throw e;
			}

            // On the "edges" of the matrix, we can have multiple "approach" times.
            // check for this and fix for it.
            dblZeta = dblBigMu * dblMu + dblBigRho * dblCosSinMu * Math.Cos(dblH0old);
            // Zeta is recomputed at the chosen time to check whether the axis is still above the
            // horizon there, since the converged time may differ from the visible sample the
            // search started from.
            if (dblZeta <= 0) 
            {
                while (Math.Abs(dblH0 - MinH) > .1/ 3600.0)
                { // .1 second difference
                    dblMidHour = (dblH0 + MinH) /2;
                    dblH0old = dblHAngle + dblMidHour * cMu;
                    dblZeta = dblBigMu * dblMu + dblBigRho * dblCosSinMu * Math.Cos(dblH0old);
                    if (dblZeta <= 0)
                        dblH0 = dblMidHour;
                    else
                        MinH = dblMidHour;
                }
            }

            // From here MinH is the final time of closest approach in hours relative to minimum
            // separation, and all outputs are taken at that time.
            MinH = dblH0;

            // OK, now return values
            dblH0old = dblHAngle + dblH0 * cMu;
            // element of closest approach
            dblA = dblBigRho * Math.Sin(dblH0old);
            // ObsDistance is the separation in Earth radii times cBess_a, so it is in km. ObsPA is
            // atan2(dX, dY), measured from plane north toward east, and ShadowPA is the same angle
            // for the shadow's velocity.
            dblETA = dblBigMu * dblCosSinMu - dblBigRho * dblMu * Math.Cos(dblH0old);
            // minimum distance between center of shadow and observer.
            ObsDistance = Math.Sqrt((Occ.dblXatMin + Occ.dbldX * dblH0 + Occ.dbld2X * dblH0 * dblH0 - dblA) * 
                (Occ.dblXatMin + Occ.dbldX * dblH0 + Occ.dbld2X * dblH0 * dblH0 - dblA) + 
                (Occ.dblYatMin + Occ.dbldY * dblH0 + Occ.dbld2Y * dblH0 * dblH0 - dblETA) * 
                (Occ.dblYatMin + Occ.dbldY * dblH0 + Occ.dbld2Y * dblH0 * dblH0 - dblETA)  )* cBess_a;
            // PA of observer from shadow center.
            ObsPA = Math.Atan2(Occ.dblXatMin + Occ.dbldX * dblH0 + Occ.dbld2X * dblH0 * dblH0 - dblA,
                                Occ.dblYatMin + Occ.dbldY * dblH0 + Occ.dbld2Y * dblH0 * dblH0 - dblETA);
            // PA of shadow center.
            ShadowPA = Math.Atan2(Occ.dbldX + 2 * Occ.dbld2X * dblH0, Occ.dbldY + 2 * Occ.dbld2Y * dblH0);

        }

        /// <summary>
        /// Transform RA and DEC from one epoch to another for the same object.
        /// </summary>
        /// <param name="Years">Years since 2000 JC.</param>
        /// <param name="ra0">RA at epoch 2000, rad.</param>
        /// <param name="de0">DEC at epoch 2000, rad.</param>
        /// <param name="plx0">Parallax at epoch 2000, arcsec.</param>
        /// <param name="uRAs0">RA proper motion, 1/1000 arc sec/cos(decl)/cty.</param>
        /// <param name="uDE0">DEC proper motion, 1/1000 arc sec/cty.</param>
        /// <param name="VR0">Radial velocity, km/sec.</param>
        /// <param name="ra">RA at target epoch.</param>
        /// <param name="de">DEC at target epoch.</param>
        /// <param name="plx">Parallax at target epoch, arcsec.</param>
        /// <param name="uRAs">RA proper motion at target epoch.</param>
        /// <param name="uDE">DE proper motion at target epoch.</param>
        /// <param name="VR">Radial velocity at target epoch.</param>
        public static void TransformEpoch(double? Years, 
                                        double? ra0, double? de0, double? plx0, double? uRAs0, double? uDE0, double? VR0, 
                                        out double? ra, out double? de, out double? plx, out double? uRAs, out double? uDE, out double? VR)
        {
            double dblPlx, dblVR;
            double[] u0 = new double[3];
            double[] p0 = new double[3];
            double[] q0 = new double[3];
            double[] mu0 = new double[3];
            double dblV2;
            double dblVRRat, dblMu;
            double[] ds1 = new double[6];
            double[] p = new double[3];
            double[] q = new double[3];
            double[] mu = new double[3];
            double sd, cd, sra, cra;
            double dblM, dblTemp;
            double dblRadAU = 4.740470446; // km/sec per AU/year;

            // RA, DE and Years are required. Missing proper motions default to zero, and missing
            // parallax or radial velocity are replaced by working values. Missing inputs are later
            // nulled again in the outputs.
            if (!(ra0.HasValue & de0.HasValue) | !Years.HasValue)
            {
                ArgumentNullException ex = new ArgumentNullException("TransformEpoch: null input RA, DE, or Years.");
                throw ex;
            }

            // A missing or non-positive parallax becomes 0.0001 so the radial-motion term and the
            // back-conversion of VR never divide by zero.
            if (!plx0.HasValue) dblPlx = 0.0001; else { dblPlx = plx0.Value; if (dblPlx <= 0) dblPlx = 0.0001; }
            if (!VR0.HasValue) dblVR = 0; else dblVR = VR0.Value;

            // to radians
            dblTemp = ra0.Value * Math.PI / 180.0;
            // The code converts ra0 and de0 from degrees, and the outputs ra and de are returned
            // in degrees as well.
            cra = Math.Cos(dblTemp);
            sra = Math.Sin(dblTemp);
            dblTemp = de0.Value * Math.PI / 180.0;
            cd = Math.Cos(dblTemp);
            sd = Math.Sin(dblTemp);

            // radial motion per year
            dblVRRat = dblVR * dblPlx * Trig.MAS2RAD;
            // Radial velocity times parallax, divided by dblRadAU, is the relative change in
            // distance per unit of Years, the radial term of the space motion.
            dblVRRat = dblVRRat / dblRadAU;

            // u0 is the unit direction to the star. p0 and q0 are the unit vectors toward
            // increasing RA and toward increasing DE at that point.
            u0[0] = cd * cra;
            u0[1] = cd * sra;
            u0[2] = sd;
            p0[0] = -sra;
            p0[1] = cra;
            p0[2] = 0;
            q0[0] = -sd * cra;
            q0[1] = -sd * sra;
            q0[2] = cd;

            // The proper motion vector is uRAs0 along p0 plus uDE0 along q0. uRAs0 already
            // includes the cos(dec) factor, so no division by cos DE is needed.
            for (int i = 0; i < 3; i++)
            {
                mu0[i] = p0[i] * (uRAs0 ?? 0) + q0[i] * (uDE0 ?? 0);
            }

            // to radians per year
            for (int i = 0; i < 3; i++) mu0[i] = mu0[i] * Math.PI / 1000 / 60 / 60 / 180;

            // dblMu is the squared total proper motion. dblM is the factor that renormalises the
            // linearly propagated position to unit length and also scales parallax by the distance
            // change.
            dblMu = mu0[0] * mu0[0] + mu0[1] * mu0[1] + mu0[2] * mu0[2];
            dblM = 1 / Math.Sqrt(1 + 2 * dblVRRat * Years.Value + (dblMu + dblVRRat * dblVRRat) * (Years.Value * Years.Value));


            // The new direction is the old one grown by radial motion plus the proper motion times
            // the elapsed time, all scaled by dblM. With zero motion dblM is 1 and the position is
            // unchanged.
            ds1[0] = dblM * (u0[0] * (1 + dblVRRat * Years.Value) + mu0[0] * Years.Value);
            ds1[1] = dblM * (u0[1] * (1 + dblVRRat * Years.Value) + mu0[1] * Years.Value);
            ds1[2] = dblM * (u0[2] * (1 + dblVRRat * Years.Value) + mu0[2] * Years.Value);
            // The proper motion vector at the target epoch loses the component along the new line
            // of sight, scaled by dblM cubed.
            mu[0] = dblM * dblM * dblM * (mu0[0] * (1 + dblVRRat * Years.Value) - u0[0] * dblMu * Years.Value);
            mu[1] = dblM * dblM * dblM * (mu0[1] * (1 + dblVRRat * Years.Value) - u0[1] * dblMu * Years.Value);
            mu[2] = dblM * dblM * dblM * (mu0[2] * (1 + dblVRRat * Years.Value) - u0[2] * dblMu * Years.Value);
            // dblV2 is the radial term at the target epoch. It is later turned back into km/s with
            // the same constants used to build it.
            dblV2 = dblM * dblM * (dblVRRat + (dblMu + dblVRRat * dblVRRat) * Years.Value);

            // project values onto sphere.
            dblTemp = Math.Sqrt(ds1[0] * ds1[0] + ds1[1] * ds1[1]);
            // RA comes from atan2 on the x-y components and is moved into [0, 360). DE comes from
            // atan2 against the x-y length, so it already lies in [-90, 90].
            ra = Math.Atan2(ds1[1], ds1[0]) * 180 / Math.PI;
            if (ra < 0) ra = ra + 360;
            de = Math.Atan2(ds1[2], dblTemp) * 180 / Math.PI;
            if (de > 270) de = de - 360;
            else if (de > 90) de = de - 180;

            // parallax
            plx = dblPlx * dblM;

            // unit vectors
            dblTemp = ra.Value * Math.PI / 180.0;
            // Direction vectors are rebuilt at the new position, because proper motion components
            // are defined relative to the local RA and DE directions.
            cra = Math.Cos(dblTemp);
            sra = Math.Sin(dblTemp);
            dblTemp = de.Value * Math.PI / 180.0;
            cd = Math.Cos(dblTemp);
            sd = Math.Sin(dblTemp);

            p[0] = -sra;
            p[1] = cra;
            p[2] = 0;
            q[0] = -sd * cra;
            q[1] = -sd * sra;
            q[2] = cd;

            // proper motions
            uRAs = (p[0] * mu[0] + p[1] * mu[1] + p[2] * mu[2]) / (Math.PI / 1000 / 60 / 60 / 180);
            // Each proper motion component is the projection of mu on the new local unit vector,
            // converted back from radians to the input units.
            uDE = (q[0] * mu[0] + q[1] * mu[1] + q[2] * mu[2]) / (Math.PI / 1000 / 60 / 60 / 180);
            if (plx == 0)
                VR = 0;
            else
                VR = dblV2 * dblRadAU / (plx.Value * Trig.MAS2RAD);

            // Inputs that were null give null outputs, so the working defaults never reach the
            // caller as if they were measurements.
            if (!uRAs0.HasValue) uRAs = null;
            if (!uDE0.HasValue) uDE = null;
            if (!plx0.HasValue) plx = null;
            if (!VR0.HasValue) VR = null;
        }

        /// <summary>
        /// Calculate standard error in proper motion.
        /// </summary>
        /// <param name="seMean">Mean sample standard error, rad/yr</param>
        /// <param name="sePM">Standard error in the proper motion, rad/yr</param>
        /// <param name="sePlx">Standard error in the parallax, rad</param>
        /// <param name="Years">Number of years since the reference position.</param>
        /// <returns>Standard error in proper motion.</returns>
        public static double pmStandardError(double seMean, double sePM, double sePlx, double Years)
        {
            double dblSE;
            // Root-sum-square of the position error, the proper motion error grown linearly with
            // Years, and the parallax error. Example: 1, 2 and 3 with Years 1 give sqrt(14), about
            // 3.74.
            dblSE = Math.Sqrt(seMean * seMean + sePM * Years * (sePM * Years) + sePlx * sePlx);
            return dblSE;
        }

        /// <summary>
        /// Calculate particular affect on RA and DEC from the influence of parallax, epoch combo.
        /// </summary>
        /// <param name="Epoch">Epoch of reference (UTC).</param>
        public static void Parallax(DateTime Epoch, double RA, double DE, double Plx, out double plxRA, out double plxDE)
        {
            double dblTheta;
            double dblEpsilon = 0.397777155754; // sine of the tilt angle of the earth's axis.
            double dblCosEpsilon = 0.917482062146; // cosine of the tilt angle of the earth's axis.
            double dblRA;
            double dblDE;

            // RA and DE are taken in degrees here. The outputs are in the units of Plx, with the
            // RA component divided by cos DE.
            dblRA = RA * Math.PI / 180;
            dblDE = DE * Math.PI / 180;
            dblTheta = Astronomy.SolarLong(Epoch) * Math.PI / 180;

            // The projection of the Earth's orbital displacement onto the local RA and DE
            // directions uses the Sun's longitude from SolarLong and the axial tilt constants
            // above.
            plxRA = Plx * (Math.Cos(dblRA) * dblCosEpsilon * Math.Sin(dblTheta) - Math.Sin(dblRA) * Math.Cos(dblTheta));
            plxRA = plxRA / Math.Cos(dblDE);

            plxDE = Math.Cos(dblDE) * dblEpsilon * Math.Sin(dblTheta);
            plxDE = plxDE - Math.Cos(dblRA) * Math.Sin(dblDE) * Math.Cos(dblTheta);
            plxDE = plxDE - Math.Sin(dblRA) * Math.Sin(dblDE) * Math.Sin(dblTheta) * dblCosEpsilon;
            plxDE = Plx * plxDE;
        }

        /// <summary>
        /// Calculate solar longitude for a given date/time (used for predicting parallax affects).
        /// </summary>
        /// <param name="Epoch">Epoch (UTC).</param>
        /// <returns>Solar longitude, deg.</returns>
        public static double SolarLong(DateTime Epoch)
        {
            double dblCy, dblL0, dblEc, dblV, dblTheta;

            // Centuries are counted from MJD 51544.5 using Time.CalToMJD. The Sun's mean longitude
            // is a quadratic in those centuries.
            dblCy = (Time.CalToMJD(Epoch) - 51544.5) / 36525;
            dblL0 = 280.46646 + 36000.76983 * dblCy + 0.0003032 * dblCy * dblCy;
            dblL0 = Trig.Make360Deg(dblL0);

            // dblV is the mean anomaly, converted to radians for the equation-of-centre sine
            // series that follows.
            dblV = 357.52911 + 35999.05029 * dblCy - 0.0001537 * dblCy * dblCy;
            dblV = Trig.Make360Deg(dblV) * Math.PI / 180;
            dblEc = (1.914602 - 0.004817 * dblCy - 0.000014 * dblCy * dblCy) * Math.Sin(dblV) + (0.019993 - 0.000101 * dblCy) * Math.Sin(2 * dblV) + 0.000289 * Math.Sin(3 * dblV);

            // A small correction grows linearly with the year from Time.CalToYear relative to
            // 2000. The sum of the three terms is wrapped into degrees.
            dblTheta = -0.01397 * (Time.CalToYear(Epoch) - 2000);

            return Trig.Make360Deg(dblL0 + dblEc + dblTheta);
        }
    }
}
