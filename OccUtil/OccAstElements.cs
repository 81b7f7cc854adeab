/*
 * Loads an asteroid orbital-element catalogue into memory, finds entries in it, and writes the
 * whole catalogue back in the format it was read in. OccAstFile.Open reads the first line to tell
 * a comma-separated file from a fixed-width one, then decodes every record into an OccAstRecord
 * and keeps them in lstElements. Find searches that list by number, using a binary search over the
 * leading numbered block, and then by name. WriteAll encodes each record with OccAstRecord.Encode
 * and writes it back to the file path Open stored. OccAstDiam decodes and encodes the separate
 * 25-character diameter records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using OccUtil;

namespace OccUtil {

    /// <summary>
    /// Holds one asteroid's elements in memory. Decode fills it from either file layout and Encode
    /// turns it back into a line in either layout, so the two methods must agree on field order and
    /// column positions.
    /// </summary>
    public class OccAstRecord {
        /// <summary>
        /// Num is -1 when the record holds no valid data: the constructor sets it, and every Decode
        /// failure sets it. A value of 0 means an unnumbered object and a positive value is a
        /// catalogue number. Encode refuses to run while Num is negative.
        /// </summary>
        public long      Num = 0;
        public string    Name;
        public double    EpochMJD;
        /// <summary>
        /// MA is null when the record held the text "0" for mean anomaly.
        /// </summary>
        public double?   MA;
        public double    ArgP;
        public double    LongN;
        public double    Inc;
        public double    Ecc;
        /// <summary>
        /// Semi may be null only when Ecc is above 0.97; Decode throws if it is blank for any
        /// smaller eccentricity.
        /// </summary>
        public double?   Semi;
        public double?   MagH;
        public double?   MagG;
        public double?   DiamMax;
        public double?   DiamMin;
        public string    DiamSrc;
        public double?   PEU;
        public long      RingCount;
        public long      MoonCount;
        public string    OrbitSource;
        public string    OrbitDate;
        public string    Taxonomy;
        /// <summary>
        /// Decode requires at least this many CSV columns, which are indexes 0 to 19. The optional
        /// taxonomy column at index 20 is read only when present, so the header below names 21
        /// columns.
        /// </summary>
        internal const int CSV_Count = 20;
        /// <summary>
        /// WriteAll writes this header as the first line of a CSV file, and Open skips the first
        /// line of a CSV file for the same reason.
        /// </summary>
        internal const string CSV_Header = "Num,Name,year,month,day,MA,perih,node,i,e,a,H0,G,Dia,DiaSrc,PEU,#Rings,#Moons,OrbSrc,OrbDate,Class";

        /// <summary>
        /// Starts with Num at -1, so a new record counts as empty until Decode succeeds or CopyFrom
        /// runs.
        /// </summary>
        public OccAstRecord () {
            Num = -1;
            Taxonomy = String.Empty;
        }

        /// <summary>
        /// Copies every field, nullable ones included, from oeFrom. The string fields share the
        /// same immutable string objects, so no field of this record stays linked to oeFrom in a
        /// way that later edits could affect.
        /// </summary>
        public void CopyFrom (OccAstRecord oeFrom) {
            if (oeFrom == null) throw new ArgumentException ("OccAstRecord.CopyFrom called on null object.");
            Num         = oeFrom.Num;
            Name        = oeFrom.Name;
            EpochMJD    = oeFrom.EpochMJD;
            MA          = oeFrom.MA;
            ArgP        = oeFrom.ArgP;
            LongN       = oeFrom.LongN;
            Inc         = oeFrom.Inc;
            Ecc         = oeFrom.Ecc;
            Semi        = oeFrom.Semi;
            MagH        = oeFrom.MagH;
            MagG        = oeFrom.MagG;
            DiamMax     = oeFrom.DiamMax;
            DiamMin     = oeFrom.DiamMin;
            DiamSrc     = oeFrom.DiamSrc;
            PEU         = oeFrom.PEU;
            RingCount   = oeFrom.RingCount;
            MoonCount   = oeFrom.MoonCount;
            OrbitSource = oeFrom.OrbitSource;
            OrbitDate   = oeFrom.OrbitDate;
            Taxonomy    = oeFrom.Taxonomy;
        }

        /// <summary>
        /// Fills every field from one record line. Each field is cut from fixed column positions
        /// for Fixed4, or taken from a parsed CSV column. The field is trimmed, checked for blank,
        /// and then parsed, and any failure sets Num to -1 before it throws. Fields assigned before
        /// the failure keep their new values.
        /// </summary>
        internal void Decode (string strRecord, OccAstFile.FileTypes FileType) {

            // A Fixed4 record must be exactly RecordSize characters, line ending included, because
            // Read always passes a full 145-byte block.
            if (FileType == OccAstFile.FileTypes.Fixed4) {
                if (strRecord.Length != OccAstFile.RecordSize) throw new ArgumentException ("Decode error: input string wrong length for Occult Asteroid element record.");
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                // A CSV line shorter than 19 characters cannot hold the 19 commas that separate 20
                // columns, so it is rejected before parsing.
                if (strRecord.Length < 19) throw new ArgumentException ("Decode error: record of asteroid elements file too short.");
            }
            // Fields stays null for Fixed4 and is only indexed inside CSV branches.
            List<string> Fields = null;
            if (FileType == OccAstFile.FileTypes.CSV) {
                Fields = StringUtil.ParseCSV(strRecord);
                if (Fields.Count < CSV_Count) throw new Exception ("Decode error: wrong number of fields in CSV format file.");
            }
            string strNum = String.Empty;
            if      (FileType == OccAstFile.FileTypes.Fixed4) strNum      = strRecord.Substring (   0,  7).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strNum      = Fields[0];
            // A blank number field is allowed and marks an unnumbered object.
            if   (strNum == String.Empty) Num = 0;
            else {
                if (!Int64.TryParse (strNum, out Num)) {
                    Num = -1; throw new ArgumentException ("Error decoding asteroid number.");
                }
            } 
            if   (FileType == OccAstFile.FileTypes.Fixed4) Name = strRecord.Substring ( 8, 16).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    Name = Fields[1].Trim();
            // A name is required in both formats; blank names reject the whole record.
            if   (Name == String.Empty) {Num = -1; throw new ArgumentException ("No asteroid name in record.");}
            string strYear  = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strYear  = strRecord.Substring (25, 4).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strYear  = Fields[2];
            if   (strYear  == String.Empty) {Num = -1; throw new ArgumentException ("No Year in Osculating Epoch");}
            int Year;
            if (!Int32.TryParse (strYear, out Year)) {Num = -1; throw new ArgumentException ("Error decoding Year of Osculating Epoch.");}
            string strMonth = String.Empty;
            if      (FileType == OccAstFile.FileTypes.Fixed4) strMonth = strRecord.Substring (29,  2).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strMonth   = Fields[3];
            if      (strMonth == String.Empty) {Num = -1; throw new ArgumentException ("No Month in Osculating Epoch");}
            int Month;
            if (!Int32.TryParse (strMonth, out Month)) {Num = -1; throw new ArgumentException ("Error decoding Month of Osculating Epoch.");}
            string strDay   = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strDay   = strRecord.Substring (31,  8).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strDay   = Fields[4];
            if   (strDay   == "") {Num = -1; throw new ArgumentException ("No Day in Osculating Epoch");}
            double Day;
            if (!Double.TryParse (strDay, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Day)) {Num = -1; throw new ArgumentException ("Error decoding Day of Osculating Epoch.");}
            // The epoch is built as the MJD of the first day of the month plus the day offset. For
            // example, year 2020, month 5 and day 15.5 give the MJD of 2020-05-01 plus 14.5. A day
            // value past the end of the month therefore still gives an MJD instead of throwing.
            DateTime dtEpoch = new DateTime (Year, Month, 1);
            EpochMJD = Time.CalToMJD (dtEpoch);
            EpochMJD += Day - 1.0;  // cal to mjd returns day 1 as mjd = xx.0000000
            string strMA    = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strMA    = strRecord.Substring (39, 11).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strMA    = Fields[5];
            if   (strMA    == "") {Num = -1; throw new ArgumentException ("No Mean Anomaly parameter.");}
            // The exact text "0" means no mean anomaly and becomes null. Any other text must parse
            // as a number.
            if   (strMA    == "0") MA = null;
            else {
                double Mtmp;
                if (!Double.TryParse (strMA, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Mtmp)) {Num = -1; throw new ArgumentException ("Error decoding Mean Anomaly.");}
                MA = Mtmp;
            }
            string strArgP  = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strArgP  = strRecord.Substring (50, 11).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strArgP    = Fields[6];
            if   (strArgP  == "") {Num = -1; throw new ArgumentException ("No ArgP parameter.");}
            if (!Double.TryParse (strArgP, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ArgP)) {Num = -1; throw new ArgumentException ("Error decoding ArgP.");}
            string strLongN = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strLongN = strRecord.Substring (61, 11).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strLongN   = Fields[7];
            if   (strLongN == "") {Num = -1; throw new ArgumentException ("No LongN parameter.");}
            if (!Double.TryParse (strLongN, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out LongN)) {Num = -1; throw new ArgumentException ("Error decoding LongN.");}
            string strInc   = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strInc   = strRecord.Substring (72, 11).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strInc   = Fields[8];
            if   (strInc   == "") {Num = -1; throw new ArgumentException ("No Inc parameter.");}
            if (!Double.TryParse (strInc, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Inc)) {Num = -1; throw new ArgumentException ("Error decoding Inc.");}
            string strEcc   = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strEcc   = strRecord.Substring (83, 11).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strEcc   = Fields[9];
            if   (strEcc   == "") {Num = -1; throw new ArgumentException ("No Ecc parameter.");}
            if (!Double.TryParse (strEcc, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Ecc)) {Num = -1; throw new ArgumentException ("Error decoding Ecc.");}
            string strSemi  = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strSemi  = strRecord.Substring ( 94, 13).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strSemi    = Fields[10];
            // A blank semi-major axis is accepted only for near-parabolic orbits. With Ecc 0.99 it
            // becomes null; with Ecc 0.5 the record is rejected.
            if   (strSemi  == "") {
                if (Ecc > 0.97) Semi = null;
                else {Num = -1; throw new ArgumentException ("No value for Semi-major axis when Ecc <= 0.97.");}
            }
            else {
                double Stmp;
                if (!Double.TryParse (strSemi, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Stmp)) {Num = -1; throw new ArgumentException ("Error decoding Semi.");}
                Semi = Stmp;
            }
            string strMagH  = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strMagH  = strRecord.Substring (107,  6).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strMagH    = Fields[11];
            // MagH, MagG, DiamMax, DiamMin and PEU are optional: a blank field becomes null
            // instead of an error.
            if   (strMagH  == "") MagH = null;
            else {
                double MHtmp;
                if (!Double.TryParse (strMagH, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out MHtmp)) {Num = -1; throw new ArgumentException ("Error decoding MagH.");}
                MagH = MHtmp;
            }
            string strMagG = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strMagG  = strRecord.Substring (113,  6).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strMagG    = Fields[12];
            if   (strMagG  == "") MagG  = null;
            else {
                double MGtmp;
                if (!Double.TryParse (strMagG, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out MGtmp)) {Num = -1; throw new ArgumentException ("Error decoding MagG.");}
                MagG = MGtmp;
            }
            string strDiamMax = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strDiamMax = strRecord.Substring (119, 7).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strDiamMax = Fields[13];
            if   (strDiamMax == "") DiamMax = null;
            else {                double DMtmp;
                if (!Double.TryParse (strDiamMax, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out DMtmp)) {Num = -1; throw new ArgumentException ("Error decoding DiamMax.");}
                DiamMax = DMtmp;
            }
            string strDiamMin = String.Empty;
            // The CSV layout has no minimum-diameter column, so DiamMin is always null for CSV
            // records.
            if   (FileType == OccAstFile.FileTypes.Fixed4) strDiamMin = strRecord.Substring (126, 7).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strDiamMin = "";
            if   (strDiamMin == "") DiamMin = null;
            else {
                double DMtmp;
                if (!Double.TryParse (strDiamMin, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out DMtmp)) {Num = -1; throw new ArgumentException ("Error decoding DiamMin.");}
                DiamMin = DMtmp;
            }
            // DiamSrc is stored as trimmed text without checks; Encode later rejects values longer
            // than 2 characters.
            if   (FileType == OccAstFile.FileTypes.Fixed4) DiamSrc  = strRecord.Substring (133,  2).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    DiamSrc    = Fields[14].Trim();
            string strPEU = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strPEU   = strRecord.Substring (135,  6).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strPEU   = Fields[15];
            if   (strPEU   == "") PEU   = null;
            else {
                double PEUtmp;
                if (!Double.TryParse (strPEU, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out PEUtmp)) {Num = -1; throw new ArgumentException ("Error decoding PEU.");}
                PEU = PEUtmp;
            }
            string strRings = String.Empty;
            // Ring and moon counts each occupy a single column in Fixed4, so only 0 to 9 fit. A
            // blank count means zero.
            if   (FileType == OccAstFile.FileTypes.Fixed4) strRings = strRecord.Substring (141,  1).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strRings = Fields[16];
            if   (strRings == "") RingCount = 0;
            else {
                if (!Int64.TryParse (strRings, out RingCount)) {Num = -1; throw new ArgumentException ("Error decoding RingCount.");}
            }
            string strMoons = String.Empty;
            if   (FileType == OccAstFile.FileTypes.Fixed4) strMoons = strRecord.Substring (142,  1).Trim();
            else if (FileType == OccAstFile.FileTypes.CSV)    strMoons = Fields[17];
            if   (strMoons == "") MoonCount = 0;
            else {
                if (!Int64.TryParse (strMoons, out MoonCount)) {Num = -1; throw new ArgumentException ("Error decoding MoonCount.");}
            }
            // Orbit source and orbit date exist only in the CSV layout; Fixed4 records get empty
            // strings.
            if   (FileType == OccAstFile.FileTypes.Fixed4) OrbitSource = String.Empty;
            else if (FileType == OccAstFile.FileTypes.CSV)    OrbitSource = Fields[18];
            if   (FileType == OccAstFile.FileTypes.Fixed4) OrbitDate = String.Empty;
            else if (FileType == OccAstFile.FileTypes.CSV)    OrbitDate = Fields[19];
            // Taxonomy is read only from a CSV record with more than CSV_Count columns. Otherwise
            // it keeps its current value, which the constructor sets to empty.
            if   (FileType == OccAstFile.FileTypes.Fixed4) OrbitDate = String.Empty;
            else if (FileType == OccAstFile.FileTypes.CSV && Fields.Count > CSV_Count) Taxonomy = Fields[CSV_Count];
        }

        /// <summary>
        /// Builds the line by appending one field at a time in Decode's order. For Fixed4 each
        /// field is padded or cut to its column width so the line totals RecordSize characters. For
        /// CSV each field after Num is preceded by a comma, and null values become empty columns.
        /// </summary>
        internal string Encode (OccAstFile.FileTypes FileType) {
            // convert the fields in the record to a string that's either fixed-width or CSV.
            if (Num < 0) throw new ArgumentException ("No data to encode.");
            System.Text.StringBuilder sbTmp = new System.Text.StringBuilder();
            // Num is right-aligned in 7 characters, columns 0 to 6. It is not truncated, so
            // numbers wider than 7 digits shift every later column.
            if (FileType == OccAstFile.FileTypes.Fixed4) sbTmp.Append (String.Format ("{0,7}", Num));
            else if (FileType == OccAstFile.FileTypes.CSV)    sbTmp.Append (String.Format ("{0}",   Num));
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // The name is cut or padded to exactly 16 characters after a separating space,
                // filling columns 7 to 23.
                if (Name.Length > 16) sbTmp.Append (" " + Name.Substring (0, 16));
                else                sbTmp.Append (" " + Name.PadRight (16));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (String.Format (",{0}", Name));
            DateTime dtEpoch = Time.MJDtoCal (EpochMJD);
            if (FileType == OccAstFile.FileTypes.Fixed4) {
                // Fixed4 writes a space, a 4-digit year and a 2-wide month, which fill columns 24
                // to 30. The next line writes the fractional day as 8 characters in columns 31 to
                // 38; for example, day 15 at noon gives "15.50000".
                sbTmp.Append (String.Format (" {0:0000}{1,2:0}", dtEpoch.Year, dtEpoch.Month)); 
                sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:00.00000}", dtEpoch.Day + dtEpoch.TimeOfDay.TotalDays));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                sbTmp.Append (String.Format (",{0}", dtEpoch.Year)); 
                sbTmp.Append (String.Format (",{0}", dtEpoch.Month)); 
                sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0:0.0000000}", dtEpoch.Day + dtEpoch.TimeOfDay.TotalDays));
            }
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // A null MA is written as "0" right-aligned in 11 characters, the text Decode
                // reads back as null, so the following columns stay aligned.
                if (MA == null) sbTmp.Append ("          0"); 
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:0.000000000}", (double) MA).Substring(0,11));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {if (MA != null) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0}", (double) MA)); else sbTmp.Append (",0");}
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // Angles are formatted with nine decimals and cut to the first 11 characters, so
                // the integer width decides the precision. For example, 123.456789012 becomes
                // "123.4567890" and 5.1 becomes "5.100000000". Fields are written without
                // separators; Decode relies on the fixed columns alone.
                sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:0.000000000}", ArgP) .Substring (0, 11));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0}", ArgP));
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:0.000000000}", LongN).Substring (0, 11));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0}", LongN));
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:0.000000000}", Inc) .Substring (0, 11));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0}", Inc));
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:0.000000000}", Ecc) .Substring (0, 11));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0}", Ecc));
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // Semi takes 13 characters, columns 94 to 106. A null value is written as 13
                // blanks, which Decode reads back as null when Ecc is above 0.97.
                if (Semi == null) sbTmp.Append ("             ");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0:0.00000000000}", (double) Semi).Substring (0, 13));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                if (Semi != null) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0}", (double) Semi));
                else sbTmp.Append (",");
            }
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // Each magnitude is a space plus a 5-wide value with two decimals, 6 characters in
                // all. For example, 15.3 gives " 15.30", and null gives 6 blanks.
                if (MagH == null) sbTmp.Append ("      ");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, " {0,5:0.00}", (double) MagH));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                if (MagH != null) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0:0.00}", (double) MagH));
                else              sbTmp.Append (",");
            }
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                if (MagG == null) sbTmp.Append ("      ");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, " {0,5:0.00}", (double) MagG));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                if (MagG == null) sbTmp.Append (",");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0:0.00}", (double) MagG));
            }
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // Diameters are a space plus a 6-wide value with one decimal, 7 characters in all.
                // For example, 939.4 gives "  939.4".
                if (DiamMax == null) sbTmp.Append ("       ");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, " {0,6:0.0}", (double) DiamMax));
            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                if (DiamMax == null) sbTmp.Append (",");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, ",{0:0.000}", (double) DiamMax));
            }
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                // DiamMin is written only in Fixed4, matching the CSV layout that has no such
                // column.
                if (DiamMin == null) sbTmp.Append ("       ");
                else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, " {0,6:0.0}", (double) DiamMin));
            }
            // DiamSrc must fit the 2-character Fixed4 column; this is checked for CSV output too.
            // Fixed4 pads it on the left to 2.
            if (DiamSrc.Length > 2) throw new ArgumentException ("Diameter source field is too long.");
            if   (FileType == OccAstFile.FileTypes.Fixed4) sbTmp.Append (DiamSrc.PadLeft (2));
            else if (FileType == OccAstFile.FileTypes.CSV)    sbTmp.Append ("," + DiamSrc);
            if   (FileType == OccAstFile.FileTypes.Fixed4) {
                if (PEU == null) sbTmp.Append ("      ");
                else {
                    sbTmp.Append (String.Format (CultureInfo.InvariantCulture, " {0,5:0.00}", (double) PEU));
                }

            }
            else if (FileType == OccAstFile.FileTypes.CSV) {
                if (PEU != null) sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "," + "{0:0.000000}", (double) PEU));
                else sbTmp.Append (",");
            }
            // Counts above 9 would not fit the single Fixed4 column, so both formats reject them.
            // CSV prefixes each count with its comma.
            if (RingCount > 9) throw new ArgumentException ("RingCount > 9.");
            if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (",");
            sbTmp.Append (String.Format ("{0,1}", RingCount));
            if (MoonCount > 9) throw new ArgumentException ("MoonCount > 9.");
            if (FileType == OccAstFile.FileTypes.CSV) sbTmp.Append (",");
            sbTmp.Append (String.Format ("{0,1}", MoonCount));
            // Orbit source, orbit date and taxonomy are appended only for CSV, giving 21 columns
            // that match CSV_Header.
            if (FileType == OccAstFile.FileTypes.CSV) {
                sbTmp.Append (",");
                sbTmp.Append (OrbitSource);
            }
            if (FileType == OccAstFile.FileTypes.CSV) {
                sbTmp.Append (",");
                sbTmp.Append (OrbitDate);
            }
            if (FileType == OccAstFile.FileTypes.CSV) {
                sbTmp.Append (",");
                sbTmp.Append (Taxonomy);
            }
            // Fixed4 lines end with CR LF, bringing the layout to
            // 7+17+7+8+11×5+13+6+6+7+7+2+6+1+1+2 = 145 characters. CSV lines get their line ending
            // from WriteAll's WriteLine instead.
            if (FileType == OccAstFile.FileTypes.Fixed4) sbTmp.Append ("\r\n");
            return sbTmp.ToString();
        }
    }

    /// <summary>
    /// Owns the in-memory catalogue for one file path. Open loads every record into lstElements and
    /// remembers the path in strOccFP. Find and WriteAll work only after that, and Close clears the
    /// state so another file can be opened.
    /// </summary>
    public class OccAstFile {
        public enum FileTypes {Fixed4, CSV};
        public FileTypes FileType;
        /// <summary>
        /// Bytes per Fixed4 record, including the CR LF line ending; file length, read size and
        /// write size all depend on it.
        /// </summary>
        public const int RecordSize = 145;
        public string strOccFP;
        /// <summary>
        /// Count is the number of records loaded by Open. For Fixed4 it is also the upper bound
        /// Seek checks against.
        /// </summary>
        public int     Count;
        public int     NumCount; // # asteroids in numbered part of list.  Allows numbered objects to be in binary search list and provide proper sort.
        /// <summary>
        /// fs is open only during a Fixed4 read or write pass and is reset to null afterwards.
        /// Read, ReadRaw, Seek and WriteRaw all throw while it is null.
        /// </summary>
        private FileStream fs;
        private StreamReader srAstFile;
        public List<OccAstRecord> lstElements;
        /// <summary>
        /// One buffer is shared by ReadRaw, Read and WriteAll, so reads and writes must not
        /// overlap.
        /// </summary>
        private byte[] bRecord = new byte[RecordSize];
        private int bCount;  // # of bytes read/written
        private System.Text.UTF8Encoding      utf8;
        private System.Text.ASCIIEncoding     aeTmp;

        /// <summary>
        /// Cleanup leaves an empty list and an empty path, which is the "no file open" state tested
        /// by Open, Find and WriteAll.
        /// </summary>
        public OccAstFile() {
            aeTmp = new System.Text.ASCIIEncoding();
            utf8 = new System.Text.UTF8Encoding();
            Cleanup();
        }

        /// <summary>
        /// Releases a FileStream left open if a read or write pass threw before its Close call.
        /// </summary>
        ~OccAstFile () {if (fs != null) fs.Dispose ();}

        /// <summary>
        /// Replaces the list instead of clearing it, so OccAstRecord objects a caller got from Find
        /// are not altered.
        /// </summary>
        private void Cleanup() {
            lstElements = new List<OccAstRecord>();
            NumCount = 0;
            strOccFP = "";
            fs = null;
        }

        /// <summary>
        /// Loads the whole file into lstElements, or throws. Open refuses to run while a path is
        /// already stored, so Close must come first. Records must decode in full; the first bad
        /// line stops the load.
        /// </summary>
        public void Open (string strFP) {
            // open Asteroid elements file for read, wrapping list of elements in file.
            // First read whole thing to determine number of records.
            if (strOccFP.Length > 0) {
                InvalidOperationException ioeOpen = new InvalidOperationException ("File Already Open.");
                throw ioeOpen;
            }
            if (strFP.Length == 0) {
                ArgumentNullException ioeFN = new ArgumentNullException ("No filename.");
                throw ioeFN;
            }
            if (!File.Exists (strFP)) {
                FileNotFoundException ioeNF = new FileNotFoundException ("<" + strFP + "> not found.");
                throw ioeNF;
            }
            // open file and determine if it's comma-separated values or fixed format.
            try {srAstFile = new StreamReader (strFP);}
            catch (Exception exc) {
               throw new IOException ("Error opening AsteroidElement File <" + exc.Message + ">");
            }
            string strLine;
            try {strLine = srAstFile.ReadLine();}
            catch (Exception exc) {
               throw new IOException ("Error reading first line of AsteroidElements file <" + exc.Message + ">");
            }
            // Any comma in the first line selects CSV. In that case the first line is treated as
            // the header and is not decoded. A Fixed4 file's first line is a data record and is
            // re-read below through the FileStream.
            if (strLine.Contains (",")) {
                FileType = FileTypes.CSV;
                Count = 0;
                // Each remaining line becomes one record; Count tracks how many have been added.
                while (!srAstFile.EndOfStream) {
                    try {strLine = srAstFile.ReadLine();}
                    catch (Exception exc) {
                       srAstFile.Close(); Cleanup();
                       throw new IOException ("Error reading line of AsteroidElements file <" + exc.Message + ">");
                    }
                    OccAstRecord oeTmp = new OccAstRecord();
                    try {oeTmp.Decode (strLine, FileTypes.CSV);}
                    catch (Exception exc) {
                       srAstFile.Close(); Cleanup();
                       throw new Exception ("Error decoding line of asteroid elements file <" + exc.Message + ">");
                    }
                    lstElements.Add (oeTmp);
                    Count = Count + 1;
                    // NumCount ends as the position just past the last record with a positive
                    // number. Find's binary search assumes every record before that point is
                    // numbered and sorted ascending.
                    if (oeTmp.Num > 0) NumCount = Count;
                }
                srAstFile.Close();
            }
            else {
                FileType = FileTypes.Fixed4;
                // first check if file rec len is a multiple of record length
                srAstFile.Close();
                // A Fixed4 file must be a whole number of 145-byte records. For example, 1450
                // bytes gives 10 records, while 1451 bytes is rejected.
                FileInfo fiTmp = new FileInfo (strFP);
                if (fiTmp.Length % RecordSize != 0) {
                    ArgumentException ioeRecord = new ArgumentException ("Filelength not correct for Occult asteroid element file.");
                    throw ioeRecord;
                }
                Count = (int) (fiTmp.Length / RecordSize);

                OccAstRecord oeElements;
                // now open file and read all the elements
                try {fs = File.Open (strFP, FileMode.Open, FileAccess.Read, FileShare.Read);}
                catch (Exception exc) {
                   Cleanup();
                   IOException ioeOpen = new IOException ("Error opening Occult asteroid element file <" + strFP + ">.", exc);
                   throw ioeOpen;
                }
                // Reads exactly Count records. A null from Read, meaning end of file, is treated
                // as an error because the length check already fixed the count.
                for (int Cnt = 0; Cnt < Count; Cnt++) {
                    oeElements = new OccAstRecord();
                    try {
                        if (Read (oeElements) == null) throw new Exception ("Unexpected EOF while reading AsteroidElements file.");
                    }
                    catch (Exception exc) {
                       Close();
                       throw new IOException ("Error reading line of AsteroidElements file <" + exc.Message + ">");
                    }
                    lstElements.Add (oeElements);
                    if (oeElements.Num > 0) NumCount = Cnt + 1;
                }
                fs.Close();
                fs = null;
            }
            // The path is stored only after every record has loaded, so Find and WriteAll still
            // report no open file if Open threw.
            strOccFP = strFP;
        }

        /// <summary>
        /// Closes any FileStream still open and returns to the empty state, so Open can be called
        /// again.
        /// </summary>
        public void Close() {
            if (fs != null) fs.Close();
            Cleanup();
        }

        /// <summary>
        /// Returns the first matching record or null. A positive AstNum is searched first. If it is
        /// not found, or is not positive, a non-blank AstName is compared exactly and
        /// case-sensitively with each stored, trimmed name.
        /// </summary>
        public OccAstRecord Find (long AstNum, string AstName) {
            // search asteroids that have been read into list. AstNum must be > 0 or AstName non-null

            if (strOccFP == String.Empty)
                throw new InvalidOperationException ("No File open for read.");
            // AstName is trimmed here and below, so it must be non-null even when searching by
            // number.
            if (AstNum <= 0 && AstName.Trim() == "")
                throw new ArgumentException ("Asteroid number and name missing.  Must specify one of these parameters for search.");

            // search list by Num - binary search on first NumCount recs
            if (AstNum > 0) {
                OccAstRecord oeCurr;
                int First = 0;
                int Last  = NumCount - 1;
                // Halves the range until it is empty. For example, with numbers 1,2,3,5,8 and
                // target 5: Mid 2 holds 3, so First becomes 3; the new Mid is 3, which holds 5 and
                // is returned.
                int Mid   = (Last - First) / 2 + First;
                while (First <= Last) {
                    oeCurr = lstElements[Mid];
                    if (oeCurr.Num == AstNum) return oeCurr;
                    else if (oeCurr.Num < AstNum) First = Mid + 1;
                    else Last = Mid - 1;
                    Mid = (Last - First) / 2 + First;
                }
            }
            // The name search scans every record, numbered or not, in list order.
            if (AstName.Trim() != "") {
                foreach (OccAstRecord oeCurr in lstElements) {
                    if (oeCurr.Name == AstName) return oeCurr;
                }
            }
            return null;
        } // Find

        // read a record
        private OccAstRecord Read (OccAstRecord oRecord) {
            // read in next record and convert fields to element record.
            // return null if bombed EOF, else oeRecord.
            string strRecord;
            // Read works only while Open's Fixed4 pass holds fs.
            if (fs == null) {
                InvalidOperationException ioeOpen = new InvalidOperationException ("No file open for read.");
                throw ioeOpen;
            }
            // ReadRaw fills bRecord and sets bCount. A count of zero means a clean end of file,
            // which is reported by returning null.
            ReadRaw();
            if (bCount == 0) return null;
            // The whole 145-byte buffer is converted, so the string passed to Decode is always
            // RecordSize characters long.
            try {strRecord = aeTmp.GetString (bRecord);}
            catch (Exception exc) {
                IOException ioeByte = new IOException ("Error converting bytes to ASCII during read.", exc);
                throw ioeByte;
            }
            try {oRecord.Decode (strRecord, FileTypes.Fixed4);}
            catch (Exception exc) {
                IOException ioeDecode = new IOException ("Error decoding asteroid element record during read.", exc);
                throw ioeDecode;
            }
            return oRecord;
        } // Read

        // seek to record at specified position
        private void Seek (long RecNum) { // start at 0
            if (fs == null) {
                InvalidOperationException ioeOpen = new InvalidOperationException ("No File open for read.");
                throw ioeOpen;
            }
            // RecNum counts from 0 and must be below Count. The byte offset is RecNum × 145; for
            // example, record 3 starts at byte 435.
            if (RecNum < 0 || RecNum >= Count) throw new ArgumentOutOfRangeException ("Record #");
            try {fs.Seek (RecNum * RecordSize, SeekOrigin.Begin); }
            catch (Exception exc) {
                IOException ioeSeek = new IOException ("Error seeking to record number " + RecNum.ToString() + "of asteroid element file.", exc);
                throw ioeSeek;
            }
        } // Seek

        // read raw bytes from file
        private void ReadRaw() {
            if (fs == null) {
                InvalidOperationException ioeOpen = new InvalidOperationException ("No File open for read.");
                throw ioeOpen;
            }
            // One call asks for exactly one record's worth of bytes into the shared buffer.
            try {bCount = fs.Read (bRecord, 0, RecordSize);}
            catch (Exception exc) {
                IOException ioeRead = new IOException ("Error reading bytes from asteroid element file.", exc);
                throw ioeRead;
            }
            // Zero bytes is a normal end of file, but any count from 1 to 144 means a truncated
            // last record and throws.
            if (bCount > 0 & bCount < RecordSize) {
                EndOfStreamException ioeEOF = new EndOfStreamException ("Unexpected end of file while reading asteroid element record.");
                throw ioeEOF;
            }
        } // ReadRaw

        // write

        public void WriteAll() {

            // WriteAll rewrites every record in lstElements to the path Open stored, using the
            // same format the file was read in.
            string strRecord;

            if (strOccFP == String.Empty) {
                InvalidOperationException ioeOpen = new InvalidOperationException ("No File is open for write.");
                throw ioeOpen;
            }

            // Fixed4 output reopens the existing file and overwrites it in place from byte 0, one
            // 145-byte record at a time, then cuts the file after the last record.
            if (FileType == FileTypes.Fixed4) {
                try {fs = File.Open (strOccFP, FileMode.Open, FileAccess.ReadWrite);}
                catch (Exception exc) {
                   throw new IOException ("Error opening Occult asteroid element file <" + strOccFP + ">.", exc);
                }
                try {fs.Seek (0, SeekOrigin.Begin);}
                catch (Exception exc) {
                   throw new Exception ("Error seeking to beginning of asteroid element file <" + exc.Message + ">");
                }
                for (int Cnt = 0; Cnt < lstElements.Count; Cnt++) {
                    try {strRecord = lstElements[Cnt].Encode (FileTypes.Fixed4);}
                    catch (Exception exc) {
                       fs.Close(); fs = null;
                       throw new IOException ("Error encoding asteroid element record <" + exc.Message + ">.");
                    }
                    // Exactly RecordSize characters are taken from each encoded line, so Encode's
                    // Fixed4 layout must come to 145 characters. A shorter line makes GetBytes
                    // throw.
                    try {int ByteCount = utf8.GetBytes (strRecord, 0, RecordSize, bRecord, 0);}
                    catch (Exception exc) {
                       fs.Close(); fs = null;
                       throw new IOException ("Error converting ASCII string to bytes <" + exc.Message + ">.");
                    }
                    try {WriteRaw (bRecord, RecordSize);}
                    catch (Exception exc) {
                       fs.Close(); fs = null;
                       throw new IOException ("Error writing bytes for record <" + exc.Message + ">.");
                    }
                }
                fs.SetLength (fs.Position);
                fs.Close();
                fs = null;
            }
            else if (FileType == FileTypes.CSV) {
                StreamWriter sw;
                // The CSV file is recreated from scratch: the header first, then one line per
                // record.
                try {sw = new StreamWriter (strOccFP, false);} // overwrite
                catch (Exception exc) {
                   throw new Exception ("Error opening Asteroid element file for write <" + exc.Message + ">");
                }
                sw.WriteLine (OccAstRecord.CSV_Header);
                for (int Cnt = 0; Cnt < lstElements.Count; Cnt++) {
                    try {strRecord = lstElements[Cnt].Encode (FileTypes.CSV);}
                    catch (Exception exc) {
                       sw.Close();
                       throw new IOException ("Error encoding asteroid element record <" + exc.Message + ">.");
                    }
                    sw.WriteLine (strRecord);
                }
                sw.Close();
            }
            else throw new Exception ("Unknown file type.");
        } // WriteAll

        // write raw bytes to file
        private void WriteRaw (byte[] bRecord, int bCount) {

            if (fs == null) {
                InvalidOperationException ioeOpen = new InvalidOperationException ("No File is open for write.");
                throw ioeOpen;
            }
            // Any whole number of records may be written in one call; partial records are refused.
            if (bCount % RecordSize != 0) {
                ArgumentOutOfRangeException ioeRange = new ArgumentOutOfRangeException ("Byte count not valid for Occult Asteroid element record(s).");
                throw ioeRange;
            }
            try {fs.Write (bRecord, 0, bCount);}
            catch (Exception exc) {
                IOException ioeWrite = new IOException ("Error writing bytes to Asteroid element file.", exc);
                throw ioeWrite;
            }
        } // WriteRaw

    } //OccAstFile

    /// <summary>
    /// Holds one diameter record: the asteroid number, optional maximum and minimum diameters, and
    /// a short source code. Num starts at -1 and is reset to -1 on any decode failure, and Encode
    /// refuses negative numbers.
    /// </summary>
    public class OccAstDiam {
        public long Num;
        public double? DiamMax;
        public double? DiamMin;
        public string Source;
        public OccAstDiam() {Num = -1;}

        public void Decode (string strRecord) {
            // A record must be exactly 25 characters. Decode reads the number from columns 0 to 6,
            // the maximum diameter from 8 to 14, the minimum from 15 to 21, and the source from 22
            // to 23.
            if (strRecord.Length != OccAstDiamFile.RecordSize) throw new ArgumentException ("Decode error: input string wrong length for Occult Asteroid diameter record.");
            // extract whole record fields as strings from record, convert blank values to null
            string strNum = strRecord.Substring ( 0,  7).Trim();
            // A blank number becomes 0, the unnumbered marker, as in OccAstRecord.Decode.
            if   (strNum == "") Num = 0;
            else {
                if (!Int64.TryParse (strNum, out Num)) {
                    Num = -1; throw new ArgumentException ("Error decoding asteroid number.");
                }
            }
            // Each diameter is reset to null first, so a blank column clears any earlier value
            // instead of keeping it.
            string strDiamMax = strRecord.Substring ( 8,  7).Trim();
            DiamMax = null;
            if (strDiamMax != String.Empty) {
                double Diam;
                if (!Double.TryParse (strDiamMax, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Diam)) {Num = -1; throw new ArgumentException ("Error decoding max asteroid diameter.");}
                DiamMax = Diam;
            }
            string strDiamMin = strRecord.Substring (15,  7).Trim();
            DiamMin = null;
            if (strDiamMin != String.Empty) {
                double Diam;
                if (!Double.TryParse (strDiamMin, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Diam)) {Num = -1; throw new ArgumentException ("Error decoding min asteroid diameter.");}
                DiamMin = Diam;
            }
            Source = strRecord.Substring (22,  2).Trim();
        }

        public string Encode() {
            // Encode as fixed-width ascii string per occ spec.
            if (Num < 0) throw new ArgumentException ("No data to encode.");
            // Encode writes the number in 7 columns and a blank, then each diameter in 7 columns
            // with one decimal, using 7 blanks when a diameter is null, in the columns Decode reads.
            System.Text.StringBuilder sbTmp = new System.Text.StringBuilder (String.Format ("{0,7} ", Num));
            if (DiamMax == null) sbTmp.Append ("       ");
            else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0,7:0.0}", (double) DiamMax));
            if (DiamMin == null) sbTmp.Append ("       ");
            else sbTmp.Append (String.Format (CultureInfo.InvariantCulture, "{0,7:0.0}", (double) DiamMin));
            // Source is cut or left-padded to 2 characters. With the trailing line feed, the line
            // totals 7+1+7+7+2+1 = 25 characters.
            if (Source.Length > 2) sbTmp.Append (Source.Substring (0, 2));
            else sbTmp.Append (Source.PadLeft(2));
            sbTmp.Append ("\n");
            return sbTmp.ToString();
        }
    }
} // end namespace
