/*
 * Reads program settings from a text file in which each bracketed header ([Report Dir], [NorS] or
 * [EorW]) is followed by its value on the next line. Blank lines and lines starting with '!' are
 * skipped, and unknown headers are ignored. Any setting not found stays an empty string.
 */
using System;
using System.IO;


namespace AstRepToXML
{
    public class IniFile
    {
        public string ReportDir;
        public string NorS;
        public string EorW;

        public IniFile()
        {
            ReportDir = string.Empty;
            NorS = string.Empty;
            EorW = string.Empty;
        }

        public void Read(string fpIni)
        {
            try
            {
                using (StreamReader sr = new StreamReader(fpIni))
                {
                    string Line;

                    while (sr.EndOfStream != true)
                    {
                        Line = sr.ReadLine().Trim();

                        if (Line == string.Empty) continue;     // Skip empty lines
                        if (Line[0] == '!') continue;           // Skip comments

                        switch (Line.Trim())
                        {
                        case "[Report Dir]":

                            // The value is always the very next line, read without skipping blanks
                            // or comments. A header on the last line makes ReadLine return null,
                            // and the Trim call then throws.
                            Line = sr.ReadLine().Trim();
                            ReportDir = Line;

                            break;

                        case "[NorS]":

                            Line = sr.ReadLine().Trim();
                            // Only the first letter is kept, upper-cased, so "south" gives "S". An
                            // empty value line makes Substring throw.
                            NorS = Line.Substring(0, 1).ToUpper();
                            if (NorS != "N" && NorS != "S")
                                throw new Exception("NorS parameter must be N or S");

                            break;

                        case "[EorW]":

                            Line = sr.ReadLine().Trim();
                            EorW = Line.Substring(0, 1).ToUpper();
                            if (EorW != "E" && EorW != "W")
                                throw new Exception("EorW parameter must be E or W");

                            break;

                        default:

                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the N/S and E/W checks, is rethrown as a plain
                // Exception that carries only the inner message.
                throw new Exception("Error reading Ini file <" + e.Message + ">");
            }
        }
    }

}
