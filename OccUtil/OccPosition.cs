/*
 * Turns one occultation record into an XML tree of name/value children and back. ToXMLe writes a
 * fixed sequence of child elements under a Position element. It always writes the identifiers,
 * text fields and date stamps, and writes nullable numbers only when they hold a value. FromXMLe
 * first calls Init, then fills fields by matching child tags, so an absent child leaves that field
 * at Init's value. CompareTo lets records be ordered by observation time. Numbers are formatted
 * and parsed with the current culture in both directions, dates with the invariant culture.
 */
using System;
using System.Globalization;

namespace OccUtil
{
    public class OccPosition : IComparable<OccPosition>
    {
        /// <summary>
        /// Init sets this to -1, and ToXMLe always writes it, so a record that was never given an
        /// id serialises as -1.
        /// </summary>
        public long EventID;
        /// <summary>
        /// Written by ToXMLe to whole seconds only, so any fraction of a second is lost on a round
        /// trip through XML.
        /// </summary>
        public DateTime dteChanged;

        /// <summary>
        /// Like EventID, this starts at -1 and is always written; FromXMLe parses it as a long.
        /// </summary>
        public long AstNum;
        /// <summary>
        /// Written exactly as held, without the Trim applied to the other text fields, but trimmed
        /// when FromXMLe reads it back.
        /// </summary>
        public string AstName;
        public double? AstPlx;
        public double? dAstPlx;
        public double? AstDiamKM;
        public double? AstMv;
        /// <summary>
        /// Optional; when null, ToXMLe emits no orbit element, and FromXMLe creates an instance
        /// only when it meets a child tagged OrbitKepler.
        /// </summary>
        public OrbitKepler AstOrbit;

        /// <summary>
        /// The asteroid position, rate and error values that follow are all nullable; each becomes
        /// an XML child only when it has a value, so null and absent mean the same thing.
        /// </summary>
        public double? Ast_RA;
        public double? Ast_DE;
        public double? Ast_RA_d;
        public double? Ast_DE_d;
        public double? Ast_eRA;
        public double? Ast_eDE;
        public double? Ast_eCorr;
        public double? Ast_Orbit_dRA;
        public double? Ast_Orbit_dDE;
        public double? Ast_Orbit_errSig;
        /// <summary>
        /// This value and the one after it are written with G8, eight significant digits, rather
        /// than the G17 used for the other coordinates, so they come back rounded.
        /// </summary>
        public double? Ast_Orbit_AlongTrackSec;
        public double? Ast_Orbit_CrossTrackMas;
        /// <summary>
        /// ToXMLe calls Trim on this and the other non-nullable strings, so they must never be set
        /// to null; Init starts them as empty strings.
        /// </summary>
        public string Status;
        /// <summary>
        /// Not nullable; Init uses -1 and ToXMLe always writes it. FromXMLe narrows a parsed long
        /// into this int.
        /// </summary>
        public int Quality;
        public string Comments;
        /// <summary>
        /// Like the other update stamps, written to whole seconds.
        /// </summary>
        public DateTime dtePosUpdated;

        /// <summary>
        /// The star identity strings are always written, trimmed, even when empty.
        /// </summary>
        public string StarName;
        public string StarSource;
        public string StarSourceID;
        public double? Star_RA;
        public double? Star_DE;
        public double? Star_eRA;
        public double? Star_eDE;
        public double? Star_eCorr;
        public double? Star_delta;
        public double? Star_DiamMas;
        public double? Star_sys_dRA;
        public double? Star_sys_dDE;
        public double? Star_sys_eRA;
        public double? Star_sys_eDE;
        /// <summary>
        /// Star magnitudes are written with three decimals, so finer digits do not survive a round
        /// trip.
        /// </summary>
        public double? StarMv;
        public double? StarMr;
        public double? StarMb;
        public string StarStatus;
        public string StarIssues;
        public string StarComments;
        public DateTime dteStarUpdated;

        /// <summary>
        /// The sort key for CompareTo, and the only date written with fractional seconds (four
        /// digits).
        /// </summary>
        public DateTime dteObs;

