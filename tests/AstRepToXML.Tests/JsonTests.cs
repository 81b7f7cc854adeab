using System.Collections.Generic;
using Xunit;

namespace AstRepToXML.Tests
{
    public class JsonTests
    {
        internal const string Positive =
            "{\"reportData\":{\"event\":{\"date\":\"2024-03-14\"},\"asteroid\":{\"number\":1234,\"name\":\"Xyz\"}," +
            "\"star\":{\"catalogue\":\"UCAC4\",\"number\":\"123-456789\"},\"observers\":{\"names\":[\"Jane Doe\"]}," +
            "\"site\":{\"longitude\":10.5,\"latitude\":45.25,\"location\":\"Town, Region\"}," +
            "\"events\":[{\"d\":{\"timeUtc\":\"2024-03-14T19:30:10.12Z\"},\"r\":{\"timeUtc\":\"2024-03-14T19:30:12.48Z\"}},{\"d\":{\"timeUtc\":\"2024-03-14T19:30:20Z\"}}]}}";

        [Fact]
        public void ReadsPositiveReportWithTwoEvents()
        {
            var form = MainForm.New();
            var list = (List<ReportEntry>)MainForm.Call(form, "ReadJson", MainForm.WriteTemp(Positive, ".json"));
            Assert.Equal(2, list.Count);
            var first = list[0];
            Assert.Equal("Xyz", first.oEvent.Ast_Name);
            Assert.Equal("1234", first.oEvent.Ast_Number);
            Assert.Equal("UCAC4", first.oEvent.Star_Catalog);
            Assert.Equal("J Doe", first.oReport.Name1.Trim());
            Assert.Equal("Town", first.oReport.Location);
            Assert.Equal(10.5, first.oReport.LongDeg);
            Assert.Equal(19 + 30 / 60.0 + 10.12 / 3600, first.oReport.D_UT.Value, 9);
            Assert.Equal("R", first.oReport.R_EventCode);
            Assert.Equal("C", list[1].oReport.R_EventCode);
        }
    }
}
