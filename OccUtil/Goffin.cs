/*
 * Holds one prediction record for a region and converts it to and from a fixed-column text line.
 * Decode reads each field from set character positions, throwing at the first field that fails to
 * parse, and normalises accented letters in the planet name. Encode writes the fields back with
 * widths chosen so the columns line up with those Decode reads. Both rely on the current culture
 * for number formats.
 */
using System;
using System.Linq;
using System.Text;

namespace OccUtil
{
    /// <summary>
    /// Class to hold Goffin regional prediction information for single prediction.
    /// </summary>
    public class Goffin
    {
        // This class won't log errors.

        /// <summary>
        /// Region number.
        /// </summary>
        public int Region;

        /// <summary>
        /// Date and time of central event.
        /// </summary>
        public DateTime DateCal;

        /// <summary>
        /// Planet number.
        /// </summary>
        public int PlanetNum;

        /// <summary>
        /// Planet name.
        /// </summary>
        public string PlanetName;

        /// <summary>
        /// Diameter, asec.
        /// </summary>
        public double Diameter;

        /// <summary>
        /// Duration, sec.
        /// </summary>
        public double Duration;

        /// <summary>
        /// Star name.
        /// </summary>
        public string StarName;

        /// <summary>
        /// Star magnitude.
        /// </summary>
        public double StarVMag;

        /// <summary>
        /// "Drop" in magnitude; i.e., the 
        /// magnitude of the star plus the 
        /// planet (if they could be separated) 
        /// minus the magnitude of the star alone.
        /// </summary>
        public double DeltaMag;


        /// <summary>
        /// Either "c>" for a positive star/planet series and a negative planet/star series or "c<" for
        /// a negative star/planet and a positive planet/star series
        /// </summary>
        public string fpPS;


        /// <summary>
        /// Convert a goffin entry string into Goffin information.
        /// Input string needs to be ~ 100characters long.
        /// </summary>
        /// <param name="strLine">Goffin file line.</param>
        public void Decode(string strLine)
        {
            // A line of only whitespace is rejected up front. A non-empty line shorter than 97
            // characters still fails later, when Substring raises ArgumentOutOfRangeException.
            if (strLine.Trim() == String.Empty)
            { // blank string
                throw (new ArgumentException("Cannot decode empty line."));
            }

            // Region is in columns 0–1 and is parsed directly into the field, so a failure can
            // leave Region changed before the exception.
            if (!Int32.TryParse(strLine.Substring(0, 2), out Region))
            { // bad conversion.
                throw (new Exception("Error decoding region number."));
            }

            int i;
            double j;
            // Year (3–6), month (8–9), day (11–12) and hour (14–15) are each checked in turn so
            // the exception names the bad field. The value in i is thrown away.
            if (!Int32.TryParse(strLine.Substring(3, 4), out i))
            {
                throw (new Exception("Error decoding year."));
            }
            else
            {
                if (!Int32.TryParse(strLine.Substring(8, 2), out i))
                {
                    throw (new Exception("Error decoding month."));
                }
                else
                {
                    if (!Int32.TryParse(strLine.Substring(11, 2), out i))
                    {
                        throw (new Exception("Error decoding day."));
                    }
                    else
                    {
                        if (!Int32.TryParse(strLine.Substring(14, 2), out i))
                        {
                            throw (new Exception("Error decoding hour."));
                        }
                        else
                        {
                            if (!double.TryParse(strLine.Substring(17, 4), out j))
                            {
                                throw (new Exception("Error decoding minutes."));
                            }
                            else
                            {
                                // After every check passes, the fields are parsed again to build
                                // the date. Minutes (17–20) may have a decimal part and are added
                                // as fractional minutes. An out-of-range value such as month 13
                                // makes the DateTime constructor throw instead.
                                DateCal = new DateTime(Int32.Parse(strLine.Substring(3, 4)), Int32.Parse(strLine.Substring(8, 2)),
                                        Int32.Parse(strLine.Substring(11, 2)), Int32.Parse(strLine.Substring(14, 2)), 0, 0).AddMinutes(
                                        double.Parse(strLine.Substring(17, 4)));
                            }
                        }
                    }
                }
            }

            // A blank planet number field is stored as 0 rather than rejected.
            if (strLine.Substring(22, 8).Trim() == String.Empty)
            { // definitely shouldn't have this, but ...
                PlanetNum = 0;
            }
            else
            {
                if (!Int32.TryParse(strLine.Substring(22, 8), out PlanetNum))
                {
                    throw (new Exception("Error decoding planet number."));
                }
            }

            // Only the planet name goes through convert128. StarName is kept as read.
            PlanetName = convert128(strLine.Substring(31, 16).Trim());
            // Diameter (47–52) and duration (53–59) are adjacent with no space between them, so
            // their widths must match Encode's 6 and 7.
            if (!double.TryParse(strLine.Substring(47, 6), out Diameter))
            {
                throw (new Exception("Error decoding diameter."));
            }

            if (!double.TryParse(strLine.Substring(53, 7), out Duration))
            {
                throw (new Exception("Error decoding duration."));
            }

            // Star magnitude is read from 78–82 and the drop from 83–86, again with no separator
            // between them.
            StarName = strLine.Substring(61, 16).Trim();
            if (!double.TryParse(strLine.Substring(78, 5), out StarVMag))
            {
                throw (new Exception("Error decoding star Vmag."));
            }

            if (!double.TryParse(strLine.Substring(83, 4), out DeltaMag))
            {
                throw (new Exception("Error decoding mag drop."));
            }

            // The flag field takes the last nine columns (88–96), trimmed.
            fpPS = strLine.Substring(88, 9).Trim();
        }

