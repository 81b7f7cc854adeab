/*
 * Converts between DateTime, Modified Julian Date, Julian Date and decimal years. MJD counts days
 * from the fixed epoch in the code, and JD is MJD plus 2400000.5. A decimal year counts Julian
 * years of 365.25 days from jd_J2000, so the year conversions go through JD.
 */
#region Usings

using System;

#endregion

namespace OccUtil
{
    /// <summary>
    /// Utility functions for converting between time formats (DateTime, MJD, JD, and decimal year)
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// The JD at which the decimal year is exactly 2000.0.
        /// </summary>
        public const double jd_J2000 = 2451545.0;

        /// <summary>
        /// Convert system time to MJD
        /// </summary>
        /// <param name="dteCal">System time</param>
        /// <returns>MJD</returns>
        public static double CalToMJD(DateTime dteCal)
        {
            // DateTime.Kind is not considered, so local and UTC values with the same ticks give
            // the same MJD.
            return (dteCal - new DateTime(1858, 11, 17)).TotalDays;
        }

        /// <summary>
        /// Convert MJD to System Time
        /// </summary>
        /// <param name="dblMJD">MJD</param>
        /// <returns>System Time</returns>
        public static DateTime MJDtoCal(double dblMJD)
        {
            DateTime dtRaw = new DateTime(1858, 11, 17);
            double dblWhole = Math.Truncate(dblMJD);
            double dblFract = dblMJD - dblWhole;

            // The result is the epoch plus dblMJD days, added as whole and fractional days in two
            // calls.
            dtRaw = dtRaw.AddDays(dblWhole);
            dtRaw = dtRaw.AddDays(dblFract);

            return dtRaw;
        }

        /// <summary>
        /// Convert MJD to JD
        /// </summary>
        /// <param name="dblMJD">MJD</param>
        /// <returns>JD</returns>
        public static double MJDtoJD(double dblMJD)
        {
            return dblMJD + 2400000.5;
        }

        /// <summary>
        /// Convert JD to MJD
        /// </summary>
        /// <param name="dblJD">JD</param>
        /// <returns>MJD</returns>
        public static double JDtoMJD(double dblJD)
        {
            return dblJD - 2400000.5;
        }

        /// <summary>
        /// Convert System Time to Decimal Year
        /// </summary>
        /// <param name="dteCal">System Time</param>
        /// <returns>Decimal Year</returns>
        public static double CalToYear(DateTime dteCal)
        {
            // dblMJD holds a JD here; for example, JD 2451545 + 365.25 gives 2001.0.
            double dblMJD = MJDtoJD(CalToMJD(dteCal));
            
            double dblYear =
                2000 + ((dblMJD - jd_J2000) / 365.25);
            return dblYear;
        }

        /// <summary>
        /// Convert Decimal Year to System Time
        /// </summary>
        /// <param name="dblYear">Decimal Year</param>
        /// <returns>System Time</returns>
        public static DateTime YearToCal(double dblYear)
        {
            double dblMJD, e;
            // Inverse of CalToYear: 2000.0 gives JD 2451545, which MJDtoCal then turns into the
            // matching DateTime.
            double dblTarget = ((dblYear - 2000) * 365.25);
            dblMJD = dblTarget + jd_J2000;
            e = JDtoMJD(dblMJD);

            return MJDtoCal(e);
        }

        /// <summary>
        /// Convert Decimal Year to MJD
        /// </summary>
        /// <param name="dblYear">Decimal Year</param>
        /// <returns>MJD</returns>
        public static double YearToMJD(double dblYear)
        {
            double dblMJD;
            double dblTarget = ((dblYear - 2000) * 365.25);
            dblMJD = dblTarget + jd_J2000;
            
            // Example: 2000.0 gives MJD 51544.5.
            return JDtoMJD(dblMJD);
        }

        /// <summary>
        /// Convert Decimal Year to JD
        /// </summary>
        /// <param name="dblYear">Decimal Year</param>
        /// <returns>JD</returns>
        public static double YearToJD(double dblYear)
        {
            double dblMJD;
            double dblTarget = ((dblYear - 2000) * 365.25);
            dblMJD = dblTarget + jd_J2000;
            
            return dblMJD;
        }

        /// <summary>
        /// Convert MJD to Decimal Year
        /// </summary>
        /// <param name="dblMJD">MJD</param>
        /// <returns>Decimal Time</returns>
        public static double MJDtoYear(double dblMJD)
        {
            // Goes through DateTime, so only MJD values within DateTime's range are accepted.
            DateTime dteCal = MJDtoCal(dblMJD);

            return CalToYear(dteCal);
        }
    }
}
