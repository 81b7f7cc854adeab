/*
 * Builds asteroid element, diameter and class files in temporary folders and reads them back
 * through OccAstFile, OccAstDiamFile and AsteroidClass. The tests check lookup by number or name,
 * write-back after an edit, and refusal of badly formed input. Element files come in two layouts:
 * a CSV with a header line, and fixed 145-byte records that Fixed4 builds. Each test writes its
 * own files and creates its own objects, so no state passes between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class CatalogueTests
    {
        const string Header = "Num,Name,year,month,day,MA,perih,node,i,e,a,H0,G,Dia,DiaSrc,PEU,#Rings,#Moons,OrbSrc,OrbDate,Class";

        /// <summary>One 145-byte Fixed4 record (inputs.md columns), CRLF included.</summary>
        static string Fixed4(long num, string name, string ma)
        {
            // 143 blank columns plus the CRLF added at the end make the 145-byte record that the
            // file-length checks below count on.
            var sb = new StringBuilder(new string(' ', 143));
            // Removing exactly s.Length characters before the insert keeps the record at 143
            // characters, provided each field lies inside it; e.g. put(0, "      1") overwrites
            // columns 0 to 6.
            Action<int, string> put = (at, s) => { sb.Remove(at, s.Length); sb.Insert(at, s); };
            put(0, num.ToString().PadLeft(7)); put(8, name); put(25, "2024"); put(29, " 3"); put(31, "14.50000");
            put(39, ma.PadLeft(11)); put(50, "  20.000000"); put(61, "  30.000000"); put(72, "   5.000000"); put(83, "   0.100000");
            put(94, "  2.500000000"); put(107, " 12.10"); put(113, "  0.15"); put(119, "   25.5"); put(126, "   20.0"); put(133, " A");
            // Column 142 is read back as MoonCount (2) in the fixed-format test.
            put(135, "  0.05"); put(141, "1"); put(142, "2");
            return sb.ToString() + "\r\n";
        }

        [Fact]
        public void CsvElementsFindAndWriteBack()
        {
            // the file keeps decimal points and field commas under a comma-decimal culture
            Files.InCulture("de-DE", () => {
                // The rows vary on purpose: Ceres has no Class field, Xyz has an empty PEU, and
                // 2001 AB has number 0, mean anomaly 0 and no diameter.
                string fp = Files.Write(Files.TempDir(), "ast.csv", Header + "\n" +
                    "1,Ceres,2024,3,14.5,10.5,20,30,5,0.1,2.5,3.5,0.12,900,A,0.01,0,0,JPL,2024-01-01\n" +
                    "2,Pallas,2024,3,14.5,11.5,21,31,6,0.2,2.7,4.1,0.15,500,B,0.02,0,1,JPL,2024-01-01,C\n" +
                    "1234,Xyz,2024,3,14.5,12.5,22,32,7,0.3,2.9,12.1,0.15,25,C,,1,0,MPC,2024-01-02\n" +
                    "0,2001 AB,2024,3,14.5,0,23,33,8,0.4,3.1,15,0.15,,,,0,0,MPC,2024-01-02\n");
                var f = new OccAstFile();
                f.Open(fp);
                Assert.Equal(OccAstFile.FileTypes.CSV, f.FileType);
                Assert.Equal(4, f.Count);
                // Number 1234 with an empty name is a lookup by number alone.
                var r = f.Find(1234, "");
                Assert.Equal("Xyz", r.Name);
                // Year 2024, month 3, day 14.5 gives an epoch at noon on 14 March.
                Assert.Equal(Time.CalToMJD(new DateTime(2024, 3, 14, 12, 0, 0)), r.EpochMJD, 9);
                Assert.Equal(12.5, r.MA);
                Assert.Null(r.PEU);
                Assert.Equal("C", f.Find(2, "").Taxonomy);
                Assert.Equal(0, f.Find(0, "2001 AB").Num);
                // An unknown number gives null, not an exception.
                Assert.Null(f.Find(999, ""));
                r.MagH = 11.9;
                f.WriteAll();
                f.Close();
                f.Open(fp);
                // The edit made through the returned record reaches the file, so Find hands out
                // the record held in the list.
                Assert.Equal(11.9, f.Find(1234, "").MagH);
                Assert.Equal(0.12, f.Find(1, "Ceres").MagG);
                // "0" marks a missing mean anomaly, and is written back so
                Assert.Null(f.Find(0, "2001 AB").MA);
                // The input used "\n", so the header is rewritten with the platform line ending.
                Assert.StartsWith(Header + Environment.NewLine, File.ReadAllText(fp));
                // a record that cannot be encoded stops the write, and the file is closed
                f.Find(2, "").DiamSrc = "ABC";
                // A three-character source cannot be encoded, and the whole write fails.
                Assert.ThrowsAny<Exception>(() => f.WriteAll());
                // The header is still at the top of the file after the failed write.
                Assert.StartsWith(Header + Environment.NewLine, File.ReadAllText(fp));
                // a catalogue opened after another one is searched by its own numbers only
                f.Close();
                f.Open(Files.Write(Files.TempDir(), "ast.csv", Header + "\n0,2001 AB,2024,3,14.5,0,23,33,8,0.4,3.1,15,0.15,,,,0,0,MPC,2024-01-02\n"));
                // Number 1234 was in the first catalogue and is not found here, so the lookup does
                // not carry over between opens.
                Assert.Null(f.Find(1234, ""));
            });
        }

        [Fact]
        public void FixedElementsFindAndWriteBack()
        {
            string fp = Files.Write(Files.TempDir(), "ast.dat", Fixed4(1, "Ceres", "10.500000") + Fixed4(1234, "Xyz", "12.500000"));
            var f = new OccAstFile();
            f.Open(fp);
            Assert.Equal(OccAstFile.FileTypes.Fixed4, f.FileType);
            var r = f.Find(0, "Xyz");
            Assert.Equal(1234, r.Num);
            Assert.Equal(2.5, r.Semi);
            Assert.Equal(20.0, r.DiamMin);
            Assert.Equal(2, r.MoonCount);
            r.MA = 13.25;
            f.WriteAll();
            f.Close();
            // Two records rewritten at 145 bytes each: the edited mean anomaly did not change the
            // record width.
            Assert.Equal(290, new FileInfo(fp).Length);
            f.Open(fp);
            Assert.Equal(13.25, f.Find(1234, "").MA);
            Assert.Equal(10.5, f.Find(1, "").MA);
            // a shorter list leaves no old record behind
            f.lstElements.RemoveAt(0);
            f.WriteAll();
            // One record left, 145 bytes: the file is shortened to the new list.
            Assert.Equal(145, new FileInfo(fp).Length);
        }

        [Fact]
        public void ElementFileOfWrongLengthOrSearchWithoutKeyIsRefused()
        {
            // 146 bytes is not a whole number of 145-byte records.
            string fp = Files.Write(Files.TempDir(), "ast.dat", Fixed4(1, "Ceres", "10.500000") + " ");
            Assert.Contains("Filelength not correct", Assert.ThrowsAny<Exception>(() => new OccAstFile().Open(fp)).Message);
            var f = new OccAstFile();
            // Find before any Open is refused.
            Assert.Throws<InvalidOperationException>(() => f.Find(1, ""));
            f.Open(Files.Write(Files.TempDir(), "ast.dat", Fixed4(1, "Ceres", "10.500000")));
            // Number 0 with a blank name gives no key to search by.
            Assert.Throws<ArgumentException>(() => f.Find(0, " "));
        }

        [Fact]
        public void DiameterFileFindsByNumber()
        {
            // Each line holds a number right-aligned in 7 columns, the maximum and minimum
            // diameters, and a source; record 5000 leaves the minimum blank.
            string fp = Files.Write(Files.TempDir(), "diam.dat",
                "      1   939.4  939.4 A\n   1234    25.5   20.0 B\n   5000     7.5        C\n");
            var f = new OccAstDiamFile(fp);
            var d = f.Find(1234);
            Assert.Equal(25.5, d.DiamMax);
            Assert.Equal(20.0, d.DiamMin);
            Assert.Equal("B", d.Source);
            Assert.Null(f.Find(5000).DiamMin);
            Assert.Null(f.Find(999));
            Assert.Throws<ArgumentException>(() => f.Find(0));
            // a record is written in the columns it is read from
            var back = new OccAstDiam();
            // Encode then Decode keeps a five-digit diameter and a two-letter source unchanged.
            back.Decode(new OccAstDiam { Num = 7, DiamMax = 12345.6, Source = "AB" }.Encode());
            Assert.Equal(12345.6, back.DiamMax);
            Assert.Equal("AB", back.Source);
        }

        [Fact]
        public void ClassesImportedAndFound()
        {
            string dir = Files.TempDir();
            var c = new AsteroidClass();
            // The first two lines (title and dashes) are skipped; a name and a provisional
            // designation each sit in their own column.
            c.ImportClass(AsteroidClass.Classes.TNO, Files.Write(dir, "tno.txt",
                "Designation (and name)  Prov. Des.\n----\n" +
                "         Xyz                          \n" +
                "                           2001 AB    \n"));
            // Xyz is listed twice here but appears once in the result below.
            c.ImportClass(AsteroidClass.Classes.Multiple, Files.Write(dir, "multiple.csv", "num,name\n1234,Xyz\n1234,Xyz\n"));
            c.ImportClass(AsteroidClass.Classes.Barbarian, Files.Write(dir, "barbarian.txt", "Xyz\n\nAbc\n"));
            c.ImportClass(AsteroidClass.Classes.ShapeModel, Files.Write(dir, "shape.txt", "Abc\n"));
            c.ImportClass(AsteroidClass.Classes.Centaur, Files.Write(dir, "centaur.txt", "Designation\n----\n"));
            // Multiple was imported before Barbarian yet comes after it, so the result is not in
            // import order.
            Assert.Equal(new[] { AsteroidClass.Classes.TNO, AsteroidClass.Classes.Barbarian, AsteroidClass.Classes.Multiple }, c.FindClasses("Xyz").ToArray());
            Assert.Equal(new[] { AsteroidClass.Classes.TNO }, c.FindClasses("2001 AB").ToArray());
            // An unclassified name gives null rather than an empty list.
            Assert.Null(c.FindClasses("Ceres"));
            // A second Multiple import, this time fixed-width, adds Abc.
            c.ImportClass(AsteroidClass.Classes.Multiple, Files.Write(dir, "multiple.txt", "   1234 Abc                 \n"));
            Assert.Equal(new[] { AsteroidClass.Classes.Barbarian, AsteroidClass.Classes.Multiple, AsteroidClass.Classes.ShapeModel }, c.FindClasses("Abc").ToArray());
            // The name line "  Xyz" ends before the column a TNO name is read from.
            Assert.Contains("too short", Assert.ThrowsAny<Exception>(() => c.ImportClass(AsteroidClass.Classes.TNO,
                Files.Write(dir, "short.txt", "Designation\n----\n  Xyz\n"))).Message);
            Assert.ThrowsAny<Exception>(() => c.FindClasses(" "));
        }
    }
}
