using System;
using OccUtil;
using Xunit;

namespace OccUtil.Tests
{
    public class AstronomyTests
    {
        const double Deg = Math.PI / 180;
        const double ArcSec = Deg / 3600;
        static readonly DateTime J2000 = new DateTime(2000, 1, 1, 12, 0, 0);

        [Fact]
        public void TimeConversions()
        {
            Assert.Equal(51544.5, Time.CalToMJD(J2000), 9);
            Assert.Equal(2451545.0, Time.MJDtoJD(51544.5), 9);
            Assert.Equal(51544.5, Time.JDtoMJD(2451545.0), 9);
            Assert.Equal(J2000, Time.MJDtoCal(51544.5));
            Assert.Equal(2000.0, Time.CalToYear(J2000), 9);
            Assert.Equal(new DateTime(2000, 12, 31, 18, 0, 0), Time.YearToCal(2001.0));
            Assert.Equal(51544.5 + 365.25, Time.YearToMJD(2001.0), 9);
            Assert.Equal(2451545.0, Time.YearToJD(2000.0), 9);
            Assert.Equal(2000.0, Time.MJDtoYear(51544.5), 9);
        }

        [Fact]
        public void AngleHelpers()
        {
            int d, m;
            double s;
            Trig.DegToDMS(-12.5, out d, out m, out s);
            Assert.Equal(new[] { 12, 30 }, new[] { d, m });
            Assert.Equal(0, s, 9);
            Trig.DegToHMS(-15, out d, out m, out s);
            Assert.Equal(new[] { 23, 0 }, new[] { d, m });
            Trig.DegToHMS(187.5, out d, out m, out s);
            Assert.Equal(new[] { 12, 30 }, new[] { d, m });
            Assert.Equal(330, Trig.Make360Deg(-30), 9);
            Assert.Equal(0, Trig.Make360Deg(720), 9);
            Assert.Equal(1.5 * Math.PI, Trig.Make2Pi(-0.5 * Math.PI), 9);
            Assert.Equal(2, Trig.EllipseRadius(0.3, 2, 1, 0.3), 9);
            Assert.Equal(1, Trig.EllipseRadius(0.3 + Math.PI / 2, 2, 1, 0.3), 9);
        }

        [Fact]
        public void MagnitudesAndAngularSize()
        {
            Assert.Equal(10 - Math.Log10(2) / 0.4, Astronomy.AddMag(10, 10), 9);
            Assert.Equal(9.8402833452, Astronomy.AddMag(12, 10), 8);
            Assert.Equal(9.8402833452, Astronomy.AddMag(10, 12), 8);
            Assert.Equal(12 - 9.8402833452, Astronomy.DeltaMag(12, 10), 8);
            Assert.Equal(137.8795074, Astronomy.KmToMas(100, 149597870), 6);
            Assert.Equal(100, Astronomy.MasToKm(137.8795074, 149597870), 6);
        }

        [Fact]
        public void JulianDateAndSiderealTime()
        {
            Assert.Equal(2451545.0, Astronomy.DateToJD(J2000), 9);
            Assert.Equal(280.46061837 * Deg, Astronomy.DateToGMST(J2000), 9);
        }

        [Fact]
        public void ObliquityAndNutation()
        {
            double eps, deps, dpsi;
            Astronomy.DateToEcliptic(J2000, out eps, out deps, out dpsi);
            Assert.Equal(84381.448 * ArcSec, eps, 10);
            Assert.Equal(-14.0313568 * ArcSec, dpsi, 10);
            Assert.Equal(-5.7613676 * ArcSec, deps, 10);
            // one Julian century later the mean obliquity has fallen by about 46.8"
            Astronomy.DateToEcliptic(new DateTime(2100, 1, 1, 12, 0, 0), out eps, out deps, out dpsi);
            Assert.Equal(23.4262873 * Deg, eps, 9);
        }

        [Fact]
        public void RiseSetTransitAndNeverRisingOrSetting()
        {
            double rise, set, transit;
            // on the equator an object on the celestial equator is up for twelve hours
            double gmst0 = Astronomy.DateToGMST(new DateTime(2000, 1, 1));
            Astronomy.RiseSet(new DateTime(2000, 1, 1, 15, 0, 0), 0, gmst0 + 90 * Deg, 0, 0, 0, out rise, out set, out transit);
            Assert.Equal(6, transit, 2);
            Assert.Equal(0, rise, 2);
            Assert.Equal(12, set, 2);
            Astronomy.RiseSet(J2000, 0, 1, 50 * Deg, 60 * Deg, 0, out rise, out set, out transit);
            Assert.Equal(new double[] { 0, -1 }, new[] { rise, set });
            Astronomy.RiseSet(J2000, 0, 1, -50 * Deg, 60 * Deg, 0, out rise, out set, out transit);
            Assert.Equal(new double[] { -1, 0 }, new[] { rise, set });
            // at latitude 30 an object at declination 10 climbs to 70 degrees, short of an 80 degree horizon
            Astronomy.RiseSet(J2000, 80 * Deg, 1, 10 * Deg, 30 * Deg, 0, out rise, out set, out transit);
            Assert.Equal(new double[] { -1, 0 }, new[] { rise, set });
        }

