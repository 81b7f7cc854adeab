/*
 * Plain stand-in for the external prediction program that OccUtil.OccAuto runs (a Windows host
 * program, not available here). It reads the control file OccAuto writes, Asteroid/ControlFile.txt
 * beside this exe (on Mono the path argument loses its backslashes, and the exe's own path keeps
 * the one OccAuto joins it with), and writes the outputs named
 * from the root file given there: <root>_Elements.xml with an empty <Occultations> root,
 * <root>_Path.txt, and one blank BMP <root><i>.bmp per plot. It computes no prediction and exits 0.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace AutoAsteroidPrediction
{
    static class Program
    {
        static int Main(string[] args)
        {
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'));
            string[] control = File.ReadAllLines(Path.Combine(dir, "Asteroid", "ControlFile.txt"));
            string root = control[2];
            // 12 lines of settings, then five lines for each plot
            int plots = (control.Length - 12) / 5;
            File.WriteAllText(root + "_Elements.xml", "<Occultations>\r\n</Occultations>\r\n");
            File.WriteAllText(root + "_Path.txt", "Path for JD " + control[4] + ": not computed by the stand-in.\r\n");
            for (int i = 0; i < plots; i++)
            {
                using (var bmp = new Bitmap(64, 64))
                {
                    bmp.Save(root + i + ".bmp", ImageFormat.Bmp);
                }
            }
            return 0;
        }
    }
}
