/*
 * Turns observer reports of an asteroid occultation into ReportEntry objects and writes them out
 * as XML observation data. The import handler sends each chosen file to ReadJson or ReadExcel.
 * Both readers fill an OccObsEvent with the event-level fields and an OccObsReport with the
 * observer's site, equipment and D/R timings, then wrap the pair with its source path in a
 * ReportEntry. Entries collect in lstReports, and the first one becomes primaryReport: later
 * imports are checked against it, and its event heads any saved file. The list view is always
 * rebuilt from lstReports by UpdateList. Saving builds one Event holding the primary report plus
 * every other entry's report, while appending adds all reports under the first Event of an
 * existing file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

using System.Web.Script.Serialization;
using System.Globalization;
using Excel = Microsoft.Office.Interop.Excel;

namespace AstRepToXML
{
    public partial class AstRepToXML : Form
    {
        // Read a TOTA report (v3.1/v3.2 .json) and convert into a ReportEntry list (one per event).
        List<ReportEntry> ReadJson(string fpJsonFile)
        {
            // The top-level JSON object. It stays null when the text parses to an array or a
            // scalar, and the reportData lookup below then rejects the file.
            Dictionary<string, object> root;
            try
            {
                // MaxJsonLength is raised to int.MaxValue so a large report file is not refused by
                // the serializer's default length limit. DeserializeObject yields
                // Dictionary<string, object> for JSON objects and object arrays for JSON arrays,
                // which is what ObjectOf and ListOf expect.
                var js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                root = js.DeserializeObject(File.ReadAllText(fpJsonFile)) as Dictionary<string, object>;
            }
            catch (Exception e)
            {
                // Any read or parse failure is rethrown with a readable prefix; the import handler
                // shows the message and skips the file.
                throw new Exception("The file is not a valid JSON report: " + e.Message);
            }
            var data = ObjectOf(root, "reportData");
            if (data == null) throw new Exception("The file is not a TOTA report (no reportData).");
            // optionalData may be absent. ObjectOf then returns null, and every accessor given a
            // null parent returns null, so email, station and camera fall back to empty strings.
            var opt = ObjectOf(root, "optionalData");

            // ---- Event and result ----
            var evt = ObjectOf(data, "event");
            // The event date must be exactly yyyy-MM-dd under the invariant culture. It becomes
            // dteEventDay, which the import and append code compare across reports.
            string dateStr = StringOf(evt, "date");
            DateTime dteDay;
            if (dateStr == null || !DateTime.TryParseExact(dateStr, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dteDay))
                throw new Exception("Error: event date is missing or not yyyy-MM-dd.");
            var events = ListOf(data, "events");
            // Only a result of Negative, in any letter case, makes the report negative. A missing
            // or other result counts as positive and then needs at least one event.
            bool positive = !String.Equals(StringOf(data, "result"), "Negative", StringComparison.OrdinalIgnoreCase);
            if (positive && events.Count == 0) throw new Exception("Positive report without events.");

            // Predicted time at site (reportData.event) or the first event's D time
            var predicted = TimeOf(evt, "predictedTimeAtSiteUtc");
            // When reportData.event has no predicted time, the D time of the first event is used
            // instead, so eventHr still gives a reference hour for the time-window checks.
            if (predicted == null && events.Count > 0) predicted = TimeOf(ObjectOf(events[0] as Dictionary<string, object>, "d"), "timeUtc");
            // Without either time there is no reference hour, so the report is refused.
            if (predicted == null) throw new Exception("Error: neither the predicted time at the site nor a D time is given.");
            // The reference hour is the UTC time of day as a fraction; for example 19:30:15 gives
            // 19 + 30/60 + 15/3600 = 19.504166...
            double eventHr = ((DateTime)predicted).TimeOfDay.TotalHours;

            // ---- Asteroid and star ----
            var ast = ObjectOf(data, "asteroid");
            // A numeric asteroid number is truncated to a whole value and written without
            // grouping, so 1234.0 becomes "1234". A missing number gives an empty string, which is
            // also what the Excel reader stores for an empty cell.
            double? astNum = DoubleOf(ast, "number");
            string astNumber = astNum.HasValue ? ((long)astNum.Value).ToString(CultureInfo.InvariantCulture) : string.Empty;
            // The name is trimmed before the empty check, so a name made only of spaces is
            // rejected.
            string astName = (StringOf(ast, "name") ?? string.Empty).Trim();
            if (astName == string.Empty) throw new Exception("Asteroid name is empty.");

            var star = ObjectOf(data, "star");
            string starCat = StringOf(star, "catalogue");
            string starNum = (StringOf(star, "number") ?? string.Empty).Trim();
            // This runs before the emptiness check, so a J-coordinate star given only in the
            // catalogue field gains its number first.
            JCoordsStar(ref starCat, ref starNum);            //J-coordinates star names
            if (String.IsNullOrWhiteSpace(starCat) || starNum == string.Empty) throw new Exception("Star catalogue or number is empty.");

            // ---- Base of the report ----
            var observers = ObjectOf(data, "observers");
            // Only string entries that are not blank are kept, each trimmed; a number or null
            // inside names is dropped silently.
            var names = ListOf(observers, "names").Select(x => x as string).Where(x => !String.IsNullOrWhiteSpace(x)).Select(x => x.Trim()).ToList();
            if (names.Count == 0) throw new Exception("Error: no observer names.");
            // Only a literal JSON true counts. A missing flag or a quoted "true" string gives
            // false, because BoolOf accepts only a JSON boolean.
            bool moreThanListed = BoolOf(observers, "moreThanListed") == true;
            // The names are joined with commas so ParseNames can split them again into Name1,
            // Name2 and the extra-name flag.
            string observerNames = string.Join(", ", names);

            var site = ObjectOf(data, "site");
            var longitude = DoubleOf(site, "longitude");
            var latitude = DoubleOf(site, "latitude");
            // The coordinates are copied as they are, with no sign or unit conversion, unlike the
            // Excel path, which converts formats and applies the N/S and E/W signs itself.
            if (!longitude.HasValue || !latitude.HasValue) throw new Exception("Error: the site's longitude and latitude are not given.");

            var telescope = ObjectOf(data, "telescope");
            var timing = ObjectOf(data, "timing");
            var conditions = ObjectOf(data, "conditions");
            var submission = ObjectOf(opt, "submission");
            // Any of these sections may be missing; the code maps below treat a null value as not
            // given.
            var equipment = ObjectOf(opt, "equipment");

            // Fills the whole site/instrument part for one OccObsReport
            var baseReport = new Func<OccObsReport>(() =>
            {
                // A new report is built on each call, so every event in a multi-event report gets
                // its own OccObsReport. The closure reads the locals set above, none of which
                // change after this point.
                var rep = new OccObsReport();
                rep.PosNeg = positive ? "P" : "N";
                // When moreThanListed is set, " et al." is added to the shown names. NameExtra is
                // also forced to "1" after ParseNames, since ParseNames counts only the listed
                // names.
                rep.ObserverNames = observerNames + (moreThanListed ? " et al." : string.Empty);
                ParseNames(observerNames, out rep.Name1, out rep.Name2, out rep.NameExtra);
                if (moreThanListed) rep.NameExtra = "1";
                rep.EmailAddr = StringOf(submission, "email") ?? string.Empty;
                rep.StationID = StringOf(submission, "station") ?? string.Empty;
                // ParseLocation splits at the last comma, so "Town, Region" gives Location "Town"
                // and Region "Region"; a missing location gives two empty strings.
                ParseLocation(StringOf(site, "location") ?? string.Empty, out rep.Location, out rep.Region);
                rep.LongDeg = longitude;
                rep.LatDeg = latitude;
                // A missing altitude becomes 0 m, while a missing aperture stays null.
                rep.AltMeters = DoubleOf(site, "altitudeMetres") ?? 0d;
                rep.strDatum = DatumCode(StringOf(site, "datum"));

                rep.TelescopeType = TelescopeTypeCode(StringOf(telescope, "type"));
                rep.Aperture = DoubleOf(telescope, "apertureCm");

                rep.Method = MethodCode(StringOf(timing, "method"));
                rep.TimingDevice = StringOf(timing, "device") ?? string.Empty;
                // The device string is passed as well, because a GPS-based timer named in the
                // device overrides the stated source.
                rep.TimeSource = TimeSourceCode(StringOf(timing, "source"), rep.TimingDevice);
                rep.Detector = StringOf(equipment, "camera") ?? string.Empty;
                rep.Stability = StabilityCode(StringOf(conditions, "stability"));
                rep.Transparency = TransparencyCode(StringOf(conditions, "transparency"));

                rep.Comments = StringOf(data, "comments") ?? string.Empty;

                // v3.2: time uncertainties only per event (at D and R respectively), per-report accuracies are removed
                rep.D_PE = null;
                rep.R_PE = null;
                return rep;
            });

            // One ReportEntry per site report: a negative report yields one entry, and a positive
            // one yields one entry per event.
            var list = new List<ReportEntry>();

            // ---- Negative: one site only report ----
            if (!positive)
            {
                var rep = baseReport();
                // A negative report has no timings, so both D and R carry the reference hour with
                // no error, and both event codes are "M".
                rep.D_UT = eventHr;
                rep.R_UT = eventHr;
                rep.D_Err = null;
                rep.R_Err = null;
                rep.D_EventCode = "M";
                rep.R_EventCode = "M";
                list.Add(NewEntry(dteDay, eventHr, astNumber, astName, starCat, starNum, rep, fpJsonFile));
                return list;
            }

            // ---- Positive: one report per event ----
            for (int i = 0; i < events.Count; i++)
            {
                var ev = events[i] as Dictionary<string, object>;
                // Events are numbered from 1 in messages, so the first array element is event 1.
                if (ev == null) throw new Exception(String.Format("Event {0} is not an object.", i + 1));
                // The tag is added to error messages only when there are several events; with
                // three events, the second one gives " (event 2)".
                string eTag = events.Count > 1 ? String.Format(" (event {0})", i + 1) : string.Empty;

                var rep = baseReport();

                var d = ObjectOf(ev, "d");
                var r = ObjectOf(ev, "r");
                DateTime? dEnt = TimeOf(d, "timeUtc");
                DateTime? rEnt = TimeOf(r, "timeUtc");
                // A missing D or R time becomes null rather than failing here; the check below
                // needs at least one of the two.
                rep.D_UT = dEnt == null ? (double?)null : ((DateTime)dEnt).TimeOfDay.TotalHours;
                rep.R_UT = rEnt == null ? (double?)null : ((DateTime)rEnt).TimeOfDay.TotalHours;

                // Accuracy at D and R respectively
                rep.D_Err = ErrorOf(d, "D" + eTag);
                rep.R_Err = ErrorOf(r, "R" + eTag);
                // SNR is read per event, so reports of different events from one file can carry
                // different values.
                rep.SNR = DoubleOf(ev, "snr");
                if (rep.D_UT == null && rep.R_UT == null) throw new Exception("Positive report without D or R time" + eTag + ".");

                // Events flagged with secondStar are coded with lower-case d and r instead of D
                // and R.
                bool secondStar = BoolOf(ev, "secondStar") == true;
                rep.D_EventCode = secondStar ? "d" : "D";
                rep.R_EventCode = secondStar ? "r" : "R";
                // A missing D sets the D code to "C"; otherwise a missing R sets the R code to
                // "C". When both times are present, equal times throw.
                if (rep.D_UT == null) rep.D_EventCode = "C";
                else if (rep.R_UT == null) rep.R_EventCode = "C";
                else if (rep.D_UT == rep.R_UT) throw new Exception(" D = R for positive report" + eTag + ".");

                // Each event gets its own entry and its own OccObsEvent, all with the same date,
                // reference hour, asteroid and star.
                list.Add(NewEntry(dteDay, eventHr, astNumber, astName, starCat, starNum, rep, fpJsonFile));
            }

            return list;
        }

        // A star given as "J<ra><+/-dec>" in the catalogue field, or as a J-coords number
        // with a leading 'J', is turned into catalogue "J-coords" and the bare coordinate ID
        static readonly Regex s_JStarRegex = new Regex(@"^J(?<id>\d{6}(\.\d{1,2})?[+-]\d{6}(\.\d{1,2})?)$");
        /// <summary>
        /// Normalises J-coordinate stars in place. Catalogue "J123456.7+654321" with an empty
        /// number becomes catalogue "J-coords" and number "123456.7+654321". Catalogue "J-coords"
        /// with number "J123456+654321" loses the leading J. Any other pair is left unchanged.
        /// </summary>
        static void JCoordsStar(ref string starCat, ref string starNum)
        {
            var m = s_JStarRegex.Match((starCat ?? string.Empty).Trim());
            // The catalogue form is rewritten only when the number is empty, so an explicit star
            // number is not overwritten.
            if (m.Success && starNum == string.Empty)
            {
                starCat = "J-coords";
                starNum = m.Groups["id"].Value;
            }
            else if (String.Equals((starCat ?? string.Empty).Trim(), "J-coords", StringComparison.OrdinalIgnoreCase) && s_JStarRegex.IsMatch(starNum))
            {
                starNum = starNum.Substring(1); //Remove leading 'J'
            }
        }

        // Fills in a same-asteroid-same-event ReportEntry
        ReportEntry NewEntry(DateTime dteDay, double eventHr, string astNumber, string astName,
                             string starCat, string starNum, OccObsReport oReport, string fileName)
        {
            // A fresh OccObsEvent is made for each entry and holds only this entry's report in
            // lstReports.
            var oEvent = new OccObsEvent();
            oEvent.dteEventDay = dteDay;
            oEvent.EventHr = eventHr;
            oEvent.Ast_Number = astNumber;
            oEvent.Ast_Name = astName;
            // StarCatName is the same mapping ReadExcel uses, so the import checks compare
            // catalogue names of the same form.
            oEvent.Star_Catalog = StarCatName(starCat);
            oEvent.Star_Number = starNum;
            oEvent.lstReports.Add(oReport);

            var entry = new ReportEntry();
            entry.oEvent = oEvent;
            entry.oReport = oReport;
            entry.FileName = fileName;
            return entry;
        }

        // Accuracy of a D or R time (s), rounded to the millisecond (>= 1 ms);
        // null when the uncertainty is not stated
        static double? ErrorOf(Dictionary<string, object> time, string what)
        {
            // A missing or unparsable errorSeconds means the uncertainty is not stated.
            var e = DoubleOf(time, "errorSeconds");
            if (e == null) return null;
            // Values below one millisecond are refused. The label names D or R and, for several
            // events, the event, e.g. "R (event 2)".
            if (e < 0.001) throw new Exception("Accuracy of " + what + " time cannot be less than one millisecond.");
            // Rounding keeps three decimals: 0.04237 s becomes 0.042 s.
            return Math.Round((double)e, 3);
        }

        // ---------- JSON -> ocprep field conversions ----------

        static string DatumCode(string datum)
        {
            // Maps the datum name to the one-character code stored in the report. Matching is
            // exact and case-sensitive, and a null datum falls to the default.
            switch (datum)
            {
                case "WGS84": return " ";
                case "NAD1927": return "N";
                case "EP1950": return "E";
                case "Tokyo": return "T";
                case "GBSN80": return "G";
                default: return "*"; // "Other" or not given
            }
        }

        static string TelescopeTypeCode(string type)
        {
            // A missing type gives a blank code, while any unrecognised text gives the catch-all
            // code "6".
            if (type == null) return " ";
            switch (type)
            {
                case "Refractor": return "1";
                case "Newtonian": return "2";
                case "SCT": return "3";
                case "Dobsonian": return "4";
                case "Binoculars": return "5";
                case "NoOpticalAid": return "7";
                default: return "6"; // "Other/Unknown"
            }
        }

        static string MethodCode(string method)
        {
            // Only VideoFrameAnalysis maps to "a"; every other named method maps to "g", and a
            // missing method maps to a blank.
            if (method == null) return " ";
            return method == "VideoFrameAnalysis" ? "a" : "g"; // any other method
        }

        // The device may also designate a GPS-based timer (IOTA-VTI, KIWI-OSD, ADVS)
        static string TimeSourceCode(string source, string device)
        {
            // The rules run in order and the first match wins: a GPS source or GPS-type device,
            // then an NTP device, a cellphone device, a radio source, and finally "g". For
            // example, source "Radio" with device "IOTA-VTI" yields "a", not "d". A missing source
            // gives a blank whatever the device says.
            if (source == null) return " ";
            device = device ?? string.Empty;
            if (source.StartsWith("Gps", StringComparison.OrdinalIgnoreCase) || device == "GPS" || device.Contains("IOTA-VTI") || device.Contains("KIWI") || device.Contains("ADVS")) return "a";
            if (device.Contains("NTP")) return "b";
            if (device.IndexOf("cellphone", StringComparison.OrdinalIgnoreCase) >= 0) return "c";
            if (source.Contains("Radio")) return "d";
            return "g";
        }

        static string StabilityCode(string stability)
        {
            // Exact names only; anything not listed, including null, gives a blank code.
            switch (stability)
            {
                case "Steady": return "1";
                case "SlightFlickering": return "2";
                case "StrongFlickering": return "3";
                default: return " "; // not given
            }
        }

        static string TransparencyCode(string transparency)
        {
            // As in StabilityCode, only exact names map, and null or unknown text gives a blank.
            switch (transparency)
            {
                case "Clear": return "1";
                case "Fog": return "2";
                case "ThinCloud": return "3";
                case "ThickCloud": return "4";
                case "BrokenCloud": return "5";
                case "StarFaint": return "6";
                case "AvertedVision": return "7";
                default: return " ";
            }
        }

        // ---------- Tolerant accessors (missing value or wrong type -> null) ----------
        static Dictionary<string, object> ObjectOf(Dictionary<string, object> parent, string name)
        {
            // Returns the named child only when it is a JSON object. A missing key, a null parent
            // or a value of another type all give null, which lets lookups chain without checks.
            object v; return parent != null && parent.TryGetValue(name, out v) ? v as Dictionary<string, object> : null;
        }

        static List<object> ListOf(Dictionary<string, object> parent, string name)
        {
            object v;
            // Strings are excluded because a string is itself enumerable and would otherwise
            // become a list of characters; any other enumerable is copied into a new list.
            if (parent != null && parent.TryGetValue(name, out v) && v is System.Collections.IEnumerable && !(v is string)) return ((System.Collections.IEnumerable)v).Cast<object>().ToList();
            // An empty list rather than null lets callers use Count and Select directly.
            return new List<object>();
        }

        static string StringOf(Dictionary<string, object> parent, string name)
        {
            object v;
            // Non-string values are converted with the invariant culture, so a star number stored
            // as the JSON number 12345 comes back as "12345".
            return parent != null && parent.TryGetValue(name, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        }

        // JSON numbers may arrive quoted: an empty string also lands here as null 
        static double? DoubleOf(Dictionary<string, object> parent, string name)
        {
            object v;
            if (parent == null || !parent.TryGetValue(name, out v) || v == null) return null;
            if (v is string)
            {
                double d;
                // Quoted numbers are parsed with the invariant culture, so "12.5" is read as 12.5,
                // while "12,5" fails and gives null.
                return double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (double?)d : null;
            }
            // Other values, such as the int or decimal the serializer produces for JSON numbers,
            // are converted directly. A value that cannot convert, such as a nested object, gives
            // null instead of throwing.
            try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch (Exception) { return null; }
        }

        static bool? BoolOf(Dictionary<string, object> parent, string name)
        {
            object v;
            // Only a real JSON boolean counts; strings such as "true" and numbers give null.
            return parent != null && parent.TryGetValue(name, out v) && v is bool ? (bool?)v : null;
        }

        static DateTime? TimeOf(Dictionary<string, object> parent, string name)
        {
            string s = StringOf(parent, name);
            DateTime dt;
            // AssumeUniversal treats a time with no offset as UTC, and AdjustToUniversal converts
            // one that has an offset. So a timestamp ending 21:30:15+02:00 comes back as 19:30:15
            // UTC, and an unparsable string gives null.
            return s != null && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out dt) ? (DateTime?)dt : null;
        }

        /// <summary>
        /// Every loaded entry in load order. The list view rows are rebuilt from it, each row
        /// keeping its entry in its Tag for the menu handlers.
        /// </summary>
        List<ReportEntry> lstReports;
        /// <summary>
        /// The reference entry. It is set by the first import or by the user, compared by reference
        /// to mark its row with "*", and supplies the event written on save.
        /// </summary>
        ReportEntry primaryReport;
        /// <summary>
        /// One hidden Excel instance is created at startup and reused for every workbook. bookExcel
        /// and sheetExcel hold the workbook being read so the form can close it on exit.
        /// </summary>
        Excel.Application appExcel;
        Excel.Workbook bookExcel;
        Excel.Worksheet sheetExcel;
        /// <summary>
        /// Passed for each optional COM argument that should keep Excel's default.
        /// </summary>
        object missing = Type.Missing;

        /// <summary>
        /// Name translation table from Names.txt, or null when that file does not exist; ParseNames
        /// then derives names itself.
        /// </summary>
        ObsNames xNames;
        /// <summary>
        /// Settings from Options.txt. ReportDir, NorS and EorW are read from it, and an empty value
        /// means no preference.
        /// </summary>
        IniFile g_Settings;

        ListViewColumnSorter lvwColumnSorter;

        /// <summary>
        /// Longest text seen so far in the asteroid number, asteroid name and location columns.
        /// UpdateList widens those columns to fit only once these pass a threshold; the values only
        /// grow and are not reset.
        /// </summary>
        int? maxAstNum = null;
        int? maxAstName = null;
        int? maxLocation = null;
        /// <summary>
        /// Column indices into lvReports; they must stay in step with the order in which the
        /// constructor adds the columns.
        /// </summary>
        int col_Name1;
        int col_NameExtra;
        int col_Date;
        int col_Location;
        int col_AstNum;
        int col_AstName;
        int col_StarName;

        /// <summary>
        /// The designer caption, kept so the event summary can be appended to it afresh each time
        /// the primary report changes.
        /// </summary>
        string VersionTitle;

        public AstRepToXML()
        {
            InitializeComponent();
            lstReports = new List<ReportEntry>();
            primaryReport = null;
            VersionTitle = this.Text;

            // A missing Options.txt leaves the default settings in place; a read error is
            // reported, but startup continues.
            g_Settings = new IniFile();
            string fpSettings = Application.StartupPath + "\\Options.txt";
            if (File.Exists(fpSettings))
            {
                try
                {
                    g_Settings.Read(fpSettings);
                }
                catch (Exception e) { MessageBox.Show("Error reading settings Options.txt file < " + e.Message + ">"); }
            }

            lvReports.HeaderStyle = ColumnHeaderStyle.Clickable;
            // Column "*" marks the primary report. The order here fixes the col_ indices set below
            // and the order of sub-items in DisplayLine.
            lvReports.Columns.Add("*");
            lvReports.Columns.Add("Pos");
            lvReports.Columns.Add("Observers");
            lvReports.Columns.Add("Name1");
            lvReports.Columns.Add("Name2");
            lvReports.Columns.Add("xN");
            lvReports.Columns.Add("Location");
            lvReports.Columns.Add("Region");
            lvReports.Columns.Add("StationID");
            lvReports.Columns.Add("EventDate");
            lvReports.Columns.Add("AstNum");
            lvReports.Columns.Add("AstName");
            lvReports.Columns.Add("Star");
            lvReports.Columns.Add("InputFile");
            col_Name1 = 3;
            col_NameExtra = 5;
            col_Location = 6;
            col_Date = 9;
            col_AstNum = 10;
            col_AstName = 11;
            col_StarName = 12;
            maxLocation = 0;
            lvReports.View = System.Windows.Forms.View.Details;

            // The custom sorter is attached so that clicks on column headers can sort rows.
            lvwColumnSorter = new ListViewColumnSorter();
            lvReports.ListViewItemSorter = lvwColumnSorter;

            lvReports.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.HeaderSize);
            lvReports.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.HeaderSize);
            lvReports.AutoResizeColumn(col_NameExtra, ColumnHeaderAutoResizeStyle.HeaderSize);

            toolStripStatusLabel1.Text = "";
            lbl_TotalReports.Text = "";
            try
            {
                // Excel is needed for .xls and .xlsx imports; the instance stays hidden and is
                // quit in FormClosing.
                appExcel = new Excel.Application();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error loading Excel interop service < " + e.Message + ">");
                Application.Exit();
                return;
            }
            appExcel.Visible = false;

            string fpNamesFile = Application.StartupPath + "\\Names.txt";
            if (File.Exists(fpNamesFile))
            {
                // With Names.txt present, observer names pass through its translations before the
                // default name splitting.
                xNames = new ObsNames(fpNamesFile);
            }
            else
            {
                xNames = null;
            }
        }

        //Read reports from Excel format files
        private void importReportsFromExcelFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Starting folder: the primary report's folder once one exists, else the settings
            // ReportDir, else the C: root.
            string fpInitialDir;
            if (primaryReport == null)
            {
                if (g_Settings.ReportDir != string.Empty) fpInitialDir = g_Settings.ReportDir;
                else fpInitialDir = "c:\\";
            }
            else fpInitialDir = Path.GetDirectoryName(primaryReport.FileName);

            // Several files may be picked at once; each is read and checked in turn.
            openFileDialog1.Multiselect = true;
            openFileDialog1.InitialDirectory = fpInitialDir;
            openFileDialog1.FileName = string.Empty;
            openFileDialog1.Filter = "Reports (Excel, JSON)|*.xls;*.xlsx;*.json|Excel|*.xls;*.xlsx|JSON (TOTA report)|*.json";

            if (openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            // Files are handled in the order the dialog returns them, and the first entry read
            // becomes primary if none is set yet.
            foreach (string fpInputFile in openFileDialog1.FileNames)
            {
                // The extension alone chooses the reader: .json goes to ReadJson, and anything
                // else goes to ReadExcel.
                bool isJson = String.Equals(Path.GetExtension(fpInputFile), ".json", StringComparison.OrdinalIgnoreCase); //json ?
                toolStripStatusLabel1.Text = (isJson ? "Reading JSON file:" : "Reading Excel file:") + fpInputFile;
                // DoEvents lets the status text repaint before a slow read starts.
                Application.DoEvents();
                List<ReportEntry> parsed;
                try
                {
                    // ReadExcel yields a single entry, which is wrapped in a list so both readers
                    // share the loop below.
                    parsed = isJson ? ReadJson(fpInputFile) : new List<ReportEntry> { ReadExcel(fpInputFile) };
                }
                catch (Exception ex)
                {
                    // A failing file is reported and skipped; entries already taken from earlier
                    // files stay in the list.
                    MessageBox.Show(" Error in " + Path.GetFileName(fpInputFile) + ": <" + ex.Message + ">");
                    continue;
                }

                foreach (var ent in parsed)
                {
                    lstReports.Add(ent);

                    // From the first report we save the primary report data
                    // which is used to check subsequente reports
                    if (primaryReport == null)
                    {
                        primaryReport = ent;
                        // The caption shows the event date, the hour to one decimal, and the
                        // asteroid number and name.
                        this.Text = VersionTitle + string.Format("  EVENT: {0:yyyy-MM-dd} {1:0.0} hrs : ({2}) {3}", ent.oEvent.dteEventDay, ent.oEvent.EventHr, ent.oEvent.Ast_Number, ent.oEvent.Ast_Name);
                    }
                    else
                    {
                        // Mismatches only warn; the entry has already been added and stays in the
                        // list. The hour check allows up to 3 hours, so a reference hour of 20.0
                        // against 23.5 differs by 3.5 and warns.
                        if (ent.oEvent.dteEventDay != primaryReport.oEvent.dteEventDay)
                        {
                            MessageBox.Show("WARNING: Event Day for this report does NOT match the primary report.");
                        }
                        if (Math.Abs(ent.oEvent.EventHr - primaryReport.oEvent.EventHr) > 3d)
                        {
                            MessageBox.Show("WARNING: Event Hr for this report is more than 3hrs from the time of the primary report.");
                        }
                        if (ent.oEvent.Ast_Number != primaryReport.oEvent.Ast_Number)
                        {
                            MessageBox.Show("WARNING: Asteroid number for this report does NOT match the primary report.");
                        }
                        if (ent.oEvent.Ast_Name != primaryReport.oEvent.Ast_Name)
                        {
                            MessageBox.Show("WARNING: Asteroid name for this report does NOT match the primary report.");
                        }
                        if (ent.oEvent.Star_Catalog != primaryReport.oEvent.Star_Catalog)
                        {
                            MessageBox.Show("WARNING: Star Catalog for this report does NOT match the primary report.");
                        }
                        if (ent.oEvent.Star_Number != primaryReport.oEvent.Star_Number)
                        {
                            MessageBox.Show("WARNING: Star Number for this report does NOT match the primary report.");
                        }
                    }
                }
                // The list view is rebuilt after each file, so progress shows while several files
                // load.
                UpdateList();
                Application.DoEvents();
            }

            toolStripStatusLabel1.Text = String.Empty;
        }

        /// <summary>
        /// Reads one observer report from a spreadsheet form, looking up each field through the
        /// workbook's defined names, such as _Year or _Observer, and one fixed cell. Each lookup
        /// has its own try block so the thrown message names the failing field. Every validation
        /// failure throws, and the caller shows the message and skips the file.
        /// </summary>
        ReportEntry ReadExcel(string fpExcelFile)
        {
            ReportEntry entry;
            OccObsEvent oEvent;
            OccObsReport oReport;
            int iYear, iMonth, iDay, iHr, iMin;
            double iSec;
            string strValue;
            StringBuilder sbComments = new StringBuilder();
            double dTemp;
            object objTemp;
            bool manual;
            bool ttoa;

            // A workbook left open by a form that failed its checks is closed first.
            if (bookExcel != null)
            {
                bookExcel.Close(false, missing, missing);
                releaseObject(bookExcel);
                bookExcel = null;
            }
            try
            {
                // The third argument opens the workbook read-only, so the form on disk is not
                // changed; the open workbook is kept in bookExcel.
                bookExcel = appExcel.Workbooks.Open(fpExcelFile, missing, true, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
            }
            catch (Exception e)
            {
                throw new Exception("Error opening Excel file <" + e.Message + ">");
            }

            try
            {
                // A missing DATA sheet, or a D29 value that is not text, throws inside this block
                // and is reported as a D29 extraction error. An empty D29 gives null and simply
                // means not ttoa.
                sheetExcel = bookExcel.Worksheets["DATA"];
                strValue = sheetExcel.Cells[29, "D"].Value;  //Vital conversion
            }
            catch (Exception e)
            {
                throw new Exception("Error extracing cell D29 for TTOA detection <" + e.Message + ">");
            }
            // Text containing "Apply Integrating" sets ttoa, and for such forms the
            // manual-correction flag is not read later.
            if (strValue == null) ttoa = false;
            else if (strValue.Contains("Apply Integrating")) ttoa = true;
            else ttoa = false;

            oEvent = new OccObsEvent();
            try
            {
                // Range values come back as dynamic. Assigning one to a double inside the try
                // makes a text or empty cell fail here, so it is reported as a parse error for
                // that field.
                dTemp = bookExcel.Names.Item("_Year").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Year of event");
            }
            // The year is truncated to a whole number; day, hour and minute below are read the
            // same way.
            iYear = (int)dTemp;

            try
            {
                strValue = bookExcel.Names.Item("_Month").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Month of event");
            }
            // The month is expected as a full English month name and converted by MonthToInt. An
            // empty cell throws here, and an unknown name throws just below.
            if (strValue == null)
            {
                throw new Exception("No Month specified for event");
            }
            iMonth = MonthToInt(strValue);
            if (iMonth < 0)
            {
                throw new Exception("Error parsing Month of event <" + strValue + ">");
            }

            try
            {
                dTemp = bookExcel.Names.Item("_Day").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Day of event");
            }
            iDay = (int)dTemp;

            try
            {
                dTemp = bookExcel.Names.Item("_PHour").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Hour of event");
            }
            iHr = (int)dTemp;

            try
            {
                dTemp = bookExcel.Names.Item("_PMin").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Minute of event");
            }
            iMin = (int)dTemp;

            try
            {
                dTemp = bookExcel.Names.Item("_PSec").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Seconds of event");
            }
            iSec = dTemp;

            // Year, month and day must form a real date, or the DateTime constructor throws and
            // the import fails.
            oEvent.dteEventDay = new DateTime(iYear, iMonth, iDay);
            // The predicted hour as a fraction: 3 h 12 min 36 s gives 3 + 0.2 + 0.01 = 3.21.
            oEvent.EventHr = (double)iHr + (double)iMin / 60d + iSec / 3600d;
            
            try
            {
                objTemp = bookExcel.Names.Item("_AstNum").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Asteroid number of event");
            }
            // An empty asteroid number is allowed and stored as an empty string; a numeric cell is
            // stored through ToString, as is the star number below.
            if (objTemp == null) oEvent.Ast_Number = string.Empty;
            else oEvent.Ast_Number = objTemp.ToString();

            try
            {
                strValue = bookExcel.Names.Item("_AstName").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting asteroid name.");
            }
            // A blank name is refused; a non-blank name is stored as read, without trimming.
            if (strValue == null) throw new Exception("Error: Asteroid Name field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("Error: Asteroid Name field is empty.");
            oEvent.Ast_Name = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_StarCat").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting star catalog.");
            }
            if (strValue == null) throw new Exception("Error: StarCat field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("Error: StarCat field is empty.");
            oEvent.Star_Catalog = StarCatName(strValue);
            
            try
            {
                objTemp = bookExcel.Names.Item("_StarNum").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing star number of event");
            }
            if (objTemp == null)
            {
                throw new Exception("No star number specified");
            }
            oEvent.Star_Number = objTemp.ToString();

            oReport = new OccObsReport();
            try
            {
                strValue = bookExcel.Names.Item("_PosNeg").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Positive/Negative field.");
            }
            if (strValue == null) throw new Exception("Error: Pos/Neg field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("Positive/Negative field is empty.");
            // Only the first letter counts, upper-cased, so "positive" or "Pos" gives "P"; it must
            // then be P, N or U.
            strValue = strValue.Substring(0, 1).ToUpper();
            if (strValue != "P" && strValue != "N" && strValue != "U") throw new Exception("PosNeg field must start with P, N, or U");
            oReport.PosNeg = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_Miss").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Miss field.");
            }
            if (strValue == null) throw new Exception("Miss field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("Miss field is empty.");
            strValue = strValue.Substring(0, 1).ToUpper();
            if (strValue != "Y" && strValue != "N" && strValue != "M") throw new Exception("Miss field must start with Y, N, or M");
            string strMiss = strValue;
            // The Miss field must agree with PosNeg: P needs N, N needs Y, and U needs M.
            if (oReport.PosNeg == "P" && strMiss != "N") throw new Exception("PosNeg and Miss fields are not consistent.");
            if (oReport.PosNeg == "N" && strMiss != "Y") throw new Exception("PosNeg and Miss fields are not consistent.");
            if (oReport.PosNeg == "U" && strMiss != "M") throw new Exception("PosNeg and Miss fields are not consistent.");

            try
            {
                strValue = bookExcel.Names.Item("_SecondStar").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting SecondStar field.");
            }
            if (strValue == null) throw new Exception("SecondStar field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("SecondStar field is empty.");
            strValue = strValue.Substring(0, 1).ToUpper();
            if (strValue != "Y" && strValue != "N" && strValue != "M") throw new Exception("SecondStar field must start with Y, N, or M");
            // Y or M here later switches the event codes to the lower-case d and r.
            string strD2Flag = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_Observer").RefersToRange.Value;  //Vital conversion
            }
            catch (Exception e)
            {
                throw new Exception("Error extracting observer names <" + e.Message + ">");
            }
            if (strValue == null) throw new Exception("Error: Observer names field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("Error: Observer field is empty.");
            // ObserverNames keeps the trimmed text, while ParseNames receives the text as read and
            // trims each name itself.
            oReport.ObserverNames = strValue.Trim();
            ParseNames(strValue, out oReport.Name1, out oReport.Name2, out oReport.NameExtra);

            try
            {
                strValue = bookExcel.Names.Item("_Mialto").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting email.");
            }
            if (strValue != null) oReport.EmailAddr = strValue;
            else oReport.EmailAddr = string.Empty;

            try
            {
                strValue = bookExcel.Names.Item("_Location").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Location.");
            }
            if (strValue == null) throw new Exception("Error: Location field is empty.");
            if (strValue.Trim() == string.Empty) throw new Exception("Error: Location field is empty.");
            // The location text is required here, whereas the JSON reader accepts a missing
            // location.
            ParseLocation(strValue, out oReport.Location, out oReport.Region);

            try
            {
                strValue = bookExcel.Names.Item("_LatType").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Latitude type.");
            }
            // The latitude type text selects the parser: "deg mm sec.ss" uses three fields, "deg
            // min.mmm" two, and "deg.ddddd" one; any other text throws.
            if (strValue == null) throw new Exception("Error: Latitude Type field is empty.");
            try
            {
                objTemp = bookExcel.Names.Item("_Latitude").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Latitude");
            }
            if (objTemp == null) throw new Exception("No Latitude specified");

            if (strValue.Contains("deg mm sec.ss"))
            {
                try
                {
                    oReport.LatDeg = ParseDMS(objTemp.ToString(), 3);
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing latitude <" + e.Message + ">");
                }
            }
            else if (strValue.Contains("deg min.mmm"))
            {
                try
                {
                    oReport.LatDeg = ParseDMS(objTemp.ToString(), 2);
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing latitude <" + e.Message + ">");
                }
            }
            else if (strValue.Contains("deg.ddddd"))
            {
                try
                {
                    oReport.LatDeg = ParseDMS(objTemp.ToString(), 1);
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing latitude <" + e.Message + ">");
                }
            }
            else
            {
                throw new Exception("Error: Latitude Type not recognized <" + strValue + ">");
            }

            try
            {
                strValue = bookExcel.Names.Item("_NorS").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting N/S type.");
            }
            if (strValue == null) throw new Exception("Error: N/S field is empty.");
            strValue = strValue.ToUpper();
            // For the two- and three-field formats, ParseDMS refuses negative degrees, so the
            // hemisphere letter supplies the sign. "s" is upper-cased and makes the latitude
            // negative; any other text leaves it as parsed.
            if (strValue == "S") oReport.LatDeg = -oReport.LatDeg;
            // With a usual hemisphere set in Options.txt, a different value only warns, and the
            // import goes on.
            if (g_Settings.NorS != string.Empty)
            {
                if (strValue != g_Settings.NorS)
                {
                    MessageBox.Show(string.Format("Warning: Latitude is {0} but {1} is the usual value.", strValue, g_Settings.NorS));
                }
            }

            try
            {
                strValue = bookExcel.Names.Item("_LonType").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Longitude type.");
            }
            if (strValue == null) throw new Exception("Error: Longitude type field is empty.");
            try
            {
                objTemp = bookExcel.Names.Item("_Longitude").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Longitude");
            }
            if (objTemp == null) throw new Exception("No Longitude specified");

            if (strValue.Contains("deg mm sec.ss"))
            {
                try
                {
                    oReport.LongDeg = ParseDMS(objTemp.ToString(), 3);
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing longitude <" + e.Message + ">");
                }
            }
            else if (strValue.Contains("deg min.mmm"))
            {
                try
                {
                    oReport.LongDeg = ParseDMS(objTemp.ToString(), 2);
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing longitude <" + e.Message + ">");
                }
            }
            else if (strValue.Contains("deg.ddddd"))
            {
                try
                {
                    oReport.LongDeg = ParseDMS(objTemp.ToString(), 1);
                }
                catch (Exception e)
                {
                    throw new Exception("Error parsing longitude <" + e.Message + ">");
                }
            }
            else
            {
                throw new Exception("Error: Longitude Type not recognized <" + strValue + ">");
            }

            try
            {
                strValue = bookExcel.Names.Item("_EorW").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting E/W.");
            }
            if (strValue == null) throw new Exception("Error: E/W field is empty.");
            strValue = strValue.ToUpper();
            // W makes the longitude negative, so east longitudes stay positive.
            if (strValue == "W") oReport.LongDeg = -oReport.LongDeg;
            if (g_Settings.EorW != string.Empty)
            {
                if (strValue != g_Settings.EorW)
                {
                    MessageBox.Show(string.Format("Warning: Longitude is {0} but {1} is the usual value.", strValue, g_Settings.EorW));
                }
            }
            
            try
            {
                objTemp = bookExcel.Names.Item("_Altitude").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Altitude");
            }
            if (objTemp == null) throw new Exception("No Altitude specified");
            // The altitude must be numeric; it is converted to metres below when the unit cell
            // reads exactly "ft".
            if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing Altitude");
            oReport.AltMeters = dTemp;

            try
            {
                strValue = bookExcel.Names.Item("_AltType").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting altitude type.");
            }
            if (strValue == null) throw new Exception("Error: altitude m/ft field is empty.");
            // Only the exact text "ft" converts: 1000 ft becomes 304.8 m.
            if (strValue == "ft") oReport.AltMeters *= 0.3048;

            try
            {
                strValue = bookExcel.Names.Item("_Datum").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting datum.");
            }
            if (strValue == null) throw new Exception("Error: Datum field is empty.");
            // These are the same datum codes as DatumCode in the JSON path, so both readers store
            // the same code for a given datum name.
            if (strValue == "WGS84") strValue = " ";
            else if (strValue == "NAD1927") strValue = "N";
            else if (strValue == "EP1950") strValue = "E";
            else if (strValue == "Tokyo") strValue = "T";
            else if (strValue == "GBSN80") strValue = "G";
            else strValue = "*";
            oReport.strDatum = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_ScopeType").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting scope type.");
            }
            // These are the same codes as TelescopeTypeCode but match the spreadsheet's labels:
            // "SCT" may appear anywhere in the text, while binoculars and no optical aid are
            // matched in lower case.
            if (strValue == null) strValue = " ";
            else if (strValue == "Refractor") strValue = "1";
            else if (strValue == "Newtonian") strValue = "2";
            else if (strValue.Contains("SCT")) strValue = "3";
            else if (strValue == "Dobsonian") strValue = "4";
            else if (strValue == "binoculars") strValue = "5";
            else if (strValue == "no optical aid") strValue = "7";
            else strValue = "6";
            oReport.TelescopeType = strValue;

            try
            {
                objTemp = bookExcel.Names.Item("_Aperture").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error parsing Aperture");
            }
            // An empty aperture stays null, and the inch conversion below leaves null as null.
            if (objTemp == null) oReport.Aperture = null;
            else
            {
                if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing Aperture");
                oReport.Aperture = dTemp;
            }

            try
            {
                strValue = bookExcel.Names.Item("_AppType").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting aperture type (in/cm).");
            }
            if (strValue == null) throw new Exception("Error: Aperture in/cm field is empty.");
            // An aperture given in inches is converted to centimetres: 8 in becomes 20.32 cm.
            if (strValue == "in") oReport.Aperture *= 2.54;

            try
            {
                strValue = bookExcel.Names.Item("_TimeMethod").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting timing method.");
            }
            // Any label containing "Visual" gives "f", and drift scan gives "e"; the JSON reader
            // produces neither code. Both video labels give "a".
            if (strValue == null) strValue = " ";
            else if (strValue.Contains("Visual")) strValue = "f";
            else if (strValue == "Video with frame analysis") strValue = "a";
            else if (strValue == "Video, photo or photoelectric") strValue = "a";
            else if (strValue == "Drift scan") strValue = "e";
            else strValue = "g";  //Excel 'Other'
            oReport.Method = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_VTI_Type").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting VTI Type.");
            }
            if (strValue == null) strValue = string.Empty;
            oReport.TimingDevice = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_TimeSource").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting Time source.");
            }
            // The order matches TimeSourceCode, so a GPS source or GPS-type device gives "a" even
            // when the source also mentions radio. Here the "GPS" and "cellphone" tests are
            // case-sensitive.
            if (strValue == null) strValue = " ";
            else if (strValue.Contains("GPS") || oReport.TimingDevice == "GPS" || oReport.TimingDevice.Contains("IOTA-VTI") || oReport.TimingDevice.Contains("KIWI") || oReport.TimingDevice.Contains("ADVS")) strValue = "a";
            else if (oReport.TimingDevice.Contains("NTP")) strValue = "b";
            else if (oReport.TimingDevice.Contains("cellphone")) strValue = "c";
            else if (strValue.Contains("Radio")) strValue = "d";
            else strValue = "g";
            oReport.TimeSource = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_CamType").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting camera type.");
            }
            if (strValue == null) strValue = string.Empty;
            oReport.Detector = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_Stability").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting stability.");
            }
            // These are partial matches on the spreadsheet's labels; unknown text and an empty
            // cell both give a blank code.
            if (strValue == null) strValue = " ";
            else if (strValue.Contains("Steady")) strValue = "1";
            else if (strValue.Contains("Slight flickering")) strValue = "2";
            else if (strValue.Contains("Strong flickering")) strValue = "3";
            else strValue = " ";
            oReport.Stability = strValue;

            try
            {
                strValue = bookExcel.Names.Item("_Cloud").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting transparency.");
            }
            if (strValue == null) strValue = " ";
            else if (strValue.Contains("Clear")) strValue = "1";
            else if (strValue.Contains("Fog")) strValue = "2";
            else if (strValue.Contains("Thin cloud")) strValue = "3";
            else if (strValue.Contains("Thick cloud")) strValue = "4";
            else if (strValue.Contains("Broken cloud")) strValue = "5";
            else if (strValue.Contains("Star faint")) strValue = "6";
            else if (strValue.Contains("Averted vision")) strValue = "7";
            else strValue = " ";
            oReport.Transparency = strValue;

            try
            {
                objTemp = bookExcel.Names.Item("_SNR").RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error extracting SNR");
            }
            // SNR is optional, but text that is not a number throws.
            if (objTemp == null) oReport.SNR = null;
            else
            {
                if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing SNR");
                oReport.SNR = dTemp;
            }

            try
            {
                strValue = bookExcel.Names.Item("_Remark1").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting comment line 1.");
            }
            if (strValue == null) strValue = string.Empty;
            // The three remark lines are joined with no separator between them.
            sbComments = new StringBuilder(strValue);
            try
            {
                strValue = bookExcel.Names.Item("_Remark2").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting comment line 2.");
            }
            if (strValue != null) sbComments.Append(strValue);
            try
            {
                strValue = bookExcel.Names.Item("_Remark3").RefersToRange.Value;  //Vital conversion
            }
            catch
            {
                throw new Exception("Error extracting comment line 3.");
            }
            if (strValue != null) sbComments.Append(strValue);
            oReport.Comments = sbComments.ToString();


            //If this report was manually corrected use the corrected time then
            if (ttoa) manual = false;
            else
            {
                // For non-ttoa forms, the cell named "_" holds the manual-correction flag. Text
                // containing "Manual" makes the D and R times come from the corrected cells
                // instead of the standard ones.
                try
                {
                    strValue = bookExcel.Names.Item("_").RefersToRange.Value;  //Vital conversion
                }
                catch (Exception e)
                {
                    throw new Exception("Error extracing Manual correction flag <" + e.Message + ">");
                }
                if (strValue != null && strValue.Contains("Manual")) manual = true;
                else manual = false;
            }

            // Non-positive reports have no timings, so D and R both take the predicted event hour.
            if (oReport.PosNeg != "P")
            {
                oReport.D_UT = oEvent.EventHr;
            }
            else
            {
                try
                {
                    // The standard D time comes from _DHr/_DMi/_DSe and the corrected one from
                    // _SMHr/_SMMi/_SMSe; R likewise uses the _R or _AS cells.
                    if (!manual)
                    {
                        objTemp = ExtractHMS(bookExcel, "_DHr", "_DMi", "_DSe");
                    }
                    else
                    {
                        objTemp = ExtractHMS(bookExcel, "_SMHr", "_SMMi", "_SMSe");
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Error extracting D time <" + e.Message + ">");
                }
                // ExtractHMS returns null only when all three cells are empty, which a positive
                // report may not have for D.
                if (objTemp == null)
                {
                    throw new Exception("No D time specified for positive event.");
                }
                oReport.D_UT = (double?)objTemp;
            }

            if (oReport.PosNeg != "P")
            {
                oReport.D_Err = null;
            }
            else
            {
                try
                {
                    objTemp = bookExcel.Names.Item("_DAcc").RefersToRange.Value;
                }
                catch
                {
                    throw new Exception("Error extracting D error");
                }
                if (objTemp == null)
                {
                    oReport.D_Err = null;
                }
                else
                {
                    if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing D error");
                    // Anything below one millisecond is refused, as in ErrorOf: 0.0005 s throws,
                    // while 0.0012 s is stored as 0.001 s.
                    if (dTemp < 0.001)
                        throw new Exception("Accuracy of D time cannot be less than one millisecond.");
                    oReport.D_Err = Math.Round(dTemp, 3);               //Round to nearest millisecond to keep the file size down
                }
            }

            //v2.4/v3.2: the per-event D uncertainty above is the authoritative one; the per-report accuracy is superseded by it.
            oReport.D_PE = null;

            if (oReport.PosNeg != "P")
            {
                oReport.R_UT = oEvent.EventHr;
            }
            else
            {
                try
                {
                    if (!manual)
                    {
                        objTemp = ExtractHMS(bookExcel, "_RHr", "_RMi", "_RSe");
                    }
                    else
                    {
                        objTemp = ExtractHMS(bookExcel, "_ASHr", "_ASMi", "_ASSe");
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Error extracting R time <" + e.Message + ">");
                }
                if (objTemp == null)
                {
                    throw new Exception("No R time specified for positive event.");
                }
                oReport.R_UT = (double?)objTemp;
            }
            if (oReport.PosNeg != "P")
            {
                oReport.R_Err = null;
            }
            else
            {
                try
                {
                    objTemp = bookExcel.Names.Item("_RAcc").RefersToRange.Value;
                }
                catch
                {
                    throw new Exception("Error extracting R error");
                }
                if (objTemp == null)
                {
                    oReport.R_Err = null;
                }
                else
                {
                    if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing R error");
                    if (dTemp < 0.001)
                        throw new Exception("Accuracy of R time cannot be less than one millisecond.");
                    oReport.R_Err = Math.Round(dTemp, 3);               //Round to nearest millisecond to keep the file size down
                }
            }
            oReport.R_PE = null;

            // Negative and unknown (N and U) reports get "M" for both codes; P reports go through
            // the timing checks below.
            if (oReport.PosNeg != "P")
            {
                oReport.D_EventCode = "M";
                oReport.R_EventCode = "M";
            }
            else
            {
                if (oReport.D_UT == null && oReport.R_UT == null)
                {
                    throw new Exception("Positve report without D or R time.");
                }
                oReport.D_EventCode = "D";
                oReport.R_EventCode = "R";
                // A second-star flag of Y or M switches to lower-case codes.
                if (strD2Flag == "Y" || strD2Flag == "M")
                {
                    oReport.D_EventCode = "d";
                    oReport.R_EventCode = "r";
                }
                // A missing D time gives D code "C"; otherwise a missing R gives R code "C"; equal
                // D and R times are refused.
                if (oReport.D_UT == null) oReport.D_EventCode = "C";
                else if (oReport.R_UT == null) oReport.R_EventCode = "C";
                else
                {
                    if (oReport.D_UT == oReport.R_UT)
                    {
                        throw new Exception(" D = R for positive report.");
                    }
                }
            }

            // The event holds the report in its lstReports, as NewEntry does for JSON entries.
            oEvent.lstReports.Add(oReport);

            entry = new ReportEntry();
            entry.oReport = oReport;
            entry.oEvent = oEvent;
            entry.FileName = fpExcelFile;

            // The workbook is closed without saving and its COM reference released; bookExcel is
            // cleared so that FormClosing does not close it again.
            bookExcel.Close(false, missing, missing);
            releaseObject(bookExcel);
            bookExcel = null;

            return entry;
        }

        /// <summary>
        /// Releases the runtime-callable wrapper of a COM object. It then forces a collection and
        /// waits for finalizers so wrappers still pending finalization let go of Excel. Setting obj
        /// to null clears only the local parameter, so ReadExcel clears bookExcel itself.
        /// </summary>
        public static void releaseObject(object obj)
        {
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch
            {
                obj = null;
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Splits an observer list into up to two short names plus a flag. Names are separated by
        /// "/" when any slash is present, else by commas. Each name is looked up in xNames first;
        /// failing that, it becomes the first letter of the first word plus the later words.
        /// One-letter words and words ending in a dot are skipped, so "First M. Last" gives "F
        /// Last". A third name sets ExtraNames to "1" and stops the loop.
        /// </summary>
        private void ParseNames(string ObsNames, out string Name1, out string Name2, out string ExtraNames)
        {
            // Defaults: no extra names and empty Name1 and Name2, which is also the result for
            // blank input.
            ExtraNames = "0";
            Name1 = string.Empty;
            Name2 = string.Empty;
            if (ObsNames.Trim() == string.Empty) return;
            string[] arrNames;
            // With a slash present, commas are not split, so "A, B / C" gives two names: "A, B "
            // and " C".
            if (ObsNames.Contains("/")) arrNames = ObsNames.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            else arrNames = ObsNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            string strName, strRest;
            string[] arrParts;
            int jj = 0; //Count names - if more than two we must record "and others"
            for (int ii = 0; ii < arrNames.Length; ii++)
            {
                strName = string.Empty;
                strRest = string.Empty;
                if (xNames != null)
                {
                    // Only an empty result from Translate leads to the default splitting below.
                    strName = xNames.Translate(arrNames[ii].Trim());
                }
                if (strName == string.Empty)
                {
                    arrParts = arrNames[ii].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrParts.Length == 0) continue;  //Should not occur!!
                    // A single word is taken as the surname, with no initial.
                    if (arrParts.Length == 1)
                    {
                        strName = string.Empty;
                        strRest = arrParts[0];
                    }
                    else
                    {
                        strName = arrParts[0].Substring(0, 1);  //First character is initial
                        strRest = string.Empty;
                        int ilen;
                        // Later words are kept as the surname, each preceded by a space, so "First
                        // M. van Last" gives "F van Last".
                        for (int jj2 = 1; jj2 < arrParts.Length; jj2++)
                        {
                            ilen = arrParts[jj2].Length;
                            if (ilen == 1) continue;//Skip initials
                            if (arrParts[jj2][ilen - 1] == '.') continue; // also skips "Jr.", etc
                            strRest = strRest + " " + arrParts[jj2];
                        }
                    }
                }
                // Translated and derived names both count; the third name is not stored but only
                // raises the flag.
                jj++;
                if (jj == 1){
                    Name1 = strName.Trim() + " " + strRest.Trim();
                }else if (jj == 2){
                    Name2 = strName.Trim() + " " + strRest.Trim();
                }else{
                    ExtraNames = "1";
                    break;
                }
            }

        }

        /// <summary>
        /// Splits at the last comma, so only the final part becomes the region: "Town, County,
        /// Region" gives "Town, County" and "Region". With no comma, or a comma at the very end,
        /// the whole text is the location, untrimmed, and the region is empty.
        /// </summary>
        private void ParseLocation(string exLocation, out string rLocation, out string rRegion)
        {
            int iIndex = exLocation.LastIndexOf(",");
            if (iIndex < 0 || iIndex == exLocation.Length - 1)
            {
                rLocation = exLocation;
                rRegion = string.Empty;
            }
            else
            {
                rLocation = exLocation.Substring(0, iIndex).Trim();
                rRegion = exLocation.Substring(iIndex + 1).Trim();
            }
        }

        /// <summary>
        /// Reads hour, minute and second cells through the three defined names. All three empty
        /// gives null, meaning the time is not given; a partly filled time throws, naming the
        /// missing part. Example: 20, 15 and 30 give 20 + 0.25 + 0.008333 = 20.258333 hours.
        /// </summary>
        private double? ExtractHMS(Excel.Workbook bookExcel, string Label_H, string Label_M, string Label_S)
        {
            double? dHr = null, dMi = null, dSec = null;
            double dTemp;
            object objTemp;

            try
            {
                objTemp = bookExcel.Names.Item(Label_H).RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error extracting Hour");
            }
            if (objTemp == null) dHr = null;
            else
            {
                if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing Hour");
                dHr = dTemp;
            }

            try
            {
                objTemp = bookExcel.Names.Item(Label_M).RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error extracting Min");
            }
            if (objTemp == null) dMi = null;
            else
            {
                if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing Min");
                dMi = dTemp;
            }

            try
            {
                objTemp = bookExcel.Names.Item(Label_S).RefersToRange.Value;
            }
            catch
            {
                throw new Exception("Error extracting Sec");
            }
            if (objTemp == null) dSec = null;
            else
            {
                if (!double.TryParse(objTemp.ToString(), out dTemp)) throw new Exception("Error parsing Sec");
                dSec = dTemp;
            }

            if (dHr == null && dMi == null && dSec == null) return null;
            if (dHr == null) throw new Exception("Hour is empty.");
            if (dMi == null) throw new Exception("Minute is empty.");
            if (dSec == null) throw new Exception("Second is empty.");

            double? dHrs = dHr + dMi / 60 + dSec / 3600;
            return dHrs;
        }

        /// <summary>
        /// Maps catalogue text to a short catalogue name by substring tests taken in order, and the
        /// first match wins. "U4" also maps to UCAC4, and text matching none of them gives
        /// "Unknown". Because the tests are substrings, "TYC2" gives "Tycho2", and any text
        /// containing "1B" that matched nothing earlier gives "1B".
        /// </summary>
        private string StarCatName(string Cat)
        {
            if (Cat.Contains("TYC"))
            {
                return "Tycho2";
            }
            else if (Cat.Contains("HIP"))
            {
                return "HIP";
            }
            else if (Cat.Contains("UCAC2"))
            {
                return "UCAC2";
            }
            else if (Cat.Contains("UCAC3"))
            {
                return "UCAC3";
            }
            else if (Cat.Contains("UCAC4"))
            {
                return "UCAC4";
            }
            else if (Cat.Contains("U4"))
            {
                return "UCAC4";
            }
            else if (Cat.Contains("G-coords"))
            {
                return "G-coords";
            }
            else if (Cat.Contains("J-coords"))
            {
                return "J-coords";
            }
            else if (Cat.Contains("URAT1"))
            {
                return "URAT1";
            }
            else if (Cat.Contains("1B"))
            {
                return "1B";
            }
            else if (Cat.Contains("1N"))
            {
                return "1N";
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Only full English month names with an initial capital match. Anything else, including
        /// "Jan" or "january", gives -1, which ReadExcel rejects.
        /// </summary>
        private int MonthToInt(string Mon)
        {
            switch (Mon)
            {
                case "January":
                    return 1;
                case "February":
                    return 2;
                case "March":
                    return 3;
                case "April":
                    return 4;
                case "May":
                    return 5;
                case "June":
                    return 6;
                case "July":
                    return 7;
                case "August":
                    return 8;
                case "September":
                    return 9;
                case "October":
                    return 10;
                case "November":
                    return 11;
                case "December":
                    return 12;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Converts a coordinate string to decimal degrees. FieldCount 1 parses a plain number,
        /// sign included; 2 reads "deg min.mmm"; 3 reads "deg mm sec.ss". In the multi-field forms,
        /// degrees must lie in 0..180 and minutes and seconds in 0..60, so the caller applies the
        /// sign. Example: "45 30.5" with 2 fields gives 45 + 30.5/60 = 45.508333, and "45 30 36"
        /// with 3 fields gives 45 + 0.5 + 0.01 = 45.51.
        /// </summary>
        private double ParseDMS(string strVal, int FieldCount)
        {
            double dD = 0d;
            double dT;
            if (FieldCount == 1)
            {
                if (!double.TryParse(strVal, out dD)) throw new Exception("Error parsing DD.DDDDDD format <" + strVal + ">");
                return dD;
            }
            else if (FieldCount == 2)
            {
                string strTemp = strVal.Trim();
                // Degrees end at the first space, and everything after that space is read as the
                // minutes.
                int iIndex = strTemp.IndexOf(" ");
                if (iIndex < 0) throw new Exception("Error parsing DD MM.MMM format : only one field present <" + strVal + ">");
                if (!double.TryParse(strTemp.Substring(0, iIndex), out dT)) throw new Exception("Error parsing deg from DD MM.MMM format <" + strVal + ">");
                if (dT < 0d || dT > 180d) throw new Exception("degrees out of range <" + strVal + ">");
                dD = dT;
                iIndex = iIndex + 1;
                if (iIndex > strTemp.Length) throw new Exception("Error parsing min from DD MM.MMM format : no minutes field found <" + strVal + ">");
                if (!double.TryParse(strTemp.Substring(iIndex), out dT)) throw new Exception("Error parsing minutes from DD MM.MMM format <" + strVal + ">");
                if (dT < 0d || dT > 60d) throw new Exception("minutes out of range in DD MM.MMM format <" + strVal + ">");
                dD = dD + dT / 60d;
            }
            else if (FieldCount == 3)
            {
                string strTemp = strVal.Trim();
                int iIndex = strTemp.IndexOf(" ");
                if (iIndex < 0) throw new Exception("Error parsing DD MM SS.SS format : only one field present <" + strVal + ">");
                if (!double.TryParse(strTemp.Substring(0, iIndex), out dT)) throw new Exception("Error parsing deg from DD MM SS.SS format <" + strVal + ">");
                if (dT < 0d || dT > 180d) throw new Exception("degrees out of range in DD MM SS.SS format <" + strVal + ">");
                dD = dT;
                iIndex = iIndex + 1;
                // Extra spaces after the degrees are skipped before the minutes are read.
                while (iIndex < strTemp.Length)
                {
                    if (strTemp.Substring(iIndex, 1) != " ") break;
                    iIndex = iIndex + 1;
                }
                if (iIndex >= strTemp.Length) throw new Exception("no minutes field in DD MM SS.SS format.");
                // The minutes end at the next space, and the seconds are whatever follows it.
                int iIndex2 = strTemp.IndexOf(" ", iIndex);
                if (iIndex2 < 0) throw new Exception("Error parsing DD MM SS.SS format : only two fields present <" + strVal + ">");
                if (!double.TryParse(strTemp.Substring(iIndex, iIndex2 - iIndex), out dT)) throw new Exception("Error parsing minutes from DD MM SS.SS format <" + strVal + ">");
                if (dT < 0d || dT > 60d) throw new Exception("minutes out of range in DD MM SS.SS format <" + strVal + ">");
                dD = dD + dT / 60d;
                iIndex2 = iIndex2 + 1;
                if (iIndex2 > strTemp.Length) throw new Exception("no seconds field found in DD MM SS.SS format <" + strVal + ">");
                if (!double.TryParse(strTemp.Substring(iIndex2), out dT)) throw new Exception("Error parsing seconds from DD MM SS.SS format <" + strVal + ">");
                if (dT < 0d || dT > 60d) throw new Exception("seconds out of range in DD MM SS.SS format <" + strVal + ">");
                dD = dD + dT / 3600d;
            }
            else throw new Exception("invalid field count.");
            return dD;
        }

        /// <summary>
        /// Builds one list-view row from an entry, adding sub-items in the same order as the
        /// columns set up in the constructor. It also updates the longest location, asteroid number
        /// and asteroid name seen, which UpdateList uses to decide column widths.
        /// </summary>
        private ListViewItem DisplayLine(ReportEntry oEntry)
        {
            ListViewItem listViewItem = new ListViewItem();
            DateTime dteDay;
            string strText;

            // The comparison is by reference, so only the exact entry held in primaryReport gets
            // the "*" mark.
            if (primaryReport == oEntry)
            {
                strText = "*";
            }
            else
            {
                strText = " ";
            }
            listViewItem.SubItems[0].Text = strText;
            listViewItem.Tag = oEntry;
            listViewItem.SubItems.Add(oEntry.oReport.PosNeg);
            listViewItem.SubItems.Add(oEntry.oReport.ObserverNames);
            listViewItem.SubItems.Add(oEntry.oReport.Name1);
            listViewItem.SubItems.Add(oEntry.oReport.Name2);
            listViewItem.SubItems.Add(oEntry.oReport.NameExtra);
            listViewItem.SubItems.Add(oEntry.oReport.Location);
            if (oEntry.oReport.Location.Length > maxLocation) maxLocation = oEntry.oReport.Location.Length;
            listViewItem.SubItems.Add(oEntry.oReport.Region);
            listViewItem.SubItems.Add(oEntry.oReport.StationID);
            // Shows the date and predicted hour as one timestamp: an EventHr of 20.5 displays as
            // 20:30:00 on the event day.
            dteDay = oEntry.oEvent.dteEventDay.AddHours(oEntry.oEvent.EventHr);
            listViewItem.SubItems.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss}", dteDay));
                          
            strText = oEntry.oEvent.Ast_Number;
            listViewItem.SubItems.Add(strText);
            if (maxAstNum == null)
            {
                maxAstNum = strText.Length;
            }
            else
            {
                if (maxAstNum < strText.Length)
                {
                    maxAstNum = strText.Length;
                }
            }
            strText = oEntry.oEvent.Ast_Name;
            listViewItem.SubItems.Add(strText);
            if (maxAstName == null)
            {
                maxAstName = strText.Length;
            }
            else
            {
                if (maxAstName < strText.Length)
                {
                    maxAstName = strText.Length;
                }
            }
            // The star column joins catalogue and number with a space, e.g. "UCAC4 123-456789".
            listViewItem.SubItems.Add(oEntry.oEvent.Star_Catalog + " " + oEntry.oEvent.Star_Number);
            listViewItem.SubItems.Add(Path.GetFileName(oEntry.FileName));

            return listViewItem;
        }

        /// <summary>
        /// Rebuilds every row from lstReports, in list order, and refreshes the report count.
        /// </summary>
        private void UpdateList()
        {
            // The sorter is detached while rows are cleared and added, so items are not sorted one
            // by one during the rebuild, and it is reattached at the end.
            lvReports.ListViewItemSorter = null;
            lvReports.Items.Clear();
            lvReports.BeginUpdate();

            foreach (ReportEntry entry in lstReports)
            {
                lvReports.Items.Add(DisplayLine(entry));
            }
            lvReports.AutoResizeColumn(col_Name1, ColumnHeaderAutoResizeStyle.ColumnContent);
            // Columns are fitted to their content only once their longest text passes a threshold:
            // more than 8 characters of location, 10 of asteroid number or 12 of asteroid name.
            // Otherwise they keep their current width.
            if (maxLocation > 8) lvReports.AutoResizeColumn(col_Location, ColumnHeaderAutoResizeStyle.ColumnContent);
            lvReports.AutoResizeColumn(col_Date, ColumnHeaderAutoResizeStyle.ColumnContent);
            lvReports.AutoResizeColumn(col_StarName, ColumnHeaderAutoResizeStyle.ColumnContent);
            if (maxAstNum > 10) lvReports.AutoResizeColumn(col_AstNum, ColumnHeaderAutoResizeStyle.ColumnContent);
            if (maxAstName > 12) lvReports.AutoResizeColumn(col_AstName, ColumnHeaderAutoResizeStyle.ColumnContent);
            lvReports.EndUpdate();
            lvReports.ListViewItemSorter = lvwColumnSorter;
            lbl_TotalReports.Text = String.Format("{0} reports loaded.", lstReports.Count);
            Application.DoEvents();
        }

        /// <summary>
        /// Clicking the current sort column flips the order; clicking another column sorts it
        /// ascending.
        /// </summary>
        private void lvReports_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending) lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                else lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }
            else
            {
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }
            lvReports.Sort();
        }

        /// <summary>
        /// Writes a new XML file holding one Observations element with one event: a copy of the
        /// primary entry's event, to which the reports of all other entries are added.
        /// </summary>
        private void saveReportsToXMLFormatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no entries there is no primary report to supply the event, so nothing is
            // written.
            if (lstReports.Count == 0)
            {
                MessageBox.Show("No reports to output.");
                return;
            }
            toolStripStatusLabel1.Text = "";

            xElement observe = new xElement();
            observe.tag = "Observations";
            observe.content = String.Empty;
            string fpOutFile;
            xElement obs_rep;
            OccObsEvent newEvent = primaryReport.oEvent.CopyFrom();
            foreach (ReportEntry entry in lstReports)
            {
                // Entries other than the primary contribute only their reports, so their own dates
                // and their asteroid and star fields are not written.
                if (entry != primaryReport) newEvent.lstReports.Add(entry.oReport.CopyFrom());
            }
            try
            {
                obs_rep = newEvent.ToXMLe();
            }
            catch (Exception e1)
            {
                MessageBox.Show("Error generating XML for primary entry <" + e1.Message + ">");
                return;
            }
            observe.child.Add(obs_rep);

            // A slash in the asteroid number would act as a path separator, so it is replaced by a
            // dash in the suggested file name.
            string obj_num = newEvent.Ast_Number.Replace('/', '-');
            // Suggested name: the primary report's folder, then the date as yyyyMMdd, the asteroid
            // number and name, and "_OBS.xml". An asteroid numbered 1234 and named Xyz gives
            // "<yyyyMMdd>_1234_Xyz_OBS.xml".
            fpOutFile = Path.GetDirectoryName(primaryReport.FileName) + String.Format("\\{0:yyyy}{0:MM}{0:dd}_{1}_{2}_OBS.xml", newEvent.dteEventDay, obj_num, newEvent.Ast_Name);
            saveFileDialog1.FileName = fpOutFile;
            saveFileDialog1.InitialDirectory = Path.GetDirectoryName(primaryReport.FileName);
            saveFileDialog1.DefaultExt = "xml";
            saveFileDialog1.Filter = "XML file (*.xml)|*.xml";
            if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            fpOutFile = saveFileDialog1.FileName;

            string strDocOut = observe.ToString("");
            try
            {
                // An existing file at the chosen path is overwritten.
                using (StreamWriter file = new StreamWriter(fpOutFile))
                {
                    file.Write(strDocOut);
                }
            }
            catch (Exception e2)
            {
                MessageBox.Show("Error writing database XML to file <" + e2.Message + ">");
                return;
            }
            toolStripStatusLabel1.Text = "OBS data exported to file: " + fpOutFile;
        }

        /// <summary>
        /// Closes any workbook still held in bookExcel, without saving. It then quits the hidden
        /// Excel instance and releases both COM objects so no Excel process is left running.
        /// </summary>
        private void AstRepToXML_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bookExcel != null)
            {
                bookExcel.Close(false, missing, missing);
                releaseObject(bookExcel);
            }
            if (appExcel != null)
            {
                appExcel.Quit();
                releaseObject(appExcel);
            }
        }

        private void deleteSelectedRecordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Removes the entries of the selected rows from lstReports.
            System.Windows.Forms.ListView.SelectedIndexCollection lstSelected = lvReports.SelectedIndices;
            if (lstSelected.Count == 0)
            {
                MessageBox.Show("No reports selected.");
            }

            DialogResult dlgRes;
            dlgRes = MessageBox.Show(String.Format("Are you sure you want to Remove these {0} records?", lstSelected.Count), "Remove Reports", MessageBoxButtons.YesNo);
            if (dlgRes == DialogResult.No) return;
            foreach (ListViewItem item in lvReports.SelectedItems)
            {
                lstReports.Remove((ReportEntry)item.Tag);
            }
            // A removed primary is replaced by the first remaining entry; an empty list clears
            // primaryReport, and the next import then becomes primary.
            if (!lstReports.Contains(primaryReport))
            {
                primaryReport = lstReports.Count == 0 ? null : lstReports[0];
            }
            UpdateList();
            toolStripStatusLabel1.Text = "Report deleted.";
        }

        /// <summary>
        /// Makes the single selected entry the reference for later import checks, the "*" mark and
        /// the save, and redraws the caption with its event summary.
        /// </summary>
        private void setSelectedRecordAsPRIMARYToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ListView.SelectedIndexCollection lstSelected = lvReports.SelectedIndices;
            if (lstSelected.Count == 0)
            {
                MessageBox.Show("No reports selected.");
                return;
            }
            else if (lstSelected.Count > 1)
            {
                MessageBox.Show("Error: more than one record selected.");
                return;
            }
            primaryReport = (ReportEntry)lvReports.SelectedItems[0].Tag;
            this.Text = VersionTitle + string.Format("  EVENT: {0:yyyy-MM-dd} {1:0.0} hrs : ({2}) {3}", primaryReport.oEvent.dteEventDay, primaryReport.oEvent.EventHr, primaryReport.oEvent.Ast_Number, primaryReport.oEvent.Ast_Name);
            UpdateList();
            toolStripStatusLabel1.Text = "Primary Report set.";
        }

        /// <summary>
        /// Copies the primary entry's asteroid number, asteroid name, star catalogue and star
        /// number into every other entry's event. Dates, hours and report fields are left as they
        /// are.
        /// </summary>
        private void setToPrimaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dlgRes;
            dlgRes = MessageBox.Show("Are you sure you want to Change star, asteroid data for all Records?", "Update Reports", MessageBoxButtons.YesNo);
            if (dlgRes == DialogResult.No) return;

            foreach (ReportEntry item in lstReports)
            {
                if (item == primaryReport) continue;
                item.oEvent.Ast_Number = primaryReport.oEvent.Ast_Number;
                item.oEvent.Ast_Name = primaryReport.oEvent.Ast_Name;
                item.oEvent.Star_Catalog = primaryReport.oEvent.Star_Catalog;
                item.oEvent.Star_Number = primaryReport.oEvent.Star_Number;
            }
            UpdateList();
            toolStripStatusLabel1.Text = "All records updated to primary asteroid, star info.";
        }

        /// <summary>
        /// Opens the details dialog for one selected entry. On OK, it writes the edited names,
        /// location, region, station and comments back into that entry's report. ObserverNames is
        /// shown but not written back, and ParseNames is not run again.
        /// </summary>
        private void editSelectedRecordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ListView.SelectedIndexCollection lstSelected = lvReports.SelectedIndices;
            dialogDetails dlgDetails = new dialogDetails();
            if (lstSelected.Count == 0)
            {
                MessageBox.Show("No reports selected.");
            }
            else if (lstSelected.Count > 1)
            {
                MessageBox.Show("Error: more than one record selected.");
            }
            else
            {
                OccObsReport rep = ((ReportEntry)lvReports.SelectedItems[0].Tag).oReport;
                dlgDetails.Report_Location = rep.Location;
                dlgDetails.ObsLocation = rep.Location;
                dlgDetails.ObsRegion = rep.Region;
                dlgDetails.Report_Names = rep.ObserverNames;
                dlgDetails.Name1 = rep.Name1;
                dlgDetails.Name2 = rep.Name2;
                dlgDetails.NameExtra = rep.NameExtra;
                dlgDetails.StationID = rep.StationID;
                dlgDetails.Comments = rep.Comments;
                if (dlgDetails.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    rep.Name1 = dlgDetails.Name1;
                    rep.Name2 = dlgDetails.Name2;
                    rep.NameExtra = dlgDetails.NameExtra;
                    rep.Location = dlgDetails.ObsLocation;
                    rep.Region = dlgDetails.ObsRegion;
                    rep.StationID = dlgDetails.StationID;
                    rep.Comments = dlgDetails.Comments;
                }
                // The list is refreshed and the status set whether the dialog was accepted or
                // cancelled.
                UpdateList();
                toolStripStatusLabel1.Text = "Report updated";
            }
        }

        /// <summary>
        /// Appends every loaded report to an existing XML observations file in place. The top
        /// element must be Observations, and its first Event child must match the primary entry:
        /// same date, hour within 3, same asteroid number and name. The reports go under that
        /// event's Observations child.
        /// </summary>
        private void addReportsToExistingXMLFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lstReports.Count == 0)
            {
                MessageBox.Show("No reports to add to existing XML file.");
                return;
            }

            string fpInFile;
            string strInitDir;

            // Uses the same starting-folder rules as the import.
            if (primaryReport == null)
            {
                if (g_Settings.ReportDir != string.Empty) strInitDir = g_Settings.ReportDir;
                else strInitDir = "c:\\";
            }
            else strInitDir = Path.GetDirectoryName(primaryReport.FileName);

            openFileDialog1.Multiselect = false;
            openFileDialog1.InitialDirectory = strInitDir;
            // The picker opens with OBS.xml as a suggested file name.
            openFileDialog1.FileName = "OBS.xml";
            openFileDialog1.Filter = "XML | *.xml";

            if (openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            fpInFile = openFileDialog1.FileName;

            string strDocIn;
            OccObsEvent oEvent;

            try
            {
                using (StreamReader file = new StreamReader(fpInFile))
                {
                    strDocIn = file.ReadToEnd();
                }
            }
            catch (Exception e2)
            {
                MessageBox.Show("Error reading data from OBS file <" + e2.Message + ">");
                return;
            }

            xElement xmlObsFile = new xElement();
            try
            {
                // xElement parses the whole text; any parse error is shown, and the file is left
                // unchanged.
                xmlObsFile.FromString(strDocIn, 0);
            }
            catch (Exception e2)
            {
                MessageBox.Show("Error decoding XML text from file: " + e2.Message);
                return;
            }
            if (xmlObsFile.tag != "Observations")
            {
                MessageBox.Show("Error decoding XML text from file: top level is not Observations");
                return;
            }
            xElement xEvent;
            xEvent = null;
            // Only the first Event element is used; any later events are left as they are.
            foreach (var xObs in xmlObsFile.child)
            {
                if (xObs.tag == "Event")
                {
                    xEvent = xObs;
                    break;
                }
            }
            if (xEvent == null)
            {
                MessageBox.Show("ERROR: No Event entry in XML file.");
                return;
            }
            try
            {
                // The event is decoded into an OccObsEvent only to compare it and to read existing
                // sequence numbers. The new reports are added to the parsed element tree, which is
                // what gets written.
                oEvent = new OccObsEvent(xEvent);
            }
            catch (Exception e2)
            {
                MessageBox.Show("Error decoding XML <" + e2.Message + ">");
                return;
            }
            // Any mismatch stops before the file is written, unlike the import checks, which only
            // warn.
            if (oEvent.dteEventDay != primaryReport.oEvent.dteEventDay)
            {
                MessageBox.Show("ERROR: Event Day for this XML file does NOT match the primary report.");
                return;
            }
            if (Math.Abs(oEvent.EventHr - primaryReport.oEvent.EventHr) > 3d)
            {
                MessageBox.Show("ERROR: Event Hr for this XML file is more than 3hrs from the time of the primary report.");
                return;
            }
            if (oEvent.Ast_Number != primaryReport.oEvent.Ast_Number)
            {
                MessageBox.Show("ERROR: Asteroid number for XML file does NOT match the primary report.");
                return;
            }
            if (oEvent.Ast_Name != primaryReport.oEvent.Ast_Name)
            {
                MessageBox.Show("ERROR: Asteroid name for XML file does NOT match the primary report.");
                return;
            }
            xElement xObservations;
            xObservations = null;
            // Reports are added under the first Observations child of the event; an event without
            // one is refused.
            foreach (var xObs in xEvent.child)
            {
                if (xObs.tag == "Observations")
                {
                    xObservations = xObs;
                    break;
                }
            }
            if (xObservations == null)
            {
                MessageBox.Show("ERROR: No Observations entry under Event in XML file.");
                return;
            }
            xElement xReport;
            // The new sequence numbers follow on from the highest already in the file: existing
            // numbers 1, 2 and 4 give 5, 6, ...
            int maxSeqNum = 0;
            foreach (OccObsReport report1 in oEvent.lstReports)
            {
                if (report1.SeqNum > maxSeqNum) maxSeqNum = (int)report1.SeqNum;
            }
            maxSeqNum = maxSeqNum + 1;
            // All loaded reports are appended, the primary's included, each as the element its
            // ToXMLe returns.
            foreach (var Report in lstReports)
            {
                Report.oReport.SeqNum = maxSeqNum++;
                xReport = Report.oReport.ToXMLe();
                xObservations.child.Add(xReport);
            }

            // The whole tree, now including the new reports, replaces the file's previous content.
            strDocIn = xmlObsFile.ToString("");
            try
            {
                using (StreamWriter file = new StreamWriter(fpInFile))
                {
                    file.Write(strDocIn);
                }
            }
            catch (Exception e2)
            {
                MessageBox.Show("Error writing XML to file <" + e2.Message + ">");
                return;
            }
            toolStripStatusLabel1.Text = "Done adding reports to file : " + fpInFile;


        }

        /// <summary>
        /// Clears all entries and the primary, so the next import starts a new event.
        /// </summary>
        private void removeALLReportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dlgRes;
            dlgRes = MessageBox.Show("Are you sure you want to Remove ALL Reports?", "Remove ALL Reports", MessageBoxButtons.YesNo);
            if (dlgRes == DialogResult.No) return;

            lstReports.Clear();
            primaryReport = null;
            UpdateList();
            toolStripStatusLabel1.Text = "Report deleted.";
        }
    }
}
