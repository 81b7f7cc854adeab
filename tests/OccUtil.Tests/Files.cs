using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace OccUtil.Tests
{
    /// <summary>Temporary folders and files for the tests, joined with Path.Combine.</summary>
    public static class Files
    {
        /// <summary>The test build folder, which also holds the stand-ins from stubs/.</summary>
        public static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(Files).Assembly.CodeBase).LocalPath);

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Write(string dir, string name, string text)
        {
            string fp = Path.Combine(dir, name);
            File.WriteAllText(fp, text);
            return fp;
        }

        /// <summary>An event as OccEvent.FromXMLe reads it (inputs.md), with optional extra children.</summary>
        public static string EventXml(long id, string dateCal, double mjd, string extra = "")
        {
            return "<Event><EventID>" + id + "</EventID><DateCal>" + dateCal + "</DateCal><DateMJD>" + mjd + "</DateMJD>" +
                "<Asteroid><AstNum>1234</AstNum><AstName>Xyz</AstName></Asteroid>" +
                "<Star><StarName>TYC 1-2-3</StarName><StarVMag>11.5</StarVMag></Star>" + extra + "</Event>";
        }

        /// <summary>Runs a test body under another culture, such as day-first, comma-decimal de-DE.</summary>
        public static void InCulture(string name, Action body)
        {
            var was = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { body(); }
            finally { Thread.CurrentThread.CurrentCulture = was; }
        }

        /// <summary>A new event ready to be added to a database.</summary>
        public static OccEvent NewEvent(DateTime date)
        {
            var e = new OccEvent();
            e.DateCal = date;
            e.DateMJD = Time.CalToMJD(date);
            e.AstNum = 1234;
            e.AstName = "Xyz";
            e.StarName = "TYC 1-2-3";
            e.StarVMag = 11.5;
            return e;
        }
    }
}
