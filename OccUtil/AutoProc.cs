/*
 * Runs an external prediction program and gathers the files it produces. OccAuto is given an
 * install directory and filled with input paths, the event JD, path error values, optional RA and
 * Dec offsets and one plot control per plot. GeneratePlots checks the inputs, writes the control
 * file and optional offset file, runs the program synchronously and reads its exit code. It then
 * records which output files exist as OccAutoFiles sets: one base set plus, when the exit code is
 * above 100, one set per extra variant. DeleteFiles later removes every file those sets point to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;

namespace OccUtil
{
    /// <summary>
    /// Output paths from one run; a missing optional file is held as an empty string, and each
    /// image list has one entry per plot control, in the same order.
    /// </summary>
    public class OccAutoFiles
    {
        /// <summary>
        /// Holds the _Elements.txt or _Elements.dat path, whichever exists, while fpOcc holds
        /// _Elements.xml.
        /// </summary>
        public string fpOcc540;
        public string fpOcc;
        public string fpPath;
        public List<string> lst_fpImages;
        //
        public OccAutoFiles()
        {
            lst_fpImages = new List<string>();
        }
    }
    /// <summary>
    /// One plot request, written to the control file as five lines in field order.
    /// </summary>
    public class OccAutoPlotControl
    {
        public double CenterLong;
        public double CenterLat;
        public double Scale;
        public int PlotCenter;
        public bool Color;
    }
    /// <summary>
    /// Must be built with a directory holding AutoAsteroidPrediction.exe, then have its input
    /// fields set before GeneratePlots is called.
    /// </summary>
    public class OccAuto
    {
        public string fpOccultDir;
        //
        public string fpRootFile;
        public string fpAsteroidElement;
        public string fpStarPosition;
        public string SiteFile;
        /// <summary>
        /// -1 marks "not set", and GeneratePlots refuses to run while it is negative.
        /// </summary>
        public long EventJD;
        /// <summary>
        /// Only PathSigMajor decides whether all three ellipse values are written; if it has a
        /// value, a null minor axis or PA prints as an empty line.
        /// </summary>
        public Nullable<double> PathSigMajor;
        public Nullable<double> PathSigMinor;
        public Nullable<double> PathSigPA;
        public Nullable<double> Sigma;
        public Nullable<double> PathWidthErr;
        public double PathStep;
        public Boolean SunUp;
        //
        public Nullable<double> OffsetRA;
        public Nullable<double> OffsetDE;
        //
        public List<OccAutoPlotControl> Plots;
        //
        public Nullable<int> ExitCode;
        /// <summary>
        /// Cleared at the start of every run, so it describes only the latest run's outputs.
        /// </summary>
        public List<OccAutoFiles> lstFileSets;

        public OccAuto(string fpOccDir)
        {
            // Ensures a trailing backslash, because every later path is built by plain
            // concatenation.
            if (fpOccDir.EndsWith("\\"))
            {
                this.fpOccultDir = fpOccDir;
            }
            else
            {
                this.fpOccultDir = fpOccDir + "\\";
            }
            // Fails early when the program is absent, so GeneratePlots can assume it exists.
            if (!File.Exists(this.fpOccultDir + "AutoAsteroidPrediction.exe"))
            {
                throw new IOException("Error: AutoAsteroidPrediction.exe not found at <" + this.fpOccultDir + ">.");
            }
            //
            fpRootFile = "";
            fpAsteroidElement = "";
            fpStarPosition = "";
            SiteFile = "";
            EventJD = -1;
            PathSigMajor = null;
            PathSigMinor = null;
            PathSigPA = null;
            Sigma = null;
            PathWidthErr = null;
            // Defaults written when the caller sets nothing: a step of 1.0 and sun-up set to "1".
            PathStep = 1.0;
            SunUp = true;
            OffsetRA = null;
            OffsetDE = null;
            Plots = new List<OccAutoPlotControl>();
            ExitCode = null;
            lstFileSets = new List<OccAutoFiles>();
        }

        public void GeneratePlots()
        {
            // SiteFile and the error values are optional; the three paths, the JD and at least one
            // plot are required.
            if (fpRootFile.Trim() == "")
            {
                throw new ArgumentException("No Root filename specified.");
            }
            if (fpAsteroidElement.Trim() == "")
            {
                throw new ArgumentException("No Asteroid element file specified.");
            }
            if (fpStarPosition.Trim() == "")
            {
                throw new ArgumentException("No Star position file specified");
            }
            if (EventJD < 0)
            {
                throw new ArgumentException("No Event day JD specified");
            }
            if (Plots.Count == 0)
            {
                throw new ArgumentException("No Plot controls specified");
            }
            //
            if (File.Exists(fpOccultDir + "Asteroid\\ControlFile.txt"))
            {
                // Both control files are deleted first; since ControlFile-A.txt is rewritten only
                // when offsets are set, a leftover one would otherwise carry offsets from an
                // earlier run into this one.
                try
                {
                    File.Delete(fpOccultDir + "Asteroid\\ControlFile.txt");
                }
                catch (Exception ex)
                {
                    throw new IOException("error deleting existing ControlFile.txt: <" + ex.Message + ">.");
                }
            }
            if (File.Exists(fpOccultDir + "Asteroid\\ControlFile-A.txt"))
            {
                try
                {
                    File.Delete(fpOccultDir + "Asteroid\\ControlFile-A.txt");
                }
                catch (Exception ex)
                {
                    throw new IOException("error deleting existing ControlFile-A.txt: <" + ex.Message + ">.");
                }
            }
            try
            {
                // The line order is positional: element, star, root, site, JD, three ellipse
                // values, sigma, width error, step, sun flag, then five lines per plot.
                using (StreamWriter sw = new StreamWriter(fpOccultDir + "Asteroid\\ControlFile.txt"))
                {
                    sw.WriteLine(fpAsteroidElement);
                    sw.WriteLine(fpStarPosition);
                    sw.WriteLine(fpRootFile);
                    sw.WriteLine(SiteFile);
                    sw.WriteLine(EventJD.ToString());
                    if (PathSigMajor.HasValue)
                    {
                        sw.WriteLine(PathSigMajor.ToString());
                        sw.WriteLine(PathSigMinor.ToString());
                        sw.WriteLine(PathSigPA.ToString());
                    }
                    else
                    {
                        sw.WriteLine("0.0");
                        sw.WriteLine("0.0");
                        sw.WriteLine("0.0");
                    }
                    // Sigma defaults to "0.0" but the width error defaults to "1.0".
                    sw.WriteLine(Sigma.HasValue ? Sigma.ToString() : "0.0");
                    sw.WriteLine(PathWidthErr.HasValue ? PathWidthErr.ToString() : "1.0");
                    sw.WriteLine(PathStep.ToString("0.0"));
                    sw.WriteLine(SunUp ? "1" : "0");
                    foreach (OccAutoPlotControl plot in Plots)
                    {
                        sw.WriteLine(plot.CenterLong.ToString("0.00"));
                        sw.WriteLine(plot.CenterLat.ToString("0.00"));
                        sw.WriteLine(plot.Scale.ToString("0.0"));
                        sw.WriteLine(plot.PlotCenter.ToString("0"));
                        // Writes "0" when Color is true and "1" when it is false.
                        sw.WriteLine(plot.Color ? "0" : "1");
                    }
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                throw new IOException("error writing ControlFile.txt: <" + ex.Message + ">.");
            }
            if (OffsetRA.HasValue || OffsetDE.HasValue)
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(fpOccultDir + "Asteroid\\ControlFile-A.txt"))
                    {
                        sw.WriteLine("<Offset RA> " + (OffsetRA.HasValue ? OffsetRA.Value.ToString("0.00") : "0"));
                        sw.WriteLine("<Offset Dec> " + (OffsetDE.HasValue ? OffsetDE.Value.ToString("0.00") : "0"));
                        sw.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw new IOException("error writing ControlFile-A.txt: <" + ex.Message + ">.");
                }
            }
            //
            ExitCode = null;
            // Reset before the run, so after an early return the caller sees no file sets and can
            // check ExitCode.
            this.lstFileSets.Clear();
            //
            Process p = new Process();
            p.StartInfo.FileName = fpOccultDir + "AutoAsteroidPrediction.exe";
            p.StartInfo.Arguments = fpOccultDir + "Asteroid\\ControlFile.txt";
            // No window or output redirection is set, and WaitForExit blocks the calling thread
            // until the program ends.
            p.Start();
            p.WaitForExit();
            //
            ExitCode = p.ExitCode;
            p.Dispose();
            // On -1 or -2 no output files are looked for, and lstFileSets stays empty.
            if (ExitCode == -1 || ExitCode == -2)
            {
                return;
            }
            OccAutoFiles oFiles = new OccAutoFiles();

            // Output names derive from fpRootFile alone, not from fpOccultDir; without the XML
            // elements file no set is recorded at all.
            if (File.Exists(fpRootFile + "_Elements.xml"))
            {
                oFiles.fpOcc = fpRootFile + "_Elements.xml";
            }
            else
            {
                return;
            }
            // The .txt elements file is preferred over .dat when both exist.
            if (File.Exists(fpRootFile + "_Elements.txt"))
            {
                oFiles.fpOcc540 = fpRootFile + "_Elements.txt";
            }
            else if (File.Exists(fpRootFile + "_Elements.dat"))
            {
                oFiles.fpOcc540 = fpRootFile + "_Elements.dat";
            }
            else
            {
                oFiles.fpOcc540 = string.Empty;
            }
            if (File.Exists(fpRootFile + "_Path.txt"))
            {
                oFiles.fpPath = fpRootFile + "_Path.txt";
            }
            else
            {
                oFiles.fpPath = string.Empty;
            }
            // An empty string is added for each missing image, so image index i always matches
            // Plots[i].
            for (int i = 0; i < Plots.Count; i++)
            {
                if (File.Exists(fpRootFile + i.ToString() + ".bmp"))
                {
                    oFiles.lst_fpImages.Add(fpRootFile + i.ToString() + ".bmp");
                }
                else
                {
                    oFiles.lst_fpImages.Add(string.Empty);
                }
            }
            lstFileSets.Add(oFiles);
            // Codes above 100 report extra variant outputs: ExitCode 103 gives scales 2, looked
            // for under the suffixes "_Ma1" and "_Mb1".
            if (ExitCode > 100)
            {
                int offsetScale = 97;
                int scales = ExitCode.Value - 101;
                string fileAdditions;
                for (int i = 0; i < scales; i++)
                {
                    // 97 plus i is converted to a character, so the variants run from 'a' upward.
                    fileAdditions = "_M" + Convert.ToChar(offsetScale + i).ToString() + "1";
                    oFiles = new OccAutoFiles();
                    if (File.Exists(fpRootFile + fileAdditions + "_Elements.xml"))
                    {
                        oFiles.fpOcc = fpRootFile + fileAdditions + "_Elements.xml";
                    }
                    else
                    {
                        // Stops at the first variant without an XML file, so later variants aren't
                        // collected even if their files exist.
                        break;
                    }
                    if (File.Exists(fpRootFile + fileAdditions + "_Elements.txt"))
                    {
                        oFiles.fpOcc540 = fpRootFile + fileAdditions + "_Elements.txt";
                    }
                    else if (File.Exists(fpRootFile + fileAdditions + "_Elements.dat"))
                    {
                        oFiles.fpOcc540 = fpRootFile + fileAdditions + "_Elements.dat";
                    }
                    else
                    {
                        oFiles.fpOcc540 = string.Empty;
                    }
                    if (File.Exists(fpRootFile + fileAdditions + "_Path.txt"))
                    {
                        oFiles.fpPath = fpRootFile + fileAdditions + "_Path.txt";
                    }
                    else
                    {
                        oFiles.fpPath = string.Empty;
                    }
                    for (int j = 0; j < Plots.Count; j++)
                    {
                        // The plot index comes before the variant suffix, as in root +
                        // "0_Ma1.bmp".
                        if (File.Exists(fpRootFile + j.ToString() + fileAdditions + ".bmp"))
                        {
                            oFiles.lst_fpImages.Add(fpRootFile + j.ToString() + fileAdditions + ".bmp");
                        }
                        else
                        {
                            oFiles.lst_fpImages.Add(string.Empty);
                        }
                    }
                    lstFileSets.Add(oFiles);

                }
            }
        }

        public void DeleteFiles()
        {
            // Only files from the last GeneratePlots run are removed, and lstFileSets itself is
            // not cleared.
            foreach (OccAutoFiles files in lstFileSets)
            {
                // File.Exists returns false for an empty path, so the empty placeholders for
                // missing files are skipped.
                if (File.Exists(files.fpOcc))
                {
                    File.Delete(files.fpOcc);
                }
                if (File.Exists(files.fpOcc540))
                {
                    File.Delete(files.fpOcc540);
                }
                if (File.Exists(files.fpPath))
                {
                    File.Delete(files.fpPath);
                }
                foreach (string img in files.lst_fpImages)
                {
                    if (File.Exists(img))
                    {
                        File.Delete(img);
                    }
                }
            }
        }
    }
}
