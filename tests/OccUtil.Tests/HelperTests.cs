/*
 * Checks small numeric and text helpers against hand-worked values: path figures read from an
 * occultation element record, conversion between an error ellipse and a covariance matrix, the
 * normal distribution, Goffin fixed-column lines, user-star lines and the zone grid. Each test
 * stands alone, and only the first reads a temporary file, built from OccFileTests.EventXml.
 */
using System;
using System.Linq;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class HelperTests
    {
        [Fact]
        public void PathFiguresComeFromElementRecord()
        {
            var occ = new OccFile(OccFileTests.WriteTemp("<Occultations>" + OccFileTests.EventXml + "</Occultations>")).lstEvents[0];
            var e = Files.NewEvent(new DateTime(2024, 3, 14));
            e.AstOrbit = new OrbitKepler();
            // GetOccelmnt fills the event from the record; the expected width is 25.5 divided by
            // sqrt(1 - 0.05), about 26.16 km, and the star altitude is 90° minus asin(sqrt(0.05)),
            // about 77.08°.
            PathUtil.GetOccelmnt(e, occ);
            Assert.Equal(12.5, e.MaxDuration);
            Assert.Equal(14.5, e.AstMag);
            Assert.Equal(Astronomy.DeltaMag(14.5, 11.5), e.DeltaMag.Value, 9);
            Assert.Equal(0.5, e.StarDiamMas);
            Assert.Equal(25.5 / Math.Sqrt(1 - 0.05), e.PathWidthKM, 6);
            Assert.Equal(90 - Math.Asin(Math.Sqrt(0.05)) * 180 / Math.PI, e.MaxStarAlt.Value, 6);
            // A zero Delta makes GetOccelmnt throw with a message naming the Delta value, rather
            // than return figures.
            occ.dblDelta = 0;
            Assert.Contains("Delta value", Assert.ThrowsAny<Exception>(() => PathUtil.GetOccelmnt(e, occ)).Message);
        }

        /// <summary>
        /// At angle 0 the major axis squared lies along X (4, 1), and at 90 it moves to Y; at 45
        /// both variances are (4 + 1) / 2 = 2.5 with covariance (4 - 1) / 2 = 1.5, and 315 flips
        /// the sign of that covariance.
        /// </summary>
        [Theory]
        [InlineData(2, 1, 0, 4, 1, 0)]
        [InlineData(2, 1, 45, 2.5, 2.5, 1.5)]
        [InlineData(2, 1, 315, 2.5, 2.5, -1.5)]
        [InlineData(2, 1, 90, 1, 4, 0)]
        public void EllipseAndCovarianceConvert(double major, double minor, double pa, double varX, double varY, double cov)
        {
            double vx, vy, c, ma, mi, p;
            Stats.CovE2CovM(major, minor, pa, out vx, out vy, out c);
            Assert.Equal(varX, vx, 6);
            Assert.Equal(varY, vy, 6);
            Assert.Equal(cov, c, 4);
            // Converting back must recover the axes; the angle goes through Trig.Make360Deg first,
            // so only its direction modulo 360 is compared.
            Stats.CovM2CoveE(vx, vy, c, out ma, out mi, out p);
            Assert.Equal(major, ma, 4);
            Assert.Equal(minor, mi, 4);
            Assert.Equal(pa, Trig.Make360Deg(p), 3);
        }

        [Fact]
        public void NormalDistribution()
        {
            // NormalDF(0) is the peak of the standard density, 1/sqrt(2π), while NormalPDF is
            // checked as the cumulative probability: 0.5 at 0, and about 0.8413 and 0.1587 at +1
            // and -1.
            Assert.Equal(0.398942280401433, Stats.NormalDF(0), 12);
            Assert.Equal(0.5, Stats.NormalPDF(0), 6);
            Assert.Equal(0.8413447, Stats.NormalPDF(1), 6);
            Assert.Equal(0.1586553, Stats.NormalPDF(-1), 6);
        }

        [Fact]
        public void GoffinLineDecodesAndEncodes()
        {
            // Fields sit at fixed columns, and the fractional minute 30.5 decodes to 30 s; Encode
            // must rebuild the line character for character, trailing spaces included.
            string line = " 3 2024 03 14 19 30.5     1234 Xyz              25.50   12.5 TYC 1-2-3        11.50 3.0 ps1234   ";
            var g = new Goffin();
            g.Decode(line);
            Assert.Equal(3, g.Region);
            Assert.Equal(new DateTime(2024, 3, 14, 19, 30, 30), g.DateCal);
            Assert.Equal(1234, g.PlanetNum);
            Assert.Equal("Xyz", g.PlanetName);
            Assert.Equal(25.5, g.Diameter);
            Assert.Equal("TYC 1-2-3", g.StarName);
            Assert.Equal(3.0, g.DeltaMag);
            Assert.Equal("ps1234", g.fpPS);
            Assert.Equal(line, g.Encode());
            Assert.Contains("Error decoding year", Assert.ThrowsAny<Exception>(() => g.Decode(line.Replace("2024", "20x4"))).Message);
        }

        [Fact]
        public void UserStarLine()
        {
            var s = new OccUserStar { Name = " Star ", Epoch = 2000, RA = 97.5, DE = -0.5, pmRA = 15, pmDE = -2, magV = 11.5 };
            // The name is trimmed and RA 97.5° is written as 06 30 00 hours; pmRA 15 is written as
            // 15 / cos(0.5°) / 15000, the cosine taken of the 0.5° declination, and pmDE -2
            // becomes -0.002.
            var f = s.Encode().Split(',');
            Assert.Equal(new[] { "Star", "2000", "06", "30", "00.0000000" }, f.Take(5));
            Assert.Equal(15 / Math.Cos(0.5 * Math.PI / 180) / 15000, double.Parse(f[5]), 12);
            Assert.Equal("-00,30,00.000000,-0.002,0.0,0.0,11.5,0.0,0.0", string.Join(",", f.Skip(6)));
        }

        [Fact]
        public void ZoneGridLinksZonesAndNodes()
        {
            // With 90° steps the sphere splits into 4 longitude bands times 2 latitude bands,
            // giving 8 zones; carriage returns are stripped below so the check holds for either
            // line ending.
            var z = new ZoneSet(90, 90);
            Assert.Equal(8, z.ZoneCount);
            Assert.Equal(6, z.NodeCount);
            string text = z.ToString();
            Assert.Contains("Zone [0] \n  LatBegin : 0\n  LatEnd   : 90\n  LongBegin: 0\n  LongEnd  : 90\n  Nodes: 0 1 2", text.Replace("\r", ""));
            Assert.Contains("Zone [7] \n  LatBegin : -90\n  LatEnd   : 0\n  LongBegin: 270\n  LongEnd  : 360\n  Nodes: 4 1 5", text.Replace("\r", ""));
            // A 7° step, which divides neither 90 nor 360, is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ZoneSet(7, 90));
        }
    }
}