        /// <summary>
        /// The fitted offsets and their errors follow the same rule as the other nullable numbers:
        /// written only when set, G17 precision.
        /// </summary>
        public double? Offset_X;
        public double? Offset_Y;
        public double? Offset_dRACosDec;
        public double? Offset_dDec;
        public double? Offset_eRA;
        public double? Offset_eDE;
        public double? Offset_eCorr;
        public string OffsetSource;
        public string OffsetComments;
        public string FitQuality;
        /// <summary>
        /// Nullable so that "not given" can be told apart from zero chords; omitted from the XML
        /// when null.
        /// </summary>
        public int? NumChords;
        /// <summary>
        /// Serialised as True or False, which bool.TryParse accepts on reading.
        /// </summary>
        public bool? ShapeCentered;
        public DateTime dteOffsetUpdated;

        /// <summary>
        /// Every new instance goes through Init, so the string fields are non-null before ToXMLe
        /// can call Trim on them.
        /// </summary>
        public OccPosition()
        {
            Init();
        }
        /// <summary>
        /// Resets the identifiers to -1, the optional numbers to null and the text fields to empty.
        /// FromXMLe calls it before reading, so any child absent from the XML ends at these values.
        /// </summary>
        private void Init()
        {
            EventID = -1;
            AstNum = -1;
            AstName = string.Empty;
            AstPlx = null;
            dAstPlx = null;
            AstDiamKM = null;
            AstMv = null;
            AstOrbit = null;
            Ast_RA = null;
            Ast_DE = null;
            Ast_RA_d = null;
            Ast_DE_d = null;
            Ast_eRA = null;
            Ast_eDE = null;
            Ast_eCorr = null;
            Ast_Orbit_dRA = null;
            Ast_Orbit_dDE = null;
            Ast_Orbit_errSig = null;
            Ast_Orbit_AlongTrackSec = null;
            Ast_Orbit_CrossTrackMas = null;

            // Empty strings rather than null, because ToXMLe trims these without checking for
            // null.
            Status = string.Empty;
            Comments = string.Empty;

            FitQuality = string.Empty;
            NumChords = null;
            ShapeCentered = null;

            //star

            Quality = -1;
            StarName = string.Empty;
            StarSource = string.Empty;
            StarSourceID = string.Empty;
            Star_RA = null;
            Star_DE = null;
            Star_eRA = null;
            Star_eDE = null;
            Star_eCorr = null;
            Star_delta = null;
            Star_DiamMas = null;
            Star_sys_dRA = null;
            Star_sys_dDE = null;
            Star_sys_eRA = null;
            Star_sys_eDE = null;
            StarMv = null;
            StarMr = null;
            StarMb = null;
            StarStatus = string.Empty;
            StarIssues = string.Empty;
            StarComments=string.Empty;

            OffsetSource = string.Empty;
            OffsetComments = string.Empty;
            Offset_X = null;
            Offset_Y = null;
            Offset_dRACosDec = null;
            Offset_dDec = null;
            Offset_eRA = null;
            Offset_eDE = null;
            Offset_eCorr = null;
        }
        /// <summary>
        /// Orders two records by dteObs at whole-second resolution. Ticks count 100 ns units, so
        /// dividing by 10,000,000 drops the sub-second part. For example, 12:00:00.3 and 12:00:00.9
        /// give the same count and compare equal, so a sort treats them as a tie. A null otherEvent
        /// throws NullReferenceException when its dteObs is read.
        /// </summary>
        public int CompareTo(OccPosition otherEvent)
        {
            // Integer division truncates; because DateTime ticks are never negative, this is the
            // same as rounding down to the second.
            long myticks = dteObs.Ticks / 10000000L;
            long otherticks = otherEvent.dteObs.Ticks / 10000000L;
            return myticks.CompareTo(otherticks);
        }

