/*
 * Formats text for fixed 80-column reports by centering or wrapping it, and splits a line into
 * fields on commas or pipes. The splitters do no quoting or trimming, so every separator ends a
 * field.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace OccUtil
{
    /// <summary>
    /// Static utilities for formatting strings
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// Centers text in an 80 character space (for 80 character event reports)
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static string center80(string strIn)
        {
            int StrLen, Add, Sub;

            StrLen = strIn.Length;
            // Text of 80 or more characters comes back unchanged, not cut.
            if (StrLen >= 80) return strIn;
            // Left padding is half the spare width, rounded down: 10 characters get 35 spaces on
            // each side, while 11 get 34 on the left and 35 on the right.
            Add = (80 - strIn.Length) / 2;
            Sub = 80 - Add;
            return (strIn.PadLeft(Add + StrLen)).PadRight(80);
        }

        /// <summary>
        /// Break a line of text into 80 character segments (for 80 character event reports)
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static string break80(string strIn)
        {
            StringBuilder strBuild = new StringBuilder();

            int intLen;
            int i3 = 0;
            // An empty string gives an empty result.
            while (i3 < strIn.Length)
            {
                intLen = strIn.Length - i3;
                // The last piece, of 80 characters or fewer, is added with no line break after it.
                if (intLen <= 80)
                {
                    strBuild.Append(strIn.Substring(i3, intLen));
                    break;
                }

                string strLine = strIn.Substring(i3, 80);
                // Breaks after the last space in the window, so the space stays at the end of the
                // line; with no space the line is cut hard at 80. The cut is always at least 1, so
                // the loop always advances.
                intLen = strLine.LastIndexOf(' ') + 1;
                if (intLen == 0) intLen = strLine.Length;
                strBuild.Append(strLine.Substring(0, intLen) + "\r\n");

                i3 += intLen;
            }

            return strBuild.ToString();
        }

        /// <summary>
        /// Parse comma separated strings into a collection of fields
        /// </summary>
        /// <param name="strLine">A line from a .csv file</param>
        /// <returns>Collection of fields</returns>
        public static List<string> ParseCSV(string strLine)
        {
            List<string> Parts = new List<string>();

            int i1 = 0, i2 = 0;

            int intLen = strLine.Length;
            // An empty line gives no fields, not one empty field.
            if (intLen == 0)
                return Parts;

            while (i1 < intLen)
            {
                i2 = strLine.IndexOf(',', i1);
                if (i2 < 0)
                {
                    i2 = intLen;
                }

                if (i2 == i1)
                {
                    Parts.Add(string.Empty);
                }
                else
                    Parts.Add(strLine.Substring(i1, i2 - i1));                

                // Steps past the comma; after the last field, i1 ends at intLen + 1 unless the
                // line ended with a comma.
                i1 = i2 + 1;
            }

            // A trailing comma leaves i1 equal to intLen and adds a final empty field: "a,,b,"
            // gives "a", "", "b", "".
            if (i1 == intLen)
            {
                Parts.Add(string.Empty);
            }

            return Parts;
        }

        /// <summary>
        /// Parse pipe (|) separated strings into a collection of fields
        /// </summary>
        /// <param name="strLine">A line from a .mpc file</param>
        /// <returns>Collection of fields</returns>
        public static List<string> ParsePSV(string strLine)
        {
            List<string> Parts = new List<string>();

            int i1 = 0, i2 = 0;

            int intLen = strLine.Length;
            if (intLen == 0)
                return Parts;

            // Same rules as ParseCSV with '|' as the separator: "a|b|" gives "a", "b", "".
            while (i1 < intLen)
            {
                i2 = strLine.IndexOf('|', i1);
                if (i2 < 0)
                {
                    i2 = intLen;
                }

                if (i2 == i1)
                {
                    Parts.Add(string.Empty);
                }
                else
                    Parts.Add(strLine.Substring(i1, i2 - i1));

                i1 = i2 + 1;
            }

            if (i1 == intLen)
            {
                Parts.Add(string.Empty);
            }

            return Parts;
        }
    }
}
