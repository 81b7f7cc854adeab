/*
 * Tests the program's private ReadExcel on forms written by ExcelForm. Each test takes the
 * Positive values, changes a few entries, writes an .xlsx or .xls file and checks the ReportEntry
 * that comes back. The cases cover a positive form, negative and unknown forms, the choice between
 * corrected and plain timings, forms the reader should refuse with a given message, and a file
 * that is not a workbook.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace AstRepToXML.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Each call creates and shows a new main form and writes a new file. An exception from
        /// ReadExcel reaches the test unwrapped through MainForm.Call, so its Message can be
        /// checked.
        /// </summary>
        static ReportEntry Read(Dictionary<string, object> values, string ext = ".xlsx", string d29 = null)
        {
            return (ReportEntry)MainForm.Call(MainForm.New(), "ReadExcel", ExcelForm.Write(values, ext, d29));
        }

        [Fact]
        public void ReadsPositiveXlsxForm()
        {
            var entry = Read(ExcelForm.Positive());
            Assert.Equal("1234", entry.oEvent.Ast_Number);
            Assert.Equal("Xyz", entry.oEvent.Ast_Name);
            Assert.Equal("UCAC4", entry.oEvent.Star_Catalog);
            Assert.Equal(new DateTime(2024, 3, 14), entry.oEvent.dteEventDay);
            // A predicted time of 19:30:15 gives 19 + 30/60 + 15/3600 ≈ 19.504167 hours.
            Assert.Equal(19.5 + 15 / 3600.0, entry.oEvent.EventHr, 9);
            Assert.Equal("J Doe", entry.oReport.Name1);
            Assert.Equal("J Public", entry.oReport.Name2);
            // Latitude 45.25 with NorS "S" is expected to be negated. Longitude "10 30 36" with
            // EorW "W" gives 10 + 30/60 + 36/3600 = 10.51, also negated.
            Assert.Equal(-45.25, entry.oReport.LatDeg);
            Assert.Equal(-10.51, entry.oReport.LongDeg.Value, 9);
            // 1000 ft × 0.3048 = 304.8 m, and the 8 in aperture × 2.54 = 20.32 cm.
            Assert.Equal(304.8, entry.oReport.AltMeters.Value, 6);
            Assert.Equal(20.32, entry.oReport.Aperture.Value, 6);
            Assert.Equal("3", entry.oReport.TelescopeType);
            Assert.Equal("a", entry.oReport.TimeSource);
            // Remark1 "one " and Remark2 "two" are expected to join as "one two"; the null Remark3
            // adds nothing.
            Assert.Equal("one two", entry.oReport.Comments);
            Assert.Equal(19.5 + 10.12 / 3600, entry.oReport.D_UT.Value, 9);
            // _DAcc 0.0504 is expected back as 0.05. _RAcc is null, so R_Err is expected to stay
            // null.
            Assert.Equal(0.05, entry.oReport.D_Err);
            Assert.Null(entry.oReport.R_Err);
            Assert.Equal("D", entry.oReport.D_EventCode);
        }

        // U ("unknown") is read like N: no timings, both codes M.
        [Theory]
        [InlineData(".xls", "N", "Y")]
        [InlineData(".xlsx", "U", "M")]
        public void ReadsNonPositiveFormAtPredictedHour(string ext, string posNeg, string miss)
        {
            var values = ExcelForm.Positive();
            values["_PosNeg"] = posNeg;
            values["_Miss"] = miss;
            var entry = Read(values, ext);
            Assert.Equal(posNeg, entry.oReport.PosNeg);
            Assert.Equal("M", entry.oReport.D_EventCode);
            Assert.Equal("M", entry.oReport.R_EventCode);
            Assert.Equal(entry.oEvent.EventHr, entry.oReport.D_UT);
            Assert.Equal(entry.oEvent.EventHr, entry.oReport.R_UT);
            Assert.Null(entry.oReport.D_Err);
        }

        [Fact]
        public void ManualCorrectionFormUsesCorrectedTimesButTtoaFormDoesNot()
        {
            var values = ExcelForm.Positive();
            values["_"] = "Manual correction";
            // With _ set to "Manual correction", D_UT is expected from the _SM fields: 19 h 31 m 0
            // s gives 19.516667.
            Assert.Equal(19 + 31 / 60.0, Read(values).oReport.D_UT.Value, 9);
            values.Remove("_");
            // With _ removed, the D29 text becomes the only mode marker. The expected times are
            // the plain _D and _R fields: 19:30:10.12 and 19:30:12.48.
            var ttoa = Read(values, ".xls", "Apply Integrating factor").oReport;
            Assert.Equal(19.5 + 10.12 / 3600, ttoa.D_UT.Value, 9);
            Assert.Equal(19.5 + 12.48 / 3600, ttoa.R_UT.Value, 9);
        }

        [Theory]
        [InlineData("_Miss", "Y", "not consistent")]
        [InlineData("_DAcc", 0.0005, "less than one millisecond")]
        [InlineData("_RSe", 10.12, "D = R")]
        [InlineData("_Month", "Mar", "Error parsing Month")]
        [InlineData("_Latitude", "45 90.5", "minutes out of range")]
        public void RefusesBadForm(string name, object value, string message)
        {
            var values = ExcelForm.Positive();
            // The latitude is first made valid in the "deg min.mmm" format, so that only the entry
            // under test breaks the form. The last case puts 90.5 minutes into that latitude.
            values["_LatType"] = "deg min.mmm";
            values["_Latitude"] = "45 15";
            values[name] = value;
            var e = Assert.ThrowsAny<Exception>(() => Read(values));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void RefusesFileThatIsNotAWorkbook()
        {
            // WriteTemp writes plain text under an .xlsx extension, so the workbook cannot be
            // opened. The program is expected to report that with its own message.
            var e = Assert.ThrowsAny<Exception>(() => MainForm.Call(MainForm.New(), "ReadExcel", MainForm.WriteTemp("not a workbook", ".xlsx")));
            Assert.Contains("Error opening Excel file", e.Message);
        }
    }
}
