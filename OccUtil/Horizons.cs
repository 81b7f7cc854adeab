/*
 * Downloads an orbital-element table and an observer sky-position table for one body from the
 * Horizons batch service, then parses the plain-text replies into lists of OrbitKepler and
 * hEphemeris records. Each Get method checks the request fields, clears its previous result, sends
 * the request and stores the raw text and a UTC timestamp. The matching Decode method then parses
 * only that stored text, so GetElements must run before DecodeElements and GetEphemeris before
 * DecodeEphemeris. Both decoders overwrite the shared BodyNumber and BodyName fields, and any
 * parse failure throws a plain Exception with a descriptive message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace OccUtil
{
	/// <summary>
	/// Holds the request settings, raw replies and decoded results for one body; callers set
	/// BodyID, Start_Time and Stop_Time before calling either Get method.
	/// </summary>
	public class Horizons
	{
		/// <summary>
		/// Address of the batch service that both Get methods query; a run or a test may point it
		/// at another server, such as the stand-in on 127.0.0.1.
		/// </summary>
		public string BatchURL;
		/// <summary>
		/// Inserted verbatim into the COMMAND query value, so it must already be URL-safe; a blank
		/// or whitespace-only value makes both Get methods throw.
		/// </summary>
		public string BodyID;
		/// <summary>
		/// When true, an encoded semicolon (%3b) is appended after BodyID in the COMMAND value of
		/// both requests.
		/// </summary>
		public bool blnAsteroid;
		public DateTime? Start_Time;
		public DateTime? Stop_Time;
		/// <summary>
		/// Left null means both Get methods replace it with one minute and keep that value on the
		/// object.
		/// </summary>
		public TimeSpan? Step_Size;
		/// <summary>
		/// Stays -1 until a decode succeeds; set to 0 when the reply gives only a parenthesised
		/// name with no number.
		/// </summary>
		public long BodyNumber;
		public string BodyName;
		public string responseElements;
		/// <summary>
		/// UTC time the elements reply was received; null before any request and while a request is
		/// in progress.
		/// </summary>
		public DateTime? dteRequestElements;
		public string responseEphemeris;
		public DateTime? dteRequestEphemeris;
		public List<OrbitKepler> lstElements;
		public List<hEphemeris> lstEphemeris;

		/// <summary>
		/// Starts with empty strings rather than null for BodyID and the responses, because the Get
		/// and Decode methods compare and trim them without null checks.
		/// </summary>
		public Horizons ()
		{
			BatchURL = "https://ssd.jpl.nasa.gov/horizons_batch.cgi";
			blnAsteroid = true;
			BodyNumber = -1;
			BodyID=string.Empty;
			BodyName=string.Empty;
			Start_Time=null;
			Stop_Time=null;
			Step_Size=null;
			dteRequestElements=null;
			responseElements = string.Empty;
			dteRequestEphemeris=null;
			responseEphemeris = string.Empty;
			lstElements=new List<OrbitKepler>();
			lstEphemeris=new List<hEphemeris>();
		}

		/// <summary>
		/// Builds the element-table query, performs a blocking GET and returns the whole reply,
		/// also keeping it in responseElements for DecodeElements.
		/// </summary>
		public string GetElements()
		{
			string tmps;
			string url;
			string sStart;
			string sStop;
			string sStep;

			if (BodyID.Trim()==string.Empty) {
				throw new Exception ("No Body ID specified");
			}
			if (!Start_Time.HasValue) {
				throw new Exception ("No Start Time specified");
			}
			if (!Stop_Time.HasValue) {
				throw new Exception ("No Stop Time specified");
			}
			if (!Step_Size.HasValue) {
				Step_Size = new TimeSpan (0, 1, 0);
			}
			// Clears the previous result first, so a failed request leaves no stale reply,
			// timestamp or element list behind.
			dteRequestElements = null;
			responseElements = string.Empty;
			lstElements.Clear ();
			// Produces the date, then %20, the time to milliseconds, then %20TDB, with the space
			// already URL-encoded because the value goes straight into the query.
			sStart = string.Format ("{0:yyyy-MM-dd}%20{0:HH:mm:ss.fff}%20TDB", Start_Time);
			sStop = string.Format ("{0:yyyy-MM-dd}%20{0:HH:mm:ss.fff}%20TDB", Stop_Time);
			// TotalMinutes may be fractional: a 90-second step gives 1.5, so the query carries
			// "1.5%20min".
			sStep = string.Format ("{0}%20min", Step_Size.Value.TotalMinutes);

			url = BatchURL + "?batch=1&COMMAND='" + 
				BodyID + 
				(blnAsteroid ? "%3b" : "") + 
				"'&CENTER='500@10'&MAKE_EPHEM='YES'&TABLE_TYPE='ELEMENTS'&START_TIME='" + sStart + 
				"'&STOP_TIME='" + sStop + 
				"'&STEP_SIZE='" + sStep +
				"'&OUT_UNITS='AU-D'&RANGE_UNITS='AU'&REF_SYSTEM= 'J2000'&REF_PLANE='ECLIPTIC'&TP_TYPE='ABSOLUTE'" +
				"&ELEM_LABELS='YES'&CSV_FORMAT='NO'&OBJ_DATA='YES'";

			// Any network or HTTP failure is rethrown as a plain Exception that keeps only the
			// inner message.
			try {
				var request = (HttpWebRequest)WebRequest.Create (url);
				request.Method = "GET";
				var reqresponse = (HttpWebResponse)request.GetResponse ();

				using (TextReader reader = new StreamReader (reqresponse.GetResponseStream ())) {
					tmps = reader.ReadToEnd ();
				}

			} catch (Exception e) {
				throw new Exception ("Error requesting data from Horizons : [" + e.Message + "]");
			}

			// Set only after the whole body has been read, so a non-null timestamp always matches
			// a complete stored reply.
			dteRequestElements = DateTime.UtcNow;
			responseElements = tmps;
			return tmps;
		}

		/// <summary>
		/// Parses responseElements from top to bottom: solution date and time, body number and
		/// name, orbit source, H and G, then one OrbitKepler for each record between the $$SOE and
		/// $$EOE markers.
		/// </summary>
		public void DecodeElements()
		{
			int idx;
			int idx_end;
			string tmps;


			if (responseElements == string.Empty) {
				throw new Exception ("No elements data to decode.");
			}

			// The solution date runs from after the label to the first underscore; the time that
			// follows is read separately and added to it.
			idx = responseElements.IndexOf ("Soln.date:");
			if (idx < 0) {
				throw new Exception ("No solution date found.");
			}
			idx += "Soln.date: ".Length;
			idx_end = responseElements.IndexOf ("_", idx);
			if ((idx_end < 0) || (idx_end == idx)) {
				throw new Exception ("No solution date found.");
			}
			tmps = responseElements.Substring (idx, idx_end - idx).Trim ();
			DateTime dte;
			if(!DateTime.TryParse(tmps,out dte)){
				throw new Exception ("Error parsing solution date.");
			}

			// The time starts just past the underscore and ends at the next space, then is parsed
			// as a TimeSpan and added to the date.
			idx = idx_end + 1;
			idx_end = responseElements.IndexOf (" ", idx);
			if ((idx_end < 0) || (idx_end == idx)) {
				throw new Exception ("No solution time found.");
			}
			tmps = responseElements.Substring (idx, idx_end - idx).Trim ();
			TimeSpan ts;
			if (!TimeSpan.TryParse (tmps, out ts)) {
				throw new Exception ("Error parsing solution date.");
			} else {
				dte = dte + ts;
			}

			// The name field is the text between the label and "{source:". A field such as "1234
			// Name (code)" gives number 1234 and name "Name", while a field such as "(code)" gives
			// number 0 and the text inside the brackets.
			idx = responseElements.IndexOf ("Target body name:");
			if (idx < 0) {
				throw new Exception ("No Target body name found.");
			}
			idx += "Target body name: ".Length;
			idx_end = responseElements.IndexOf ("{source:", idx);
			if ((idx_end < 0) || (idx_end == idx)) {
				throw new Exception ("No target body name found.");
			}
			tmps = responseElements.Substring (idx, idx_end - idx).Trim ();
			long iii;
			string sss;
			string tmpnum;
			// A leading bracket means there is no number; the first and last characters are
			// dropped to remove the bracket pair.
			if (tmps [0] == '(') {
				iii = 0;
				sss = tmps.Substring (1, tmps.Length - 2);
			} else {
				idx_end = tmps.IndexOf (" ");
				if ((idx_end < 0) || (idx_end == idx)) {
					throw new Exception ("No target body number found.");
				}
				tmpnum = tmps.Substring (0, idx_end);
				if (!long.TryParse (tmpnum, out iii)) {
					throw new Exception ("Error parsing target body number field.");
				} else {
					idx = idx_end + 1;
					// If the name itself is bracketed, the text inside the brackets is taken;
					// otherwise only the first word after the number is kept.
					if (tmps [idx] == '(') {
						sss = tmps.Substring (idx + 1, tmps.Length - idx - 2).Trim ();
					} else {
						idx_end = tmps.IndexOf (" ",idx);
						if (idx_end == -1) {
							sss = tmps.Substring(idx).Trim();
						} else {
							sss = tmps.Substring (idx, idx_end - idx).Trim ();
						}
						if (sss == string.Empty) {
							throw new Exception ("No target body name found.");
						}
					}				
				}
			}
			BodyNumber = iii;
			BodyName = sss;

			// The orbit source is the text inside "{source: ...}", and anything longer than ten
			// characters is rejected.
			idx = responseElements.IndexOf ("{source: ");
			if (idx < 0) {
				throw new Exception ("No orbit source found.");
			}
			idx += "{source: ".Length;
			idx_end = responseElements.IndexOf ("}", idx);
			if ((idx_end < 0) || (idx_end == idx)) {
				throw new Exception ("No orbit source found.");
			}
			string Source = responseElements.Substring (idx, idx_end - idx).Trim ();
			if (Source.Length > 10) {
				throw new Exception ("Orbit Source too long <" + Source + ">.");
			}

			// H and G are read from the single line that starts at " H=" and runs to the end of
			// that line.
			idx = responseElements.IndexOf (" H=");
			if (idx < 0) {
				throw new Exception ("No H and G found.");
			}
			idx_end = responseElements.IndexOf ("\n", idx);
			tmps = responseElements.Substring (idx, idx_end - idx);
			double magH;
			try{
				magH = GetParameter ("H", tmps);
			} catch (Exception e) {
				throw new Exception ("Error extracting H <" + e.Message + ">");
			}
			double magG;
			try{
				magG = GetParameter ("G", tmps);
			}catch (Exception e) {
				throw new Exception ("Error extracting G <" + e.Message + ">");
			}

			// The marker is built from two pieces; the parsing that follows starts on the line
			// after it.
			idx = responseElements.IndexOf ("$$"+"SOE");
			if (idx < 0) {
				throw new Exception ("NO osculating elements found.");
			}

			idx = responseElements.IndexOf ("\n", idx) + 1;
			string tmpLine;
			StringReader aLine = new StringReader (responseElements.Substring (idx));

			double JD;
			OrbitKepler ok;

			try {
				// Each pass consumes one record of five trimmed lines: the epoch line, then
				// EC/QR/IN, OM/W, MA and A. The loop stops at the $$EOE line.
				while ((tmpLine = aLine.ReadLine ()?.Trim()) != null) {
					if (tmpLine == "$$"+"EOE") {
						break;
					}
					ok = new OrbitKepler ();
					idx = tmpLine.IndexOf (" ");
					if (idx < 0) {
						throw new Exception ("Error Decoding osculating epoch <" + tmpLine + ">.");
					}
					tmps = tmpLine.Substring (0, idx);
					if (!double.TryParse (tmps, out JD)) {
						throw new Exception ("Error parsing JD of osculating epoch  <" + tmps + ">.");
					}
					// The leading Julian date up to the first space becomes the record epoch,
					// converted to MJD by Time.JDtoMJD.
					ok.EpochMJD = Time.JDtoMJD (JD);

					if ((tmpLine = aLine.ReadLine ()?.Trim()) == null) {
						throw new Exception ("Unexpected EOF while reading elements.");
					}
					double T;
					try{
						T = GetParameter ("EC", tmpLine);
						ok.Ecc=T;
					} catch (Exception e) {
						throw new Exception ("Error extracting EC from elements <" + e.Message + ">");
					}
					try{
						T = GetParameter ("QR", tmpLine);
						ok.PD=T;
					} catch (Exception e) {
						throw new Exception ("Error extracting QR from elements <" + e.Message + ">");
					}
					try{
						T = GetParameter ("IN", tmpLine);
						ok.Inc=T;
					} catch (Exception e) {
						throw new Exception ("Error extracting IN from elements<" + e.Message + ">.");
					}

					if ((tmpLine = aLine.ReadLine ()?.Trim()) == null) {
						throw new Exception ("Unexpected EOF while reading elements.");
					}
					try{
						T = GetParameter ("OM", tmpLine);
						ok.LongN=T;
					} catch (Exception e) {
						throw new Exception ("Error extracting OM from elements<" + e.Message + ">.");
					}
					try{
						T = GetParameter ("W", tmpLine);
						ok.ArgP=T;
					} catch (Exception e) {
						throw new Exception ("Error extracting W from elements<" + e.Message + ">.");
					}

					if ((tmpLine = aLine.ReadLine ()?.Trim()) == null) {
						throw new Exception ("Unexpected EOF while reading elements.");
					}
					try{
						T = GetParameter ("MA", tmpLine);
						ok.MA=T;
					} catch (Exception e) {
						throw new Exception ("Error extracting MA from elements<" + e.Message + ">.");
					}
						if ((tmpLine = aLine.ReadLine ()?.Trim()) == null) {
							throw new Exception ("Unexpected EOF while reading elements.");
						}
						try{
							T = GetParameter ("A", tmpLine);
							ok.Semi=T;
						} catch (Exception e) {
							throw new Exception ("Error extracting A from elements<" + e.Message + ">.");
						}

						// Body identity, magnitudes, source and fit date are copied the same way
						// into every record from the header values parsed above.
						ok.AstNumber = BodyNumber;
						ok.AstName = BodyName;
						ok.MagH = magH;
						ok.MagG = magG;
						ok.FitSource=Source;
						ok.FitDate=dte;
						ok.FitDir=string.Empty;
						ok.Equinox = 2000.0;
						// The observation range and counts are fixed values here because this
						// reply does not supply them.
						ok.ObsFirst=new DateTime (1800,1,1);
						ok.ObsLast=new DateTime (1800,1,1);
						ok.ObsUsed=0;
						ok.ObsRejected=0;
						ok.ObsSource="MPC, JPL";

						lstElements.Add (ok);


				}
			} finally {
				// The StringReader is disposed even when a malformed record throws partway
				// through, and records added before the failure stay in lstElements.
				if (aLine != null) {
					aLine.Dispose();
				}
			}
		}



		/// <summary>
		/// Finds strTag, then the first "=" after it, skips that sign and one more character, and
		/// parses the text up to the next space or the end of the line. Example: "IN= 5.3" gives
		/// 5.3. The first match of the tag is used, so a short tag such as "A" needs a line where
		/// it appears before any other "A".
		/// </summary>
		private double GetParameter (string strTag, string strLine) {
			int idx;
			if ((idx = strLine.IndexOf (strTag)) < 0) {
				throw new Exception ("Parameter <" + strTag + "> not found in line <" + strLine + ">.");
			}
			if ((idx = strLine.IndexOf ("=",idx+1)) < 0  ) {
				throw new Exception ("no Equals sign after Parameter <" + strTag + "> in line <" + strLine + ">.");
			}
			// Skipping two characters assumes one space follows the equals sign, as in "EC= 0.1".
			idx += 2;
			int idx_end;
			if ((idx_end = strLine.IndexOf (" ", idx)) < 0) {
				idx_end = strLine.Length;
			}
			string tmp = strLine.Substring (idx, idx_end - idx).Trim ();
			double retval;
			if (!double.TryParse (tmp, out retval)) {
				throw new Exception ("Error decoding Parameter <" + strTag + "> in line <" + strLine + ">.");
			}
			return retval;

		}

		/// <summary>
		/// Same validation, reset and blocking GET as GetElements, but it requests an observer
		/// table with quantities 1, 2 and 37 and stores the reply in responseEphemeris for
		/// DecodeEphemeris.
		/// </summary>
		public string GetEphemeris() {

			string tmps;
			string url;
			string sStart;
			string sStop;
			string sStep;

			if (BodyID.Trim()==string.Empty) {
				throw new Exception ("No Body ID specified");
			}
			if (!Start_Time.HasValue) {
				throw new Exception ("No Start Time specified");
			}
			if (!Stop_Time.HasValue) {
				throw new Exception ("No Stop Time specified");
			}
			if (!Step_Size.HasValue) {
				Step_Size = new TimeSpan (0, 1, 0);
			}
			dteRequestEphemeris = null;
			responseEphemeris = string.Empty;
			lstEphemeris.Clear ();
			sStart = string.Format ("{0:yyyy-MM-dd}%20{0:HH:mm:ss.fff}%20TDB", Start_Time);
			sStop = string.Format ("{0:yyyy-MM-dd}%20{0:HH:mm:ss.fff}%20TDB", Stop_Time);
			sStep = string.Format ("{0}%20min", Step_Size.Value.TotalMinutes);

			url = BatchURL + "?batch=1&COMMAND='" + 
				BodyID + 
				(blnAsteroid? "%3b" : "") +
			"'&MAKE_EPHEM='YES'&TABLE_TYPE='OBSERVER'&START_TIME='" +
				sStart +
				"'&STOP_TIME='" + sStop + 
				"'&CENTER='500@399'&STEP_SIZE='" + sStep +
				"'&QUANTITIES='1,2,37'&CAL_FORMAT='CAL'&TIME_DIGITS='SECONDS'&ANG_FORMAT='HMS'&OUT_UNITS='KM-S'&RANGE_UNITS='AU'" + 
				"&SUPPRESS_RANGE_RATE='NO'&SKIP_DAYLT='NO'&EXTRA_PREC='YES'&R_T_S_ONLY='NO'&REF_SYSTEM='J2000'&CSV_FORMAT='NO'&OBJ_DATA='YES'" +
				"&APPARENT='AIRLESS'";

			try {
				var request = (HttpWebRequest)WebRequest.Create (url);
				request.Method = "GET";
				var reqresponse = (HttpWebResponse)request.GetResponse ();

				using (TextReader reader = new StreamReader (reqresponse.GetResponseStream ())) {
					tmps = reader.ReadToEnd ();
				}

			} catch (Exception e) {
				throw new Exception ("Error requesting data from Horizons : [" + e.Message + "]");
			}

			dteRequestEphemeris = DateTime.UtcNow;
			responseEphemeris = tmps;
			return tmps;
		}

		/// <summary>
		/// Parses responseEphemeris into one hEphemeris per data line, reading fixed character
		/// columns whose positions depend on which of three known header lines the reply contains.
		/// </summary>
		public void DecodeEphemeris()
		{
			int idx;
			int idx_end;
			string tmps;

			if (responseEphemeris == string.Empty) {
				throw new Exception ("No ephemeris data to decode.");
			}

			// Uses the same name and number rules as DecodeElements and overwrites BodyNumber and
			// BodyName in the same way.
			idx = responseEphemeris.IndexOf ("Target body name:");
			if (idx < 0) {
				throw new Exception ("No Target body name found.");
			}
			idx += "Target body name: ".Length;
			idx_end = responseEphemeris.IndexOf ("{source:", idx);
			if ((idx_end < 0) || (idx_end == idx)) {
				throw new Exception ("No target body name found.");
			}
			tmps = responseEphemeris.Substring (idx, idx_end - idx).Trim ();
			long iii;
			string sss;
			string tmpnum;
			if (tmps [0] == '(') {
				iii = 0;
				sss = tmps.Substring (1, tmps.Length - 2);
			} else {
				idx_end = tmps.IndexOf (" ");
				if ((idx_end < 0) || (idx_end == idx)) {
					throw new Exception ("No target body number found.");
				}
				tmpnum = tmps.Substring (0, idx_end);
				if (!long.TryParse (tmpnum, out iii)) {
					throw new Exception ("Error parsing target body number field.");
				} else {
					idx = idx_end + 1;
					if (tmps [idx] == '(') {
						sss = tmps.Substring (idx + 1, tmps.Length - idx - 2).Trim ();
					} else {
						idx_end = tmps.IndexOf (" ",idx);
						if (idx_end == -1) {
							sss = tmps.Substring(idx).Trim();
						} else {
							sss = tmps.Substring (idx, idx_end - idx).Trim ();
						}
						if (sss == string.Empty) {
							throw new Exception ("No target body name found.");
						}
					}				
				}
			}
			BodyNumber = iii;
			BodyName = sss;

			idx = responseEphemeris.IndexOf ("{source: ");
			if (idx < 0) {
				throw new Exception ("No orbit source found.");
			}
			idx += "{source: ".Length;
			idx_end = responseEphemeris.IndexOf ("}", idx);
			if ((idx_end < 0) || (idx_end == idx)) {
				throw new Exception ("No orbit source found.");
			}
			string Source = responseEphemeris.Substring (idx, idx_end - idx).Trim ();
			if (Source.Length > 10) {
				throw new Exception ("Orbit Source too long <" + Source + ">.");
			}

			string TimeScale;
			// The header text must match exactly; its seconds, minutes or fractional-seconds form
			// selects SEC, MIN or FFF, and each form shifts every later column by a fixed amount.
			idx = responseEphemeris.IndexOf ("Date__(UT)__HR:MN:SS     R.A._________(ICRF)_________DEC R.A.___(airless-apparent)___DEC SMAA_3sig SMIA_3sig    Theta Area_3sig");
			if (idx >= 0) {
                TimeScale = "SEC";
            } else {
                idx = responseEphemeris.IndexOf ("Date__(UT)__HR:MN     R.A._________(ICRF)_________DEC R.A.___(airless-apparent)___DEC SMAA_3sig SMIA_3sig    Theta Area_3sig");
                if (idx >= 0) {
                    TimeScale = "MIN";
                } else {
                    idx = responseEphemeris.IndexOf ("Date__(UT)__HR:MN:SC.fff     R.A._________(ICRF)_________DEC R.A.___(airless-apparent)___DEC SMAA_3sig SMIA_3sig    Theta Area_3sig");
                    if (idx >= 0) {
                        TimeScale = "FFF";
                    } else {
                        throw new Exception ("No ephemeris header line found.");
                    }
                }
            }

			idx = responseEphemeris.IndexOf ("$$"+"SOE");
			if (idx < 0) {
				throw new Exception ("NO ephemeris data found.");
			}

			idx = responseEphemeris.IndexOf ("\n", idx) + 1;
			string tmpLine;
			int R_hr;
			int R_min;
			double R_sec;
			int D_sgn;
			int D_deg;
			int D_min;
			double D_sec;
			int iStart;
			int iMinStart;
			int iSecStart;
			int iLength;
			double SMAA_3sig;

			DateTime dte_UTC;
			hEphemeris he;

			StringReader aLine = new StringReader (responseEphemeris.Substring (idx));

			try {
				// Lines are not trimmed here, unlike in DecodeElements, because every field is
				// located by its absolute column position.
				while ((tmpLine = aLine.ReadLine ()) != null) {
					if (tmpLine == "$$"+"EOE") {
						break;
					}
					he = new hEphemeris ();
					// The date and time are read from the twenty characters starting at column 1.
					tmps = tmpLine.Substring (1, 20);
					if (!DateTime.TryParse (tmps, out dte_UTC)) {
						throw new Exception ("Error decoding date field of ephemeris data.");
					}
					he.Date = dte_UTC;
					if (TimeScale == "SEC") {
						iStart = 26;
						iMinStart=29;
						iSecStart=32;
						iLength=9;
					} else if (TimeScale == "MIN") {
                        iStart = 23;
						iMinStart=26;
						iSecStart=29;
						iLength=9;
						
					} else {
                        iStart = 30;
						iMinStart=33;
						iSecStart=36;
						iLength=9;
					}
					
					if(!int.TryParse(tmpLine.Substring(iStart,2),out R_hr)){
						throw new Exception("Error decoding hrs of Astrometric_RA");
					}
					if(!int.TryParse(tmpLine.Substring(iMinStart,2),out R_min)){
						throw new Exception("Error decoding min of Astrometric_RA");
					}
					if(!double.TryParse(tmpLine.Substring(iSecStart,iLength),out R_sec)){
						throw new Exception("Error decoding sec of Astrometric_RA");
					}
					// Converts hours, minutes and seconds to degrees: 12h 30m 36s gives (12 + 0.5
					// + 0.01) × 15 = 187.65.
					he.Astrometric_RA = ((double)R_hr + (double)R_min / 60.0 + R_sec/ 3600)*15.0;

					if (TimeScale == "SEC") {
						iStart = 42;
						iMinStart=46;
						iSecStart=49;
						iLength=8;
					} else if (TimeScale == "MIN") {
						iStart = 39;
						iMinStart=43;
						iSecStart=46;
						iLength=8;
						
					} else {
						iStart = 46;
						iMinStart=50;
						iSecStart=53;
						iLength=8;
					}					

					// The sign is its own column, so the degrees are parsed as an unsigned number
					// and negated afterwards. Example: "-05 30 00.0" gives 5.5, which becomes
					// -5.5.
					if (tmpLine.Substring (iStart, 1) == "-") {
						D_sgn = -1;
					} else {
						D_sgn = 1;
					}
					if(!int.TryParse(tmpLine.Substring(iStart+1,2),out D_deg)){
						throw new Exception("Error decoding hrs of Astrometric_DE");
					}
					if(!int.TryParse(tmpLine.Substring(iMinStart,2),out D_min)){
						throw new Exception("Error decoding min of Astrometric_DE");
					}
					if(!double.TryParse(tmpLine.Substring(iSecStart,iLength),out D_sec)){
						throw new Exception("Error decoding sec of Astrometric_DE");
					}
					he.Astrometric_DE = (double)D_deg+D_min/60.0+D_sec/3600.0;
					if (D_sgn < 0) {
						he.Astrometric_DE=-he.Astrometric_DE;
					}

					// The three uncertainty values (major axis, minor axis and angle) are read
					// from fixed columns for each header form.
					if (TimeScale == "SEC") {
						tmps = tmpLine.Substring (90, 9);
					} else if (TimeScale == "MIN") {
						tmps = tmpLine.Substring (87, 9);
					} else {
						tmps = tmpLine.Substring (94, 9);
					}
					if (!double.TryParse (tmps, out SMAA_3sig)) {
						throw new Exception ("Error major axis  <" + tmps + ">.");
					}
					he.Major_3sig = SMAA_3sig;

					if (TimeScale == "SEC") {
						tmps = tmpLine.Substring (100, 9);
					} else if (TimeScale == "MIN") {
						tmps = tmpLine.Substring (97, 9);
					} else {
						tmps = tmpLine.Substring (104, 9);
					}
										if (!double.TryParse (tmps, out SMAA_3sig)) {
						throw new Exception ("Error minor axis  <" + tmps + ">.");
					}
					he.Minor_3sig = SMAA_3sig;

					if (TimeScale == "SEC") {
						tmps = tmpLine.Substring (110, 8);
					} else if (TimeScale == "MIN") {
						tmps = tmpLine.Substring (107, 8);
					} else {
						tmps = tmpLine.Substring (114, 8);
					}
					if (!double.TryParse (tmps, out SMAA_3sig)) {
						throw new Exception ("Error PA  <" + tmps + ">.");
					}
					he.PA_3sig = SMAA_3sig;

				// Entries are added in reply order, and a parse error leaves earlier entries in
				// the list.
				lstEphemeris.Add (he);
				}
			} finally {
				if (aLine != null) {
					aLine.Dispose();
				}
			}

		}
	}
}
