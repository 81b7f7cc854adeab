/*
 * Tests the program's private ReadJson on report files written to a fresh temp folder. The two
 * report texts here are shared with MenuTests. Positive holds two events, so one file gives two
 * entries. Negative holds no events and is expected to give a single entry at its predicted time.
 * The refusal cases each build a bad report by one string replacement on Positive.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace AstRepToXML.Tests
{
    public class JsonTests
    {
        /// <summary>
        /// The second event has only a d timing; the test expects that entry's R event code to be
        /// C.
        /// </summary>
        internal const string Positive =
            "{\"reportData\":{\"event\":{\"date\":\"2024-03-14\"},\"asteroid\":{\"number\":1234,\"name\":\"Xyz\"}," +
            "\"star\":{\"catalogue\":\"UCAC4\",\"number\":\"123-456789\"},\"observers\":{\"names\":[\"Jane Doe\"]}," +
            "\"site\":{\"longitude\":10.5,\"latitude\":45.25,\"location\":\"Town, Region\"}," +
            "\"events\":[{\"d\":{\"timeUtc\":\"2024-03-14T19:30:10.12Z\",\"errorSeconds\":0.0504},\"r\":{\"timeUtc\":\"2024-03-14T19:30:12.48Z\"}},{\"d\":{\"timeUtc\":\"2024-03-14T19:30:20Z\"}}]}}";

        /// <summary>
        /// Three observer names: the first two are expected in Name1 and Name2, and NameExtra is
        /// expected to be "1".
        /// </summary>
        internal const string Negative =
            "{\"reportData\":{\"result\":\"Negative\",\"event\":{\"date\":\"2024-03-14\",\"predictedTimeAtSiteUtc\":\"2024-03-14T19:30:15Z\"}," +
            "\"asteroid\":{\"number\":1234,\"name\":\"Xyz\"},\"star\":{\"catalogue\":\"UCAC4\",\"number\":\"123-456789\"}," +
            "\"observers\":{\"names\":[\"Ann Lee\",\"Bob Ray\",\"Cy Zed\"]},\"site\":{\"longitude\":-70.5,\"latitude\":-30.25,\"location\":\"Hill, Andes\"}}}";

        static List<ReportEntry> Read(string json)
        {
            return (List<ReportEntry>)MainForm.Call(MainForm.New(), "ReadJson", MainForm.WriteTemp(json, ".json"));
        }

        [Fact]
        public void ReadsPositiveReportWithTwoEvents()
        {
            var list = Read(Positive);
            Assert.Equal(2, list.Count);
            var first = list[0];
            Assert.Equal("Xyz", first.oEvent.Ast_Name);
            Assert.Equal("1234", first.oEvent.Ast_Number);
            Assert.Equal("UCAC4", first.oEvent.Star_Catalog);
            Assert.Equal("J Doe", first.oReport.Name1.Trim());
            // The location "Town, Region" is expected to keep only the part before the comma.
            Assert.Equal("Town", first.oReport.Location);
            Assert.Equal(10.5, first.oReport.LongDeg);
            // The d time 19:30:10.12 gives 19 + 0.5 + 10.12/3600 ≈ 19.502811 hours.
            Assert.Equal(19 + 30 / 60.0 + 10.12 / 3600, first.oReport.D_UT.Value, 9);
            Assert.Equal(0.05, first.oReport.D_Err);
            Assert.Equal("R", first.oReport.R_EventCode);
            Assert.Equal("C", list[1].oReport.R_EventCode);
        }

        [Fact]
        public void ReadsNegativeReportAsOneEntryAtPredictedHour()
        {
            var rep = Assert.Single(Read(Negative)).oReport;
            Assert.Equal("N", rep.PosNeg);
            Assert.Equal("M", rep.D_EventCode);
            Assert.Equal("M", rep.R_EventCode);
            Assert.Equal(19.5 + 15 / 3600.0, rep.D_UT.Value, 9);
            Assert.Equal(rep.D_UT, rep.R_UT);
            Assert.Equal("A Lee", rep.Name1.Trim());
            Assert.Equal("B Ray", rep.Name2.Trim());
            Assert.Equal("1", rep.NameExtra);
        }

        [Theory]
        [InlineData("{\"reportData\"", "{\"report\"", "no reportData")]
        [InlineData("{\"reportData\"", "nonsense", "not a valid JSON report")]
        [InlineData("2024-03-14\"}", "14/03/2024\"}", "not yyyy-MM-dd")]
        [InlineData("19:30:12.48Z", "19:30:10.12Z", "D = R")]
        [InlineData("0.0504", "0.0005", "cannot be less than one millisecond")]
        public void RefusesBadReport(string from, string to, string message)
        {
            // string.Replace changes every match. Each search text appears once in Positive, so
            // only one field changes: replacing the opening with "nonsense" leaves text that is
            // not JSON, and turning the r time into the d time makes D equal R.
            var e = Assert.ThrowsAny<Exception>(() => Read(Positive.Replace(from, to)));
            Assert.Contains(message, e.Message);
        }
    }
}