        /// <summary>
        /// Encode a goffin entry into a string suiteable for outputing to the file.
        /// Approx 99 characters long.
        /// </summary>
        /// <returns>Formatted string of goffin entry.</returns>
        public string Encode()
        {
            // Region is right-aligned in two characters. Example: 3 becomes " 3", which fills
            // columns 0–1 as Decode expects.
            System.Text.StringBuilder strReturn = new StringBuilder(String.Format("{0,2:0}", Region));
            // Seconds are folded into decimal minutes. Example: 14:07:30 gives 7.5, written as "
            // 7.5" in the four-character minutes field.
            double dblMinutes = DateCal.Minute + DateCal.Second / 60.0;

            // Each separating space plus a fixed-width date part places year, month, day and hour
            // at the columns Decode reads.
            strReturn.Append(String.Format(" {0:yyyy} {0:MM} {0:dd} {0:HH} {1,4:0.0}", DateCal, dblMinutes));

            // Planet number is right-aligned in eight characters after a space.
            strReturn.Append(String.Format(" {0,8:0}", PlanetNum));

            strReturn.Append(String.Format(" {0,-16}", PlanetName));

            // Numeric fields without a leading space depend on right alignment for separation. A
            // value wider than its field pushes every later column along.
            strReturn.Append(String.Format("{0,6:0.00}", Diameter));

            strReturn.Append(String.Format("{0,7:0.0}", Duration));

            strReturn.Append(String.Format(" {0,-16}", StarName));

            strReturn.Append(String.Format(" {0,5:0.00}", StarVMag));

            strReturn.Append(String.Format("{0,4:0.0}", DeltaMag));

            // The padded flag field takes the line to 97 characters, the minimum length Decode can
            // read.
            strReturn.Append(String.Format(" {0,-9}", fpPS));

            return strReturn.ToString();
        }

        /// <summary>
        /// Convert string in ASCII-IBM code page 437 codes to plain ASCII where codes overlap.
        /// </summary>
        /// <param name="strIn">String in ASCII-IBM code page 437.</param>
        /// <returns>Same string in plain ASCII, where possible.</returns>
        private string convert128(string strIn)
        {
            // Rebuilds the string one character at a time, replacing selected accented letters and
            // copying all others unchanged.
            System.Text.StringBuilder strReturn = new StringBuilder();

            foreach (char i in strIn)
            {
                int ascVal;
                ascVal = i;
                // A .NET char is a UTF-16 code unit, so these cases are the Latin-1 accented
                // capitals and small vowels. Each maps to its unaccented letter; the gaps, such as
                // 198, 199, 208 and 209, are not mapped.
                switch (ascVal)
                {
                    case 192:
                    case 193:
                    case 194:
                    case 195:
                    case 196:
                    case 197: //? A
                        strReturn.Append("A");
                        break;
                    case 200:
                    case 201:
                    case 202:
                    case 203: //? E
                        strReturn.Append("E");
                        break;
                    case 204:
                    case 205:
                    case 206:
                    case 207: //? I
                        strReturn.Append("I");
                        break;
                    case 210:
                    case 211:
                    case 212:
                    case 213:
                    case 214: //? O
                        strReturn.Append("O");
                        break;
                    case 217:
                    case 218:
                    case 219:
                    case 220: //? U
                        strReturn.Append("U");
                        break;
                    case 224:
                    case 225:
                    case 226:
                    case 227:
                    case 228:
                    case 229: //? a
                        strReturn.Append("a");
                        break;
                    case 232:
                    case 233:
                    case 234:
                    case 235: //? e
                        strReturn.Append("e");
                        break;
                    case 236:
                    case 237:
                    case 238:
                    case 239: //? i
                        strReturn.Append("i");
                        break;
                    case 242:
                    case 243:
                    case 244:
                    case 245:
                    case 246: //? o
                        strReturn.Append("o");
                        break;
                    case 249:
                    case 250:
                    case 251:
                    case 252: //? u
                        strReturn.Append("u");
                        break;
                    // Any character outside the listed values, including plain ASCII, is copied as
                    // it stands.
                    default:
                        strReturn.Append(i);
                        break;
                }

            }


            return strReturn.ToString();
        }
    }

}
