/*
 * Turns one parsed <Event> element into an OccAstObservation and renders it back as text. FromXMLe
 * walks the child elements in order and fills the event date and audit dates. It creates Star,
 * Asteroid, EllipticFit, Astrometry, DoubleStar and Observations only for elements that are
 * present, and hands <EventFits>, <Astrometry> and each <Observer> to their own parsers. Any
 * malformed field stops the parse with an ArgumentException quoting the raw content. CompareTo
 * orders events by time to the second, ToID builds a label, ToKML wraps every station in a folder,
 * and ToPosition writes one CSV row in strPositionHeader order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OccUtil
{    
    /// <summary>
    /// Holds observation of an occultation
    /// </summary>
    public class OccAstObservation : IComparable<OccAstObservation>
    {
        // Event --------------------
        public static string strPositionHeader =
            "Date, Number, Name, Star, Source, StarRA, StarDE, DiamKM, FitQ, UTObs, Plx, X, Y, dRA, dDE, e_RA, e_DE, numChords, ShapeCenter\r\n";
        /// <summary>
        /// Midnight of the event day. The time of day is held apart in EventHr, and CompareTo and
        /// ToID add the two together with AddHours; ToPosition adds them only for the parallax
        /// interval and prints this day alone.
        /// </summary>
        public DateTime dteEventDay;
        /// <summary>
        /// Fractional hours after midnight of dteEventDay, taken as is from the fourth &lt;Date&gt;
        /// field. For example, 0.5 means 30 minutes past midnight. Nothing limits it to below 24.
        /// </summary>
        public double EventHr;
        /// <summary>
        /// Both audit fields are dates only, because the hour field of &lt;Added&gt; and
        /// &lt;LastEdited&gt; is never read. Null means the element was absent or held a zero year,
        /// month or day.
        /// </summary>
        public DateTime? dteAdded;
        public DateTime? dteLastEdited;

        /// <summary>
        /// Each sub-object stays null unless its element appears in the parsed XML. A repeated
        /// element builds a fresh object that replaces the earlier one, so nothing is merged
        /// between duplicates. ToID, ToKML and ToPosition dereference Star, Asteroid, Observations
        /// and EllipticFit without checks, so these elements must have been parsed before those
        /// methods are called.
        /// </summary>
        public OccAstObsStar Star;
        public OccAstObsAsteroid Asteroid;
        public OccAstObsEllipticFit EllipticFit;
        public OccAstObsAstrometry Astrometry; 
        public OccAstObsDoubleStar DoubleStar;
        public OccAstObsObservations Observations;


        /// <summary>
        /// Initialize internals
        /// </summary>
        public void Init()
        {
            // Event ---------------------
            dteAdded = null;
            // Only the audit dates and the sub-objects are reset. dteEventDay and EventHr keep
            // whatever they held, so re-parsing an element that lacks <Date> leaves the previous
            // event's date in place.
            dteLastEdited = null;

            // Sets ----------------------
            Star = null;
            Asteroid = null;
            EllipticFit = null;
            Astrometry = null;
            DoubleStar = null;
            Observations = null;
        }


        /// <summary>
        /// CompareTo() compare the dateTime of the event
        /// </summary>
        /// <param name="otherEvent"></param>
        /// <returns>Integer indicating which event is earlier.</returns>
        public int CompareTo(OccAstObservation otherEvent)
        {
            // Get tick count of seconds (System.DateTime counts ticks of 100ns)
            long lngThisTick = (this.dteEventDay.AddHours(this.EventHr).Ticks / 10000000);
            // otherEvent is dereferenced without a check, so comparing against null, or sorting a
            // list that holds a null entry, throws.
            long lngOtherTick = (otherEvent.dteEventDay.AddHours(otherEvent.EventHr).Ticks / 10000000);

            // Ticks are 100 ns, so dividing by 10,000,000 keeps whole seconds since the DateTime
            // epoch and drops any fraction. Two events 0.4 s apart therefore compare as equal. The
            // result is negative when this event is earlier, which gives an ascending order when a
            // list of events is sorted.
            return lngThisTick.CompareTo(lngOtherTick);
        }

        /// <summary>
        /// Parse XML object.
        /// </summary>
        /// <param name="xmlObs">XML object of an Event.</param>
        public void FromXMLe(xElement xmlObs)
        {
            // Only an element tagged exactly "Event" is accepted. The check runs before Init, so a
            // rejected element leaves the object untouched.
            if (xmlObs.tag != "Event")
            {
                ArgumentException e = new ArgumentException("XML object is not an Event.");
                throw e;
            }

            // Clear the old values
            Init();

            // An Event without children is rejected only after Init has already cleared the audit
            // dates and sub-objects, so a failed parse still wipes them.
            if (xmlObs.child == null) throw new ArgumentException("XML object has no properties for Event.");
            if (xmlObs.child.Count == 0) throw new ArgumentException("XML object has no properties for Event.");

            // Parse properties
            foreach (xElement p in xmlObs.child)
            {
                List<string> lstVals;

                // Children are handled in document order and unknown tags fall to the default case
                // and are skipped. Each case may therefore run zero, one or several times, and a
                // later occurrence overwrites what an earlier one set.
                switch (p.tag)
                {
                    case "Date":
                        // <Date>2009 06 26 0.22777778588771824</Date>
                        lstVals = StringUtil.ParsePSV(p.content);
                        // <Date> needs four fields as split by StringUtil.ParsePSV: year, month,
                        // day and fractional hours. Any extra fields are ignored.
                        if (lstVals.Count < 4) throw new ArgumentException("Not enough PSV fields in <Date> element of <Event>: [" + p.content + "]");
                        try
                        {
                            int intYear, intMonth, intDay;
                            double dblHr;

                            intYear = int.Parse(lstVals[0]);
                            intMonth = int.Parse(lstVals[1]);
                            intDay = int.Parse(lstVals[2]);
                            dblHr = double.Parse(lstVals[3]);

                            // The day is built at midnight and the hours are stored separately. An
                            // impossible date such as month 13, or a non-numeric field, throws
                            // inside the try. The catch turns it into an ArgumentException that
                            // quotes the content but drops the inner message.
                            dteEventDay = new DateTime(intYear, intMonth, intDay);
                            this.EventHr = dblHr;
                        }
                        catch (Exception)
                        {
                            throw new ArgumentException("Error parsing <Date> fields of <Event>: [" + p.content + "]");
                        }
                        break;

                    case "Added":
                        // <Added>2009 06 26 0.166666672</Added>
                        lstVals = StringUtil.ParsePSV(p.content);
                        // Only year, month and day are read, so three fields are enough. A fourth
                        // hour field, if present, is ignored.
                        if (lstVals.Count < 3) throw new ArgumentException("Not enough PSV fields in <Added> element of <Event>: [" + p.content + "]");

                        try
                        {
                            int intYear, intMonth, intDay;

                            intYear = int.Parse(lstVals[0]);
                            intMonth = int.Parse(lstVals[1]);
                            intDay = int.Parse(lstVals[2]);

                            // A zero in any part marks "no date" and yields null. Without this
                            // check the DateTime constructor would throw on a zero month or day.
                            if ((intYear == 0 || intMonth == 0) || intDay == 0)
                                dteAdded = null;
                            else
                                dteAdded = new DateTime(intYear, intMonth, intDay);
                        }
                        catch (Exception)
                        {
                            throw new ArgumentException("Error parsing <Added> fields of <Event>: [" + p.content + "]");
                        }
                        break;

                    case "LastEdited":
                        // <LastEdited>2009 06 26 0.166666672</LastEdited>
                        lstVals = StringUtil.ParsePSV(p.content);
                        // Follows the same rules as <Added>: three fields are required, the hour
                        // is ignored, and any zero part gives null.
                        if (lstVals.Count < 3) throw new ArgumentException("Not enough PSV fields in <LastEdited> element of <Event>: [" + p.content + "]");

                        try
                        {
                            int intYear, intMonth, intDay;

                            intYear = int.Parse(lstVals[0]);
                            intMonth = int.Parse(lstVals[1]);
                            intDay = int.Parse(lstVals[2]);

                            if ((intYear == 0 || intMonth == 0) || intDay == 0)
                                dteLastEdited = null;
                            else
                                dteLastEdited = new DateTime(intYear, intMonth, intDay);
                        }
                        catch (Exception)
                        {
                            throw new ArgumentException("Error parsing <LastEdited> fields of <Event>: [" + p.content + "]");
                        }
                        break;

                    case "Details":
                        // <Details> must have children. An empty one aborts the whole Event parse
                        // instead of being skipped.
                        if (p.child == null) throw new ArgumentException("XML object has no elements under <Details>: [" + p.content + "]");
                        if (p.child.Count == 0) throw new ArgumentException("XML object has no elements under <Details>: [" + p.content + "]");

                        foreach (xElement d in p.child)
                        {
                            switch (d.tag)
                            {
                                case "Star":
                                    // <Star>XZ2203|GSC|G53M000329|635-0081154|4.138567E+001|1.673180E+001|7.636363E+001|7.603678E+001|3.239261E+000|0|4.1385562957083347E+001|1.6731428194776249E+001|9.639704E+000|8.943069E+000|7.985730E+000</Star>
                                    lstVals = StringUtil.ParsePSV(d.content);
                                    // At least 15 fields are required. Fields 0 to 3 are
                                    // identifiers copied as trimmed text, 4 to 8 are position,
                                    // position errors and diameter, 9 is the issue flag, and 10 to
                                    // 14 are apparent position and three magnitudes.
                                    if (lstVals.Count < 15) throw new ArgumentException("Not enough PSV fields in <Star> element of <Event>: [" + d.content + "]");

                                    // A fresh star object replaces any earlier one, so a second
                                    // <Star> discards every value from the first, including fields
                                    // that the second leaves blank.
                                    Star = new OccAstObsStar();
                                    Star.Init();

                                    // The XML fields: CatalogID, StarID, SimpleID, EventRA, Event DE; Event RA, Event DE, eRA, eDE, DiamMas (5-0+); and Issues.
                                    Star.strCatalog = lstVals[0].Trim();
                                    Star.strNumber = lstVals[1].Trim();
                                    Star.strSource = lstVals[2].Trim();
                                    Star.strID = lstVals[3].Trim();

                                    string strTemp = lstVals[4].Trim();
                                    long lngVal;
                                    double dblVal;
                                    // Every nullable numeric star field follows one rule. A blank
                                    // field stays null, and text that double.TryParse rejects
                                    // aborts with an ArgumentException naming the field.
                                    if (strTemp == string.Empty)
                                        Star.RA = null;
                                    else
                                    {
                                        // RA is multiplied by 15, the factor that turns hours of
                                        // right ascension into degrees. For example, 2.5 becomes
                                        // 37.5. DE is stored unscaled.
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.RA = dblVal * 15.0;
                                        else
                                            throw new ArgumentException("Error parsing GCRS RA field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[5].Trim();
                                    if (strTemp == string.Empty)
                                        Star.DE = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.DE = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing GCRS DE field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[6].Trim();
                                    if (strTemp == string.Empty)
                                        Star.eRA = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.eRA = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing GCRS eRA field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[7].Trim();
                                    if (strTemp == string.Empty)
                                        Star.eDE = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.eDE = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing GCRS eDE field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[8].Trim();
                                    if (strTemp == string.Empty)
                                        Star.DiamMas = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.DiamMas = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing Star DiamMas field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    // Issues has no blank case, unlike the other star fields. An
                                    // empty or non-integer field fails TryParse and throws, and a
                                    // parsed long is cast to int.
                                    if (long.TryParse(lstVals[9], out lngVal))
                                        Star.Issues = (int)lngVal;
                                    else
                                        throw new ArgumentException("Error parsing Star Issues field in <Star> element of <Event>: [" + d.content + "]");

                                    // The RS general info: Apparent RA and DE, Mb, Mg, Mr
                                    strTemp = lstVals[10].Trim();
                                    if (strTemp == string.Empty)
                                        Star.AppRA = null;
                                    else
                                    {
                                        // AppRA gets the same ×15 scaling as RA, so both
                                        // right-ascension values end up in degrees.
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.AppRA = dblVal * 15.0;
                                        else
                                            throw new ArgumentException("Error parsing Apparent RA field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[11].Trim();
                                    if (strTemp == string.Empty)
                                        Star.AppDE = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.AppDE = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing Apparent DE field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[12].Trim();
                                    if (strTemp == string.Empty)
                                        Star.Mb = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.Mb = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing Mb field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[13].Trim();
                                    if (strTemp == string.Empty)
                                        Star.Mg = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.Mg = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing Mg field in <Star> element of <Event>: [" + d.content + "]");
                                    }

                                    strTemp = lstVals[14].Trim();
                                    if (strTemp == string.Empty)
                                        Star.Mr = null;
                                    else
                                    {
                                        if (double.TryParse(strTemp, out dblVal))
                                            Star.Mr = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing Mr field in <Star> element of <Event>: [" + d.content + "]");
                                    }
                                    break;


                                case "Asteroid":
                                    // <Asteroid>12</Asteroid>
                                    lstVals = StringUtil.ParsePSV(d.content);
                                    // Twelve fields are required in this order: number, name, dX,
                                    // dY, d2X, d2Y, d3X, d3Y, parallax, parallax rate, diameter in
                                    // km and magnitude.
                                    if (lstVals.Count < 12) throw new ArgumentException("Not enough PSV fields in <Asteroid> element of <Event>. <" + d.content + ">");

                                    Asteroid = new OccAstObsAsteroid();
                                    Asteroid.Init();

                                    // A non-numeric number field, including a blank one, stores -1
                                    // instead of failing. ToID then shows only the name, while
                                    // ToPosition prints the -1 as is.
                                    if (long.TryParse(lstVals[0], out lngVal))
                                        Asteroid.lngNumber = lngVal;
                                    else
                                        Asteroid.lngNumber = -1; // No asteroid number is given, must use name
                                    
                                    Asteroid.strName = lstVals[1].Trim();

                                    // Motion vectors here
                                    string strX = lstVals[2].Trim();
                                    // A blank motion term becomes 0.0 rather than null. After a
                                    // successful parse all six motion terms therefore hold a
                                    // value, and a missing term simply adds nothing to the
                                    // polynomial.
                                    if (strX == string.Empty)
                                        Asteroid.dX = 0.0;
                                    else
                                    {
                                        if (double.TryParse(strX, out dblVal))
                                            Asteroid.dX = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>: [" + d.content + "]");
                                    }

                                    string strY = lstVals[3].Trim();
                                    if (strY == string.Empty)
                                        Asteroid.dY = 0.0;
                                    else
                                    {
                                        if (double.TryParse(strY, out dblVal))
                                            Asteroid.dY = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>: [" + d.content + "]");
                                    }

                                    string str2X = lstVals[4].Trim();
                                    if (str2X == string.Empty)
                                        Asteroid.d2X = 0.0;
                                    else
                                    {
                                        if (double.TryParse(str2X, out dblVal))
                                            Asteroid.d2X = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>: [" + d.content + "]");
                                    }

                                    string str2Y = lstVals[5].Trim();
                                    if (str2Y == string.Empty)
                                        Asteroid.d2Y = 0.0;
                                    else
                                    {
                                        if (double.TryParse(str2Y, out dblVal))
                                            Asteroid.d2Y = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>: [" + d.content + "]");
                                    }

                                    string str3X = lstVals[6].Trim();
                                    if (str3X == string.Empty)
                                        Asteroid.d3X = 0.0;
                                    else
                                    {
                                        if (double.TryParse(str3X, out dblVal))
                                            Asteroid.d3X = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>: [" + d.content + "]");
                                    }

                                    string str3Y = lstVals[7].Trim();
                                    if (str3Y == string.Empty)
                                        Asteroid.d3Y = 0.0;
                                    else
                                    {
                                        if (double.TryParse(str3Y, out dblVal))
                                            Asteroid.d3Y = dblVal;
                                        else
                                            throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>: [" + d.content + "]");
                                    }

                                    string strPlx = lstVals[8].Trim();
                                    // Parallax, parallax rate, diameter and magnitude have no
                                    // blank case. An empty or non-numeric field aborts the parse
                                    // with an ArgumentException.
                                    if (double.TryParse(strPlx, out dblVal))
                                        Asteroid.Parallax = dblVal;
                                    else
                                        throw new ArgumentException("Error parsing parallax from <asteroid> element of <Event>: [" + d.content + "]");

                                    string strdPlx = lstVals[9].Trim();
                                    if (double.TryParse(strdPlx, out dblVal))
                                        Asteroid.dParallax = dblVal;
                                    else
                                        throw new ArgumentException("Error parsing parallax from <asteroid> element of <Event>: [" + d.content + "]");

                                    string strDiam = lstVals[10].Trim();
                                    if (double.TryParse(strDiam, out dblVal))
                                        Asteroid.DiameterKM = dblVal;
                                    else
                                        throw new ArgumentException("Error parsing diameter from <asteroid> element of <Event>: [" + d.content + "]");

                                    string strMag = lstVals[11].Trim();
                                    if (double.TryParse(strMag, out dblVal))
                                        Asteroid.Mv = dblVal;
                                    else
                                        throw new ArgumentException("Error parsing magnitude from <asteroid> element of <Event>: [" + d.content + "]");

                                    break;


                                case "EventFits":
                                    // Fit parsing is delegated to ParseEventFits. It sets
                                    // EllipticFit and DoubleStar on this object, and its
                                    // exceptions propagate unwrapped.
                                    this.ParseEventFits(d);
                                    break;


                                case "Astrometry":
                                    //<Astrometry>
                                    //  <ReferenceTime>2006 12 23 0.74236111228168011</ReferenceTime>
                                    //  <Primary>
                                    //    <MP IAU="00135" name="Hertha" orbitID="5"/>
                                    //    <Barycentric x="6.8838403795113662E-003" y="0.99986125371045641" z="4.6903588963451293E-008" e_x="2.9968418214999332E-006" e_y="6.9061849074274575E-006" e_z="1.7855999650619929E-005" numChordsUsed="56" centered="true"/>
                                    //    <Geocentric x="6.8838194290464208E-003" y="0.99986125376980031" z="4.6902401365884473E-008"/>
                                    //    <CoPlanarOffset>0</CoPlanarOffset>
                                    //  </Primary>
                                    //</Astrometry>
                                    Astrometry = new OccAstObsAstrometry();
                                    Astrometry.Init();

                                    // Astrometry.FromXMLe requires the tag "Astrometry", which
                                    // this case guarantees, and reads its ReferenceTime, MainBody
                                    // and MPC children. Its exceptions are not wrapped here.
                                    Astrometry.FromXMLe(d);
                                    break;


                                default:
                                    break;
                            }
                        }
                        break;


                    case "Observations":
                        // <Observations> must have children. A new container replaces any previous
                        // one, so stations gathered from an earlier <Observations> element are
                        // discarded.
                        if (p.child == null) throw new ArgumentException("XML object has no elements under <Observations>: [" + p.content + "]");
                        if (p.child.Count == 0) throw new ArgumentException("XML object has no elements under <Observations>: [" + p.content + "]");

                        this.Observations = new OccAstObsObservations();
                        Observations.Init();

                        foreach (xElement d in p.child)
                        {
                            switch (d.tag)
                            {
                                case "Prediction":
                                    // <Prediction>105210|28 51 59.5376|+35 04 36.298|5.1598325E+000</Prediction>
                                    lstVals = StringUtil.ParsePSV(d.content);
                                    // <Prediction> needs four fields: sequence number, longitude,
                                    // latitude and time. A blank field is skipped and leaves the
                                    // container's value as Init set it.
                                    if (lstVals.Count < 4) throw new ArgumentException("Not enough PSV fields in <Prediction> element of <Observations>. <" + d.content + ">");

                                    // If field contains data, then parse.
                                    string strTemp = lstVals[0].Trim();

                                    if (strTemp != string.Empty)
                                    {
                                        long lngVal;

                                        // A non-blank sequence field must parse as a whole number.
                                        // For example, "105210" is accepted and "105210a" throws.
                                        if (long.TryParse(strTemp, out lngVal))
                                        {
                                            Observations.Predict_SeqNum = lngVal;
                                        }
                                        else
                                        {
                                            throw new ArgumentException("Error parsing Predict_Seq data from <Observations>: [" + d.content + "]");
                                        }
                                    }
                                    strTemp = lstVals[1].Trim();
                                    if (strTemp != string.Empty)
                                    {
                                        try
                                        {
                                            // ParseLongLat turns signed "d m s" text into decimal
                                            // degrees. Its own error message is carried into the
                                            // new exception, which quotes the whole <Observations>
                                            // content.
                                            Observations.Predict_Long = ParseLongLat(lstVals[1]);
                                        }
                                        catch (Exception e)
                                        {
                                            throw new ArgumentException("Error parsing Predict_Long data from Observations: <" + p.content + "><" + e.Message + ">.");
                                        }
                                    }
                                    strTemp = lstVals[2].Trim();
                                    if (strTemp != string.Empty)
                                    {
                                        try
                                        {
                                            Observations.Predict_Lat = ParseLongLat(lstVals[2]);
                                        }
                                        catch (Exception e)
                                        {
                                            throw new ArgumentException("Error parsing Predict_Lat datafrom Observations: <" + p.content + "><" + e.Message + ">.");
                                        }
                                    }
                                    strTemp = lstVals[3].Trim();
                                    // A lone "." in the time field is treated like a blank and
                                    // skipped.
                                    if (strTemp != string.Empty && strTemp != ".")
                                    {
                                        try
                                        {
                                            // ParseHours needs exactly three whitespace-separated
                                            // parts. For example, "5 09 35.4" gives 5.159833
                                            // hours.
                                            Observations.Predict_Hr = ParseHours(lstVals[3]);
                                        }
                                        catch (Exception e)
                                        {
                                            throw new ArgumentException("Error parsing Predict_Hr data from Observations: <" + p.content + "><" + e.Message + ">.");
                                        }
                                    }
                                    break;

                                case "Observer":                                    
                                    // Each <Observer> becomes a station parsed by its own
                                    // FromXMLe. Any failure is rethrown as an ArgumentException
                                    // carrying the inner message, and stations are appended to
                                    // lstStations in document order.
                                    OccAstObsStation station = new OccAstObsStation();
                                    station.Init();

                                    try
                                    {
                                        station.FromXMLe(d);
                                    }
                                    catch (Exception e)
                                    {
                                        throw new ArgumentException("Error extracting Observer info from XML <" + e.Message + ">");
                                    }

                                    // Add the observer to observer list
                                    Observations.lstStations.Add (station);

                                    break;


                                default:
                                    break;                                
                            }
                        }
                        break;


                    default:
                        break;
                }
            }
        }



        /// <summary>
        /// Parse the data in the EventFits element, and all branching objects.
        /// </summary>
        /// <param name="xmlFits">XML data in the given EventFits object</param>
        private void ParseEventFits(xElement xmlFits)
        {
            List<string> lstVals;

            // Parse data on available fits
            // <EventFits>
            //   <EllipticFit>1|0.1439775|0.1439915|-0.2732387|0.085812466678946711|1.2729364236058051|0 1 272 2 2</EllipticFit>
            //   <FresnelFit D="12.46544" e_D="0.883337" t0="0.143919" e_t0="0.000665" Mag="-2.540127" rChi2="0.935060" A_dot_Adot="1.66942 4.07311" nCall="14" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.02037" F_p_pTwoSigmaLimit="1.04174" nPar="5"/>
            //   <FresnelFit D="12.46544" e_D="1.113154" t0="0.143920" e_t0="0.000450" Mag="-2.540047" rChi2="0.931599" A_dot_Adot="2.44956 5.46928" nCall="15" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.01526" F_p_pTwoSigmaLimit="1.03310" nPar="4"/>
            //   <FresnelFit D="12.52963" e_D="1.039006" t0="0.143908" e_t0="0.000553" Mag="-2.545795" rChi2="0.931154" A_dot_Adot="1.98290 4.47361" nCall="12" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.01482" F_p_pTwoSigmaLimit="1.03247" nPar="4"/>
            //   <FresnelFit D="-12.46544" e_D="2315.098704" t0="0.143918" e_t0="0.001167" Mag="-2.540127" rChi2="241.154024" A_dot_Adot="1.65850 3.98389" nCall="2" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="2.98637" F_p_pTwoSigmaLimit="3.24647" nPar="1"/>
            //   <FresnelFit D="0.492020" e_D="2.842374" t0="0.143800" e_t0="0.002563" Mag="-1.741078" rChi2="1.730801" A_dot_Adot="2.86016 2.78157" nCall="123" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.10195" F_p_pTwoSigmaLimit="1.25652" nPar="4"/>
            //   <FresnelFit D="13" t0="0.143910" Mag="-2.540099" rChi2="0.931157" A_dot_Adot="2.01747 4.53108" nCall="1" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1" F_p_pTwoSigmaLimit="1" nPar="1"/>
            //   <FresnelFit D="13" t0="0.143910" Mag="-2.540099" rChi2="0.931157" A_dot_Adot="0 0" nCall="1" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1" F_p_pTwoSigmaLimit="1" nPar="0"/>
            //   <FresnelFit D="13" t0="0.143910" Mag="-2.540099" rChi2="0.931157" A_dot_Adot="2.01747 4.53108" nCall="1" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1" F_p_pTwoSigmaLimit="1" nPar="1"/>
            //   <FresnelFit D="11.06544" e_D="1.852941" t0="0.144193" e_t0="0.000750" Mag="-2.524148" rChi2="1.048415" A_dot_Adot="2.56179 4.85479" nCall="150" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.01822" F_p_pTwoSigmaLimit="1.03487" nPar="4"/>
            //   <FresnelFit D="10.57139" e_D="0.056277" t0="0.143834" e_t0="0.000000" Mag="-2.327014" rChi2="1.556081" A_dot_Adot="5.52071 7.68659" nCall="201" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.02891" F_p_pTwoSigmaLimit="1.07008" nPar="13"/>
            //   <DiffractionFit D="0" e_D="18.414120" t0="0.143910" e_t0="0.000564" Mag="-3.008567" rChi2="2.706996" A_dot_Adot="0 0" nCall="11" rChi2LowLimit="0.876969" rChi2UpLimit="0.976083" F_p_pOneSigmaLimit="1.04212" F_p_pTwoSigmaLimit="1.12515" nPar="3"/>
            // </EventFits>
            foreach (xElement f in xmlFits.child)
            {
                // xmlFits.child is iterated without a null check, so <EventFits> must have
                // children. The switch has no default, so FresnelFit, DiffractionFit and any other
                // tag are ignored.
                switch (f.tag)
                {
                    case "EllipticFit":
                        // <EllipticFit>1|0.1439775|0.1439915|-0.2732387|0.085812466678946711|1.2729364236058051|0 1 272 2 2</EllipticFit>
                        lstVals = StringUtil.ParsePSV(f.content);
                        // Seven fields are required but only field 5, the fit quality, is kept, as
                        // text. In the sample shown above, that is the sixth value,
                        // 1.2729364236058051.
                        if (lstVals.Count < 7) throw new ArgumentException("Not enough PSV fields in <EllipticFit> element of <Event>: [" + f.content + "]");
                        
                        EllipticFit = new OccAstObsEllipticFit();
                        EllipticFit.Init();

                        // A blank quality is stored as a single space, so FitQuality is never
                        // empty after parsing. ToPosition compares it with "0" to decide whether
                        // to write the astrometry columns.
                        string strFitQ = lstVals[5].Trim();
                        if (strFitQ == string.Empty)
                            EllipticFit.FitQuality = " ";
                        else
                            EllipticFit.FitQuality = strFitQ;
                        break;

                    case "DoubleStar":
                        // OccAstObsDoubleStar holds no data. Creating it only records that a
                        // <DoubleStar> element was present.
                        DoubleStar = new OccAstObsDoubleStar();
                        break;
                }
            }
        }



        /// <summary>
        /// Create a unique string to identify the event
        /// </summary>
        /// <returns></returns>
        public string ToID()
        {
            // The label date includes EventHr, so an hour value of 24 or more moves the label to
            // the next day. "MMM" gives a month abbreviation that depends on the current culture.
            StringBuilder strID = new StringBuilder(this.dteEventDay.AddHours(this.EventHr).ToString("yyyy MMM dd") + " : ");
            // Only a positive number is shown, in parentheses. The -1 set for a missing number, or
            // a zero, leaves just the name.
            if (this.Asteroid.lngNumber > 0)
                strID.Append ("(" + this.Asteroid.lngNumber + ") ");
            strID.Append(this.Asteroid.strName + " / ");
            // Catalog and star number are joined with no separator. For example, number 12, name
            // N, catalog C and star 45 give "… : (12) N / C45".
            strID.Append(this.Star.strCatalog + this.Star.strNumber);

            return strID.ToString();
        }


        /// <summary>
        /// Get a KML string to translate event
        /// </summary>
        /// <param name="strOffset">Offset the KML object.</param>
        /// <returns>KML string representing the event</returns>
        public string ToKML(string strOffset)
        {
            // strOffset starts every line this method writes, and each station gets two more
            // spaces, which produces nested indentation. Observations must be non-null, while an
            // empty station list yields a folder holding only its name.
            StringBuilder strKML = new StringBuilder(strOffset + "<Folder>\r\n");
            strKML.Append(strOffset + "  <name>" + ToID() + "</name>\r\n");

            foreach (OccAstObsStation station in Observations.lstStations)
            {
                // Each station receives the event label for its own KML. ToID is rebuilt on every
                // pass but always returns the same text for an unchanged event.
                strKML.Append(station.ToKML(strOffset + "  ", ToID()));
            }

            strKML.Append(strOffset + "</Folder>\r\n");
            return strKML.ToString();
        }



        /// <summary>
        /// Output a CSV string to summarize the position of the event.
        /// </summary>
        /// <returns>CSV string of important position data</returns>
        public string ToPosition()
        {
            // Unlike ToID, the date column uses dteEventDay alone, without EventHr. The columns
            // that follow keep the order of strPositionHeader.
            StringBuilder strPosition = new StringBuilder(this.dteEventDay.ToString("yyyy MMM dd") + ", ");
            // The raw number is written, so a missing asteroid number appears as -1.
            strPosition.Append(this.Asteroid.lngNumber.ToString() + ", ");
            strPosition.Append(this.Asteroid.strName + ", ");
            strPosition.Append(Star.strCatalog + Star.strNumber + ", ");
            strPosition.Append(Star.strSource + ", ");
            // RA and DE are already in degrees, because RA was scaled at parse time, and are
            // written with nine decimals. A null value leaves the column empty.
            strPosition.Append((this.Star.RA.HasValue ? this.Star.RA.Value.ToString("0.000000000") : "") + ", ");
            strPosition.Append((this.Star.DE.HasValue ? this.Star.DE.Value.ToString("0.000000000") : "") + ", ");
            // Nullable ToString returns an empty string when there is no value, so an unset
            // diameter gives an empty column rather than an exception.
            strPosition.Append(this.Asteroid.DiameterKM.ToString() + ", ");
            strPosition.Append(this.EllipticFit.FitQuality + ", ");

            // EllipticFit must be non-null here. When the fit quality is "0" or no <Astrometry>
            // was parsed, the ten columns from UTObs to ShapeCenter are filled with blanks.
            if (this.EllipticFit.FitQuality == "0" || this.Astrometry == null)
            {
                strPosition.Append(" , , , , , , , , , ");
            }
            else
            {
                // dteObs is read through .Value, so the <Astrometry> element must have carried a
                // <ReferenceTime>. Otherwise this line throws InvalidOperationException.
                strPosition.Append(Astrometry.dteObs.Value.ToString ("yyyy MMM dd HH:mm:ss") + ", ");
                // Parallax is extrapolated linearly to the astrometry time as Parallax + dParallax
                // × (dteObs − event time) in hours. For example, Parallax 5.0, dParallax 0.1 and a
                // reference time 2 h after the event give 5.2, printed "5.200". Without a rate the
                // base parallax is used, and without a parallax the column is empty.
                double? plx = (this.Asteroid.Parallax.HasValue) ? 
                    ((this.Asteroid.dParallax.HasValue) ? (this.Asteroid.Parallax.Value + this.Asteroid.dParallax.Value * (this.Astrometry.dteObs.Value - (this.dteEventDay.AddHours(this.EventHr))).TotalHours)
                        : this.Asteroid.Parallax)
                        : null;
                strPosition.Append((plx.HasValue ? plx.Value.ToString("0.000") : "") + ", ");

                // posPrimary is set only by a <MainBody> child. When it is absent, the position
                // columns are written as blanks.
                if (this.Astrometry.posPrimary == null)
                {
                    strPosition.Append(", , , , , , ,");
                }
                else
                {
                    // Each position value uses its default ToString or is left empty when null.
                    // ShapeCentered prints as True or False.
                    strPosition.Append((this.Astrometry.posPrimary.X.HasValue ? this.Astrometry.posPrimary.X.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.Y.HasValue ? this.Astrometry.posPrimary.Y.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.dRACosDec.HasValue ? this.Astrometry.posPrimary.dRACosDec.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.dDec.HasValue ? this.Astrometry.posPrimary.dDec.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.e_RA.HasValue ? this.Astrometry.posPrimary.e_RA.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.e_DE.HasValue ? this.Astrometry.posPrimary.e_DE.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.NumChords.HasValue ? this.Astrometry.posPrimary.NumChords.Value.ToString() : "") + ", ");
                    strPosition.Append((this.Astrometry.posPrimary.ShapeCentered.HasValue ? this.Astrometry.posPrimary.ShapeCentered.Value.ToString() : "") + ", ");
                }
            }
            // Each row ends with CRLF, like strPositionHeader, so rows can be appended directly
            // after the header to build a CSV file.
            strPosition.Append("\r\n");

            return strPosition.ToString();
        }



        /// <summary>
        /// Parse a field containing hours as h:m:s and convert to double
        /// </summary>
        /// <param name="strField">String with external representation of the time</param>
        /// <returns>Model hours value of the time</returns>
        public static double ParseHours(string strField)
        {
            double d;
            // An empty separator array makes Split break on any whitespace, and RemoveEmptyEntries
            // collapses runs of it, so "5  09 35.4" still yields three parts.
            string[] strHMS = strField.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            // Exactly three parts are required. "5 09" and "5 09 35 1" both throw.
            if (strHMS.Length != 3)
            {
                throw new Exception("Error parsing hh mm ss.ss , not 3 values <" + strField + ">");
            }
            double dblHour;
            if (!double.TryParse(strHMS[0], out dblHour))
            {
                throw new Exception("Error parsing hh <" + strField + ">");
            }

            double dblMin;
            if (!double.TryParse(strHMS[1], out dblMin))
            {
                throw new Exception("Error parsing mm <" + strField + ">");
            }

            // Minutes and seconds are not range-checked before they are added. For example, "1 90
            // 0" gives 1 + 90/60 = 2.5 hours.
            d = dblHour + dblMin / 60.0;

            double dblSec;
            if (!double.TryParse(strHMS[2], out dblSec))
            {
                throw new Exception("Error parsing ss.ss <" + strField + ">");
            }

            // The result is h + m/60 + s/3600. For example, "5 09 35.4" gives 5 + 0.15 + 0.009833
            // = 5.159833.
            d += dblSec / 3600.0;

            return d;
        }


        /// <summary>
        /// Parse a field containing longitude or latitude as d m s and convert to decimal value.
        /// A leading '-' makes the value negative.
        /// </summary>
        /// <param name="strField">String with deg min sec</param>
        /// <returns>Longitude or latitude in decimal degrees</returns>
        public static double ParseLongLat(string strField)
        {
            double dblLongLat;
            // A leading sign is dropped before splitting, so signed and unsigned values both work.
            // At least three parts must remain, and any extra parts are ignored.
            string[] strDMS = strField.TrimStart('+', '-').Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            if (strDMS.Length < 3)
            {
                throw new ArgumentException("Error parsing Longitude/Latitude <" + strField + ">.");
            }

            double dblDeg;
            if (!double.TryParse(strDMS[0], out dblDeg))
            {
                throw new ArgumentException("Error parsing deg from Longitude/Latitude <" + strField + ">.");
            }
            
            double dblMin;
            if (!double.TryParse(strDMS[1], out dblMin))
            {
                throw new ArgumentException("Error parsing min from Longitude/Latitude <" + strField + ">.");
            }
            
            double dblSec;
            if (!double.TryParse(strDMS[2], out dblSec))
            {
                throw new ArgumentException("Error parsing sec from Longitude/Latitude <" + strField + ">.");
            }

            // A leading "-" negates the whole sum, not only the degrees. For example, "-35 04
            // 36.298" gives −(35 + 0.066667 + 0.010083) = −35.07675, and "+35 04 36.298" gives
            // +35.07675.
            if (strField.Substring (0,1) == "-")
            {
                dblLongLat = -(dblDeg + dblMin / 60.0 + dblSec / 3600.0);
            }
            else
            {
                dblLongLat = dblDeg + dblMin / 60.0 + dblSec / 3600.0;
            }
            

            return dblLongLat;
        }


    }
}