        [Fact]
        public void AltitudeBelowHorizonIsNegative()
        {
            // hour angle 100.46 degrees on the equator: altitude 90 - 100.46
            Assert.Equal(-10.46061837 * Deg, Astronomy.Altitude(J2000, 180 * Deg, 0, 0, 0), 9);
            Assert.Equal(30 * Deg, Astronomy.Altitude(J2000, 280.46061837 * Deg, 0, 60 * Deg, 0), 9);
        }

        [Fact]
        public void FundamentalPlaneRoundTripAndElevationInMetres()
        {
            bool on;
            double lng, lat, x, y, z, xh, yh, zh;
            Astronomy.Bess_FtoGeodetic(0.3, 0.4, 1, 0.3, 2, out on, out lng, out lat);
            Assert.True(on);
            Astronomy.Bess_GeodeticToF(lat, lng, 0, 1, 0.3, 2, out x, out y, out z);
            Assert.Equal(0.3, x, 9);
            Assert.Equal(0.4, y, 9);
            Assert.True(z > 0);
            // 1000 m above the ellipsoid moves the observer 1 km along the vertical
            Astronomy.Bess_GeodeticToF(lat, lng, 1000, 1, 0.3, 2, out xh, out yh, out zh);
            Assert.Equal(1 / 6378.14, Math.Sqrt((xh - x) * (xh - x) + (yh - y) * (yh - y) + (zh - z) * (zh - z)), 9);
            Astronomy.Bess_FtoGeodetic(1.1, 0, 1, 0.3, 2, out on, out lng, out lat);
            Assert.False(on);
        }

        static Occelmnt Path(double x, double y, double dx, double dy, double d2x = 0)
        {
            return new Occelmnt { dteEventDay = new DateTime(2024, 3, 14), dblMidTime = 19.5, dblXatMin = x, dblYatMin = y, dbldX = dx, dbldY = dy, dbld2X = d2x };
        }

        static BesselPath Bessel(double dec, double x, double y, double dx, double dy, double d2x = 0)
        {
            return new BesselPath(new DateTime(2024, 3, 14, 19, 30, 0), 0, 0, dec, x, y, dx, dy, d2x, 0);
        }

        [Fact]
        public void TimeSpanOfShadowOnEarth()
        {
            bool on;
            double start, end;
            // a point shadow crossing the centre at one Earth radius an hour is on the Earth from -1 h to +1 h
            Astronomy.PathTimeSpan(Path(0, 0, 1, 0), 1, 0.3, 0, 0.01, 0, out on, out start, out end);
            Assert.True(on);
            Assert.Equal(-1, start, 1);
            Assert.Equal(1, end, 1);
            var bp = Bessel(0.3, 0, 0, 1, 0);
            bp.PathTimeSpan(0, 0.01, out on, out start, out end);
            Assert.True(on);
            Assert.Equal(-1, start, 1);
            Assert.Equal(1, end, 1);
            // an ellipse reaching 0.1 Earth radii ahead touches the Earth 0.1 h sooner
            bp.EllipseTimeSpan(0.1, 0.05, Math.PI / 2, 0.01, out on, out start, out end);
            Assert.Equal(-1.1, start, 1);
            Assert.Equal(1.1, end, 1);
            Assert.True(bp.IsEllipseOnEarth(1.05, 0, 0.1, 0.05, Math.PI / 2, 0));
            Assert.False(bp.IsEllipseOnEarth(1.5, 0, 0.1, 0.05, Math.PI / 2, 0));
            // a shadow two Earth radii off the centre never lands
            Astronomy.PathTimeSpan(Path(0, 2, 1, 0), 1, 0.3, 0, 0.01, 0, out on, out start, out end);
            Assert.False(on);
            Bessel(0.3, 0, 2, 1, 0).PathTimeSpan(0, 0.01, out on, out start, out end);
            Assert.False(on);
        }

        // Star at the celestial pole: an observer at latitude 0.1 rad circles the plane centre at
        // distance cos(u) + h cos(lat) (Earth radii), and stands at (0, -that) at T = 0. The path runs
        // along X, 0.05 Earth radii beyond the observer's sea-level point.
        const double Lat = 0.1;
        static readonly double CosU = Math.Cos(Math.Atan(6356.755 / 6378.14 * Math.Tan(Lat)));

        [Fact]
        public void ClosestApproachOfPathToObserver()
        {
            bool vis;
            double h, dist, pa, spa;
            double expected = (0.05 - Math.Cos(Lat) / 6378.14) * 6378.14;
            Astronomy.MinPathDistance(Lat, 0, 1000, Path(0, -CosU - 0.05, 1, 0), -1, 1, 0, 0, Math.PI / 2, out vis, out h, out dist, out pa, out spa);
            Assert.True(vis);
            Assert.Equal(0, h, 3);
            Assert.Equal(expected, dist, 3);
            Bessel(Math.PI / 2, 0, -CosU - 0.05, 1, 0).MinPathDistance(Lat, 0, 1000, -1, 1, out vis, out h, out dist, out pa, out spa);
            Assert.True(vis);
            Assert.Equal(0, h, 3);
            Assert.Equal(expected, dist, 3);
        }

