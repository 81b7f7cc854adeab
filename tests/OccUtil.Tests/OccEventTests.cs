/*
 * Checks OccEvent persistence and output: XML round trips with folders stored relative to a base,
 * refusal of an orbit without a mean anomaly, change tracking from the orbit up through
 * OccEventList, and the text summary and HTML page. Orbit supplies a fixed Keplerian orbit.
 * WithPath builds an event whose element and lat/long files exist in a temporary folder, while its
 * event and path folders sit under a base that need not exist. GenerateSummary and GenerateHTML
 * read those files and the event's fields, and both need a real event date.
 */
using System;
using System.IO;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class OccEventTests
    {
        /// <summary>
        /// Semi 2.5 and MagH 12.1 reappear in the summary and round-trip checks.
        /// </summary>
        static OrbitKepler Orbit()
        {
            var ok = new OrbitKepler();
            ok.AstNumber = 1234; ok.AstName = "Xyz"; ok.MA = 10; ok.ArgP = 20; ok.LongN = 30; ok.Inc = 5;
            ok.Ecc = 0.1; ok.Semi = 2.5; ok.PD = 2.25; ok.MagH = 12.1; ok.MagG = 0.15; ok.EpochMJD = 60000;
            return ok;
        }

        /// <summary>An event with a path whose files lie under base; the occelmnt and lat/long files exist.</summary>
        static OccEvent WithPath(string dir, string bas)
        {
            var e = Files.NewEvent(new DateTime(2024, 3, 14, 19, 30, 0));
            e.EventID = 9;
            e.RA = 97.5;
            e.DE = -0.5;
            e.AstOrbit = Orbit();
            // Folders are built with backslashes under bas so they can be written relative to it.
            e.EventDir = bas + "\\2024\\ev";
            e.blnPath = true;
            e.PathDir = bas + "\\2024\\ev\\path";
            e.fpOccFile = Files.Write(dir, "occelmnt.xml", "<Occultations>" + OccFileTests.EventXml + "</Occultations>");
            e.fpLatLong = Files.Write(dir, "latlong.txt", "  10 30 00   45 15 00  19:30:00");
            e.PathStartTime = new DateTime(2024, 3, 14, 19, 20, 0);
            e.PathEndTime = new DateTime(2024, 3, 14, 19, 40, 0);
            e.fpMapSmall = Path.Combine(dir, "small.png");
            e.fpEventDetails = Path.Combine(dir, "details.txt");
            return e;
        }

        [Fact]
        public void WritesAndReadsXmlWithPathsRelativeToBase()
        {
            string bas = Path.Combine(Files.TempDir(), "base");
            var e = Files.NewEvent(new DateTime(2024, 3, 14, 19, 30, 0));
            e.EventID = 9;
            e.AstOrbit = Orbit();
            e.EventDir = bas + "\\2024\\ev";
            e.blnPath = true;
            e.PathDir = bas + "\\2024\\ev\\path";
            e.fpOccFile = bas + "\\2024\\ev\\path\\occ.xml";
            e.StarPosDate = new DateTime(2031, 3, 4, 5, 6, 7);
            e.Satellites = new System.Collections.Generic.List<Satellite> { new Satellite() };
            // With the base plus a trailing backslash, EventDir is stored as only the part after
            // it, 2024\ev.
            var x = e.ToXMLe(bas + "\\");
            Assert.Equal("2024\\ev", x.child.Find(c => c.tag == "EventDir").content);

            var back = new OccEvent();
            // Reading with the base, here without the backslash, restores the full paths.
            back.FromXMLe(x, bas);
            Assert.Equal(e.EventDir, back.EventDir);
            Assert.Equal(e.fpOccFile, back.fpOccFile);
            Assert.Equal(e.DateCal, back.DateCal);
            Assert.Equal(e.StarPosDate, back.StarPosDate);
            Assert.Equal(12.1, back.AstOrbit.MagH);
            Assert.True(back.blnPath);
            Assert.Single(back.Satellites);
            // A freshly read event is not marked as modified.
            Assert.False(back.blnModified);
            // with no base the paths are stored whole
            var whole = new OccEvent();
            whole.FromXMLe(e.ToXMLe(""), "");
            Assert.Equal(e.EventDir, whole.EventDir);
        }

        [Fact]
        public void RefusesOrbitWithoutMeanAnomaly()
        {
            var x = new xElement();
            // The inserted orbit lists every element except MA.
            x.FromString(Files.EventXml(3, "03/15/2020 04:30:00", 58923.1875).Replace("</AstName>",
                "</AstName><OrbitKepler><AstNum>1234</AstNum><ArgP>20</ArgP><LongN>30</LongN><Inc>5</Inc><Ecc>0.1</Ecc><Semi>2.5</Semi>" +
                "<PD>2.25</PD><EpochMJD>60000</EpochMJD><MagH>12</MagH><MagG>0.15</MagG></OrbitKepler>"), 0);
            var e = Assert.Throws<ArgumentException>(() => new OccEvent().FromXMLe(x, ""));
            Assert.Contains("Minimum orbit parameters", e.Message);
        }

        [Fact]
        public void CopyTracksChangesUpToTheList()
        {
            var copy = new OccEvent();
            copy.CopyFrom(WithPath(Files.TempDir(), "/b"));
            Assert.Equal(1234, copy.AstNum);
            Assert.Equal(2.5, copy.AstOrbit.Semi);
            var list = new OccEventList();
            list.Add(copy);
            // Clearing the list's flag also clears the flags of the event and its orbit.
            list.blnModified = false;
            Assert.False(copy.blnModified);
            Assert.False(copy.AstOrbit.blnModified);

            copy.AstOrbit.MagH = 12.1;          // same value: no change
            Assert.False(copy.AstOrbit.blnModified);
            // Changing MA marks the orbit, its event and the list as modified.
            copy.AstOrbit.MA = 11;
            Assert.True(copy.blnModified);
            Assert.True(list.blnModified);
        }

        [Fact]
        public void SummaryUsesChosenStarPositionAndCopiesPathFiles()
        {
            string dir = Files.TempDir();
            var e = WithPath(dir, "/b");
            // BCRS and apparent DE are both 0.5°, so +00 30 00.000 is expected twice in the
            // summary.
            var sp = new StarPosition();
            sp.RA_BCRS = 97.5; sp.DE_BCRS = 0.5; sp.RA = 97.5; sp.DE = 0.5;
            e.lstStarPositions.Add(sp);
            e.IndexStarPos = 0;
            string fp = Path.Combine(dir, "summary.txt");
            // GenerateSummary writes the file and returns the problems it found as text; with no
            // visibility region set, it reports that.
            string problems = e.GenerateSummary(fp);
            Assert.Contains("No visibility region specified.", problems);
            string text = File.ReadAllText(fp);
            Assert.Contains("(1234) Xyz / TYC 1-2-3 event on 2024 Mar 14, 19:30 UT", text);
            Assert.Equal(2, text.Split(new[] { "DE: +00 30 00.000" }, StringSplitOptions.None).Length - 1);
            // The line from the lat/long file is copied into the summary unchanged.
            Assert.Contains("  10 30 00   45 15 00  19:30:00", text);
            Assert.Contains("<Object>1234,Xyz", text);
            Assert.Contains("Semimajor axis     =   2.50000000 AU", text);
        }

        [Fact]
        public void HtmlPageLinksMapAndDetails()
        {
            string dir = Files.TempDir();
            var e = WithPath(dir, "/b");
            string fp = Path.Combine(dir, "event.html");
            e.GenerateHTML(fp);
            string html = File.ReadAllText(fp);
            Assert.Contains("<title> (1234) Xyz / TYC 1-2-3 event on 2024 Mar 14, 19:30 UT</title>", html);
            // The map and the details are linked by file name alone, relative to the page.
            Assert.Contains("<img src=\"small.png\"", html);
            Assert.Contains("<a href=\"details.txt\">", html);
        }

        [Fact]
        public void SummaryAndHtmlRefuseEventWithoutDate()
        {
            string dir = Files.TempDir();
            var e = WithPath(dir, "/b");
            // 1900-01-01 counts as no date, and both outputs throw.
            e.DateCal = new DateTime(1900, 1, 1);
            Assert.Contains("No Event date", Assert.ThrowsAny<Exception>(() => e.GenerateSummary(Path.Combine(dir, "s.txt"))).Message);
            Assert.Contains("No Event date", Assert.ThrowsAny<Exception>(() => e.GenerateHTML(Path.Combine(dir, "e.html"))).Message);
        }
    }
}
