/*
 * Encodes a user-entered star as one comma-separated line: name, epoch, right ascension in three
 * parts, its proper motion, signed declination in three parts, then proper motion, parallax,
 * radial velocity and magnitudes, with every missing optional value written as 0.0.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace OccUtil
{
    public class OccUserStar
    {
        public string Name;
        public double Epoch;
        public double RA;
        public double DE;
        public double? pmRA;
        public double? pmDE;
        public double? plx;
        public double? Vrad;
        public double? magV;
        public double? magB;
        public double? magR;

        public string Encode()
        {
            StringBuilder SB = new StringBuilder(Name.Trim());
            SB.Append("," + Epoch.ToString());
            double Secs;
            int Deg, Mins;
            double cosDE;
            Trig.DegToHMS(RA, out Deg, out Mins, out Secs);
            SB.Append(string.Format(",{0:00},{1:00},{2:00.0000000}", Deg, Mins, Secs));
            if (pmRA==null)
                SB.Append(",0.0");
            else
            {
                // Trig.DEG2RAD is pi/180, so this is cos(DE). For example, pmRA 15 at DE 60
                // degrees gives 15 / 0.5 / 15000 = 0.002.
                cosDE = Math.Cos(DE * Trig.DEG2RAD);
                double pmRAs = (double)pmRA / cosDE;
                pmRAs /= 15000.0;
                SB.Append(string.Format(",{0}", pmRAs));
            }
            Trig.DegToDMS(DE, out Deg, out Mins, out Secs);
            // The sign is taken from DE itself rather than from the degree part.
            SB.Append(string.Format(",{0}{1:00},{2:00},{3:00.000000}", DE < 0 ? "-" : "+", Deg, Mins, Secs));
            if (pmDE==null)
                SB.Append(",0.0");
            else
                SB.Append(string.Format(",{0}", pmDE/1000.0));
            if (plx==null)
                SB.Append(",0.0");
            else
                SB.Append(string.Format(",{0}", plx/1000.0));
            if (Vrad==null)
                SB.Append(",0.0");
            else
                SB.Append(string.Format(",{0}", Vrad));
            // Magnitudes go out in the order V, R, B.
            SB.Append("," + (magV == null ? "0.0" : magV.ToString()));
            SB.Append("," + (magR == null ? "0.0" : magR.ToString()));
            SB.Append("," + (magB == null ? "0.0" : magB.ToString()));

            return SB.ToString();

        }
    }
}
