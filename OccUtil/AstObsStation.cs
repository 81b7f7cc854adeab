/*
 * Holds one observer's report of an occultation and turns it into a map placemark. FromXMLe reads
 * an Observer element whose children hold pipe-separated fields in fixed positions. It fills site,
 * equipment and conditions fields, plus a disappearance (D) and a reappearance (R) record with
 * time, error, code and weight. ToKML then writes a placemark that colours and labels the site by
 * whether an event was seen. OccAstObservations keeps predicted values beside the list of such
 * stations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace OccUtil
{
    /// <summary>
    /// Container for a set of observer reports: the predicted sequence number, position and hour,
    /// which stay null until set, plus the list of stations.
    /// </summary>
    public class OccAstObsObservations
    {
        public Nullable<long> Predict_SeqNum;
        public Nullable<double> Predict_Long;
        public Nullable<double> Predict_Lat;
        public Nullable<double> Predict_Hr;
        //
        public List<OccAstObsStation> lstStations;
        //
        public void Init()
        {
            // Clears the predicted values back to null, so a null means "not given" rather than
            // zero.
            Predict_SeqNum = null;
            Predict_Long = null;
            Predict_Lat = null;
            Predict_Hr = null;
            // A new list is created rather than cleared, so any list handed out earlier keeps its
            // old stations.
            lstStations = new List<OccAstObsStation>();
        }
    }
    /// <summary>
    /// One observer's station; nullable numeric fields stay null when the source field is blank,
    /// while text fields hold empty strings.
    /// </summary>
    public class OccAstObsStation
    {
        public Nullable<long> SeqNum;
        public string Name1;
        public string Name2;
        public string NameExtra;
        public string Location;
        public string Region;
        public Nullable<double> LongDeg;
        public Nullable<double> LatDeg;
        public Nullable<double> AltMeters;
        public string strDatum;
        public string Method;
        public string TimeSource;
        public string Aperture;
        public string TelescopeType;
        public string Stability;
        public string Transparency;
        public string SNR;
        public Nullable<double> TimeAdjustment;
        public string Comments;
        //
        public Nullable<double> D_UT;
        public Nullable<double> D_Err;
        public string D_EventCode;
        public Nullable<double> D_PE;
        public Nullable<int> D_Weight;
        public string D_PlotCode;
        //
        public Nullable<double> R_UT;
        public Nullable<double> R_Err;
        public string R_EventCode;
        public Nullable<double> R_PE;
        public Nullable<int> R_Weight;
        public string R_PlotCode;
        //
        public void Init()
        {
            // Resets every field below to null or empty.
            SeqNum = null;
            AltMeters = null;
            Name1 = string.Empty;
            Name2 = string.Empty;
            NameExtra = string.Empty;
            Location = string.Empty;
            Region = string.Empty;
            Method = string.Empty;
            TimeSource = string.Empty;
            LongDeg = null;
            LatDeg = null;
            strDatum = string.Empty;
            TimeAdjustment = null;
            Aperture = string.Empty;
            TelescopeType = string.Empty;
            Stability = string.Empty;
            Transparency = string.Empty;
            SNR = string.Empty;
            Comments = string.Empty;

            D_UT = null;
            D_Err = null;
            D_EventCode = string.Empty;
            D_PE = null;
            D_Weight = null;
            D_PlotCode = string.Empty;

            R_UT = null;
            R_Err = null;
            R_EventCode = string.Empty;
            R_PE = null;
            R_Weight = null;
            R_PlotCode = string.Empty;
        }
        //
        public void FromXMLe(xElement xmlStation)
        {
            // Reads the fields in element order; an unknown child tag is ignored, and a tag that
            // appears twice overwrites the values from its first occurrence.
            string strValue;
            long intSeqNum;
            double dblValue;
            List<string> strPSV;

            // A wrong tag is rejected before Init, so the station's existing values stay untouched
            // in that case.
            if (xmlStation.tag != "Observer")
            {
                ArgumentException ex = new ArgumentException("XML object is not an Observer.");
                throw ex;
            }
            // Runs before the child checks, so an Observer with no children leaves the station
            // reset and then throws.
            Init();
            if (xmlStation.child == null)
            {
                throw new ArgumentException("XML object has no properties for Observer: [" + xmlStation.content + "].");
            }
            if (xmlStation.child.Count == 0)
            {
                throw new ArgumentException("XML object has no properties for Observer: [" + xmlStation.content + "].");
            }
            foreach (xElement el in xmlStation.child)
            {
                switch (el.tag)
                {
                    case "ID":
                        // ID carries at least 14 pipe-separated fields: 0 sequence number, 1 to 5
                        // names, location and region, 6 and 7 longitude and latitude, 8 altitude,
                        // 9 datum, 10 aperture, 11 telescope type, 12 method, 13 time source.
                        strPSV = StringUtil.ParsePSV(el.content);
                        if (strPSV.Count < 14)
                        {
                            throw new ArgumentException("Not enough PSV fields in <ID> element of <Observer>: [" + el.content + "].");
                        }
                        // A blank sequence number is allowed and leaves SeqNum null; only text
                        // that does not parse as a long is an error.
                        strValue = strPSV[0].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!long.TryParse(strValue, out intSeqNum))
                            {
                                throw new ArgumentException("Error parsing SeqNum from <Observer> : <" + el.content + ">");
                            }
                            SeqNum = intSeqNum;
                        }
                        Name1 = strPSV[1].Trim();
                        Name2 = strPSV[2].Trim();
                        NameExtra = strPSV[3].Trim();
                        Location = strPSV[4].Trim();
                        Region = strPSV[5].Trim();
                        // Coordinates go through OccAstObservation.ParseLongLat, and any failure
                        // there is rethrown as an ArgumentException carrying both the element text
                        // and the inner message.
                        if (strPSV[6].Trim() != string.Empty)
                        {
                            try
                            {
                                LongDeg = OccAstObservation.ParseLongLat(strPSV[6]);
                            }
                            catch (Exception ex)
                            {
                                throw new ArgumentException("Error parsing Longitude in <ID> element of <Observer>: <" + el.content + "><" + ex.Message + ">.");
                            }
                        }
                        if (strPSV[7].Trim() != string.Empty)
                        {
                            try
                            {
                                LatDeg = OccAstObservation.ParseLongLat(strPSV[7]);
                            }
                            catch (Exception ex)
                            {
                                throw new ArgumentException("Error parsing Latitude in <ID> element of <Observer>: <" + el.content + "><" + ex.Message + ">.");
                            }
                        }
                        strValue = strPSV[8].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!double.TryParse(strValue, out dblValue))
                            {
                                throw new ArgumentException("Error parsing Altitude from <Observer> : <" + el.content + ">");
                            }
                            AltMeters = dblValue;
                        }
                        strDatum = strPSV[9].Trim();
                        Aperture = strPSV[10].Trim();
                        // Unlike its neighbours, TelescopeType is stored untrimmed.
                        TelescopeType = strPSV[11];
                        Method = strPSV[12].Trim();
                        TimeSource = strPSV[13].Trim();
                        break;
                    case "Conditions":
                        // Conditions needs 5 fields: stability, transparency and SNR kept as raw
                        // text, then a numeric time adjustment, then free comments.
                        strPSV = StringUtil.ParsePSV(el.content);
                        if (strPSV.Count < 5)
                        {
                            throw new ArgumentException("Not enough PSV fields in <Conditions> element of <Observer>: [" + el.content + "].");
                        }
                        Stability = strPSV[0];
                        Transparency = strPSV[1];
                        SNR = strPSV[2];
                        // The time adjustment may be blank, which keeps TimeAdjustment null.
                        strValue = strPSV[3].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!double.TryParse(strValue, out dblValue))
                            {
                                throw new ArgumentException("Error parsing TimeAdjust from <Observer> : <" + el.content + ">");
                            }
                            TimeAdjustment = dblValue;
                        }
                        Comments = strPSV[4];
                        break;
                    case "D":
                        // D needs 6 fields: 0 UT, 1 event code, 2 error, 3 PE, 4 weight, 5 plot
                        // code.
                        strPSV = StringUtil.ParsePSV(el.content);
                        if (strPSV.Count < 6)
                        {
                            throw new ArgumentException("Not enough PSV fields in <D> element of <Observer>." + "<" + el.content + ">");
                        }
                        // A UT of "." counts as no time, like a blank, so a reported event can
                        // carry a code but no time.
                        strValue = strPSV[0].Trim();
                        if (strValue != string.Empty && strValue != ".")
                        {

                            try
                            {
                                // A bad time is rethrown as a plain Exception rather than an
                                // ArgumentException, so callers catching only ArgumentException
                                // will miss it.
                                D_UT = OccAstObservation.ParseHours(strValue);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Error parsing <D> element of Observer : [" + el.content + "] <" + ex.Message + ">");
                            }
                        }
                        D_EventCode = strPSV[1].Trim();
                        strValue = strPSV[2].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!double.TryParse(strValue, out dblValue))
                            {
                                throw new ArgumentException("Error parsing Accuracy for D from <Observer><" + el.content + ">");
                            }
                            D_Err = dblValue;
                        }
                        strValue = strPSV[3].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!double.TryParse(strValue, out dblValue))
                            {
                                throw new ArgumentException("Error parsing PEqn for D from <Observer><" + el.content + ">");
                            }
                            D_PE = dblValue;
                        }
                        // The weight is parsed as a long and then cast to int.
                        strValue = strPSV[4].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!long.TryParse(strValue, out intSeqNum))
                            {
                                throw new ArgumentException("Error parsing Weight for D from <Observer><" + el.content + ">");
                            }
                            D_Weight = (int)intSeqNum;
                        }
                        D_PlotCode = strPSV[5].Trim();
                        break;
                    case "R":
                        // Same layout and rules as the D case, filling the R fields.
                        strPSV = StringUtil.ParsePSV(el.content);
                        if (strPSV.Count < 6)
                        {
                            throw new ArgumentException("Not enough PSV fields in <R> element of <Observer>." + "<" + el.content + ">");
                        }
                        strValue = strPSV[0].Trim();
                        if (strValue != string.Empty && strValue != ".")
                        {

                            try
                            {
                                R_UT = OccAstObservation.ParseHours(strValue);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Error parsing <R> element of Observer : [" + el.content + "] <" + ex.Message + ">");
                            }
                        }
                        R_EventCode = strPSV[1].Trim();
                        strValue = strPSV[2].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!double.TryParse(strValue, out dblValue))
                            {
                                throw new ArgumentException("Error parsing Accuracy for R from <Observer><" + el.content + ">");
                            }
                            R_Err = dblValue;
                        }
                        strValue = strPSV[3].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!double.TryParse(strValue, out dblValue))
                            {
                                throw new ArgumentException("Error parsing PEqn for R from <Observer><" + el.content + ">");
                            }
                            R_PE = dblValue;
                        }
                        strValue = strPSV[4].Trim();
                        if (strValue != string.Empty)
                        {
                            if (!long.TryParse(strValue, out intSeqNum))
                            {
                                throw new ArgumentException("Error parsing Weight for R from <Observer><" + el.content + ">");
                            }
                            R_Weight = (int)intSeqNum;
                        }
                        R_PlotCode = strPSV[5].Trim();
                        break;
                }
            }

        }
        //
        public string ToKML(string strOffset, string strEvent)
        {
            // Builds one KML Placemark; strOffset is the indent put before each line and strEvent
            // is appended to the description after the observer's first name.
            StringBuilder sbKML = new StringBuilder();
            sbKML.Append(strOffset + "<Placemark>\r\n");
            string strItem;
            // A positive report has D or R in either case; its label gets the time of each coded
            // event that also has a UT.
            if ((D_EventCode == "D" || D_EventCode == "d")
                || (R_EventCode == "R" || R_EventCode == "r"))
            {
                strItem = "(+)";
                if ((D_EventCode == "D" || D_EventCode == "d") && D_UT.HasValue)
                {
                    // UT hours are added to a fixed base date only to format them; for example
                    // 13.5 gives " D 13:30:00 ", and a time of 24 hours or more wraps to the next
                    // day.
                    strItem += String.Format(" D {0:HH}:{0:mm}:{0:ss} ",
                        new DateTime(2000, 1, 1).AddHours(D_UT.Value));
                }
                if ((R_EventCode == "R" || R_EventCode == "r") && R_UT.HasValue)
                {
                    strItem += String.Format(" R {0:HH}:{0:mm}:{0:ss} ",
                        new DateTime(2000, 1, 1).AddHours(R_UT.Value));
                }
            }
            else if (D_EventCode == "P" || R_EventCode == "P")
            {
                // Only an uppercase "P" in either code gives the "(p)" label, and only when no D
                // or R code is present.
                strItem = "(p)";
            }
            else
            {
                strItem = "(-)";
            }
            // The name and event text sit in a CDATA section so that markup characters in them
            // don't break the XML; the prefix sits outside it.
            sbKML.Append(strOffset + "  <description>" + strItem + "<![CDATA[" + Name1 + ": " + strEvent
                + "]]></description>\r\n");
            // A null SeqNum prints as an empty name.
            sbKML.Append(strOffset + "  <name>" + SeqNum.ToString() + "</name>\r\n");
            sbKML.Append(strOffset + "  <Style>\r\n");
            sbKML.Append(strOffset + "    <IconStyle>\r\n");
            // Picks the icon colour from the same three-way test as the label: D or R, then P,
            // then anything else.
            if ((D_EventCode == "D" || D_EventCode == "d")
                || (R_EventCode == "R" || R_EventCode == "r"))
                strItem = "ff0000ff";
            else
                if (D_EventCode == "P" || R_EventCode == "P")
                    strItem = "ff00ff00";
                else
                    strItem = "ffffffff";
            sbKML.Append(strOffset + "      <color>" + strItem + "</color>\r\n");
            sbKML.Append(strOffset + "    </IconStyle>\r\n");
            sbKML.Append(strOffset + "  </Style>\r\n");
            sbKML.Append(strOffset + "  <Point>\r\n");
            sbKML.Append(strOffset + "    <coordinates> ");
            // Longitude comes first, then latitude, then zero altitude, as KML coordinates
            // require, with a decimal point whatever the culture; a null coordinate prints as an
            // empty string.
            sbKML.Append(LongDeg?.ToString(CultureInfo.InvariantCulture) + ", " + LatDeg?.ToString(CultureInfo.InvariantCulture) + ",0");
            sbKML.Append(strOffset + "    </coordinates>\r\n");
            sbKML.Append(strOffset + "  </Point>\r\n");
            sbKML.Append(strOffset + "</Placemark>\r\n");

            return sbKML.ToString();
        }

    }
}
