/*
 * Parses an event's <Astrometry> element into a reference time, a primary-body position and MPC
 * submission details. FromXMLe rejects any other tag, clears earlier values with Init, then walks
 * the children in order. <ReferenceTime> gives dteObs, <MainBody> fills a new
 * OccAstrometricPosition from nine fields, and <MPC> gives two text fields; other tags are
 * skipped. The event's ToPosition reads dteObs and posPrimary, and both stay null when their
 * elements are absent.
 */
using System;
using System.Collections.Generic;

namespace OccUtil
{
    /// <summary>
    /// Container for <Astrometry> element.
    /// XML contains:
    ///   <Astrometry>
    ///     <ReferenceTime>2006 12 23 0.74236111228168011</ReferenceTime>
    ///     <Primary>
    ///       <MP IAU="00135" name="Hertha" orbitID="5" />
    ///       <Barycentric x="6.8838403795113662E-003" y="0.99986125371045641" z="4.6903588963451293E-008" e_x="2.9968418214999332E-006" e_y="6.9061849074274575E-006" e_z="1.7855999650619929E-005" numChordsUsed="56" centered="true"/>
    ///       <Geocentric x="6.8838194290464208E-003" x="0.99986125376980031" z="4.6902401365884473E-008"/>
    ///       <CoPlanarOffset>0</CoPlanarOffset>
    ///     </Primary>
    ///   </Astrometry>
    /// </summary>
    public class OccAstObsAstrometry
    {
        /// <summary>
        /// Holds a full date and time, because the fractional hours of &lt;ReferenceTime&gt; are
        /// added to the day. The event date, by contrast, keeps its hours in a separate field.
        /// </summary>
        public DateTime? dteObs; // Predicted time of event peak
        /// <summary>
        /// Null unless a &lt;MainBody&gt; child was parsed; a later &lt;MainBody&gt; replaces an
        /// earlier one.
        /// </summary>
        public OccAstrometricPosition posPrimary; // Astrometric position of center of body
        /// <summary>
        /// Both MPC values are kept as raw trimmed text, not parsed as dates or numbers, and stay
        /// empty without an &lt;MPC&gt; child.
        /// </summary>
        public string strMPC_Date; // MPC date submitted
        public string strMPC_Circular; // MPC IAU Circular containing observation

        public void Init()
        {
            dteObs = null;
            posPrimary = null;
            strMPC_Date = string.Empty;
            strMPC_Circular = string.Empty;
        }

