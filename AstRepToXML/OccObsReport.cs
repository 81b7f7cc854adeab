/*
 * Holds one observer's report as a flat set of public fields and converts it to and from an
 * xElement tree whose root is tagged Observer. Reading goes through the constructor that takes an
 * xElement. It splits each child's content with StringUtil.ParsePSV and parses the fields by
 * position, turning sexagesimal text into decimal values with ParseLongLat and ParseHours. Writing
 * goes the other way in ToXMLe, which uses DegToDMS to turn decimal values back into degree or
 * hour, minute and second text. Init sets the defaults both constructors start from, CopyFrom
 * duplicates a report field by field, and Main starts the Windows Forms application.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

namespace AstRepToXML
{
    /// <summary>
    /// Any nullable field may be null; null means the value was blank in the input, and ToXMLe
    /// writes it back as an empty pipe field, which the reading constructor turns back into null.
    /// </summary>
    public class OccObsReport
    {
        /// <summary>
        /// Read from the first ID field as a long and then narrowed to int; a blank field gives
        /// null rather than zero.
        /// </summary>
        public int? SeqNum;
        public string Name1;
        public string Name2; 
        public string NameExtra;
        public string Location;
        public string Region;
        /// <summary>
        /// Signed decimal degrees; a leading '-' in the text gives a negative value, as
        /// ParseLongLat shows.
        /// </summary>
        public double? LongDeg;
        public double? LatDeg;
        /// <summary>
        /// Written back by ToXMLe rounded to whole metres, so a fractional altitude does not
        /// survive a round trip.
        /// </summary>
        public double? AltMeters;
        /// <summary>
        /// Copied untrimmed from the tenth ID field; Init gives it a single space.
        /// </summary>
        public string strDatum;
        /// <summary>
        /// Like AltMeters, written back rounded to a whole number.
        /// </summary>
        public double? Aperture;
        public string TelescopeType;
        public string Method;
        public string TimeSource;
        public string Stability;  // P - Poor, A - Average, G = Good
        public string Transparency; // Y = Yes, B = Sporadic Breaks,  N = No
        public double? SNR;
        public double? TimeAdjustment;
        public string Comments;       // Escaped text, e.g. &gt; is >, etc.
        /// <summary>
        /// Filled by ParseHours, so the stored number is decimal hours; for example '12 34 56.5' is
        /// stored as about 12.58236.
        /// </summary>
        public double? D_UT;          // Disappear UT Time in days
        /// <summary>
        /// Written back with at most three decimals.
        /// </summary>
        public double? D_Err;         // Disappear UT accuracy in sec
        public string D_EventCode;    // "const1" if UT is at end of constant phase
        public double? D_PE;          // Disappear UT Uncertainty in mas in plane of ephemeris
        /// <summary>
        /// Parsed as a long and narrowed to int; written back as a plain integer.
        /// </summary>
        public int? D_Weight;         // Disappear UT weight
        public string D_PlotCode;     // Disappear - which photometer
        public double? R_UT;          // Reappear UT Time in days
        public double? R_Err;         // Reappear UT accuracy in sec
        public string R_EventCode;    // "const2" if UT is at end of constant phase
        public double? R_PE;          // Reappear UT Uncertainty in mas in plane of ephemeris
        public int? R_Weight;         // Reappear UT weight
        public string R_PlotCode;     // Reappear - which photometer
        public string PosNeg;         // <PosNeg>pos or neg?</PosNeg>
        public string StationID;      // <StationID> station ID</StationID>
        public string ObserverNames;  // Names of eagle observers <Names> names of eagle observers</Names>
        public string EmailAddr;      // Email for eagle observers <Email>email of eagle observers</Email>
        public string TimingDevice;   // Timing Device, eg GPS wwv WWVB DCF MSF MKS VNL LORAN ATOMIC_CLOCK RADIO_SIGNAL TELEPHONE UNKNOWN QUARTZ_CRYSTAL OSCILLATEUR_RUBIDIUM EMBEDDED_GPS OCXO
        public string Detector;       // CCD, PMT, cctv, digital_cam . cctv_digital, analog_video, NTP, Vidicon Analogue VHS, PMT, Photodiode, Drift, DVR, DSLR, EMCCD, Human Eye, CMOS, CCD

        /// <summary>
        /// Leaves every field at the Init defaults, so a new report serialises with empty or
        /// single-space text fields and empty number fields.
        /// </summary>
        public OccObsReport()
        {
            Init();
        }

        /// <summary>
        /// Fills the report from an Observer element by dispatching on each child's tag. Children
        /// with any other tag are ignored, and if a tag appears twice the later child overwrites
        /// what the earlier one set. Fields whose child is absent keep their Init defaults. Every
        /// input problem is reported by throwing, so no half-filled report reaches the caller.
        /// </summary>
        public OccObsReport(xElement xIn)
        {
            // xIn is the isolated <Observer> element
            if (xIn == null)
            {
                throw new ArgumentException("null input for xElement");
            }
            if (xIn.tag != "Observer")
            {
                throw new ArgumentException("XML object is not Observer.");
            }
            // Both a null and an empty child list are refused, so an Observer holding only text
            // content cannot produce a report.
            if (xIn.child==null)
            {
                throw new ArgumentException("XML object has no properties for Observer: [" + xIn.content + "].");
            }
            if (xIn.child.Count == 0)
            {
                throw new ArgumentException("XML object has no properties for Observer: [" + xIn.content + "].");
            }

            // Init runs only after the checks, so the defaults are in place before any child
            // overwrites them.
            Init();
            string strTemp;
            long llTemp;
            double dTemp;
            List<string> strFields;

            foreach (xElement el in xIn.child)
            {
                switch (el.tag)
                {
                    case "ID":
                        // ParsePSV returns an empty list for empty content, so an empty ID element
                        // fails the count check below; fields beyond the fourteenth are ignored.
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 14)
                        {
                            throw new ArgumentException("Not enough PSV fields in <ID> element of <Observer>: [" + el.content + "].");
                        }
                        // Seqnum | Name1 | Name2 | NameExtra | Location | Region | Longitude | Latitude | Alt | Datum | Aperture | Type | tMethod | tSource
                        strTemp = strFields[0].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.SeqNum = null;
                        }
                        else
                        {
                            if (!long.TryParse(strTemp, out llTemp))
                            {
                                throw new ArgumentException("Error parsing SeqNum from <Observer> : <" + el.content + ">");
                            }
                            this.SeqNum = (int)llTemp;
                        }
                        this.Name1 = strFields[1].Trim();
                        this.Name2 = strFields[2].Trim();
                        this.NameExtra = strFields[3].Trim();
                        // Location is the only ID field that is unescaped, matching ToXMLe, which
                        // escapes only Location among the ID fields.
                        this.Location = xElement.FromEscape(strFields[4].Trim());
                        this.Region = strFields[5].Trim();
                        // ParseLongLat is given the untrimmed field because it takes the first
                        // character as the sign.
                        if (strFields[6].Trim() == string.Empty)
                        {
                            this.LongDeg = null;
                        }
                        else
                        {
                            try
                            {
                                this.LongDeg = ParseLongLat(strFields[6]);
                            }
                            catch (Exception exc)
                            {
                                // Any failure inside ParseLongLat is rethrown as an
                                // ArgumentException carrying the whole ID content and the inner
                                // message.
                                throw new ArgumentException("Error parsing Longitude in <ID> element of <Observer>: <" + el.content + "><" + exc.Message + ">.");
                            }
                        }
                        if (strFields[7].Trim() == string.Empty)
                        {
                            this.LatDeg = null;
                        }
                        else
                        {
                            try
                            {
                                this.LatDeg = ParseLongLat(strFields[7]);
                            }
                            catch (Exception exc)
                            {
                                throw new ArgumentException("Error parsing Latitude in <ID> element of <Observer>: <" + el.content + "><" + exc.Message + ">.");
                            }
                        }
                        // Altitude accepts any decimal text in the current culture's number
                        // format.
                        strTemp = strFields[8].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.AltMeters = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing Altitude from <Observer> : <" + el.content + ">");
                            }
                            this.AltMeters = dTemp;
                        }
                        // strDatum, TelescopeType, Method and TimeSource are kept untrimmed, so
                        // surrounding spaces such as the single-space default survive a round
                        // trip.
                        this.strDatum = strFields[9];
                        strTemp = strFields[10].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.Aperture = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing Aperture from <Observer> : <" + el.content + ">");
                            }
                            this.Aperture = dTemp;
                        }
                        this.TelescopeType = strFields[11];
                        this.Method = strFields[12];
                        this.TimeSource = strFields[13];
                        break;
                    case "Conditions":
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        // Five fields are required, matching the five that ToXMLe writes for
                        // Conditions.
                        if (strFields.Count < 5)
                        {
                            throw new ArgumentException("Not enough PSV fields in <Conditions> element of <Observer>: [" + el.content + "].");
                        }
                        // Stability, Transparency, SNR, TimeAdjust, Comments
                        this.Stability = strFields[0];
                        // Stability and Transparency keep their raw text, spaces included.
                        this.Transparency = strFields[1];
                        strTemp = strFields[2].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.SNR = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing SNR from <Observer> : <" + el.content + ">");
                            }
                            this.SNR = dTemp;
                        }
                        strTemp = strFields[3].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.TimeAdjustment = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing TimeAdjust from <Observer> : <" + el.content + ">");
                            }
                            this.TimeAdjustment = dTemp;
                        }
                        // Comments is unescaped here, and ToXMLe escapes it again on output.
                        this.Comments = xElement.FromEscape(strFields[4]);
                        break;
                    case "D":
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        // Six fields are required even when the event has no time. For example, a
                        // default report writes '||||| ' (five pipes and the single-space plot
                        // code), which splits into exactly six fields.
                        if (strFields.Count < 6)
                        {
                            throw new ArgumentException("Not enough PSV fields in <D> element of <Observer>.<" + el.content + ">");
                        }
                        // date | EventCode | Sig Figs | PEqn | Weight | PlotCode
                        strTemp = strFields[0].Trim();
                        // A lone '.' counts the same as a blank field and gives no time.
                        if (strTemp != string.Empty && strTemp != ".")
                        {
                            try
                            {
                                // For example, '12 34 56.5' gives 12 + 34/60 + 56.5/3600, about
                                // 12.58236.
                                this.D_UT = ParseHours(strTemp);
                            }
                            catch (Exception exc)
                            {
                                // This failure surfaces as a plain Exception rather than an
                                // ArgumentException, so a caller that catches only
                                // ArgumentException will not see it.
                                throw new Exception("Error parsing <D> element of Observer : [" + el.content + "] <" + exc.Message + ">");
                            }
                        }
                        else
                        {
                            this.D_UT = null;
                        }
                        // The event code is trimmed, but the plot code in the last field is kept
                        // exactly as written.
                        this.D_EventCode = strFields[1].Trim();
                        strTemp = strFields[2].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.D_Err = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing Accuracy for D from <Observer><" + el.content + ">");
                            }
                            this.D_Err = dTemp;
                        }
                        strTemp = strFields[3].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.D_PE = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing PEqn for D from <Observer><" + el.content + ">");
                            }
                            this.D_PE = dTemp;
                        }
                        strTemp = strFields[4].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.D_Weight = null;
                        }
                        else
                        {
                            if (!long.TryParse(strTemp, out llTemp))
                            {
                                throw new ArgumentException("Error parsing Weight for D from <Observer><" + el.content + ">");
                            }
                            this.D_Weight = (int)llTemp;
                        }
                        this.D_PlotCode = strFields[5];
                        break;
                    case "R":
                        // Same six-field layout and rules as the D element, written into the R_
                        // fields.
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 6)
                        {
                            throw new ArgumentException("Not enough PSV fields in <R> element of <Observer>.<" + el.content + ">");
                        }
                        // date | EventCode | Sig Figs | PEqn | Weight | PlotCode
                        strTemp = strFields[0].Trim();
                        if (strTemp != string.Empty && strTemp != ".")
                        {
                            try
                            {
                                this.R_UT = ParseHours(strTemp);
                            }
                            catch (Exception exc)
                            {
                                throw new Exception("Error parsing <R> element of Observer : [" + el.content + "] <" + exc.Message + ">");
                            }
                        }
                        else
                        {
                            this.R_UT = null;
                        }
                        this.R_EventCode = strFields[1].Trim();
                        strTemp = strFields[2].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.R_Err = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing Accuracy for R from <Observer><" + el.content + ">");
                            }
                            this.R_Err = dTemp;
                        }
                        strTemp = strFields[3].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.R_PE = null;
                        }
                        else
                        {
                            if (!double.TryParse(strTemp, out dTemp))
                            {
                                throw new ArgumentException("Error parsing PEqn for R from <Observer><" + el.content + ">");
                            }
                            this.R_PE = dTemp;
                        }
                        strTemp = strFields[4].Trim();
                        if (strTemp == string.Empty)
                        {
                            this.R_Weight = null;
                        }
                        else
                        {
                            if (!long.TryParse(strTemp, out llTemp))
                            {
                                throw new ArgumentException("Error parsing Weight for R from <Observer><" + el.content + ">");
                            }
                            this.R_Weight = (int)llTemp;
                        }
                        this.R_PlotCode = strFields[5];
                        break;
                    case "PosNeg":
                        // An element that is present but empty yields no fields and throws; only
                        // the first pipe field is kept, so 'pos|x' stores 'pos'.
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 1)
                        {
                            throw new ArgumentException("Not enough PSV fields in <PosNeg> element of <Observer>.<" + el.content + ">");
                        }
                        this.PosNeg = strFields[0].Trim();
                        break;
                    case "Names":
                        // Same single-field rule as PosNeg, and likewise for Email, StationID,
                        // TimingDevice and Detector below.
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 1)
                        {
                            throw new ArgumentException("Not enough PSV fields in <Names> element of <Observer>.<" + el.content + ">");
                        }
                        this.ObserverNames = strFields[0].Trim();
                        break;
                    case "Email":
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 1)
                        {
                            throw new ArgumentException("Not enough PSV fields in <Email> element of <Observer>.<" + el.content + ">");
                        }
                        this.EmailAddr = strFields[0].Trim();
                        break;
                    case "StationID":
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 1)
                        {
                            throw new ArgumentException("Not enough PSV fields in <StationID> element of <Observer>.<" + el.content + ">");
                        }
                        this.StationID = strFields[0].Trim();
                        break;
                    case "TimingDevice":
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 1)
                        {
                            throw new ArgumentException("Not enough PSV fields in <TimingDevice> element of <Observer>.<" + el.content + ">");
                        }
                        this.TimingDevice = strFields[0].Trim();
                        break;
                    case "Detector":
                        strFields = StringUtil.ParsePSV(el.content); // O|
                        if (strFields.Count < 1)
                        {
                            throw new ArgumentException("Not enough PSV fields in <Detector> element of <Observer>.<" + el.content + ">");
                        }
                        this.Detector = strFields[0].Trim();
                        break;
                } // end switch
            } // end foreach
        } // end method

        /// <summary>
        /// Sets the shared defaults: empty strings for names and event codes, a single space for
        /// several descriptive codes, "0" for NameExtra and null for every number. StationID is not
        /// set here, so it stays null unless a StationID child is read or it is assigned.
        /// </summary>
        private void Init()
        {
            this.PosNeg = string.Empty;
            this.ObserverNames = string.Empty;
            this.EmailAddr = string.Empty;
            this.TimingDevice = string.Empty;
            this.Detector = string.Empty;

            this.SeqNum = null;
            this.Name1 = string.Empty;
            this.Name2 = string.Empty;
            this.NameExtra = "0";
            this.Location = string.Empty;
            this.Region = string.Empty;
            this.LongDeg = null;
            this.LatDeg = null;
            this.AltMeters = null;
            this.strDatum = " ";
            this.Aperture = null;
            this.TelescopeType = " ";
            this.Method = " ";
            this.TimeSource = " ";
            this.Stability = " ";
            this.Transparency = " ";
            this.SNR = null;
            this.TimeAdjustment = null;
            this.Comments = string.Empty; // Escaped text, e.g. &gt; is >, etc.

            this.D_UT = null;
            this.D_Err = null;
            this.D_EventCode = string.Empty;
            this.D_PE = null;
            this.D_Weight = null;
            this.D_PlotCode = " ";

            this.R_UT = null;
            this.R_Err = null;
            this.R_EventCode = string.Empty;
            this.R_PE = null;
            this.R_Weight = null;
            this.R_PlotCode = " ";
        }

        /// <summary>
        /// Turns 'hh mm ss.ss' text into decimal hours. The empty separator array makes Split break
        /// on any whitespace, and RemoveEmptyEntries lets runs of spaces or tabs through, but
        /// exactly three parts are required. Each part is parsed in the current culture's number
        /// format.
        /// </summary>
        public static double ParseHours(string strField)
        {
            double d, c;
            string[] strParts = strField.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
            if (strParts.Length != 3)
            {
                throw new Exception("Error parsing hh mm ss.ss , not 3 values <" + strField + ">");
            }
            if (!double.TryParse(strParts[0], out d))
            {
                throw new Exception("Error parsing hh <" + strField + ">");
            }
            if (!double.TryParse(strParts[1], out c))
            {
                throw new Exception("Error parsing mm <" + strField + ">");
            }
            d += c / 60d;
            if (!double.TryParse(strParts[2], out c))
            {
                throw new Exception("Error parsing ss.ss <" + strField + ">");
            }
            d += c / 3600d;
            return d;
        }

        /// <summary>
        /// Turns '±ddd mm ss.s' text into signed decimal degrees. The first character is always
        /// taken as the sign and removed before splitting, which is why ToXMLe always writes '+' or
        /// '-'. At least three parts are needed, and any further parts are ignored. For example,
        /// '-117 30 36' gives -(117 + 30/60 + 36/3600) = -117.51.
        /// </summary>
        public static double ParseLongLat(string strField)
        {
            double deg, min, sec;
            string[] strParts = strField.Substring(1).Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
            if (strParts.Length < 3)
            {
                throw new ArgumentException("Error parsing Longitude/Latitude <" + strField + ">.");
            }
            if (!double.TryParse(strParts[0], out deg))
            {
                throw new ArgumentException("Error parsing deg from Longitude/Latitude <" + strField + ">.");
            }
            if (!double.TryParse(strParts[1], out min))
            {
                throw new ArgumentException("Error parsing min from Longitude/Latitude <" + strField + ">.");
            }
            if (!double.TryParse(strParts[2], out sec))
            {
                throw new ArgumentException("Error parsing sec from Longitude/Latitude <" + strField + ">.");
            }
            // The sign is applied to the whole sum, so minutes and seconds add to the magnitude
            // instead of being subtracted from a negative degree value.
            if (strField.Substring(0, 1) == "-")
            {
                deg = -(deg + min / 60d + sec / 3600d);
            }
            else
            {
                deg = deg + min / 60d + sec / 3600d;
            }
            return deg;
        }

        /// <summary>
        /// Builds an Observer element whose children use the same pipe-separated layouts the
        /// reading constructor expects, so its output can be fed back through that constructor.
        /// Only four children are written: ID, Conditions, D and R.
        /// </summary>
        public xElement ToXMLe()
        {
            double D, M, S;

            xElement xElTop = new xElement();
            xElTop.tag = "Observer";
            xElement xElTemp;
            StringBuilder sb = new StringBuilder();
            // A null SeqNum leaves the first field empty; the pipe is always appended so field
            // positions stay fixed.
            if (this.SeqNum != null)
            {
                sb.Append(this.SeqNum.Value.ToString());
            }
            sb.Append("|");
            string strLine = string.Format("{0}|{1}|{2}|{3}|{4}|", this.Name1, this.Name2, this.NameExtra, xElement.ToEscape(this.Location), this.Region);
            sb.Append(strLine);
            if (this.LongDeg != null)
            {
                // DegToDMS gets the absolute value and the sign is written separately. For
                // example, -117.51 becomes '-117 30   36', with degrees padded to three characters
                // and seconds to four.
                DegToDMS(Math.Abs(this.LongDeg.Value), out D, out M, out S);
                sb.Append(string.Format("{0}{1,3:0} {2,2:0} {3,4:0.###}", (this.LongDeg < 0 ? "-" : "+"), D, M, S));
            }
            sb.Append("|");
            if (this.LatDeg != null)
            {
                DegToDMS(Math.Abs(this.LatDeg.Value), out D, out M, out S);
                // Latitude degrees are padded to two characters instead of three; the extra spaces
                // are harmless because ParseLongLat splits on any whitespace.
                sb.Append(string.Format("{0}{1,2:0} {2,2:0} {3,4:0.###}", (this.LatDeg < 0 ? "-" : "+"), D, M, S));
            }
            sb.Append("|");
            if (this.AltMeters != null)
            {
                sb.Append(this.AltMeters.Value.ToString("0"));
            }
            sb.Append("|");
            sb.Append(this.strDatum + "|");
            if (this.Aperture != null)
            {
                sb.Append(this.Aperture.Value.ToString("0"));
            }
            sb.Append("|");
            strLine = string.Format("{0}|{1}|{2}", this.TelescopeType, this.Method, this.TimeSource);
            sb.Append(strLine);
            xElTemp = new xElement();
            xElTemp.tag = "ID";
            xElTemp.content = sb.ToString();
            xElTop.child.Add(xElTemp);

            // SNR is written with one decimal and TimeAdjustment with two, so finer values are
            // rounded; Comments is escaped for XML.
            strLine = string.Format("{0}|{1}|{2}|{3}|{4}", this.Stability, this.Transparency, (this.SNR != null ? this.SNR.Value.ToString("0.0") : ""), (this.TimeAdjustment != null ? this.TimeAdjustment.Value.ToString("0.00") : ""), xElement.ToEscape(this.Comments));
            xElTemp = new xElement();
            xElTemp.tag = "Conditions";
            xElTemp.content = strLine;
            xElTop.child.Add(xElTemp);

            sb = new StringBuilder();
            if (this.D_UT != null)
            {
                // Hours go through DegToDMS unchanged, since splitting hours into minutes and
                // seconds is the same arithmetic as for degrees. For example, 12.5824 gives D =
                // 12, M = floor(0.5824 × 60) = 34, S = 45296.64 − 43200 − 2040 = 56.64, written
                // '12 34 56.64'.
                DegToDMS(this.D_UT.Value, out D, out M, out S);
                sb.Append(string.Format("{0:00} {1:00} {2:00.####}", D, M, S));
            }
            sb.Append("|");
            // Error and PE are written with at most three decimals, and an empty string stands for
            // null.
            sb.Append(string.Format("{0}|{1}|{2}|", this.D_EventCode, (this.D_Err != null ? this.D_Err.Value.ToString("0.###") : ""), (this.D_PE != null ? this.D_PE.Value.ToString("0.###") : "")));
            sb.Append(string.Format("{0}|{1}", (this.D_Weight != null ? this.D_Weight.Value.ToString() : ""), this.D_PlotCode));

            xElTemp = new xElement();
            xElTemp.tag = "D";
            xElTemp.content = sb.ToString();
            xElTop.child.Add(xElTemp);

            sb = new StringBuilder();
            if (this.R_UT != null)
            {
                // Same formatting as the D time, applied to the reappearance.
                DegToDMS(this.R_UT.Value, out D, out M, out S);
                sb.Append(string.Format("{0:00} {1:00} {2:00.####}", D, M, S));
            }
            sb.Append("|");
            sb.Append(string.Format("{0}|{1}|{2}|", this.R_EventCode, (this.R_Err != null ? this.R_Err.Value.ToString("0.###") : ""), (this.R_PE != null ? this.R_PE.Value.ToString("0.###") : "")));
            sb.Append(string.Format("{0}|{1}", (this.R_Weight != null ? this.R_Weight.Value.ToString() : ""), this.R_PlotCode));

            xElTemp = new xElement();
            xElTemp.tag = "R";
            xElTemp.content = sb.ToString();
            xElTop.child.Add(xElTemp);

            return xElTop;
        }

        /// <summary>
        /// Returns a new report whose fields are all assigned from this one. Strings are immutable
        /// and the numbers are nullable value types, so changing a field on either report
        /// afterwards never affects the other.
        /// </summary>
        public OccObsReport CopyFrom()
        {
            OccObsReport obsRep = new OccObsReport();
            obsRep.SeqNum = this.SeqNum;
            obsRep.Name1 = this.Name1;
            obsRep.Name2 = this.Name2;
            obsRep.NameExtra = this.NameExtra;
            obsRep.Location = this.Location;
            obsRep.Region = this.Region;
            obsRep.LongDeg = this.LongDeg;
            obsRep.LatDeg = this.LatDeg;
            obsRep.AltMeters = this.AltMeters;
            obsRep.strDatum = this.strDatum;
            obsRep.Aperture = this.Aperture;
            obsRep.TelescopeType = this.TelescopeType;
            obsRep.Method = this.Method;
            obsRep.TimeSource = this.TimeSource;
            obsRep.Stability = this.Stability;
            obsRep.Transparency = this.Transparency;
            obsRep.SNR = this.SNR;
            obsRep.TimeAdjustment = this.TimeAdjustment;
            obsRep.Comments = this.Comments;
            obsRep.D_UT = this.D_UT;
            obsRep.D_Err = this.D_Err;
            obsRep.D_EventCode = this.D_EventCode;
            obsRep.D_PE = this.D_PE;
            obsRep.D_Weight = this.D_Weight;
            obsRep.D_PlotCode = this.D_PlotCode;
            obsRep.R_UT = this.R_UT;
            obsRep.R_Err = this.R_Err;
            obsRep.R_EventCode = this.R_EventCode;
            obsRep.R_PE = this.R_PE;
            obsRep.R_Weight = this.R_Weight;
            obsRep.R_PlotCode = this.R_PlotCode;
            obsRep.PosNeg = this.PosNeg;
            obsRep.StationID = this.StationID;
            obsRep.ObserverNames = this.ObserverNames;
            obsRep.EmailAddr = this.EmailAddr;
            obsRep.TimingDevice = this.TimingDevice;
            obsRep.Detector = this.Detector;
            return obsRep;
        }

        /// <summary>
        /// Splits a non-negative decimal value into whole units, whole sixtieths and the remaining
        /// 3600ths, computing seconds from the full value. For example, 1.5125 gives D = 1, M =
        /// floor(0.5125 × 60) = 30, S = 5445 − 3600 − 1800 = 45. The coordinate callers pass
        /// Math.Abs and add the sign themselves.
        /// </summary>
        private void DegToDMS(double Deg, out double D, out double M, out double S)
        {
            D = Math.Floor(Deg);
            M = Math.Floor((Deg - D) * 60d);
            S = (Deg * 3600d) - (D * 3600d) - (M * 60d);
        }


    } // end class
    /// <summary>
    /// Entry point that runs the main form on a single-threaded apartment thread, as Windows Forms
    /// requires.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both settings must be applied before the first window is created; passing false
            // makes controls that support it draw text with TextRenderer (GDI).
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Run blocks on this thread, running the message loop until the form closes.
            Application.Run(new AstRepToXML());
        }
    }
}