        // Star on the celestial equator, observer on the equator at hour angle 80 degrees at T = 0:
        // the path passes nearest at T = 1 h, when the observer's horizon has already hidden it; the
        // closest visible time is when the hour angle reaches 90 degrees.
        [Fact]
        public void ClosestApproachStopsAtTheHorizon()
        {
            bool vis;
            double h, dist, pa, spa;
            double horizon = 10 * Deg / Astronomy.cMu;
            double x = Math.Sin(95 * Deg) - 0.1;
            Astronomy.MinPathDistance(0, 80 * Deg, 0, Path(x, -0.2, 0, 0.2), -2, 2, 0, 0, 0, out vis, out h, out dist, out pa, out spa);
            Assert.True(vis);
            Assert.Equal(horizon, h, 3);
            Bessel(0, x, -0.2, 0, 0.2).MinPathDistance(0, 80 * Deg, 0, -2, 2, out vis, out h, out dist, out pa, out spa);
            Assert.True(vis);
            Assert.Equal(horizon, h, 3);
        }

        [Fact]
        public void ClosestApproachWithoutConvergenceThrows()
        {
            bool vis;
            double h, dist, pa, spa;
            // observer at the pole, shadow at 0.1 (1 + t^2): the search swings about the minimum for ever
            Assert.Throws<InvalidOperationException>(() => Astronomy.MinPathDistance(Math.PI / 2, 0, 0, Path(0.1, 0, 0, 0, 0.1), -2, 2, 0, 0, Math.PI / 2, out vis, out h, out dist, out pa, out spa));
            Assert.Throws<InvalidOperationException>(() => Bessel(Math.PI / 2, 0.1, 0, 0, 0, 0.1).MinPathDistance(Math.PI / 2, 0, 0, -2, 2, out vis, out h, out dist, out pa, out spa));
        }

        // Observer on the equator at hour angle 89 degrees, 0.15 Earth radii beside a path along Y;
        // the shadow axis sets for the observer just after closest approach. An ellipse leaning
        // back toward the observer (PA 60) reaches it only before closest approach.
        [Theory]
        [InlineData(60, true)]
        [InlineData(90, true)]
        [InlineData(0, false)]
        public void EllipticalShadowReachingObserver(double pa, bool hit)
        {
            var bp = Bessel(0, Math.Sin(89 * Deg) - 0.15, 0, 0, 0.2);
            Assert.Equal(hit, bp.DoesEllipseIntersect(0, 89 * Deg, 0, -1, 1, 0, 0.2, 0.05, pa * Deg));
        }

        [Fact]
        public void ClosestPointOfPathToPlanePoint()
        {
            double h, x, y;
            Bessel(0, 0, 0, 1, 0).MinFPDistance(0.5, 2, 0, out h, out x, out y);
            Assert.Equal(0.5, h, 6);
            Assert.Equal(0.5, x, 6);
            Assert.Equal(0, y, 6);
        }

        [Fact]
        public void StarPositionToAnotherEpoch()
        {
            double? ra, de, plx, pmra, pmde, vr;
            // 1000 mas/yr north for 36 years moves the star 36" = 0.01 degree
            Astronomy.TransformEpoch(36, 0, 0, null, 0, 1000, null, out ra, out de, out plx, out pmra, out pmde, out vr);
            Assert.Equal(0.01, de.Value, 7);
            Assert.Equal(0, ra.Value, 9);
            Assert.Equal(1000, pmde.Value, 3);
            Assert.Null(plx);
            Assert.Null(vr);
            // proper motions that are not known stay unknown
            Astronomy.TransformEpoch(36, 10, 20, 5, null, null, 3, out ra, out de, out plx, out pmra, out pmde, out vr);
            Assert.Null(pmra);
            Assert.Null(pmde);
            Assert.Equal(20, de.Value, 9);
            Assert.Throws<ArgumentNullException>(() => Astronomy.TransformEpoch(36, null, 0, null, null, null, null, out ra, out de, out plx, out pmra, out pmde, out vr));
        }

        [Fact]
        public void SolarLongitudeParallaxAndProperMotionError()
        {
            // 1992 Oct 13.0: true longitude 199.90988 degrees, referred to J2000 (+0.01397 per year)
            Assert.Equal(199.90988 + 0.01397 * (2000 - Time.CalToYear(new DateTime(1992, 10, 13))), Astronomy.SolarLong(new DateTime(1992, 10, 13)), 3);
            // a star at the ecliptic pole moves on a circle of radius Plx
            double pra, pde;
            Astronomy.Parallax(new DateTime(2021, 5, 1), 270, 66.5607, 100, out pra, out pde);
            Assert.Equal(100, Math.Sqrt(Math.Pow(pra * Math.Cos(66.5607 * Deg), 2) + pde * pde), 2);
            Assert.Equal(Math.Sqrt(14), Astronomy.pmStandardError(1, 2, 3, 1), 12);
        }
    }
}
