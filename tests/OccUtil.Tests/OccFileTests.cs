/*
 * Tests that OccFile reads event files in two formats, an XML file of comma-separated sections and
 * a text file of fixed 540-character records, and that UpdateFile writes edited events back so
 * they read again unchanged. Each test writes its input to a temporary file with WriteTemp, loads
 * it with the OccFile constructor, and checks fields of lstEvents. Further tests check the error
 * messages for bad input and the closest-point result of Occelmnt.MinFPDistance.
 */
using System;
using System.IO;
using System.Text;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class OccFileTests
    {
        /// <summary>
        /// One event whose Star section leaves some magnitude fields empty between commas; the
        /// tests expect dblStarMagR to read as null from one of those gaps.
        /// </summary>
        internal const string EventXml =
            "<Event><Elements>JPL,12.5,2024,3,14,19.5,0.1,-0.2,0.5,0.3,0.001,0.002,0,0</Elements>" +
            "<Earth>10.5,20.25,-30.5,-5.75</Earth>" +
            "<Star>UCAC4 123-456789,6.5,-23.25,12.1,11.5,,0.5,,</Star>" +
            "<Object>1234,Xyz,14.5,25.5,1.8,0,1,0.01,-0.002</Object>" +
            "<Errors>0.5,0.01,0.005,35,1,M</Errors>" +
            "<ID>A240314,60383.5</ID></Event>";

        internal static string WriteTemp(string text, string ext = ".xml")
        {
            // The file name is fixed, so each call replaces the file of the previous call that
            // used the same extension.
            return Files.Write(Files.TempDir(), "occelmnt" + ext, text);
        }

        /// <summary>One 540-character record (inputs.md offsets).</summary>
        internal static string Record540(string name, string star)
        {
            var sb = new StringBuilder(new string(' ', 540));
            // Removing s.Length characters before inserting keeps the buffer at 540 characters
            // while at + s.Length stays within it; for example put(1, "2024") fills offsets 1 to
            // 4.
            Action<int, string> put = (at, s) => { sb.Remove(at, s.Length); sb.Insert(at, s); };
            put(1, "2024"); put(6, "Mar"); put(10, "14"); put(14, "  1234"); put(20, name);
            put(54, "11.5"); put(61, " 6"); put(64, "30"); put(67, "00.000"); put(73, "-"); put(74, "23"); put(77, "15");
            put(80, "00.00"); put(85, star); put(113, "14.5"); put(117, "   25.5"); put(124, "   12.5"); put(131, "   1.800");
            put(139, "      0.01"); put(149, "    -0.002"); put(161, "     10.5"); put(170, "   20.25"); put(178, "    -30.5");
            put(187, "   -5.75"); put(197, "    19.5"); put(205, "      0.1"); put(214, "     -0.2"); put(223, "      0.5");
            put(232, "      0.3"); put(241, "    0.001"); put(250, "    0.002"); put(445, "  0.01"); put(523, "A240314");
            return sb.ToString();
        }

        [Fact]
        public void ReadsXmlElementFile()
        {
            var occ = new OccFile(WriteTemp("<Occultations>" + EventXml + "</Occultations>"));
            Assert.Equal(OccFile.FileTypes.XML, occ.FileType);
            var r = occ.lstEvents[0];
            Assert.Equal(new DateTime(2024, 3, 14), r.dteEventDay);
            Assert.Equal(19.5, r.dblMidTime);
            // RA is given in hours and expected in radians: 6.5 × 15 = 97.5 degrees, about 1.7017
            // radians.
            Assert.Equal(6.5 * 15 * Math.PI / 180, r.dblRA, 12);
            Assert.Equal("UCAC4 123-456789", r.strStarName);
            Assert.Equal(1234, r.lngAsteroidNumber);
            Assert.Equal("Xyz", r.strAsteroidName);
            Assert.Equal(11.5, r.dblStarMagV);
            Assert.Equal("A240314", r.strFilePrefix);
        }

        [Fact]
        public void WritesXmlBackWithEmptyMagnitudesLeftEmpty()
        {
            // decimal points and field commas are kept under a comma-decimal culture
            Files.InCulture("de-DE", () => {
                string fp = WriteTemp("<Occultations>" + EventXml + "</Occultations>");
                var occ = new OccFile(fp);
                Assert.Null(occ.lstEvents[0].dblStarMagR);
                occ.lstEvents[0].strAsteroidName = "Abc";
                occ.UpdateFile();
                // Empty magnitudes must be written back as empty fields, not as a numeric
                // placeholder.
                Assert.DoesNotContain("-100", File.ReadAllText(fp));
                var back = new OccFile(fp).lstEvents[0];
                Assert.Equal("Abc", back.strAsteroidName);
                Assert.Null(back.dblStarMagR);
                Assert.Equal(12.1, back.dblStarMagB);
                // The test expects the stored dbldRA to be the 0.01 value scaled by 15 and by the
                // cosine of the declination.
                Assert.Equal(0.01 * 15 * Math.Cos(back.dblDE), back.dbldRA, 12);
                Assert.Equal(19.5, back.dblMidTime);
            });
        }

        [Fact]
        public void ReadsAndWritesFixedRecords()
        {
            string text = Record540("Xyz", "TYC 1-2-3") + Record540("Abc", "TYC 4-5-6");
            string fp = WriteTemp(text, ".txt");
            var occ = new OccFile(fp);
            Assert.Equal(OccFile.FileTypes.Fixed540, occ.FileType);
            Assert.Equal(2, occ.lstEvents.Count);
            var r = occ.lstEvents[1];
            Assert.Equal("Abc", r.strAsteroidName);
            Assert.Equal(new DateTime(2024, 3, 14), r.dteEventDay);
            Assert.Equal(6.5 * 15 * Math.PI / 180, r.dblRA, 12);
            Assert.Equal(-23.25 * Math.PI / 180, r.dblDE, 12);
            // Writing "40" at offsets 511 and 512 of the first record is expected to subtract 0.04
            // arcseconds from the declination. This call also replaces the file at fp, but
            // UpdateFile below rewrites that file from the records already in occ.
            Assert.Equal((-23.25 - 0.04 / 3600) * Math.PI / 180, new OccFile(WriteTemp(text.Substring(0, 511) + "40" + text.Substring(513), ".txt")).lstEvents[0].dblDE, 12);
            Assert.Equal(0.3, r.dbldY);
            Assert.Equal(0.01, r.dblErrorMajor);
            occ.UpdateFile();
            // Writing back unchanged records must reproduce the input exactly, character for
            // character.
            Assert.Equal(text, File.ReadAllText(fp));
        }

        [Fact]
        public void RefusesWrongLengthAndMissingSection()
        {
            // The trailing space makes the file 541 characters long, which no whole number of
            // 540-character records can fill.
            var e = Assert.ThrowsAny<Exception>(() => new OccFile(WriteTemp(Record540("Xyz", "TYC") + " ", ".txt")));
            Assert.Contains("Filelength not correct", e.Message);
            // Removing the whole Earth section must cause an error that names the missing section.
            e = Assert.ThrowsAny<Exception>(() => new OccFile(WriteTemp("<Occultations>" + EventXml.Replace("<Earth>10.5,20.25,-30.5,-5.75</Earth>", "") + "</Occultations>")));
            Assert.Contains("No <Earth> section", e.Message);
        }

        [Fact]
        public void FindsClosestPointOfPath()
        {
            // The path runs along the x-axis through the origin, so the expected point lies on
            // that axis with y equal to 0.
            var r = new Occelmnt { dblXatMin = 0, dblYatMin = 0, dbldX = 1, dbldY = 0 };
            double h, x, y;
            r.MinFPDistance(0.5, 2, 0, out h, out x, out y);
            Assert.Equal(0.5, h, 6);
            Assert.Equal(0.5, x, 6);
            Assert.Equal(0, y, 6);
        }
    }
}