        /// <summary>
        /// Builds a new Position element whose children appear in a fixed order. Identifiers, text
        /// fields and date stamps are always present, and nullable numbers only when they hold a
        /// value, which is how FromXMLe gets null back for a missing one. The method only reads
        /// fields and does not change this object.
        /// </summary>
        public xElement ToXMLe()
        {
            xElement xmlPos = new xElement();
            xmlPos.tag = "Position";

            xElement xmlItem;
            xmlItem = new xElement();
            xmlItem.tag = "EventID";
            // long.ToString uses the current culture; a value of -1 comes out with that culture's
            // negative sign.
            xmlItem.content = EventID.ToString();
            xmlPos.child.Add(xmlItem);


            xmlItem = new xElement();
            xmlItem.tag = "dteChanged";
            // MM/dd/yyyy HH:mm:ss keeps whole seconds only; the same pattern is used for
            // dtePosUpdated, dteStarUpdated and dteOffsetUpdated.
            xmlItem.content = dteChanged.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "AstNum";
            xmlItem.content = AstNum.ToString();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "AstName";
            // Not trimmed and not null-checked here, unlike the other strings.
            xmlItem.content = AstName;
            xmlPos.child.Add(xmlItem);

            if (AstPlx != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "AstPlx";
                // G17 gives 17 significant digits, enough to reproduce the exact double when
                // parsed back.
                xmlItem.content = AstPlx.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (dAstPlx != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "dAstPlx";
                xmlItem.content = dAstPlx.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (AstDiamKM != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "AstDiamKM";
                // The 0.000 pattern rounds to three decimals, so 12.34567 is written as 12.346 and
                // reads back as 12.346.
                xmlItem.content = AstDiamKM.Value.ToString("0.000");
                xmlPos.child.Add(xmlItem);
            }
            if (AstMv != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "AstMv";
                xmlItem.content = AstMv.Value.ToString("0.000");
                xmlPos.child.Add(xmlItem);
            }
            if (AstOrbit != null)
            {
                // The orbit builds its own child element, given string.Empty as its argument;
                // FromXMLe passes string.Empty when decoding it again.
                xmlItem = AstOrbit.ToXMLe(string.Empty);
                xmlPos.child.Add(xmlItem);
            }
            xmlItem = new xElement();
            xmlItem.tag = "dteObs";
            // The ffff specifier truncates rather than rounds, so 12:00:00.12345 is written as
            // 12:00:00.1234.
            xmlItem.content = dteObs.ToString("MM/dd/yyyy HH:mm:ss.ffff", CultureInfo.InvariantCulture);
            xmlPos.child.Add(xmlItem);


            // From here the asteroid position, rate and error values are each guarded by a null
            // check and written at G17.
            if (Ast_RA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_RA";
                xmlItem.content = Ast_RA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_DE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_DE";
                xmlItem.content = Ast_DE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_RA_d != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_RA_d";
                xmlItem.content = Ast_RA_d.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_DE_d != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_DE_d";
                xmlItem.content = Ast_DE_d.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_eRA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_eRA";
                xmlItem.content = Ast_eRA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_eDE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_eDE";
                xmlItem.content = Ast_eDE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_eCorr != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_eCorr";
                xmlItem.content = Ast_eCorr.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_Orbit_dRA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_Orbit_dRA";
                xmlItem.content = Ast_Orbit_dRA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_Orbit_dDE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_Orbit_dDE";
                xmlItem.content = Ast_Orbit_dDE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_Orbit_errSig != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_Orbit_errSig";
                xmlItem.content = Ast_Orbit_errSig.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_Orbit_AlongTrackSec != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_Orbit_AlongTrackSec";
                // G8 keeps eight significant digits, so 0.123456789 becomes 0.12345679.
                xmlItem.content = Ast_Orbit_AlongTrackSec.Value.ToString("G8");
                xmlPos.child.Add(xmlItem);
            }
            if (Ast_Orbit_CrossTrackMas != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Ast_Orbit_CrossTrackMas";
                xmlItem.content = Ast_Orbit_CrossTrackMas.Value.ToString("G8");
                xmlPos.child.Add(xmlItem);
            }

            // Status, Quality, FitQuality and Comments are written unconditionally, so a reader
            // always finds these tags, even when they are empty or -1.
            xmlItem = new xElement();
            xmlItem.tag = "Status";
            xmlItem.content = Status.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "Quality";
            xmlItem.content = Quality.ToString();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "FitQuality";
            xmlItem.content = FitQuality.Trim();
            xmlPos.child.Add(xmlItem);

            if (NumChords != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "NumChords";
                // Inside the null check this yields the digits of the held int.
                xmlItem.content = NumChords.ToString();
                xmlPos.child.Add(xmlItem);
            }
            if (ShapeCentered != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "ShapeCentered";
                // bool's ToString gives True or False, the exact spellings bool.TryParse accepts
                // in FromXMLe.
                xmlItem.content = ShapeCentered.ToString();
                xmlPos.child.Add(xmlItem);
            }

            xmlItem = new xElement();
            xmlItem.tag = "Comments";
            xmlItem.content = Comments.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "dtePosUpdated";
            xmlItem.content = dtePosUpdated.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xmlPos.child.Add(xmlItem);

            // The three star identity strings are trimmed on write and again on read, so leading
            // and trailing spaces are never kept.
            xmlItem = new xElement();
            xmlItem.tag = "StarName";
            xmlItem.content = StarName.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "StarSource";
            xmlItem.content = StarSource.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "StarSourceID";
            xmlItem.content = StarSourceID.Trim();
            xmlPos.child.Add(xmlItem);

            // Star coordinates, errors, diameter and systematic corrections use the same null
            // check and G17 precision as the asteroid values.
            if (Star_RA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_RA";
                xmlItem.content = Star_RA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_DE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_DE";
                xmlItem.content = Star_DE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_eRA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_eRA";
                xmlItem.content = Star_eRA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_eDE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_eDE";
                xmlItem.content = Star_eDE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_eCorr != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_eCorr";
                xmlItem.content = Star_eCorr.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_delta != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_delta";
                xmlItem.content = Star_delta.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_DiamMas != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_DiamMas";
                xmlItem.content = Star_DiamMas.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_sys_dRA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_sys_dRA";
                xmlItem.content = Star_sys_dRA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_sys_dDE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_sys_dDE";
                xmlItem.content = Star_sys_dDE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_sys_eRA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_sys_eRA";
                xmlItem.content = Star_sys_eRA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Star_sys_eDE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Star_sys_eDE";
                xmlItem.content = Star_sys_eDE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            // The star magnitudes use the same three-decimal rounding as AstMv.
            if (StarMv != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "StarMv";
                xmlItem.content = StarMv.Value.ToString("0.000");
                xmlPos.child.Add(xmlItem);
            }
            if (StarMr != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "StarMr";
                xmlItem.content = StarMr.Value.ToString("0.000");
                xmlPos.child.Add(xmlItem);
            }
            if (StarMb != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "StarMb";
                xmlItem.content = StarMb.Value.ToString("0.000");
                xmlPos.child.Add(xmlItem);
            }

            // Star status, issues and comments are always written, trimmed, followed by the star
            // update stamp.
            xmlItem = new xElement();
            xmlItem.tag = "StarStatus";
            xmlItem.content = StarStatus.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "StarIssues";
            xmlItem.content = StarIssues.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "StarComments";
            xmlItem.content = StarComments.Trim();
            xmlPos.child.Add(xmlItem);

            xmlItem = new xElement();
            xmlItem.tag = "dteStarUpdated";
            xmlItem.content = dteStarUpdated.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xmlPos.child.Add(xmlItem);

            // OffsetSource is written before the optional offset values, and OffsetComments and
            // the stamp after them.
            xmlItem = new xElement();
            xmlItem.tag = "OffsetSource";
            xmlItem.content = OffsetSource.Trim();
            xmlPos.child.Add(xmlItem);


            if (Offset_X != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_X";
                xmlItem.content = Offset_X.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Offset_Y != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_Y";
                xmlItem.content = Offset_Y.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Offset_dRACosDec != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_dRACosDec";
                xmlItem.content = Offset_dRACosDec.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Offset_dDec != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_dDec";
                xmlItem.content = Offset_dDec.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Offset_eRA != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_eRA";
                xmlItem.content = Offset_eRA.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Offset_eDE != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_eDE";
                xmlItem.content = Offset_eDE.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }
            if (Offset_eCorr != null)
            {
                xmlItem = new xElement();
                xmlItem.tag = "Offset_eCorr";
                xmlItem.content = Offset_eCorr.Value.ToString("G17");
                xmlPos.child.Add(xmlItem);
            }

            xmlItem = new xElement();
            xmlItem.tag = "OffsetComments";
            xmlItem.content = OffsetComments.Trim();
            xmlPos.child.Add(xmlItem);


            xmlItem = new xElement();
            xmlItem.tag = "dteOffsetUpdated";
            xmlItem.content = dteOffsetUpdated.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            xmlPos.child.Add(xmlItem);

            // The caller owns the returned tree; nothing in this object keeps a reference to it.
            return xmlPos;
        }
        /// <summary>
        /// Refills this object from a Position element, matching children by tag, so their order
        /// does not matter. A tag not in the switch is skipped, and a repeated tag overwrites the
        /// value read earlier. A value that does not parse throws at once, and the fields read
        /// before it stay set.
        /// </summary>
        public void FromXMLe(xElement xmlPos)
        {
            long longContent;
            double doubleContent;
            DateTime dtContent;
            bool boolContent;
            // The tag is checked before Init, so passing the wrong element leaves the current
            // contents untouched.
            if (xmlPos.tag != "Position")
            {
                ArgumentException ex = new ArgumentException("XML object is not a Position.");
                throw ex;
            }
            // Init runs before the child checks, so a Position element with no children clears
            // this object and then throws.
            Init();
            if (xmlPos.child == null) throw new ArgumentException("XML object has no properties for Position.");
            if (xmlPos.child.Count == 0) throw new ArgumentException("XML object has no properties for Position.");
            // The fields are assigned inside the loop, so an exception partway through leaves a
            // partly filled record.
            foreach (xElement xmlItem in xmlPos.child)
            {
                switch (xmlItem.tag)
                {
                    // Identifiers are parsed as long. A failed parse throws ArgumentException
                    // naming the tag.
                    case ("EventID"): if (!long.TryParse(xmlItem.content, out longContent))
                        { throw new ArgumentException("Invalid value for EventID xml content."); }
                        this.EventID = longContent;
                        break;
                    // Dates are read with the invariant culture, month first, as ToXMLe writes them.
                    case ("dteChanged"): if (!DateTime.TryParse(xmlItem.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtContent))
                        { throw new ArgumentException("Invalid value for dteChanged xml content."); }
                        this.dteChanged = dtContent;
                        break;
                    case ("AstNum"): if (!long.TryParse(xmlItem.content, out longContent))
                        { throw new ArgumentException("Invalid value for AstNum xml content."); }
                        this.AstNum = longContent;
                        break;
                    // Text values are trimmed on read; they are copied without parsing, so they
                    // never raise the ArgumentException used for numbers.
                    case ("AstName"):
                        this.AstName = xmlItem.content.Trim();
                        break;
                    // double.TryParse uses the current culture, the same one whose separators
                    // ToXMLe wrote.
                    case ("AstPlx"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for AstPlx xml content."); }
                        this.AstPlx = doubleContent;
                        break;
                    case ("dAstPlx"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for dAstPlx xml content."); }
                        this.dAstPlx = doubleContent;
                        break;
                    case ("AstDiamKM"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for AstDiamKM xml content."); }
                        this.AstDiamKM = doubleContent;
                        break;
                    case ("AstMv"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for AstMv xml content."); }
                        this.AstMv = doubleContent;
                        break;
                    // A fresh orbit object is created before decoding, so an orbit from an earlier
                    // read is never merged with new values.
                    case ("OrbitKepler"):
                        this.AstOrbit = new OrbitKepler();
                        try
                        {
                            // string.Empty matches the argument ToXMLe gave when it built this
                            // element.
                            this.AstOrbit.FromXMLe(xmlItem,string.Empty);
                        }
                        catch (Exception ex)
                        {
                            // On failure the partly decoded orbit is dropped, so AstOrbit is null
                            // rather than half filled.
                            this.AstOrbit = null;
                            // Rethrown as a plain Exception that carries only the inner message,
                            // in angle brackets. A caller catching only ArgumentException will not
                            // catch it, and the original exception object is not attached.
                            throw new Exception("Error decoding orbital elements <" + ex.Message + ">");
                        }
                        break;
                    // Parsing keeps the fractional seconds written by the ffff pattern, so
                    // CompareTo sees the same second after a round trip.
                    case ("dteObs"): if (!DateTime.TryParse(xmlItem.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtContent))
                        { throw new ArgumentException("Invalid value for dteObs xml content."); }
                        this.dteObs = dtContent;
                        break;
                    case ("Ast_RA"):
                        if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_RA xml content."); }
                        this.Ast_RA = doubleContent;
                        break;
                    case ("Ast_DE"):
                        if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_DE xml content."); }
                        this.Ast_DE = doubleContent;
                        break;
                    case ("Ast_RA_d"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_RA_d xml content."); }
                        this.Ast_RA_d = doubleContent;
                        break;
                    case ("Ast_DE_d"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_DE_d xml content."); }
                        this.Ast_DE_d = doubleContent;
                        break;
                    case ("Ast_eRA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_eRA xml content."); }
                        this.Ast_eRA = doubleContent;
                        break;
                    case ("Ast_eDE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_eDE xml content."); }
                        this.Ast_eDE = doubleContent; 
                        break;
                    case ("Ast_eCorr"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_eCorr xml content."); }
                        this.Ast_eCorr = doubleContent;
                        break;
                    case ("Ast_Orbit_dRA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_Orbit_dRA xml content."); }
                        this.Ast_Orbit_dRA = doubleContent;
                        break;
                    case ("Ast_Orbit_dDE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_Orbit_dDE xml content."); }
                        this.Ast_Orbit_dDE = doubleContent;
                        break;
                    case ("Ast_Orbit_errSig"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_Orbit_errSig xml content."); }
                        this.Ast_Orbit_errSig = doubleContent;
                        break;
                    case ("Ast_Orbit_AlongTrackSec"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_Orbit_AlongTrackSec xml content."); }
                        this.Ast_Orbit_AlongTrackSec = doubleContent;
                        break;
                    case ("Ast_Orbit_CrossTrackMas"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Ast_Orbit_CrossTrackMas xml content."); }
                        this.Ast_Orbit_CrossTrackMas = doubleContent;
                        break;
                    case ("Status"):
                        this.Status = xmlItem.content.Trim();
                        break;
                    // Parsed as a long first, then narrowed in the next step.
                    case ("Quality"): if (!long.TryParse(xmlItem.content, out longContent))
                        { throw new ArgumentException("Invalid value for Quality xml content."); }
                        // The cast keeps only the low 32 bits in the default unchecked context, so
                        // 4294967297 becomes 1.
                        this.Quality = (int)longContent;
                        break;
                    case ("FitQuality"):
                        this.FitQuality = xmlItem.content.Trim();
                        break;
                    // Same long-then-int narrowing as Quality; the result is stored as a non-null
                    // int?.
                    case ("NumChords"): if (!long.TryParse(xmlItem.content, out longContent))
                        { throw new ArgumentException("Invalid value for NumChords xml content."); }
                        this.NumChords = (int)longContent;
                        break;
                    // bool.TryParse ignores case, so True and false are accepted, while 1 or yes
                    // throw.
                    case ("ShapeCentered"): if (!bool.TryParse(xmlItem.content, out boolContent))
                        { throw new ArgumentException("Invalid value for ShapeCentered xml content."); }
                        this.ShapeCentered = boolContent;
                        break;
                    case ("Comments"):
                        this.Comments = xmlItem.content.Trim();
                        break;
                    case ("dtePosUpdated"): if (!DateTime.TryParse(xmlItem.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtContent))
                        { throw new ArgumentException("Invalid value for dtePosUpdated xml content."); }
                        this.dtePosUpdated = dtContent;
                        break;
                    case ("StarName"):
                        this.StarName = xmlItem.content.Trim();
                        break;
                    case ("StarSource"):
                        this.StarSource = xmlItem.content.Trim();
                        break;
                    case ("StarSourceID"):
                        this.StarSourceID = xmlItem.content.Trim();
                        break;
                    // The star numbers are parsed the same way as the asteroid numbers: any text
                    // TryParse rejects throws, and a missing tag leaves the field null.
                    case ("Star_RA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_RA xml content."); }
                        this.Star_RA = doubleContent;
                        break;
                    case ("Star_DE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_DE xml content."); }
                        this.Star_DE = doubleContent;
                        break;
                    case ("Star_eRA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_eRA xml content."); }
                        this.Star_eRA = doubleContent;
                        break;
                    case ("Star_eDE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_eDE xml content."); }
                        this.Star_eDE = doubleContent;
                        break;
                    case ("Star_eCorr"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_eCorr xml content."); }
                        this.Star_eCorr = doubleContent;
                        break;
                    case ("Star_delta"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_delta xml content."); }
                        this.Star_delta = doubleContent;
                        break;
                    case ("Star_DiamMas"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_DiamMas xml content."); }
                        this.Star_DiamMas = doubleContent;
                        break;
                    case ("Star_sys_dRA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_sys_dRA xml content."); }
                        this.Star_sys_dRA = doubleContent;
                        break;
                    case ("Star_sys_dDE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_sys_dDE xml content."); }
                        this.Star_sys_dDE = doubleContent;
                        break;
                    case ("Star_sys_eRA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_sys_eRA xml content."); }
                        this.Star_sys_eRA = doubleContent;
                        break;
                    case ("Star_sys_eDE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Star_sys_eDE xml content."); }
                        this.Star_sys_eDE = doubleContent;
                        break;
                    case ("StarMv"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for StarMv xml content."); }
                        this.StarMv = doubleContent;
                        break;
                    case ("StarMr"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for StarMr xml content."); }
                        this.StarMr = doubleContent;
                        break;
                    case ("StarMb"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for StarMb xml content."); }
                        this.StarMb = doubleContent;
                        break;
                    case ("StarStatus"):
                        this.StarStatus = xmlItem.content.Trim();
                        break;
                    case ("StarIssues"):
                        this.StarIssues = xmlItem.content.Trim();
                        break;
                    case ("StarComments"):
                        this.StarComments = xmlItem.content.Trim();
                        break;
                    case ("dteStarUpdated"): if (!DateTime.TryParse(xmlItem.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtContent))
                        { throw new ArgumentException("Invalid value for dteStarUpdated xml content."); }
                        this.dteStarUpdated = dtContent;
                        break;
                    case ("OffsetSource"):
                        this.OffsetSource = xmlItem.content.Trim();
                        break;
                    // The offset values close the record; each parsed value replaces the null that
                    // Init set.
                    case ("Offset_X"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_X xml content."); }
                        this.Offset_X = doubleContent;
                        break;
                    case ("Offset_Y"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_Y xml content."); }
                        this.Offset_Y = doubleContent;
                        break;
                    case ("Offset_dRACosDec"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_dRACosDec xml content."); }
                        this.Offset_dRACosDec = doubleContent;
                        break;
                    case ("Offset_dDec"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_dDec xml content."); }
                        this.Offset_dDec = doubleContent;
                        break;
                    case ("Offset_eRA"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_eRA xml content."); }
                        this.Offset_eRA = doubleContent;
                        break;
                    case ("Offset_eDE"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_eDE xml content."); }
                        this.Offset_eDE = doubleContent;
                        break;
                    case ("Offset_eCorr"): if (!double.TryParse(xmlItem.content, out doubleContent))
                        { throw new ArgumentException("Invalid value for Offset_eCorr xml content."); }
                        this.Offset_eCorr = doubleContent;
                        break;
                    case ("OffsetComments"):
                        this.OffsetComments = xmlItem.content.Trim();
                        break;
                    // The last tag ToXMLe writes; it is handled like the other update stamps.
                    case ("dteOffsetUpdated"): if (!DateTime.TryParse(xmlItem.content, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtContent))
                        { throw new ArgumentException("Invalid value for dteOffsetUpdated xml content."); }
                        this.dteOffsetUpdated = dtContent;
                        break;
                }
            }

        }
    }
}