        public void FromXMLe(xElement xmlPos)
        {
            // The tag check comes before Init, so a wrong element leaves existing values
            // untouched. An element with no children is rejected only after Init has cleared them.
            if (xmlPos.tag != "Astrometry")
            {
                ArgumentException e = new ArgumentException("XML object is not <Astrometry>.");
                throw e;
            }

            // Clear the old values
            Init();

            if (xmlPos.child == null) throw new ArgumentException("XML object has no properties for <Astrometry>.");
            if (xmlPos.child.Count == 0) throw new ArgumentException("XML object has no properties for <Astrometry>.");
            
            // Parse properties
            foreach (xElement p in xmlPos.child)
            {
                List<string> lstVals;
                switch (p.tag)
                {
                    case "ReferenceTime":
                        // <ReferenceTime>2006 12 23 0.74236111228168011</ReferenceTime>
                        lstVals = StringUtil.ParsePSV(p.content);
                        // <ReferenceTime> needs four fields: year, month, day and fractional
                        // hours. For example, hours 0.75 add 45 minutes to midnight of the given
                        // day.
                        if (lstVals.Count < 4) throw new ArgumentException("Not enough PSV fields in <ReferenceTime> element of <Astrometry>: [" + p.content + "]");

                        try
                        {
                            int intYear, intMonth, intDay;
                            double dblHour;

                            intYear = int.Parse(lstVals[0]);
                            intMonth = int.Parse(lstVals[1]);
                            intDay = int.Parse(lstVals[2]);
                            dblHour = double.Parse(lstVals[3]);

                            // An invalid date or an unparsable number throws inside the try. The
                            // catch rethrows it as an ArgumentException quoting the raw content.
                            dteObs = (new DateTime(intYear, intMonth, intDay)).AddHours(dblHour);
                        }
                        catch (Exception)
                        {
                            throw new ArgumentException("Error parsing <Date> fields of <Event>: [" + p.content + "]");
                        }
                        break;

                    case "MainBody":
                        // <Primary>6.9126 0.99986131516 -0.0001468001 -0.0001298303 0.0030137 0.0030138 34 False</Primary>
                        lstVals = StringUtil.ParsePSV(p.content);
                        // Nine fields are required: 0 is IAU text, 1 and 2 are X and Y, 3 and 4
                        // are dRACosDec and dDec, 5 and 6 are the RA and DE uncertainties, 7 is
                        // the shape-centred flag and 8 is the chord count.
                        if (lstVals.Count < 9) throw new ArgumentException("Not enough PSV fields in <Primary> element of <Astrometry>: [" + p.content + "]");

                        // A fresh position object is created for each <MainBody>, so no values
                        // carry over from an earlier one.
                        posPrimary = new OccAstrometricPosition();
                        posPrimary.Init();

                        posPrimary.strIAU = lstVals[0].Trim();

                        string strTemp = lstVals[1].Trim();
                        double dblVal;
                        // A blank numeric field leaves its value null. Non-numeric text throws a
                        // plain Exception here rather than an ArgumentException.
                        if (strTemp != string.Empty)
                        {
                            if (double.TryParse(strTemp, out dblVal))
                                posPrimary.X = dblVal;
                            else
                                throw new Exception("Error parsing Geocentric X from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        strTemp = lstVals[2].Trim();
                        if (strTemp != string.Empty)
                        {
                            if (double.TryParse(strTemp, out dblVal))
                                posPrimary.Y = dblVal;
                            else
                                throw new Exception("Error parsing Geocentric Y from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        strTemp = lstVals[3].Trim();
                        if (strTemp != string.Empty)
                        {
                            if (double.TryParse(strTemp, out dblVal))
                                posPrimary.dRACosDec = dblVal;
                            else
                                throw new Exception("Error parsing dRACosDec from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        strTemp = lstVals[4].Trim();
                        if (strTemp != string.Empty)
                        {
                            if (double.TryParse(strTemp, out dblVal))
                                posPrimary.dDec = dblVal;
                            else
                                throw new Exception("Error parsing dDec from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        strTemp = lstVals[5].Trim();
                        if (strTemp != string.Empty)
                        {
                            if (double.TryParse(strTemp, out dblVal))
                                posPrimary.e_RA = dblVal;
                            else
                                throw new Exception("Error parsing UncertRA from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        strTemp = lstVals[6].Trim();
                        if (strTemp != string.Empty)
                        {
                            if (double.TryParse(strTemp, out dblVal))
                                posPrimary.e_DE = dblVal;
                            else
                                throw new Exception("Error parsing UncertDE from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        strTemp = lstVals[7].Trim();
                        if (strTemp != string.Empty)
                        {
                            // "0" or "False" in any case means false. Any other non-blank value
                            // sets ShapeCentered to true.
                            if (strTemp == "0" || string.Equals(strTemp, "False", StringComparison.OrdinalIgnoreCase))
                                posPrimary.ShapeCentered = false;
                            else
                                posPrimary.ShapeCentered = true;
                        }

                        strTemp = lstVals[8].Trim();
                        if (strTemp != string.Empty)
                        {
                            long lngVal;
                            // The chord count is read as a long and then cast to int.
                            if (long.TryParse(strTemp, out lngVal))
                                posPrimary.NumChords = (int)lngVal;
                            else
                                throw new Exception("Error parsing NumChordsUsed from <Primary><Astrometry>: [" + p.content + "]");
                        }

                        break;

                    case "SatelliteBodies":
                        foreach (xElement sat in p.child)
                        {
                            string strElementName = sat.tag;
                        }

                        break;

                    case "MPC":
                        // <MPC>20061224|1446</MPC>
                        lstVals = StringUtil.ParsePSV(p.content);
                        // <MPC> needs two fields: the submission date and the circular number,
                        // both stored as trimmed text.
                        if (lstVals.Count < 2) throw new ArgumentException("Not enough PSV fields in <MPC> element of <Astrometry>: [" + p.content + "].");

                        strMPC_Date = lstVals[0].Trim();
                        strMPC_Circular = lstVals[1].Trim();

                        break;

                    default:
                        break;
                }
            }
        }
    }
}
