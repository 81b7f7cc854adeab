/*
 * Loads a table mapping each observer's long name to a short one, and looks names up in it. After
 * any blank and '!' comment lines, the file must start with a [Names] header. Every later
 * non-blank, non-comment line is a CSV pair: long name, then short name. Any read or format
 * problem is rethrown with the file path added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace AstRepToXML
{
    // ==================================================================================
    // ----------------------------------------------------------------------------------

    public class ObsNames
    {
        /// <summary>
        /// Parallel lists: the short name at each index belongs to the long name at the same index.
        /// </summary>
        List<string> lstNameLong = new List<string>();
        List<string> lstNameShort = new List<string>();

        public ObsNames(string fpNames)
        {
            // Reads a list of long and short names for observers
            try
            {
                using (StreamReader sr = new StreamReader(fpNames))
                {
                    string Line;
                    List<string> strs;

                    // Skip over the comments and blank lines and get to the [Names]
                    while (sr.EndOfStream != true)
                    {
                        Line = sr.ReadLine();

                        if (Line.Trim() == string.Empty) continue;   // Skip empty lines
                        // The '!' test is made on the untrimmed line, so an indented '!' line is
                        // not treated as a comment.
                        if (Line[0] == '!') continue;                // Skip comments

                        // Any other text before the header is an error rather than being skipped.
                        if (Line.Trim() == "[Names]")
                            break;
                        else
                            throw new Exception("No Header Line: [Names].");
                    }

                    // Now read the names
                    while (sr.EndOfStream != true)
                    {
                        Line = sr.ReadLine();

                        if (Line.Trim() == string.Empty) continue;   // Skip empty lines
                        if (Line[0] == '!') continue;                // Skip comments

                        // Fields after the second are ignored; "A Long, A L, x" adds "A Long" and
                        // "A L".
                        strs = StringUtil.ParseCSV(Line);
                        if (strs.Count < 2)
                            throw new Exception("Invalid data line <" + Line + ">");
                        lstNameLong.Add(strs[0].Trim());
                        lstNameShort.Add(strs[1].Trim());
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error reading names from <" + fpNames + "> : " + e.Message);
            }
        }

        public string Translate(string LongName)
        {
            // Translates a long name into a short one

            for (int index = 0; index < lstNameLong.Count; index++)
            {
                // Comparison is exact and case-sensitive, with no trimming of LongName. With
                // duplicate long names the first entry wins, and no match returns an empty string.
                if (lstNameLong[index] == LongName)
                {
                    return lstNameShort[index];
                }
            }

            return string.Empty;
        }
    }

}
