using Xunit;

namespace AstRepToXML.Tests
{
    public class ExcelTests
    {
        [Fact]
        public void ReadsPositiveXlsxForm()
        {
            var form = MainForm.New();
            var entry = (ReportEntry)MainForm.Call(form, "ReadExcel", ExcelForm.Write(ExcelForm.Positive()));
            Assert.Equal("1234", entry.oEvent.Ast_Number);
            Assert.Equal("Xyz", entry.oEvent.Ast_Name);
            Assert.Equal("UCAC4", entry.oEvent.Star_Catalog);
            Assert.Equal(19.5 + 15 / 3600.0, entry.oEvent.EventHr, 9);
            Assert.Equal("J Doe", entry.oReport.Name1);
            Assert.Equal("J Public", entry.oReport.Name2);
            Assert.Equal(-45.25, entry.oReport.LatDeg);
            Assert.Equal(-(10.51), entry.oReport.LongDeg.Value, 9);
            Assert.Equal(304.8, entry.oReport.AltMeters.Value, 6);
            Assert.Equal(20.32, entry.oReport.Aperture.Value, 6);
            Assert.Equal("one two", entry.oReport.Comments);
            Assert.Equal(19.5 + 10.12 / 3600, entry.oReport.D_UT.Value, 9);
            Assert.Equal(0.05, entry.oReport.D_Err);
            Assert.Null(entry.oReport.R_Err);
            Assert.Equal("D", entry.oReport.D_EventCode);
        }
    }
}
