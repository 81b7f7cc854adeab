/*
 * Static helpers for fixed-width text and for splitting delimited lines. center80 and break80 lay
 * text out for an 80-column width. ParseCSV and ParsePSV split a line at commas or pipes into a
 * list, keeping empty items in position so callers can index fields by number.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AstRepToXML
{
    /// <summary>
    /// Various string and parsing functions
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// Right sizes a string, centering it the specified width
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static string center80(string strIn)
        {
            // For example, 'abc' gives iL = 77 / 2 = 38: 38 spaces, the text, then 39 spaces to
            // reach 80, so odd padding falls on the right. A null input throws on Length.
            int iLen = strIn.Length;
            if (iLen >= 80) return strIn;
            int iL = (80 - strIn.Length) / 2; // Truncated integer
            int iR = 80 - iL;
            return strIn.PadLeft(iL + iLen).PadRight(80);
        }

        /// <summary>
        /// Inserts line returns at a maximum length of 80
        /// for a text string
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static string break80(string strIn)
        {
            // Cuts each 80-character window after its last space, keeping that space at the end of
            // the line before CRLF; a window with no space is cut hard at 80 characters. For
            // example, 100 characters with one space at index 70 give a 71-character line, CRLF,
            // then the last 29 characters. The final piece gets no CRLF, and an empty input
            // returns an empty string.
            StringBuilder sb = new StringBuilder();
            int iLen;
            int iSeg = 0;
            while (iSeg < strIn.Length)
            {
                iLen = strIn.Length - iSeg;
                if (iLen <= 80)
                {
                    sb.Append(strIn.Substring(iSeg, iLen));
                    break;
                }
                string strSeg = strIn.Substring(iSeg, 80);
                iLen = strSeg.LastIndexOf(' ') + 1;
                if (iLen == 0)
                {
                    iLen = strSeg.Length;
                }
                sb.Append(strSeg.Substring(0, iLen) + "\r\n");
                iSeg += iLen;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates a list of strings by splitting a CSV string
        /// at the commas.
        /// </summary>
        /// <param name="strLine"></param>
        /// <returns></returns>
        public static List<string> ParseCSV(string strLine)
        {
            // This code is hardened against empty (0 length) strings, extra commas, and a comma at the end of the line
            List<string> lstRet = new List<string>();
            // Empty items keep their place, so 'a,,b,' gives four items: 'a', '', 'b' and ''.
            // Quotes get no special handling, so a comma inside quotes still splits.
            int iA = 0; // Beginning of current text item
            int iC = 0; // Current position in line
            int wLen = strLine.Length;
            if (wLen == 0)
            {
                return lstRet; // If a 0-length string
            }

            while (iA < wLen)
            {
                iC = strLine.IndexOf(',', iA);
                if (iC < 0) // Couldn't find a comma
                {
                    iC = wLen; // Going to the end
                }
                if (iC == iA) // If comma is in current text position, e.g. ",," empty item
                {
                    lstRet.Add(string.Empty);
                }
                else
                {
                    lstRet.Add(strLine.Substring(iA, iC - iA));
                }
                iA = iC + 1;
            }
            // After the last item iA is one past the end, unless the line ended with a comma, in
            // which case it equals the length and one more empty item is added.
            if (iA == wLen) // There is a comma at the end of the line
            {
                lstRet.Add(string.Empty);
            }
            return lstRet;
        }

        /// <summary>
        /// Creates a list of strings by splitting a PSV string (pipe-separated)
        /// at the pipes.
        /// </summary>
        /// <param name="strLine"></param>
        /// <returns></returns>
        public static List<string> ParsePSV(string strLine)
        {
            // This code is hardened against empty (0 length) strings, extra pipes, and a pipe at the end of the line
            List<string> lstRet = new List<string>();
            // Same algorithm as ParseCSV with '|' as the delimiter, so 'a||b|' gives 'a', '', 'b'
            // and ''. An empty line gives an empty list, which the report parser treats as too few
            // fields.
            int iA = 0; // Beginning of current text item
            int iC = 0; // Current position in line
            int wLen = strLine.Length;
            if (wLen == 0)
            {
                return lstRet; // If a 0-length string
            }

            while (iA < wLen)
            {
                iC = strLine.IndexOf('|', iA);
                if (iC < 0) // Couldn't find a pipe
                {
                    iC = wLen; // Going to the end
                }
                if (iC == iA) // If pipe is in current text position, e.g. "||" empty item
                {
                    lstRet.Add(string.Empty);
                }
                else
                {
                    lstRet.Add(strLine.Substring(iA, iC - iA));
                }
                iA = iC + 1;
            }
            if (iA == wLen) // There is a pipe at the end of the line
            {
                lstRet.Add(string.Empty);
            }
            return lstRet;
        }
    }
}
