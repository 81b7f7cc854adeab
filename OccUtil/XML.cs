/*
 * A small XML reader and writer with no attribute parsing. xElement.FromString walks the text from
 * a given index with a state value: 0 before the start tag, 1 inside it, 2 in content, 3 inside
 * the end tag, and -1 done. It skips comments, recurses for each child, and returns the index of
 * the end tag's closing '>'. Everything between '<' and '>' becomes the tag, so the end tag must
 * repeat it exactly. ToString writes the tree back with four spaces of indent per level, and both
 * classes order themselves by tag text.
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
    /// Represents an XML attribute
    /// </summary>
    public class xAttribute : IComparable<xAttribute>
    {
        /// <summary>
        /// Filled only by callers; FromString never creates attributes.
        /// </summary>
        public string tag;
        public string value;

        /// <summary>
        /// Sets attributes to alphabetical order by tag
        /// </summary>
        /// <param name="otherAttr"></param>
        /// <returns></returns>
        public int CompareTo(xAttribute otherAttr)
        {
            // Uses string.CompareTo, a culture-aware comparison; a null tag on this instance
            // throws.
            return tag.CompareTo(otherAttr.tag);
        }
    }

    /// <summary>
    /// Represents an XML element
    /// </summary>
    public class xElement : IComparable<xElement>
    {
        public string tag;
        public string content;
        /// <summary>
        /// Created empty by the constructor and again by FromString, so it is never null after
        /// either.
        /// </summary>
        public List<xAttribute> attribute;
        public List<xElement> child;

        /// <summary>
        /// Constructor, initializes lists
        /// </summary>
        public xElement()
        {
            attribute = new List<xAttribute>();
            child = new List<xElement>();
        }

        /// <summary>
        /// Sets elements to alphabetical order by tag
        /// </summary>
        /// <param name="otherElement"></param>
        /// <returns></returns>
        public int CompareTo(xElement otherElement)
        {
            return tag.CompareTo(otherElement.tag);
        }

        /// <summary>
        /// Convert an XML text to an element class
        /// </summary>
        /// <param name="strInput">XML Line</param>
        /// <param name="iStart">Starting position</param>
        /// <returns>New starting position</returns>
        public int FromString(string strInput, int iStart)
        {
            // Resets all fields, so calling FromString again on the same instance drops earlier
            // contents.
            tag = "";
            content = "";
            attribute = new List<xAttribute>();
            child = new List<xElement>();

            xElement element;
            int i, iElementStart, iContentStart, iFinish;
            bool blnComment = false;

            iElementStart = 0;
            iContentStart = 0;
            iFinish = 0;
            for (i = iStart; i < strInput.Length; i++)
            {
                // Inside a comment only the closing "-->" is looked for; the characters up to it
                // are neither content nor tags.
                if (blnComment)
                {
                    if (strInput[i] == '-')
                        if (i + 2 < strInput.Length)
                            if ((strInput[i + 1] == '-') &&
                                (strInput[i + 2] == '>'))
                            {
                                blnComment = false;
                                // Moves to the '>' so the loop's increment resumes after the
                                // comment, and content restarts there.
                                i += 2;
                                iContentStart = i + 1;
                            }
                }
                else
                    switch (iFinish)
                    {
                        case 0:
                            // A '<' is examined only if three more characters follow it, so one in
                            // the last three positions is ignored; text before the first tag is
                            // skipped.
                            if (strInput[i] == '<')
                                if (i + 3 < strInput.Length)
                                    if ((strInput[i + 1] == '!') &&
                                        (strInput[i + 2] == '-') &&
                                        (strInput[i + 3] == '-'))
                                    {
                                        blnComment = true;
                                        // Moves to the first '-' so the loop increment lands on
                                        // the second one.
                                        i += 2;
                                    }
                                    else
                                    {
                                        if (strInput[i + 1] == '/')
                                        {
                                            ArgumentException ae = new
                                                ArgumentException("XMLs syntax error: end-tag before start-tag.");
                                            throw ae;
                                        }
                                        // A '<' followed by whitespace is not a tag and is
                                        // skipped.
                                        if (!char.IsWhiteSpace(strInput[i + 1]))
                                        {
                                            iElementStart = i + 1;
                                            iFinish = 1;
                                        }
                                    }
                            break;

                        case 1:
                            if (strInput[i] == '>')
                            {
                                // Any attributes stay in the tag: "<a b='1'>" gets the tag "a
                                // b='1'", which the end tag "</a>" will not match.
                                tag = strInput.Substring(iElementStart, i - iElementStart).Trim();
                                iFinish = 2;
                                iContentStart = i + 1;
                            }
                            break;

                        case 2:
                            if (strInput[i] == '<')
                                if (i + 3 < strInput.Length)
                                {
                                    if ((strInput[i + 1] == '!') &&
                                        (strInput[i + 2] == '-') &&
                                        (strInput[i + 3] == '-'))
                                    {
                                        // Text up to the comment is kept and text after it is
                                        // appended later, so content joins the pieces.
                                        content += strInput.Substring(iContentStart,
                                            i - iContentStart);
                                        blnComment = true;
                                        i += 2;
                                    }
                                    else if (strInput[i + 1] == '/')
                                    {
                                        // Content is closed before the end tag, whose name starts
                                        // after "</".
                                        content += strInput.Substring(iContentStart,
                                            i - iContentStart);
                                        iElementStart = i + 2;
                                        iFinish = 3;
                                    }
                                    else if (!char.IsWhiteSpace(strInput[i + 1]))
                                    {
                                        // Text between children, including line breaks and
                                        // indentation, is appended to content.
                                        content += strInput.Substring(iContentStart,
                                            i - iContentStart);
                                        element = new xElement();
                                        // The child parses from its own '<' and returns the index
                                        // of its final '>', so the loop continues just after the
                                        // child.
                                        i = element.FromString(strInput, i);
                                        if (i == -1)
                                        {
                                            ArgumentException ae = new
                                                ArgumentException("XMLs syntax error: invalid start tag.");
                                            throw ae;
                                        }
                                        iContentStart = i + 1;
                                        child.Add(element);
                                    }
                                }
                            break;

                        case 3:
                            if (strInput[i] == '>')
                            {
                                // Example: "<a>x</a>" gives tag "a" and content "x", and returns
                                // 7, the index of the last '>'.
                                string value = strInput.Substring(iElementStart, i - iElementStart).Trim();
                                if (value != tag)
                                {
                                    ArgumentException ae = new
                                        ArgumentException("XMLs syntax error: mis-match start/end tags. " +
                                        "Looking for end of <" + tag + "> found start of <" + value + ">");
                                    throw ae;
                                }
                                // -1 ends the loop on this character, so the returned i is the
                                // closing '>'.
                                iFinish = -1;
                            }
                            break;
                    }

                if (iFinish == -1)
                    break;
            }

            // Running out of text in any state, including on empty input, throws.
            if (iFinish != -1)
            {
                ArgumentException aErr = new ArgumentException("XMLs syntax error: incomplete element.");
                throw aErr;
            }

            return i;
        }

        /// <summary>
        /// Serialize an element class to XML string
        /// </summary>
        /// <param name="strPrefix"></param>
        /// <returns></returns>
        public string ToString(string strPrefix)
        {
            StringBuilder sOut;

            // A leaf is written on one line, with content written as stored and no escaping.
            if (child.Count == 0)
            {
                sOut = new StringBuilder(strPrefix + "<" + tag + ">");

                sOut.Append(content);

                sOut.Append("</" + tag + ">\r\n");
            }
            else
            {
                sOut = new StringBuilder(strPrefix + "<" + tag + ">\r\n");

                // Content of an element with children is written once, on its own line before all
                // children, whatever its original place among them. Content that is only the line
                // breaks and indents FromString gathered between children is not written, so
                // re-writing a parsed tree does not pile up blank lines.
                if ((content != null) && (content.Trim() != ""))
                {
                    sOut.Append(strPrefix + content + "\r\n");
                }

                foreach (xElement ele in child)
                {
                    // Each level adds four spaces to the prefix.
                    sOut.Append(ele.ToString(strPrefix + "    "));
                }

                sOut.Append(strPrefix + "</" + tag + ">\r\n");
            }

            return sOut.ToString();
        }

    }
}
