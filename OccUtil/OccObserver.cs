/*
 * Fills an observer record from a parsed element tree, then writes that record out as a KML
 * placemark. FromXMLe walks the Observer element's children. It splits each ID, Conditions, D and
 * R child into fields with StringUtil.ParsePSV and turns fixed-column sign/degree/minute/second
 * and hour/minute/second text into decimal degrees and decimal hours. ToKML reads only the stored
 * public fields, so it gives meaningful output only after FromXMLe has set them. Every parse
 * failure is raised as an ArgumentException naming the element and the value that failed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace OccUtil {

  /// <summary>
  /// Holds one observer's site and timing values as public fields. FromXMLe never clears them, so a
  /// value the element does not supply keeps its default (0 or null) or whatever an earlier call
  /// left there.
  /// </summary>
  public class OccObserver   {

    public long lngNumber;
    public string strName;
    public string strEvent;

    public double dblLongDeg;
    public double dblLatDeg;
    public double dblAltMeters;
    public string strDatum;

    /// <summary>
    /// Decimal UT hours taken from the D element, e.g. "12 34 56.78" gives about 12.58244.
    /// </summary>
    public double dblDisappearUT;
    public double dblDisappearErr;
    public string strDEventCode;
    public double dblPE_D;
    public int? intWeightD;
    public string strPlotCodeD;

    public double dblReappearUT;
    public double dblReappearErr;
    public double dblPE_R;
    public string strREventCode;
    public int? intWeightR;
    public string strPlotCodeR;

    public string strMethodCode;
    public string strTimeSource;
    public double dblTimeAdjust;


/// <summary>
/// Reads every child of an Observer element in document order. Unrecognised tags are skipped, and a
/// repeated tag overwrites the values set by the earlier one.
/// </summary>
public void FromXMLe(xElement xmlObs) {

  List<string> fields;
  string strFld;
  string strFld1;

  double dblHour;
  double dblDeg;
  double dblMin;
  double dblSec;
  

  if( xmlObs.tag != "Observer") {
    ArgumentException ae = new System.ArgumentException("XML object is not an Observer.");
    throw ae;
  }


  // Null and empty child lists are both rejected, so an Observer with no content fails rather than
  // returning with nothing set.
  if( xmlObs.child == null) {
    throw new System.ArgumentException("XML object has no properties for Event.");
  }
  if( xmlObs.child.Count == 0) {
    throw new System.ArgumentException("XML object has no properties for Event.");
  }


 foreach(xElement el in xmlObs.child ) {
    
    switch ( el.tag ) {
      case "ID" :
        fields = StringUtil.ParsePSV(el.content);
        // At least 14 fields are needed because the datum, method and time-source values are read
        // from indexes 9, 12 and 13.
        if ( fields.Count < 14) 
          { throw new System.ArgumentException("Not enough PSV fields in <ID> element of <Observer>."); }


        if( !long.TryParse(fields[0],out lngNumber) ) 
          { throw new System.ArgumentException("Error parsing sequence number in <ID> element of <Observer>."); }
        

        // can't filter for too long.
        strName = fields[1].Trim();


        // Longitude is fixed-column text: column 0 holds the sign, 1–3 the degrees, 5–6 the
        // minutes, and 8 onward the seconds. Blank parts count as zero. A string too short for
        // these offsets throws inside the try and is reported as a longitude error.
        try {
          strFld = fields[6].Substring(1,3).Trim();
          if(strFld.Length == 0){ 
            dblDeg = 0.0;
          } else {
            dblDeg = Double.Parse(strFld);
          }

          strFld = fields[6].Substring(5,2).Trim();
          if(strFld.Length == 0){ 
            dblMin = 0.0;
          } else {
            dblMin = Double.Parse(strFld);
          }

          strFld = fields[6].Substring(8).Trim();
          if(strFld.Length == 0 || strFld == "."){ 
            dblSec = 0.0;
          } else {
            if(strFld[0] == '.') {
              dblSec = Double.Parse("0" + strFld);
            } else {
              dblSec = Double.Parse(strFld);
            }
          }

        } catch {
          throw new System.ArgumentException("Error parsing Longitude in <ID> element of <Observer>.");
        }
        // The sign applies to the whole value, so "-122 30 00" gives -(122 + 30/60 + 0) = -122.5.
        // Any character other than '-' in column 0 is treated as positive.
        if( fields[6].Substring(0,1) == "-" ) {
          dblLongDeg = -(dblDeg + dblMin/60.0 + dblSec/3600.0);
        } else {
          dblLongDeg = dblDeg + dblMin/60.0 + dblSec/3600.0;
        }



        // Latitude uses narrower columns than longitude: 1–2 degrees, 4–5 minutes, 7 onward
        // seconds. For example "-33 52 04" gives -(33 + 52/60 + 4/3600) ≈ -33.8678.
        try {
          strFld = fields[7].Substring(1,2).Trim();
          if(strFld.Length == 0){ 
            dblDeg = 0.0;
          } else {
            dblDeg = Double.Parse(strFld);
          }

          strFld = fields[7].Substring(4,2).Trim();
          if(strFld.Length == 0){ 
            dblMin = 0.0;
          } else {
            dblMin = Double.Parse(strFld);
          }

          strFld = fields[7].Substring(7).Trim();
          if(strFld.Length == 0 || strFld == "."){ 
            dblSec = 0.0;
          } else {
            if(strFld[0] == '.') {
              dblSec = Double.Parse("0" + strFld);
            } else {
              dblSec = Double.Parse(strFld);
            }
          }

        } catch {
          throw new System.ArgumentException("Error parsing Latitude in <ID> element of <Observer>.");
        }
        if( fields[7].Substring(0,1) == "-" ) {
          dblLatDeg = -(dblDeg + dblMin/60.0 + dblSec/3600.0);
        } else {
          dblLatDeg = dblDeg + dblMin/60.0 + dblSec/3600.0;
        }

        
        // A blank altitude becomes 0, but non-numeric text is an error rather than a default.
        strFld = fields[8].Trim();
        if( strFld.Length == 0 ) {
          dblAltMeters = 0.0;
        } else if( !double.TryParse(strFld, out dblAltMeters)) {
          throw new System.ArgumentException("Error parsing Altitude in <ID> element of <Observer>.");
        }

        strDatum = fields[9].Trim();
        strMethodCode = fields[12].Trim();
        strTimeSource = fields[13].Trim();
        
        
        break;

      case "Conditions" :
        fields = StringUtil.ParsePSV(el.content);
        if ( fields.Count < 5) 
          { throw new System.ArgumentException("Not enough PSV fields in <Conditions> element of <Observer>."); }


        // Five fields must be present even though only field 3, the time adjustment, is read;
        // blank means no adjustment.
        strFld = fields[3].Trim();
        if( strFld == String.Empty ) {
          dblTimeAdjust = 0.0;
        } else if( !double.TryParse(strFld, out dblTimeAdjust)) {
          throw new System.ArgumentException("Error parsing Time Adjustment from  <Conditions> element of <Observer>.");
        }

        break;


      case "D" :
        fields = StringUtil.ParsePSV(el.content);
        if ( fields.Count < 6) 
          { throw new System.ArgumentException("Not enough PSV fields in <D> element of <Observer>."); }

        // The time is fixed-column: 0–1 hours, 3–4 minutes, 6 onward seconds. So "12 34 56.78"
        // gives 12 + 34/60 + 56.78/3600 ≈ 12.58244 hours.
        strFld = fields[0];
        try {
          strFld1 = strFld.Substring(0,2).Trim();
          if(strFld1.Length == 0){ 
            dblHour = 0.0;
          } else {
            dblHour = Double.Parse(strFld1);
          }
          strFld1 = strFld.Substring(3,2).Trim();
          if(strFld1.Length == 0){ 
            dblMin = 0.0;
          } else {
            dblMin = Double.Parse(strFld1);
          }
          strFld1 = strFld.Substring(6).Trim();
          if(strFld1.Length == 0 || strFld1 == "."){ 
            dblSec = 0.0;
          } else {
            dblSec = Double.Parse(strFld1);
          }

        } catch {
          throw new System.ArgumentException("Error parsing time from  <D> element of <Observer>.");
        }

        dblDisappearUT = dblHour + dblMin/60.0 + dblSec/3600.0; 
        // The event code is stored as given; ToKML tests it for "D", "d" or "P" to classify the
        // observation.
        strDEventCode = fields[1].Trim();

        strFld = fields[2].Trim();
        if( strFld.Length == 0 ) {
          dblDisappearErr = 0.0;
        } else if( !double.TryParse(strFld, out dblDisappearErr)) {
          throw new System.ArgumentException("Error parsing time accuracy from  <D> element of <Observer>.");
        }
        
        strFld = fields[3].Trim();
        if( strFld.Length == 0 ) {
          dblPE_D = 0.0;
        } else if( !double.TryParse(strFld, out dblPE_D)) {
          throw new System.ArgumentException("Error parsing PEqn from  <D> element of <Observer>.");
        }
       
        break;

      case "R" :
        fields = StringUtil.ParsePSV(el.content);
        if ( fields.Count < 6) 
          { throw new System.ArgumentException("Not enough PSV fields in <R> element of <Observer>."); }

        // Uses the same columns and conversion as the D time above.
        strFld = fields[0];
        try {
          strFld1 = strFld.Substring(0,2).Trim();
          if(strFld1.Length == 0){ 
            dblHour = 0.0;
          } else {
            dblHour = Double.Parse(strFld1);
          }
          strFld1 = strFld.Substring(3,2).Trim();
          if(strFld1.Length == 0){ 
            dblMin = 0.0;
          } else {
            dblMin = Double.Parse(strFld1);
          }
          strFld1 = strFld.Substring(6).Trim();
          if(strFld1.Length == 0 || strFld1 == "."){ 
            dblSec = 0.0;
          } else {
            dblSec = Double.Parse(strFld1);
          }

        } catch {
          throw new System.ArgumentException("Error parsing time from  <R> element of <Observer>.");
        }

        dblReappearUT = dblHour + dblMin/60.0 + dblSec/3600.0; 
        strREventCode = fields[1].Trim();
        
        strFld = fields[2].Trim();
        if( strFld.Length == 0 ) {
          dblReappearErr = 0.0;
        } else if( !double.TryParse(strFld, out dblReappearErr)) {
          throw new System.ArgumentException("Error parsing time accuracy from  <R> element of <Observer>.");
        }
        
        strFld = fields[3].Trim();
        if( strFld.Length == 0 ) {
          dblPE_R = 0.0;
        } else if( !double.TryParse(strFld, out dblPE_R)) {
          throw new System.ArgumentException("Error parsing PEqn from  <R> element of <Observer>.");
        }

        break;

    }

  }



}


/// <summary>
/// Builds one Placemark, prefixing every line with strOffset so it can nest inside a larger KML
/// document at the caller's indentation.
/// </summary>
public string ToKML(string strOffset) {
  
  string strItem;
  StringBuilder strKML = new StringBuilder(strOffset + "<Placemark>\r\n");
  
  // A disappearance or reappearance code in either case marks a positive observation and takes
  // precedence over a partial "P". Only uppercase "P" counts as partial, and anything else is
  // negative.
  if(strDEventCode == "D" || strDEventCode == "d" || strREventCode == "R" || strREventCode == "r") {
    strItem = "(+)";
    if(strDEventCode == "D" || strDEventCode == "d") {
      // Adding the hours to a fixed midnight lets DateTime format them. Seconds are truncated, and
      // values of 24 or more wrap, so 25.5 prints 01:30:00.
      strItem += String.Format(" D {0:HH}:{0:mm}:{0:ss} ", new DateTime(2000,1,1).AddHours(dblDisappearUT));
    }
    if(strREventCode == "R" || strREventCode == "r") {
      strItem += String.Format(" R {0:HH}:{0:mm}:{0:ss} ", new DateTime(2000,1,1).AddHours(dblReappearUT));
    }
  } else if(strDEventCode == "P" || strREventCode == "P") {
    strItem = "(p)";
  } else {
    strItem = "(-)";
  }
    
      // The status tag sits outside the CDATA section, while the observer name and strEvent sit
      // inside it, so markup characters in the name are not parsed.
      strKML.Append(strOffset + "  <description>" + strItem + "<![CDATA[" + strName + ": " + strEvent + "]]></description>\r\n");
      strKML.Append(strOffset + "  <name>" + lngNumber.ToString() + "</name>\r\n");
      strKML.Append(strOffset + "  <Style>\r\n");
      strKML.Append(strOffset + "    <IconStyle>\r\n");
      // Repeats the classification above, mapped to KML colours in aabbggrr order: opaque red for
      // positive, opaque green for partial, white for negative.
      if(strDEventCode == "D" || strDEventCode == "d" || strREventCode == "R" || strREventCode == "r") {
        strItem = "ff0000ff";
      } else if(strDEventCode == "P" || strREventCode == "P") {
        strItem = "ff00ff00";
      } else {
        strItem = "ffffffff";
      }
      strKML.Append(strOffset + "      <color>" + strItem + "</color>\r\n");
    strKML.Append(strOffset + "    </IconStyle>\r\n");
    strKML.Append(strOffset + "  </Style>\r\n");
    strKML.Append(strOffset + "  <Point>\r\n");
      strKML.Append(strOffset + "    <coordinates> ");
      // KML expects longitude before latitude, and altitude is written as 0 rather than
      // dblAltMeters.
      strKML.Append(dblLongDeg.ToString(CultureInfo.InvariantCulture) + ", " + dblLatDeg.ToString(CultureInfo.InvariantCulture) + ",0");
      strKML.Append(strOffset + "    </coordinates>\r\n");
    strKML.Append(strOffset + "  </Point>\r\n");
  strKML.Append(strOffset + "</Placemark>\r\n");
 
return strKML.ToString();
} // ToKML


  } // class

} // OccUtil
