/*
 * Example use of the OccUtil library: reads an occultation element file and, for an observer at
 * the latitude and longitude given (degrees, east positive), prints for each event its date, star
 * and asteroid, the time span the shadow is on the Earth and the observer's closest approach to
 * the centre of the path.
 *   OccUtilExample.exe <occelmnt file> <latitude> <longitude>
 */
using System;
using OccUtil;

namespace OccUtilExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: OccUtilExample <occelmnt file> <latitude deg> <longitude deg, east +>");
                return 1;
            }
            double lat = double.Parse(args[1]) * Math.PI / 180;
            double lng = double.Parse(args[2]) * Math.PI / 180;
            OccFile occFile;
            try
            {
                occFile = new OccFile(args[0]);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            foreach (Occelmnt occ in occFile.lstEvents)
            {
                DateTime mid = occ.dteEventDay.AddHours(occ.dblMidTime);
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} UT  ({1}) {2} occults {3} (V {4})", mid, occ.lngAsteroidNumber, occ.strAsteroidName, occ.strStarName, occ.dblStarMagV);

                bool onEarth, visible;
                double start, end, minH, distance, obsPA, shadowPA;
                Astronomy.PathTimeSpan(occ, occ.dblRA, occ.dblDE, 0, 1 / 60.0, 0, out onEarth, out start, out end);
                if (!onEarth)
                {
                    Console.WriteLine("  the shadow misses the Earth");
                    continue;
                }
                Console.WriteLine("  shadow on the Earth: {0:HH:mm} - {1:HH:mm} UT", mid.AddHours(start), mid.AddHours(end));
                Astronomy.MinPathDistance(lat, lng, 0, occ, start, end, Astronomy.DateToGMST(mid), occ.dblRA, occ.dblDE,
                    out visible, out minH, out distance, out obsPA, out shadowPA);
                if (visible)
                    Console.WriteLine("  closest approach: {0:0} km from the path centre at {1:HH:mm:ss} UT", distance, mid.AddHours(minH));
                else
                    Console.WriteLine("  the event is below the observer's horizon");
            }
            return 0;
        }
    }
}
