/*
 * Runs the Horizons client against a local HorizonsServer process and checks the elements and
 * ephemeris it fetches and decodes, then drives OccAuto through the AutoAsteroidPrediction.exe
 * program in a temporary folder. HorizonsTests shares one server, started by the HorizonsStandIn
 * fixture, across all its tests. Each of those tests builds a request with Query, fetches with
 * GetElements or GetEphemeris, and then decodes, so decoding reads what the fetch stored.
 * OccAutoTests builds a fresh folder for each test, writes the control files through
 * GeneratePlots, and checks the files it names and then removes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    /// <summary>Starts the Horizons stand-in (stubs/HorizonsServer) on a free port of 127.0.0.1.</summary>
    public sealed class HorizonsStandIn : IDisposable
    {
        /// <summary>
        /// Base address of the running server, with a trailing slash, for use as Horizons.BatchURL.
        /// </summary>
        public readonly string Url;
        readonly Process server;

        public HorizonsStandIn()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the server process can bind that same port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string exe = Path.Combine(Files.BinDir, "HorizonsServer.exe");
            server = Process.Start(new ProcessStartInfo(exe, port.ToString()) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the server's first line of output before the address is published, so
            // tests do not query it while it is still starting.
            server.StandardOutput.ReadLine();
            Url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            // xUnit disposes the class fixture after the last test of the class, so the process is
            // ended once every test is done.
            server.Kill();
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit create one HorizonsStandIn for the class and pass it to each
    /// test's constructor.
    /// </summary>
    public class HorizonsTests : IClassFixture<HorizonsStandIn>
    {
        readonly HorizonsStandIn standIn;

        public HorizonsTests(HorizonsStandIn standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>
        /// Every request starts on 2021-04-13 and stops span later, so with both ends included
        /// there are span / step + 1 records.
        /// </summary>
        Horizons Query(string body, TimeSpan span, TimeSpan step)
        {
            var h = new Horizons { BatchURL = standIn.Url, BodyID = body, Start_Time = new DateTime(2021, 4, 13), Step_Size = step };
            h.Stop_Time = h.Start_Time + span;
            return h;
        }

        [Fact]
        public void ElementsOneRecordPerStep()
        {
            var h = Query("1", TimeSpan.FromDays(3), TimeSpan.FromDays(1));
            Assert.Contains("$$SOE", h.GetElements());
            h.DecodeElements();
            // Three days at one-day steps gives 4 records, both end dates included.
            Assert.Equal(4, h.lstElements.Count);
            Assert.Equal(1, h.BodyNumber);
            Assert.Equal("Ceres", h.BodyName);
            var first = h.lstElements[0];
            Assert.Equal(Time.CalToMJD(new DateTime(2021, 4, 13)), first.EpochMJD, 6);
            Assert.Equal(3.53, first.MagH);
            Assert.Equal(0.12, first.MagG);
            Assert.Equal("JPL#48", first.FitSource);
            Assert.Equal(2.7666, first.Semi, 6);
            // Records one day apart differ in mean anomaly by the daily mean motion 0.9856076686 /
            // a^1.5 degrees; for a = 2.7666 AU that is about 0.2142°.
            Assert.Equal(0.9856076686 / Math.Pow(2.7666, 1.5), h.lstElements[1].MA - first.MA, 6);
            Assert.NotNull(h.dteRequestElements);
        }

        [Fact]
        public void EphemerisOneRowPerStepMovingWithTime()
        {
            var h = Query("2", TimeSpan.FromHours(2), TimeSpan.FromMinutes(30));
            h.GetEphemeris();
            h.DecodeEphemeris();
            // Two hours at 30-minute steps gives 5 rows, from 00:00 to 02:00.
            Assert.Equal(5, h.lstEphemeris.Count);
            Assert.Equal("Pallas", h.BodyName);
            Assert.Equal(new DateTime(2021, 4, 13, 0, 30, 0), h.lstEphemeris[1].Date);
            Assert.Equal(0.05, h.lstEphemeris[0].Major_3sig);
            Assert.Equal(120, h.lstEphemeris[0].PA_3sig);
            Assert.InRange(h.lstEphemeris[0].Astrometric_RA, 0, 360);
            // RA and DE must differ between the first and last rows, so the positions change with
            // time and are not repeated.
            Assert.NotEqual(h.lstEphemeris[0].Astrometric_RA, h.lstEphemeris[4].Astrometric_RA);
            Assert.NotEqual(h.lstEphemeris[0].Astrometric_DE, h.lstEphemeris[4].Astrometric_DE);
        }

        [Fact]
        public void MissingRequestFieldsAndUnknownBodyThrow()
        {
            // A body ID of only a space counts as missing, as does a null start time; each throws
            // with a message naming the field.
            Assert.Contains("No Body ID", Assert.ThrowsAny<Exception>(() => Query(" ", TimeSpan.FromDays(1), TimeSpan.FromDays(1)).GetElements()).Message);
            var h = Query("1", TimeSpan.FromDays(1), TimeSpan.FromDays(1));
            h.Start_Time = null;
            Assert.Contains("No Start Time", Assert.ThrowsAny<Exception>(() => h.GetEphemeris()).Message);
            // An unknown body still fetches without error, and only decoding the returned text
            // throws, for both elements and ephemeris.
            h = Query("Vulcan", TimeSpan.FromDays(1), TimeSpan.FromDays(1));
            h.GetElements();
            Assert.ThrowsAny<Exception>(() => h.DecodeElements());
            h.GetEphemeris();
            Assert.ThrowsAny<Exception>(() => h.DecodeEphemeris());
        }
    }

    public class OccAutoTests
    {
        /// <summary>A folder holding the stand-in as AutoAsteroidPrediction.exe, with its Asteroid subfolder.</summary>
        static OccAuto Auto(out string dir)
        {
            dir = Files.TempDir();
            File.Copy(Path.Combine(Files.BinDir, "AutoAsteroidPrediction.exe"), Path.Combine(dir, "AutoAsteroidPrediction.exe"));
            Directory.CreateDirectory(Path.Combine(dir, "Asteroid"));
            // OccAuto is created over the folder holding the copied program; the last check in
            // GeneratesPlotsAndDeletesThem shows that a folder without it raises IOException.
            var auto = new OccAuto(dir);
            auto.fpRootFile = Path.Combine(dir, "evt");
            auto.fpAsteroidElement = Path.Combine(dir, "ast.xml");
            auto.fpStarPosition = Path.Combine(dir, "star.txt");
            auto.EventJD = 2460384;
            // Two plots with different centres, scales and flags, so the control file must list
            // each one in order.
            auto.Plots.Add(new OccAutoPlotControl { CenterLong = 10.5, CenterLat = -20.25, Scale = 2, PlotCenter = 1, Color = true });
            auto.Plots.Add(new OccAutoPlotControl { CenterLong = 0, CenterLat = 0, Scale = 1, PlotCenter = 0, Color = false });
            return auto;
        }

        [Fact]
        public void GeneratesPlotsAndDeletesThem()
        {
            string dir;
            var auto = Auto(out dir);
            auto.PathSigMajor = 1.5;
            auto.OffsetRA = 0.25;
            // GeneratePlots writes Asteroid\ControlFile.txt and ControlFile-A.txt and sets
            // ExitCode, which is 0 here.
            auto.GeneratePlots();
            Assert.Equal(0, auto.ExitCode);
            // Element, star and root paths come first, then the Julian Date and PathSigMajor, then
            // one block per plot with longitude and latitude to two decimals and scale to one.
            Assert.Equal(new[] { auto.fpAsteroidElement, auto.fpStarPosition, auto.fpRootFile, "", "2460384", "1.5", "", "", "0.0", "1.0", "1.0", "1",
                "10.50", "-20.25", "2.0", "1", "0", "0.00", "0.00", "1.0", "0", "1" }, File.ReadAllLines(Path.Combine(dir, "Asteroid", "ControlFile.txt")));
            // The RA and Dec offsets go to a second file, and the unset Dec offset is written as
            // 0.
            Assert.Equal(new[] { "<Offset RA> 0.25", "<Offset Dec> 0" }, File.ReadAllLines(Path.Combine(dir, "Asteroid", "ControlFile-A.txt")));
            // A run gives one file set, named from fpRootFile: _Elements.xml, _Path.txt and one
            // numbered .bmp for each plot, while fpOcc540 stays empty.
            var set = Assert.Single(auto.lstFileSets);
            Assert.Equal(auto.fpRootFile + "_Elements.xml", set.fpOcc);
            Assert.Equal(string.Empty, set.fpOcc540);
            Assert.Equal(auto.fpRootFile + "_Path.txt", set.fpPath);
            Assert.Equal(new[] { auto.fpRootFile + "0.bmp", auto.fpRootFile + "1.bmp" }, set.lst_fpImages);
            // DeleteFiles removes every file that the set names.
            auto.DeleteFiles();
            Assert.False(File.Exists(set.fpOcc));
            Assert.False(File.Exists(set.fpPath));
            Assert.False(set.lst_fpImages.Any(File.Exists));
            Assert.Throws<IOException>(() => new OccAuto(Files.TempDir()));
        }

        [Theory]
        [InlineData("root")]
        [InlineData("element")]
        [InlineData("star")]
        [InlineData("jd")]
        [InlineData("plots")]
        public void MissingInputStopsBeforeRunning(string missing)
        {
            string dir;
            var auto = Auto(out dir);
            // A root of only a space counts as missing, like the empty paths, a negative Julian
            // Date and an empty plot list.
            if (missing == "root") auto.fpRootFile = " ";
            if (missing == "element") auto.fpAsteroidElement = "";
            if (missing == "star") auto.fpStarPosition = "";
            if (missing == "jd") auto.EventJD = -1;
            if (missing == "plots") auto.Plots.Clear();
            // Each missing input raises ArgumentException before the control file is written, and
            // ExitCode stays null because nothing ran.
            Assert.Throws<ArgumentException>(() => auto.GeneratePlots());
            Assert.False(File.Exists(Path.Combine(dir, "Asteroid", "ControlFile.txt")));
            Assert.Null(auto.ExitCode);
        }
    }
}
