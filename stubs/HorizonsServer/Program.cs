/*
 * Stand-in for the Horizons batch web service, which this machine cannot reach. It listens on
 * 127.0.0.1 at the port given as its argument and answers the batch query that OccUtil.Horizons
 * sends: an element table (TABLE_TYPE 'ELEMENTS') or an observer table ('OBSERVER') for the body
 * named in COMMAND, from START_TIME to STOP_TIME by STEP_SIZE. Values are computed from the
 * osculating elements in bodies.csv beside the exe: two-body propagation (mean anomaly advanced
 * at the mean motion), and geocentric RA/DE from the body's and the Earth's two-body positions.
 * An unknown body gets a reply without the data markers.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace HorizonsServer
{
    class Body
    {
        public string Number, Name, Designation, Source, Solution;
        public double H, G, EpochJD, A, E, I, Node, Peri, M, Smaa, Smia, Theta;

        public Body(string line)
        {
            string[] f = line.Split(',');
            Func<int, double> d = k => double.Parse(f[k], CultureInfo.InvariantCulture);
            Number = f[0]; Name = f[1]; Designation = f[2];
            H = d(3); G = d(4); EpochJD = d(5); A = d(6); E = d(7); I = d(8); Node = d(9); Peri = d(10); M = d(11);
            Source = f[12]; Solution = f[13]; Smaa = d(14); Smia = d(15); Theta = d(16);
        }

        /// <summary>Mean motion, degrees a day (Gaussian gravitational constant).</summary>
        public double N { get { return 0.9856076686 / Math.Pow(A, 1.5); } }

        public double MeanAnomaly(double jd)
        {
            double m = (M + N * (jd - EpochJD)) % 360;
            return m < 0 ? m + 360 : m;
        }

        /// <summary>Heliocentric position, AU, equatorial J2000.</summary>
        public double[] Position(double jd)
        {
            const double rad = Math.PI / 180, eps = 23.4392911 * rad;
            double m = MeanAnomaly(jd) * rad, ecc = m;
            for (int k = 0; k < 50; k++) ecc -= (ecc - E * Math.Sin(ecc) - m) / (1 - E * Math.Cos(ecc));
            double xp = A * (Math.Cos(ecc) - E), yp = A * Math.Sqrt(1 - E * E) * Math.Sin(ecc);
            double o = Node * rad, w = Peri * rad, i = I * rad;
            double x = (Math.Cos(o) * Math.Cos(w) - Math.Sin(o) * Math.Sin(w) * Math.Cos(i)) * xp + (-Math.Cos(o) * Math.Sin(w) - Math.Sin(o) * Math.Cos(w) * Math.Cos(i)) * yp;
            double y = (Math.Sin(o) * Math.Cos(w) + Math.Cos(o) * Math.Sin(w) * Math.Cos(i)) * xp + (-Math.Sin(o) * Math.Sin(w) + Math.Cos(o) * Math.Cos(w) * Math.Cos(i)) * yp;
            double z = Math.Sin(w) * Math.Sin(i) * xp + Math.Cos(w) * Math.Sin(i) * yp;
            return new[] { x, y * Math.Cos(eps) - z * Math.Sin(eps), y * Math.Sin(eps) + z * Math.Cos(eps) };
        }
    }

    static class Program
    {
        static readonly CultureInfo C = CultureInfo.InvariantCulture;

        static void Main(string[] args)
        {
            var bodies = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bodies.csv")).Skip(1).Select(l => new Body(l)).ToList();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Horizons stand-in listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string reply;
                try
                {
                    reply = Reply(ctx.Request.QueryString, bodies.ToArray());
                }
                catch (Exception e)
                {
                    reply = "Cannot interpret the batch query: " + e.Message + "\n";
                }
                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                ctx.Response.ContentType = "text/plain";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static string Value(NameValueCollection q, string name)
        {
            return (q[name] ?? string.Empty).Trim().Trim('\'').Trim();
        }

        static double JD(string time)
        {
            // The TDB suffix is dropped, and every time is then read as one scale, so TDB and UT
            // dates give the same Julian date here. Horizons keeps the two scales apart.
            DateTime t = DateTime.Parse(time.Replace("TDB", "").Trim(), C);
            return 2451545.0 + (t - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays;
        }

        static string Reply(NameValueCollection q, Body[] bodies)
        {
            string command = Value(q, "COMMAND").TrimEnd(';');
            Body body = bodies.FirstOrDefault(b => b.Number == command || string.Equals(b.Name, command, StringComparison.OrdinalIgnoreCase) || b.Designation == command);
            if (body == null) return "No matches found for <" + command + ">.\n";
            Body earth = bodies.First(b => b.Number == "399");
            double start = JD(Value(q, "START_TIME")), stop = JD(Value(q, "STOP_TIME"));
            double step = double.Parse(Value(q, "STEP_SIZE").Replace("min", ""), C) / 1440;

            var sb = new StringBuilder();
            sb.Append("Horizons stand-in (two-body propagation of bodies.csv)\n");
            sb.AppendFormat(C, "Target body name: {0} {1} ({2})               {{source: {3}}}\n", body.Number, body.Name, body.Designation, body.Source);
            sb.Append("Soln.date: " + body.Solution + "    # obs: 0\n");
            sb.AppendFormat(C, " H= {0:0.00}  G= {1:0.00}\n", body.H, body.G);
            bool elements = Value(q, "TABLE_TYPE") == "ELEMENTS";
            if (!elements)
                sb.Append(" Date__(UT)__HR:MN:SS     R.A._________(ICRF)_________DEC R.A.___(airless-apparent)___DEC SMAA_3sig SMIA_3sig    Theta Area_3sig\n");
            sb.Append("$$SOE\n");
            for (int k = 0; start + k * step <= stop + 1e-9 && k < 10000; k++)
            {
                double jd = start + k * step;
                DateTime t = new DateTime(2000, 1, 1, 12, 0, 0).AddDays(jd - 2451545.0);
                if (elements)
                {
                    sb.AppendFormat(C, "{0:0.000000000} = A.D. {1:yyyy-MMM-dd HH:mm:ss.ffff} TDB\n", jd, t);
                    sb.AppendFormat(C, " EC= {0:0.000000000} QR= {1:0.000000000} IN= {2:0.000000000}\n", body.E, body.A * (1 - body.E), body.I);
                    sb.AppendFormat(C, " OM= {0:0.000000000} W = {1:0.000000000}\n", body.Node, body.Peri);
                    sb.AppendFormat(C, " N = {0:0.000000000} MA= {1:0.000000000}\n", body.N, body.MeanAnomaly(jd));
                    sb.AppendFormat(C, " A = {0:0.000000000} AD= {1:0.000000000}\n", body.A, body.A * (1 + body.E));
                }
                else
                {
                    double[] p = body.Position(jd), e = earth.Position(jd);
                    double x = p[0] - e[0], y = p[1] - e[1], z = p[2] - e[2];
                    // The direction is purely geometric, with no light-time correction. Horizons'
                    // astrometric RA and DEC do include that correction.
                    double ra = Math.Atan2(y, x) * 12 / Math.PI, de = Math.Atan2(z, Math.Sqrt(x * x + y * y)) * 180 / Math.PI;
                    if (ra < 0) ra += 24;
                    double ade = Math.Abs(de);
                    string row = string.Format(C, " {0:yyyy-MMM-dd HH:mm:ss}     {1:00} {2:00} {3:00.000000} {4}{5:00} {6:00} {7:00.00000}",
                        t, Math.Floor(ra), Math.Floor(ra * 60 % 60), ra * 3600 % 60, de < 0 ? "-" : "+", Math.Floor(ade), Math.Floor(ade * 60 % 60), ade * 3600 % 60);
                    // The padding leaves the airless-apparent RA and DEC columns blank, whereas
                    // Horizons fills them.
                    sb.Append(row.PadRight(90));
                    // The same error ellipse from bodies.csv is written on every row. Horizons
                    // computes the 3-sigma values for each time, so they change along the table.
                    sb.AppendFormat(C, "{0,9:0.000} {1,9:0.000} {2,8:0.000} {3,9:0.000}\n", body.Smaa, body.Smia, body.Theta, Math.PI * body.Smaa * body.Smia);
                }
            }
            sb.Append("$$EOE\n");
            return sb.ToString();
        }
    }
}
