/*
 * Checks how occultation observation records are read and written in several forms: the newer
 * layout of PSV fields inside XML through OccAstObservation, the older layout through
 * OccObservation from both XML and fixed-column text, OccPosition records, the xElement tree model
 * and string helpers. Parse turns XML text into an xElement tree that the FromXMLe readers
 * consume, and Line and Lines build fixed-width text for Decode. Some checks rerun under the de-DE
 * culture to show that numbers still print with a decimal point. Each malformed input is expected
 * to throw with a message naming what was wrong.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class ObservationTests
    {
        /// <summary>
        /// One observer in the newer layout; the signed longitude and latitude in ID are degrees,
        /// minutes and seconds split by spaces, and D and R each start with an hh mm ss.ss time
        /// followed by an event code.
        /// </summary>
        internal const string Observer =
            "<Observer><ID>1|J|Doe|0|Town|Region|+ 10 30    0|+45 15    0|100| |20|3|a|a</ID><Conditions>1|1|5.0||clear</Conditions>" +
            "<D>01 45 10.12|D|0.05||| </D><R>01 45 12.48|R|||| </R></Observer>";

        /// <summary>
        /// A full event in the newer layout, with the star RA field 5.5 given in hours and the
        /// prediction holding longitude, latitude and time.
        /// </summary>
        const string NewLayout =
            "<Event><Date>2021|03|14|1.75</Date><Details>" +
            "<Star>UCAC4|123-456789|G|id|5.5|-23.25|1.1|1.2|0.5|0|5.51|-23.24|12.1|11.5|11.0</Star>" +
            "<Asteroid>1234|Xyz|0.1|0.2|0.01|0.02|0|0|8.5|0.1|25.5|14.2</Asteroid>" +
            "<EventFits><EllipticFit>a|b|c|d|e|3|g</EllipticFit></EventFits>" +
            "<Astrometry><ReferenceTime>2021|03|14|3.75</ReferenceTime><MainBody>1234|0.001|0.002|3.5|-4.5|1.5|2.5|False|4</MainBody></Astrometry>" +
            "</Details><Observations><Prediction>7|10 30 00|-45 15 00|01 45 00</Prediction>" + Observer + "</Observations></Event>";

        static xElement Parse(string xml)
        {
            // FromString fills the element from the text, starting at offset 0.
            var x = new xElement();
            x.FromString(xml, 0);
            return x;
        }

        [Fact]
        public void NewLayoutEventGivesIdKmlAndPosition()
        {
            var ev = new OccAstObservation();
            ev.FromXMLe(Parse(NewLayout));
            // 5.5 h × 15 = 82.5°, and the prediction's "10 30 00", "-45 15 00" and "01 45 00" give
            // 10.5°, -45.25° and 1.75 h.
            Assert.Equal(82.5, ev.Star.RA);
            Assert.Equal(10.5, ev.Observations.Predict_Long);
            Assert.Equal(-45.25, ev.Observations.Predict_Lat);
            Assert.Equal(1.75, ev.Observations.Predict_Hr);
            var st = Assert.Single(ev.Observations.lstStations);
            // The D time 01 45 10.12 becomes 1.75 + 10.12 / 3600 decimal hours.
            Assert.Equal(1.75 + 10.12 / 3600, st.D_UT.Value, 9);
            // This layout joins the catalogue and the number without a space, unlike the older
            // layout below.
            Assert.Equal("2021 Mar 14 : (1234) Xyz / UCAC4123-456789", ev.ToID());
            string kml = ev.ToKML("");
            Assert.StartsWith("<Folder>\r\n  <name>2021 Mar 14 : (1234) Xyz / UCAC4123-456789</name>\r\n  <Placemark>\r\n", kml);
            Assert.Contains("<description>(+) D 01:45:10  R 01:45:12 <![CDATA[J: 2021 Mar 14 : (1234) Xyz / UCAC4123-456789]]></description>", kml);
            Assert.Contains("<color>ff0000ff</color>", kml);
            // Coordinates are the observer's longitude and then latitude, and under de-DE they
            // must still use a decimal point.
            Assert.Contains("<coordinates> 10.5, 45.25,0", kml);
            Files.InCulture("de-DE", () => Assert.Contains("<coordinates> 10.5, 45.25,0", ev.ToKML("")));
            // The header has 19 names, and the ToPosition line has 19 values, each followed by a
            // comma and a space.
            Assert.Equal(19, OccAstObservation.strPositionHeader.Split(',').Length);
            // The reference time 3.75 h prints as 03:45:00, and the MainBody fields False and 4
            // come out as 4, False.
            Assert.Equal("2021 Mar 14, 1234, Xyz, UCAC4123-456789, G, 82.500000000, -23.250000000, 25.5, 3, 2021 Mar 14 03:45:00, 8.700, " +
                "0.001, 0.002, 3.5, -4.5, 1.5, 2.5, 4, False, \r\n", ev.ToPosition());
        }

        [Fact]
        public void ObserverWrittenByAstRepToXmlParses()
        {
            // A report written by AstRepToXML must read back through OccAstObsStation, so the two
            // share one XML form.
            var rep = new AstRepToXML.OccObsReport();
            rep.SeqNum = 2; rep.Name1 = "J Doe"; rep.Location = "Town"; rep.Region = "Region";
            rep.LongDeg = -117.51; rep.LatDeg = 45.25; rep.AltMeters = 100; rep.Aperture = 20;
            rep.D_UT = 12.5824; rep.D_EventCode = "D"; rep.D_Err = 0.05; rep.R_UT = 12.5830; rep.R_EventCode = "R";
            var st = new OccAstObsStation();
            st.FromXMLe(Parse(rep.ToXMLe().ToString("")));
            Assert.Equal(2, st.SeqNum);
            Assert.Equal("J Doe", st.Name1);
            // Longitude -117.51° survives the trip to 6 decimals, and the integer aperture 20
            // reads back as the string "20".
            Assert.Equal(-117.51, st.LongDeg.Value, 6);
            Assert.Equal(45.25, st.LatDeg.Value, 6);
            Assert.Equal(100, st.AltMeters);
            Assert.Equal("20", st.Aperture);
            Assert.Equal(12.5824, st.D_UT.Value, 6);
            Assert.Equal(0.05, st.D_Err);
            Assert.Equal("R", st.R_EventCode);
        }

        /// <summary>
        /// Each row edits NewLayout to break one part: from2 and to2 fix the closing tag when the
        /// root is renamed, and the other rows drop a Star field, put letters in the RA or cut the
        /// seconds off a latitude.
        /// </summary>
        [Theory]
        [InlineData("<Event><Date>", "<Evt><Date>", "</Event>", "</Evt>", "not an Event")]
        [InlineData("|0|5.51|", "|0|", null, null, "Not enough PSV fields in <Star>")]
        [InlineData("|5.5|-23.25|", "|5h30|-23.25|", null, null, "Error parsing GCRS RA")]
        [InlineData("|+45 15    0|", "|+45 15|", null, null, "Error parsing Latitude")]
        public void NewLayoutRefusesBadEvent(string from, string to, string from2, string to2, string message)
        {
            string xml = NewLayout.Replace(from, to);
            if (from2 != null) xml = xml.Replace(from2, to2);
            // Every failure must surface as an exception whose message names what was wrong.
            Assert.Contains(message, Assert.ThrowsAny<Exception>(() => new OccAstObservation().FromXMLe(Parse(xml))).Message);
        }

        [Fact]
        public void HoursAndSignedAngles()
        {
            Assert.Equal(1.75, OccAstObservation.ParseHours("01 45 00"), 12);
            // The sign applies to the whole angle: 117 + 30/60 + 36/3600 = 117.51, then negated.
            Assert.Equal(-117.51, OccAstObservation.ParseLongLat("-117 30 36"), 12);
            Assert.Equal(45.25, OccAstObservation.ParseLongLat("+45 15 00"), 12);
            // A time with only two fields throws, and letters in an angle give ArgumentException.
            Assert.ThrowsAny<Exception>(() => OccAstObservation.ParseHours("01 45"));
            Assert.Throws<ArgumentException>(() => OccAstObservation.ParseLongLat("+45 x5 00"));
        }

        [Fact]
        public void OlderLayoutEventFromXml()
        {
            var ev = new OccObservation();
            ev.FromXMLe(Parse("<Event><Date>2021|03|14|1.75</Date><Details>" +
                "<Star>TYC|1-2-3|G|5.5|-23.25|5.51|-23.24|||</Star><Asteroid>1234|Xyz|0.1|0.2|0.01|0.02|0|0|8.5|0.1|25.5|14.2</Asteroid>" +
                "<EllipticFit>a|b|c|d|e|0|g</EllipticFit></Details><Observations><Observer>" +
                "<ID>3|Jane Doe||0|Town|Region|- 10 30 .5|+45 15 .5|100| |20|3|a|a</ID><Conditions>1|1|5.0||clear</Conditions>" +
                "<D>01 45 10.12|D||||</D><R>01 45 12.48|R||||</R></Observer></Observations></Event>"));
            // The older layout joins the catalogue and the number with a space.
            Assert.Equal("TYC 1-2-3", ev.strStarName);
            Assert.Equal(82.5, ev.dblStarRA);
            // The event time comes from the hour field of Date, 1.75 h = 01:45.
            Assert.Equal(new DateTime(2021, 3, 14, 1, 45, 0), ev.dteEvent);
            var obs = Assert.Single(ev.Observers);
            // seconds written from the decimal point on are fractions of a second
            Assert.Equal(-(10.5 + 0.5 / 3600), obs.dblLongDeg, 9);
            Assert.Equal(45.25 + 0.5 / 3600, obs.dblLatDeg, 9);
            Assert.Equal("2021 Mar 14 : (1234) Xyz / TYC 1-2-3", ev.ToID());
            Assert.Contains("<description>(+) D 01:45:10  R 01:45:12 <![CDATA[Jane Doe: ", ev.ToKML(""));
            // 10.5 + 0.5/3600 = 10.500139, printed with a decimal point under de-DE as well.
            Assert.Contains("<coordinates> -10.500138", ev.ToKML(""));
            Files.InCulture("de-DE", () => Assert.Contains("<coordinates> -10.500138", ev.ToKML("")));
            // Unset fields print as empty columns, and the row still ends with the same separators
            // and CRLF.
            Assert.Equal("2021 Mar 14, 1234, Xyz, TYC 1-2-3, 82.500000000, -23.250000000, 8.5, 25.5, 0,  , , , , , , , , , , \r\n", ev.ToPosition());
        }

        /// <summary>
        /// Arguments alternate column and text; each text overwrites the same number of spaces in a
        /// 150-character blank line, so the width stays 150 unless a text runs past the end.
        /// </summary>
        static string Line(params object[] at)
        {
            var sb = new StringBuilder(new string(' ', 150));
            for (int i = 0; i < at.Length; i += 2)
            {
                var s = (string)at[i + 1];
                sb.Remove((int)at[i], s.Length);
                sb.Insert((int)at[i], s);
            }
            return sb.ToString();
        }

        static List<string> Lines(string raExtra, string deExtra)
        {
            // One older-layout record: an event line, a second line, a blank line and one observer
            // line. RA 053000.0000 is 5h 30m 00s, or 82.5°; longitude -01030.5 is -(10° 30' 0.5");
            // times such as 014510.12 are hhmmss.ss; raExtra and deExtra fill columns 137 and 138.
            return new List<string> {
                Line(1, "  1234", 8, "Xyz", 21, "20210314", 30, "TYC 1-2-3", 43, "053000.0000", 54, "-231500.000", 101, "    8.5",
                    126, "G", 127, "2021  3 10", 137, raExtra + deExtra, 139, "2021  3 12"),
                Line(13, " 25.5", 63, "0"),
                "",
                Line(0, "  1", 3, "Jane Doe", 41, "-01030.5   ", 52, "+4515.5  ", 61, "  100", 66, " ",
                    74, "014510.12", 83, "D", 84, "0.05", 93, "014512.48", 102, "R", 112, "a")
            };
        }

        [Fact]
        public void OlderLayoutEventFromFixedColumns()
        {
            var ev = new OccObservation();
            // Decode returns true for a record whose lines fit their columns, and blank
            // extra-digit columns add nothing.
            Assert.True(ev.Decode(Lines(" ", " ")));
            Assert.Equal(1234, ev.lngAsteroidNumber);
            Assert.Equal("Xyz", ev.strAsteroidName);
            Assert.Equal(new DateTime(2021, 3, 14), ev.dteEvent);
            Assert.Equal(82.5, ev.dblStarRA.Value, 9);
            Assert.Equal(-23.25, ev.dblStarDE.Value, 9);
            Assert.Equal(new DateTime(2021, 3, 10), ev.dteRecord);
            var obs = Assert.Single(ev.Observers);
            Assert.Equal(-(10.5 + 0.5 / 3600), obs.dblLongDeg, 9);
            Assert.Equal(45.25 + 0.5 / 3600, obs.dblLatDeg, 9);
            Assert.Equal(1.75 + 10.12 / 3600, obs.dblDisappearUT, 9);
            Assert.Equal("D", obs.strDEventCode);
            // The D weight column is blank in the record, so the weight is null rather than zero.
            Assert.Null(obs.intWeightD);
            // The star name keeps the padding of its fixed-width column.
            Assert.StartsWith("2021 Mar 14, 1234, Xyz, TYC 1-2-3    , 82.500000000, -23.250000000, 8.5, 25.5, 0,", ev.ToPosition());
            // the extra-digit columns add 1e-5 s of RA and 1e-4" of DE
            Assert.True(ev.Decode(Lines("5", "7")));
            // RA gains 5e-5/3600 h before the × 15, and DE moves further from zero because the
            // sign applies to the whole value.
            Assert.Equal((5.5 + 5e-5 / 3600) * 15, ev.dblStarRA.Value, 12);
            Assert.Equal(-(23.25 + 7e-4 / 3600), ev.dblStarDE.Value, 12);
        }

        [Fact]
        public void ShortFixedColumnLineIsRefused()
        {
            var lines = Lines(" ", " ");
            // Cut to 100 characters, the line lacks its later columns, and Decode reports false
            // instead of throwing.
            lines[0] = lines[0].Substring(0, 100);
            Assert.False(new OccObservation().Decode(lines));
        }

        [Fact]
        public void PositionRecordWritesReadsAndOrdersByTime()
        {
            var p = new OccPosition();
            p.EventID = 5; p.AstNum = 1234; p.AstName = "Xyz"; p.AstDiamKM = 25.5; p.Ast_RA = 82.123456789012;
            p.dteObs = new DateTime(2021, 3, 14, 1, 45, 10, 120); p.FitQuality = "3"; p.NumChords = 4; p.ShapeCentered = true;
            p.AstOrbit = new OrbitKepler();
            p.AstOrbit.FitDir = "C:\\fits\\a"; p.AstOrbit.FitDate = new DateTime(2021, 3, 14, 2, 3, 4);
            var back = new OccPosition();
            // dates are written and read month first whatever the culture
            Files.InCulture("de-DE", () => back.FromXMLe(Parse(p.ToXMLe().ToString(""))));
            Assert.Equal(5, back.EventID);
            Assert.Equal("Xyz", back.AstName);
            Assert.Equal(25.5, back.AstDiamKM);
            // RA keeps all twelve decimals through the XML, and the unset Ast_DE reads back as
            // null.
            Assert.Equal(82.123456789012, back.Ast_RA);
            Assert.Equal(p.dteObs, back.dteObs);
            Assert.Equal(4, back.NumChords);
            Assert.Equal(true, back.ShapeCentered);
            Assert.Null(back.Ast_DE);
            Assert.Equal("C:\\fits\\a", back.AstOrbit.FitDir);
            Assert.Equal(p.AstOrbit.FitDate, back.AstOrbit.FitDate);
            // a fit folder under a base folder is stored relative to it and found again
            foreach (string dir in new[] { "C:\\ev\\fit", "C:\\ev" })
            {
                // Both a subfolder and the base itself must come back unchanged after ToXMLe and
                // FromXMLe with the base C:\ev.
                p.AstOrbit.FitDir = dir;
                var orbit = new OrbitKepler();
                orbit.FromXMLe(p.AstOrbit.ToXMLe("C:\\ev"), "C:\\ev");
                Assert.Equal(dir, orbit.FitDir);
            }

            var earlier = new OccPosition();
            earlier.dteObs = p.dteObs.AddMinutes(-1);
            var list = new List<OccPosition> { back, earlier };
            // List.Sort uses OccPosition's own ordering, which puts the earlier dteObs first.
            list.Sort();
            Assert.Same(earlier, list[0]);

            // A root tag other than Position, or a non-numeric AstNum, raises ArgumentException.
            Assert.Throws<ArgumentException>(() => new OccPosition().FromXMLe(Parse("<Pos><AstNum>1</AstNum></Pos>")));
            Assert.Throws<ArgumentException>(() => new OccPosition().FromXMLe(Parse("<Position><AstNum>x</AstNum></Position>")));
        }

        [Fact]
        public void XmlModelReadsAndWritesTrees()
        {
            // Comments are dropped while reading, so c is the second child.
            var x = Parse("<a><b>1</b><!-- note --><c><d>2</d></c></a>");
            Assert.Equal("a", x.tag);
            Assert.Equal(new[] { "b", "c" }, x.child.Select(c => c.tag));
            Assert.Equal("2", x.child[1].child[0].content);
            // Children indent four spaces per level, and each line ends in CRLF.
            Assert.Equal("<a>\r\n    <b>1</b>\r\n    <c>\r\n        <d>2</d>\r\n    </c>\r\n</a>\r\n", x.ToString(""));
            // a written tree reads back and writes the same, without blank lines between children
            Assert.Equal(x.ToString(""), Parse(x.ToString("")).ToString(""));
            // A mismatched or missing closing tag raises ArgumentException.
            Assert.Throws<ArgumentException>(() => Parse("<a><b>1</c></a>"));
            Assert.Throws<ArgumentException>(() => Parse("<a><b>1</b>"));
        }

        [Fact]
        public void StringHelpers()
        {
            // (80 - 4) / 2 = 38 spaces pad each side.
            Assert.Equal(new string(' ', 38) + "abcd" + new string(' ', 38), StringUtil.center80("abcd"));
            string words = string.Join(" ", Enumerable.Repeat("word", 30));
            // Thirty words make 149 characters; the break falls at the space at index 79, which is
            // kept before the CRLF, and the rest follows without that space.
            string broken = StringUtil.break80(words);
            Assert.Equal(words.Substring(0, 79) + " \r\n" + words.Substring(80), broken);
            // Empty fields are kept, including a trailing one; PSV fields keep their spaces, and
            // an empty string gives no fields at all.
            Assert.Equal(new[] { "a", "", "b", "" }, StringUtil.ParseCSV("a,,b,"));
            Assert.Equal(new[] { "a", " b", "" }, StringUtil.ParsePSV("a| b|"));
            Assert.Empty(StringUtil.ParsePSV(""));
        }
    }
}
