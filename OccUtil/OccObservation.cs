/*
 * Holds one asteroid occultation event: the star, the asteroid's motion and parallax, the
 * elliptic-fit results and the observers' chords. An event is filled either by FromXMLe from an
 * Event element tree or by Decode from a list of fixed-column text lines, and both rebuild the
 * Observers list. ToKML wraps each observer's own KML in a folder named by ToID, and ToPosition
 * writes one CSV line whose columns follow strPositionHeader. FromXMLe reports bad input by
 * throwing ArgumentException, while Decode returns false and keeps whatever fields it had already
 * set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OccUtil
{
  public class OccObservation
  {
    public long lngAsteroidNumber;
    public string strAsteroidName;
    /// <summary>
    /// The event day. The XML Date element adds its fractional hours to it, while Decode keeps
    /// midnight.
    /// </summary>
    public DateTime dteEvent;
    public string strStarName;
    /// <summary>
    /// Star right ascension in degrees (source hours times 15) and declination in degrees. Each is
    /// null when its source field is blank, and in Decode also when it cannot be parsed.
    /// </summary>
    public double? dblStarRA;
    public double? dblStarDE;
    /// <summary>
    /// The second coordinate pair, taken from the Star element's GCRS fields; only FromXMLe sets
    /// these.
    /// </summary>
    public double? dblAppStarRA;
    public double? dblAppStarDE;
    public string strStarSource;
    /// <summary>
    /// Decode sets the zero hour and the first- and second-order motion terms. FromXMLe sets the
    /// terms in fields 2 to 7, including RA3 and DE3, and never sets dblMotionZeroHr.
    /// </summary>
    public double dblMotionZeroHr;
    public double dblMotionRA;
    public double dblMotionRA2;
    public double dblMotionRA3;
    public double dblMotionDE;
    public double dblMotionDE2;
    public double dblMotionDE3;
    public double dblAsteroidParallax;
    public double dblAsteroidDeltaParallax;
    /// <summary>
    /// Decode sets both to 1 January 1900 when their text columns are blank.
    /// </summary>
    public DateTime dteRecord;
    public DateTime dteObservations;
    public double dblAsteroidDiameterKM;
    /// <summary>
    /// A one-character code from the text record, or the EllipticFit field from XML, where a blank
    /// becomes one space. The value "0" means there are no fit results, and both Decode and
    /// ToPosition test for it.
    /// </summary>
    public string strFitQuality;
    /// <summary>
    /// Hours since start of day (dteEvent) that represent the time all participants calculated the umbra to be at its closest to the Earth's center.
    /// </summary>
    public double dblObsEventHrs;
    /// <summary>
    /// The fit-result fields from here to lngChords are set only by Decode, from the third text
    /// line.
    /// </summary>
    public double dblXatObs;
    public double dblYatObs;
    public DateTime dteMinEvent;
    public double dblXatMin;
    public double dblYatMin;
    /// <summary>
    /// Distance from close approach to the center of mass in the Umbra.
    /// </summary>
    public double dblSep;
    /// <summary>
    /// Position Angle for dblSep.
    /// </summary>
    public double dblPA;
    /// <summary>
    /// Motion vector for dblSep in mas/s
    /// </summary>
    public double dblSepMas_u;
    public double dblDays_u;
    public long lngChords;
    /// <summary>
    /// Replaced by a new list on every call to FromXMLe or Decode, so observers never carry over
    /// between calls.
    /// </summary>
    public List<OccObserver> Observers;

    /// <summary>
    /// Walks the Event's direct children and dispatches on their tag, skipping unknown tags. A
    /// repeated Date or Details child overwrites the earlier values, while repeated Observations
    /// children keep appending observers.
    /// </summary>
    public void FromXMLe(xElement xmlObs)
    {
      List<string> lstTmp;
      int intYr; int intMth; int intDay;
      double dblHrs;
      OccObserver oObs;
      if (xmlObs.tag != "Event")
      {
        ArgumentException ae = new ArgumentException("XML object is not an Event.");
        throw ae;
      }
      Observers = new List<OccObserver>();
      if (xmlObs.child == null)
      {
        throw new ArgumentException("XML object has no properties for Event.");
      }
      if (xmlObs.child.Count == 0)
      {
        throw new ArgumentException("XML object has no properties for Event.");
      }
      foreach (xElement xe in xmlObs.child)
      {
        switch (xe.tag)
        {
          case "Date":
            // Date content needs at least four fields: year, month, day and decimal hours. For
            // example, 6.5 hours gives 06:30 on that day.
            lstTmp = StringUtil.ParsePSV(xe.content);
            if (lstTmp.Count < 4)
            {
              throw new ArgumentException("Not enough PSV fields in <Date> element of <Event>.");
            }
            try
            {
              intYr = int.Parse(lstTmp[0]);
              intMth = int.Parse(lstTmp[1]);
              intDay = int.Parse(lstTmp[2]);
              dblHrs = double.Parse(lstTmp[3]);
              dteEvent = new DateTime(intYr, intMth, intDay).AddHours(dblHrs);
            }
            catch (Exception)
            {
              throw new ArgumentException ("Error parsing <Date> fields of <Event>");
            }
            break;
          case "Details":
            if (xe.child == null)
              throw new ArgumentException ("XML object has no elements under <Details>.");
            if (xe.child.Count == 0)
              throw new ArgumentException("XML object has no elements under <Details>.");
            foreach (xElement xd in xe.child)
            {
              switch (xd.tag)
              {
                case "Star":
                  lstTmp = StringUtil.ParsePSV(xd.content);
                  // At least ten fields are required, though only fields 0 to 6 are read. The name
                  // joins the first two fields with a space. Blank coordinate fields leave null,
                  // and unparseable ones throw.
                  if (lstTmp.Count < 10)
                    throw new ArgumentException("Not enough PSV fields in <Star> element of <Event>.");
                  strStarName = lstTmp[0].Trim() + " " + lstTmp[1].Trim();
                  strStarSource = lstTmp[2].Trim();
                  string strTmp;
                  double dblTmp;
                  strTmp = lstTmp[3].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblStarRA = null;
                  }
                  else
                  {
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      // RA arrives in hours and is stored in degrees; for example, 5.5 h becomes
                      // 82.5.
                      dblStarRA = dblTmp * 15;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing BCRS RA field in <Star> element of <Event>.");
                    }
                  }
                  strTmp = lstTmp[4].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblStarDE = null;
                  }
                  else
                  {
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblStarDE = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing BCRS DE field in <Star> element of <Event>.");
                    }

                  }
                  strTmp = lstTmp[5].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblAppStarRA = null;
                  }
                  else
                  {
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblAppStarRA = dblTmp * 15;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing GCRS RA field in <Star> element of <Event>.");
                    }
                  }
                  strTmp = lstTmp[6].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblAppStarDE = null;
                  }
                  else
                  {
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblAppStarDE = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing GCRS DE field in <Star> element of <Event>.");
                    }
                  }
                  break;
                case "Asteroid":
                  lstTmp = StringUtil.ParsePSV(xd.content);
                  // Twelve fields are required, though only fields 0 to 10 are read.
                  if (lstTmp.Count < 12)
                    throw new ArgumentException("Not enough PSV fields in <Asteroid> element of <Event>. <" + xd.content + ">");
                  long lngTmp;
                  // A non-numeric number field is stored as -1, and ToID then omits the number.
                  if (long.TryParse(lstTmp[0], out lngTmp))
                  {
                    lngAsteroidNumber = lngTmp;
                  }
                  else
                  {
                    lngAsteroidNumber = -1;
                  }
                  strAsteroidName = lstTmp[1].Trim();
                  strTmp = lstTmp[2].Trim();
                  // Blank motion terms default to 0, and present but unparseable ones throw.
                  // Parallax, its delta and the diameter further down have no blank default and
                  // must parse.
                  if (strTmp == string.Empty)
                  {
                    dblMotionRA = 0;
                  }
                  else
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblMotionRA = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>.");
                    };
                  strTmp = lstTmp[3].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblMotionDE = 0;
                  }
                  else
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblMotionDE = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>.");
                    }
                  strTmp = lstTmp[4].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblMotionRA2 = 0;
                  }
                  else
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblMotionRA2 = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>.");
                    }
                  strTmp = lstTmp[5].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblMotionDE2 = 0;
                  }
                  else
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblMotionDE2 = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>.");
                    }
                  strTmp = lstTmp[6].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblMotionRA3 = 0;
                  }
                  else
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblMotionRA3 = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>.");
                    }
                  strTmp = lstTmp[7].Trim();
                  if (strTmp == string.Empty)
                  {
                    dblMotionDE3 = 0;
                  }
                  else
                    if (double.TryParse(strTmp, out dblTmp))
                    {
                      dblMotionDE3 = dblTmp;
                    }
                    else
                    {
                      throw new ArgumentException("Error parsing motion vectors from <asteroid> element of <Event>.");
                    }
                  strTmp = lstTmp[8].Trim();
                  if (double.TryParse(strTmp, out dblTmp))
                  {
                    dblAsteroidParallax = dblTmp;
                  }
                  else { throw new ArgumentException("Error parsing parallax from <asteroid> element of <Event>."); }
                  strTmp = lstTmp[9].Trim();
                  if (double.TryParse(strTmp, out dblTmp))
                  {
                    dblAsteroidDeltaParallax = dblTmp;
                  }
                  else { throw new ArgumentException("Error parsing parallax from <asteroid> element of <Event>."); }
                  strTmp = lstTmp[10].Trim();
                  if (double.TryParse(strTmp, out dblTmp))
                  {
                    dblAsteroidDiameterKM = dblTmp;
                  }
                  else { throw new ArgumentException("Error parsing diameter from <asteroid> element of <Event>."); }
                  break;
                case "EllipticFit":
                  lstTmp = StringUtil.ParsePSV(xd.content);
                  if (lstTmp.Count < 7)
                    throw new ArgumentException("Not enough PSV fields in <EllipticFit> element of <Event>.");
                  // Of the seven required fields, only field 5 is kept.
                  strTmp = lstTmp[5].Trim();
                  if (strTmp == string.Empty)
                  {
                    strFitQuality = " ";
                  }
                  else
                  {
                    strFitQuality = strTmp;
                  }
                  break;
                // Astrometry and any other Details tags are ignored.
                case "Astrometry" :
                  break;
                default:
                  break;
              }
            }
            break;
          case "Observations":
            if (xe.child == null)
              throw new ArgumentException("XML object has no elements under <Details>.");
            if (xe.child.Count == 0)
              throw new ArgumentException("XML object has no elements under <Details>.");
            // Only Observer children are read. An observer's parse error is rethrown as
            // ArgumentException with its message and aborts the whole event.
            foreach (xElement xo in xe.child)
            {
              switch (xo.tag)
              {
                case "Observer":
                  oObs = new OccObserver();
                  try
                  {
                    oObs.FromXMLe(xo);
                  }
                  catch (Exception ex)
                  {
                    throw new ArgumentException("Error extracting Observer info from XML <" + ex.Message + ">");
                  }
                    Observers.Add(oObs);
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
    /// Column titles in the order ToPosition writes its values; write this line first when building
    /// a CSV.
    /// </summary>
    public static string strPositionHeader = "Date, Number, Name, Star, StarRA, StarDE, Parallax, Diam, " +
              "Q, UTMin, XatMin, YatMin, Sep, Sep_u, PA, ObsHrs, XatObs, YatObs, Days_u, Chords\r\n";
    public bool Decode(List<string> EventLines)
    {
      Observers = new List<OccObserver>();
      string strTemp;
      int yr; int mo; int da;
      double H; double D; double M; double S;
      double dblTmp;
      OccObserver oObs;

      try
      {
        // Columns 1-6 hold the number. When they do not parse as a number, the number becomes -1
        // and the name is taken untrimmed from columns 1-20 instead.
        strTemp = EventLines[0].Substring(1, 6);
        if (!long.TryParse(strTemp, out lngAsteroidNumber))
        {
          lngAsteroidNumber = -1;
          strAsteroidName = EventLines[0].Substring(1, 20);
        }
        else
        {
          if (lngAsteroidNumber < 0) return false;
          strAsteroidName = EventLines[0].Substring(8, 13).Trim();
        }
        yr = int.Parse(EventLines[0].Substring(21, 4));
        mo = int.Parse(EventLines[0].Substring(25, 2));
        da = int.Parse(EventLines[0].Substring(27, 2));
        dteEvent = new DateTime(yr, mo, da);
        strStarName = EventLines[0].Substring(30, 13);
        // H doubles as a failure flag, reset for each coordinate. Any part that fails to parse
        // sets it to -1, and that coordinate is then stored as null.
        H = 0; M = 0; S = 0;
        // RA occupies columns 43-53 as HHMMSS.ssss with no separators, and column 137 supplies one
        // further digit of seconds at 1e-5 s.
        strTemp = EventLines[0].Substring(43, 11);
        if (strTemp.Trim() == string.Empty)
        {
          dblStarRA = null;
        }
        else
        {
          if (double.TryParse(strTemp.Substring(0, 2), out dblTmp))
          {
            H = dblTmp;
          }
          else { H = -1; }
          if (double.TryParse(strTemp.Substring(2, 2), out dblTmp))
          {
            M = dblTmp;
          }
          else { H = -1; }
          if (double.TryParse(strTemp.Substring(4, 7), out dblTmp))
          {
            S = dblTmp;
          }
          else { H = -1; }
          strTemp = EventLines[0].Substring(137, 1);
          if (strTemp.Trim() != string.Empty)
          {
            if (double.TryParse(strTemp, out dblTmp))
            {
              S += dblTmp / 100000;
            }
            else { H = -1; }
          }
          if (H < 0) { dblStarRA = null; }
          else
          {
            // For example, 05 h 30 m 00.0 s gives (5 + 30/60) * 15 = 82.5 degrees.
            dblStarRA = (H + M / 60 + S / 3600) * 15;
          }
        }
        H = 0; D = 0;
        // Dec occupies columns 54-64: a sign character, then DD, MM and SS.sss. Column 138
        // supplies a further digit at 1e-4 s, and the sign is applied after summing, so -12 30 00
        // gives -12.5.
        strTemp = EventLines[0].Substring(54, 11);
        if (strTemp.Trim() == string.Empty)
        {
          dblStarDE = null;
        }
        else
        {
          if (double.TryParse(strTemp.Substring(1, 2), out dblTmp))
          {
            D = dblTmp;
          }
          else { H = -1; }
          if (double.TryParse(strTemp.Substring(3, 2), out dblTmp))
          {
            M = dblTmp;
          }
          else { H = -1; }
          if (double.TryParse(strTemp.Substring(5, 6), out dblTmp))
          {
            S = dblTmp;
          }
          else { H = -1; }
          if (EventLines[0].Substring(138, 1).Trim() != string.Empty)
          {
            if (!double.TryParse(EventLines[0].Substring(138, 1), out dblTmp))
              H = -1;
            else
            {
              S += dblTmp / 10000;
            }
          }
          if (H < 0) { dblStarDE = null; }
          else
          {
            dblStarDE = D + M / 60 + S / 3600;
            if (strTemp.Substring(0, 1) == "-") { dblStarDE = -dblStarDE; }
          }
        }
        // A blank motion zero-hour field means there is no motion data, and all motion terms are
        // zeroed. Otherwise each term must parse, or the call fails.
        strTemp = EventLines[0].Substring(65, 6);
        if (strTemp.Trim().Length == 0)
        {
          dblMotionZeroHr = 0.0;
          dblMotionRA = 0.0;
          dblMotionRA2 = 0.0;
          dblMotionDE = 0.0;
          dblMotionDE2 = 0.0;
        }
        else
        {
          if (!double.TryParse(strTemp, out dblMotionZeroHr))
          {
            return false;
          }
          strTemp = EventLines[0].Substring(71, 8);
          if (!double.TryParse(strTemp, out dblMotionRA))
          {
            return false;
          }
          strTemp = EventLines[0].Substring(79, 8);
          if (!double.TryParse(strTemp, out dblMotionRA2))
          {
            return false;
          }
          strTemp = EventLines[0].Substring(87, 7);
          if (!double.TryParse(strTemp, out dblMotionDE))
          {
            return false;
          }
          strTemp = EventLines[0].Substring(94, 7);
          if (!double.TryParse(strTemp, out dblMotionDE2))
          {
            return false;
          }
        }
        strTemp = EventLines[0].Substring(101, 7);
        if (!double.TryParse(strTemp, out dblAsteroidParallax))
        {
          return false;
        }
        strStarSource = EventLines[0].Substring(126, 1);
        // Record and observation dates use a four-digit year followed by three-column month and
        // day fields. A blank year gives 1 January 1900.
        strTemp = EventLines[0].Substring(127, 4).Trim();
        if (strTemp.Length == 0)
        {
          dteRecord = new DateTime(1900, 1, 1);
        }
        else
        {
          yr = int.Parse(EventLines[0].Substring(127, 4));
          mo = int.Parse(EventLines[0].Substring(131, 3));
          da = int.Parse(EventLines[0].Substring(134, 3));
          dteRecord = new DateTime(yr, mo, da);
        }
        strTemp = EventLines[0].Substring(139, 4).Trim();
        if (strTemp.Length == 0)
        {
          dteObservations = new DateTime(1900, 1, 1);
        }
        else
        {
          yr = int.Parse(EventLines[0].Substring(139, 4));
          mo = int.Parse(EventLines[0].Substring(143, 3));
          da = int.Parse(EventLines[0].Substring(146, 3));
          dteObservations = new DateTime(yr, mo, da);
        }

      }

      catch
      {
        return false;
      }
      try
      {
        dblAsteroidDiameterKM = double.Parse(EventLines[1].Substring(13, 5));
        strFitQuality = EventLines[1].Substring(63, 1);
      }
      catch
      {
        return false;
      }
      if (strFitQuality != "0")
      {
        try
        {
          dblObsEventHrs = double.Parse(EventLines[2].Substring(1, 11));
          dblXatObs = double.Parse(EventLines[2].Substring(12, 9));
          dblYatObs = double.Parse(EventLines[2].Substring(21, 8));
          dblXatMin = double.Parse(EventLines[2].Substring(29, 10));
          dblYatMin = double.Parse(EventLines[2].Substring(39, 8));
          yr = int.Parse(EventLines[2].Substring(61, 4));
          mo = int.Parse(EventLines[2].Substring(66, 2));
          dblTmp = double.Parse(EventLines[2].Substring(69, 10));
          // The fractional day is added to the first of the month less one day; for example, day
          // 15.5 gives the 15th at 12:00.
          dteMinEvent = new DateTime(yr, mo, 01).AddDays(dblTmp - 1);
          dblSep = double.Parse(EventLines[2].Substring(85, 8));
          dblPA = double.Parse(EventLines[2].Substring(98, 8));
          dblSepMas_u = double.Parse(EventLines[2].Substring(113, 6));
          dblDays_u = double.Parse(EventLines[2].Substring(126, 9));
          lngChords = long.Parse(EventLines[2].Substring(140, 4));
        }
        catch
        {
          return false;
        }
      }
      if (EventLines.Count > 3)
      {
        try
        {
          // Each observer line is fixed-column. A failure on any line skips the remaining lines
          // and returns false, but observers already added stay in the list.
          for (int i = 3; i < EventLines.Count; i++)
          {
            oObs = new OccObserver();
            oObs.lngNumber = long.Parse(EventLines[i].Substring(0, 3));
            oObs.strName = EventLines[i].Substring(3, 37);
            // Labels the observer with the event's short date and the asteroid name.
            oObs.strEvent = dteEvent.ToShortDateString() + " " + strAsteroidName;
            // Longitude has its sign at column 41, degrees at 42-44, minutes at 45-46 and seconds
            // at 47-51. Blank parts count as zero, so -120 30 with blank seconds gives -120.5.
            strTemp = EventLines[i].Substring(42, 3).Trim();
            if (strTemp.Length == 0) H = 0; else H = double.Parse(strTemp);
            strTemp = EventLines[i].Substring(45, 2).Trim();
            if (strTemp.Length == 0) M = 0; else M = double.Parse(strTemp);
            strTemp = EventLines[i].Substring(47, 5).Trim();
            if (strTemp.Length == 0 || strTemp == ".") S = 0; else
            {
              if (strTemp[0] == '.') S = double.Parse("0" + strTemp);
              else S = double.Parse(strTemp);
            }
            if (EventLines[i].Substring(41, 1) == "-")
            {
              oObs.dblLongDeg = - (H + M / 60 + S / 3600);
            }
            else
            {
              oObs.dblLongDeg = H + M / 60 + S / 3600;
            }
            // Latitude uses the same scheme, with the sign at column 52, degrees at 53-54, minutes
            // at 55-56 and seconds at 57-60.
            strTemp = EventLines[i].Substring(53, 2).Trim();
            if (strTemp.Length == 0) H = 0; else H = double.Parse(strTemp);
            strTemp = EventLines[i].Substring(55, 2).Trim();
            if (strTemp.Length == 0) M = 0; else M = double.Parse(strTemp);
            strTemp = EventLines[i].Substring(57, 4).Trim();
            if (strTemp.Length == 0 || strTemp == ".") S = 0; 
            else
            {
              if (strTemp[0] == '.') S = double.Parse("0" + strTemp);
              else S = double.Parse(strTemp);
            }
            if (EventLines[i].Substring(52, 1) == "-")
            {
              oObs.dblLatDeg = - (H + M / 60 + S / 3600);
            }
            else
            {
              oObs.dblLatDeg = H + M / 60 + S / 3600;
            }
            strTemp = EventLines[i].Substring(61, 5).Trim();
            if (strTemp.Length > 0) oObs.dblAltMeters = double.Parse(strTemp); else oObs.dblAltMeters = 0;
            oObs.strDatum = EventLines[i].Substring(66, 1);
            strTemp = EventLines[i].Substring(74, 2).Trim();
            // Disappearance time is stored in decimal hours from HH MM SS.ss at columns 74-82; for
            // example, 03 15 36 gives 3.26.
            if (strTemp.Length == 0) { H = 0; }
            else { H = double.Parse(strTemp); }
            strTemp = EventLines[i].Substring(76, 2).Trim();
            if (strTemp.Length == 0) { M = 0; }
            else { M = double.Parse(strTemp); }
            strTemp = EventLines[i].Substring(78, 5).Trim();
            if (strTemp.Length == 0 || strTemp == ".") { S = 0;}
            else { S = double.Parse(strTemp); }
            oObs.dblDisappearUT = H + M / 60 + S / 3600;
            // A blank error or PE column gives 0, while a present but unparseable PE fails the
            // whole decode.
            strTemp = EventLines[i].Substring(84, 4).Trim();
            if (strTemp.Length == 0)
            {
              oObs.dblDisappearErr = 0.0;
            }
            else
            {
              oObs.dblDisappearErr = double.Parse(strTemp);
            }
            strTemp = EventLines[i].Substring(88, 4).Trim();
            if (strTemp.Length == 0)
            {
              oObs.dblPE_D = 0;
            }
            else
            {
              if (!double.TryParse(strTemp, out oObs.dblPE_D))
              {
                throw new Exception("Error decoding PE for D from observer record.");
              }
            }
            // A space in the weight column means no weight (null), and any other non-digit fails
            // the decode.
            strTemp = EventLines[i].Substring(92, 1);
            if (strTemp == " ") { oObs.intWeightD = null; }
            else
            {
              int intTmp;
              if (!int.TryParse(strTemp, out intTmp))
              {
                throw new Exception("Error decoding weight for observer D");
              }
              oObs.intWeightD = intTmp;
            }
            // Reappearance mirrors the disappearance layout, shifted to columns 93-111.
            strTemp = EventLines[i].Substring(93, 2).Trim();
            if (strTemp.Length == 0) { H = 0; } else { H = double.Parse(strTemp); }
            strTemp = EventLines[i].Substring(95, 2).Trim();
            if (strTemp.Length == 0) { M = 0; } else { M = double.Parse(strTemp); }
            strTemp = EventLines[i].Substring(97, 5).Trim();
            if (strTemp.Length == 0 || strTemp == ".") { S = 0; } else { S = double.Parse(strTemp); };
            oObs.dblReappearUT = H + M / 60 + S / 3600;
            strTemp = EventLines[i].Substring(103, 4).Trim();
            if (strTemp.Length == 0)
            {
              oObs.dblReappearErr = 0.0;
            }
            else
            {
              oObs.dblReappearErr = double.Parse(strTemp);
            }
            strTemp = EventLines[i].Substring(107, 4).Trim();
            if (strTemp.Length == 0)
            {
              oObs.dblPE_R = 0;
            }
            else
            {
              if (!double.TryParse(strTemp, out oObs.dblPE_R))
              {
                throw new Exception("Error decoding PE for R from observer record.");
              }
            }
            strTemp = EventLines[i].Substring(111, 1);
            if (strTemp == " ") { oObs.intWeightR = null; }
            else
            {
              int intTmp;
              if (!int.TryParse(strTemp, out intTmp))
              {
                throw new Exception("Error decoding weight for observer R");
              }
              oObs.intWeightR = intTmp;
            }
            // Single-character event and method codes, stored without interpretation.
            oObs.strDEventCode = EventLines[i].Substring(83, 1);
            oObs.strREventCode = EventLines[i].Substring(102, 1);
            oObs.strMethodCode = EventLines[i].Substring(112, 1);
            strTemp = EventLines[i].Substring(114, 5).Trim();
            if (strTemp.Length == 0)
            {
              oObs.dblTimeAdjust = 0;
            }
            else
            {
              if (!double.TryParse(strTemp, out oObs.dblTimeAdjust))
              {
                throw new Exception("Error decoding time adjustment from observer record.");
              }
            }
            Observers.Add(oObs);
          }
        }
        catch
        {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// strOffset is the indentation prefix, and each nested observer gets it plus two spaces.
    /// Observers must not be null, so FromXMLe or Decode has to have run first.
    /// </summary>
    public string ToKML(string strOffset)
    { 
      StringBuilder sbTmp = new StringBuilder(strOffset + "<Folder>\r\n");
      sbTmp.Append(strOffset + "  <name>" + this.ToID() + "</name>\r\n");
      foreach (OccObserver obs in Observers)
      {
        sbTmp.Append(obs.ToKML(strOffset + "  "));
      };
      sbTmp.Append(strOffset + "</Folder>\r\n");
      return sbTmp.ToString();
    }
    /// <summary>
    /// Builds "yyyy MMM dd : (number) name / star", leaving out the number part when it is 0 or
    /// less, such as the -1 set for a non-numeric number.
    /// </summary>
    public string ToID()
    {
      StringBuilder sbTmp = new StringBuilder(dteEvent.ToString("yyyy MMM dd") + " : ");
      if (lngAsteroidNumber > 0) sbTmp.Append("(" + lngAsteroidNumber.ToString() + ") ");
      sbTmp.Append(strAsteroidName + " / ");
      // When the star name's fifth character is a hyphen, "TYC " is prefixed. A name shorter than
      // five characters throws here.
      if (strStarName[4] == '-') sbTmp.Append("TYC ");
      sbTmp.Append(strStarName);
      return sbTmp.ToString();
    }
    /// <summary>
    /// Fields are joined by ", " in strPositionHeader order. Missing star coordinates become empty
    /// columns, and present ones are printed to nine decimals.
    /// </summary>
    public string ToPosition()
    {
      StringBuilder sbTmp = new StringBuilder(dteEvent.ToString("yyyy MMM dd") + ", ");
      sbTmp.Append(lngAsteroidNumber.ToString() + ", ");
      sbTmp.Append(strAsteroidName + ", ");
      sbTmp.Append(strStarName + ", ");
      sbTmp.Append((dblStarRA.HasValue ? dblStarRA.Value.ToString("0.000000000") : "") + ", ");
      sbTmp.Append((dblStarDE.HasValue ? dblStarDE.Value.ToString("0.000000000") : "") + ", ");
      sbTmp.Append(dblAsteroidParallax.ToString() + ", ");
      sbTmp.Append(dblAsteroidDiameterKM.ToString() + ", ");
      sbTmp.Append(strFitQuality + ", ");
      if (strFitQuality == "0")
      {
        sbTmp.Append(" , , , , , , , , , , ");
      }
      else
      {
        sbTmp.Append(dteMinEvent.ToString("yyyy MMM dd HH:mm:ss") + ", ");
        sbTmp.Append(dblXatMin.ToString() + ", ");
        sbTmp.Append(dblYatMin.ToString() + ", ");
        sbTmp.Append(dblSep.ToString() + ", ");
        sbTmp.Append(dblSepMas_u.ToString() + ", ");
        sbTmp.Append(dblPA.ToString() + ", ");
        sbTmp.Append(dblObsEventHrs.ToString() + ", ");
        sbTmp.Append(dblXatObs.ToString() + ", ");
        sbTmp.Append(dblYatObs.ToString() + ", ");
        sbTmp.Append(dblDays_u.ToString() + ", ");
        sbTmp.Append(lngChords.ToString());
      }
        sbTmp.Append("\r\n");
      return sbTmp.ToString();
    }
  }
}
