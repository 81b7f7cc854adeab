/*
 * Provides a small XML model and a hand-written parser used to read and write the report files.
 * xElement.FromString walks the text with a state machine and builds a tree of elements, recursing
 * for each child. ToString writes the tree back with four more spaces of indentation per level.
 * ToEscape and FromEscape convert the five standard entities, and callers apply them to text
 * fields themselves, since neither parsing nor writing escapes content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace AstRepToXML
{
    /// <summary>
    /// An XML attribute contains a tag and a value, e.g. name="value"
    /// IComparable on the tag
    /// </summary>
    public class xAttribute : IComparable<xAttribute>
    {
        public string tag;
        public string value;

        /// <summary>
        /// Comparison method used for sorting attributes
        /// Uses the sort string to compare to another xAttribute
        /// </summary>
        /// <param name="otherAttr"></param>
        /// <returns></returns>
        public int CompareTo(xAttribute otherAttr)
        {
            // string.CompareTo compares using the current culture, and a null tag on this side
            // throws.
            return this.tag.CompareTo(otherAttr.tag);
        }
    }

    /// <summary>
    /// An XML element contains a tag, some attributes,
    /// content (text between the start and end tags) and children (sub-elements)
    /// IComparable on the tag
    /// </summary>
    public class xElement : IComparable<xElement>
    {
        // <Tag attribute="value">content<child=>...</tag>

        public string tag;
        /// <summary>
        /// Text directly inside the element; when there are children it is every text piece between
        /// them joined together, with comments removed.
        /// </summary>
        public string content;
        /// <summary>
        /// FromString never adds to this list; anything written after the tag name inside
        /// '&lt;...&gt;' becomes part of tag.
        /// </summary>
        public List<xAttribute> attribute;
        public List<xElement> child;

        /// <summary>
        /// Constructor creates empty element and sets various parameters to defaults
        /// </summary>
        public xElement()
        {
            // The lists are created here so callers such as ToXMLe can add children straight away.
            this.attribute = new List<xAttribute>();
            this.child = new List<xElement>();
            this.tag = string.Empty;
            this.content = string.Empty;
        }

        /// <summary>
        /// Comparison method used to sort a list on the tag field
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(xElement otherElement)
        {
            // Culture-sensitive comparison of tags, used when a list of elements is sorted.
            return this.tag.CompareTo(otherElement.tag);
        }

        /// <summary>
        /// Reads a portion of an XML string to create an xElement,
        /// and all of its sub-elements.
        /// Return index is the last character of this element.
        /// Start parameter is from the calling function, and is the
        /// initial charather position in the string to start parsing.
        /// Return value is the index of the end of processing in the
        /// string: either the c of "<c...>" or the > of "</c") or
        /// the > of the "-->" of a comment
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="iStart"></param>
        /// <returns></returns>
        public int FromString(string strInput, int iStart)
        {
            // Resets all four members, so an element can be reused for a new parse.
            tag = string.Empty;
            content = string.Empty;
            attribute = new List<xAttribute>();
            child = new List<xElement>();

            bool bInComment = false;
            int iTag = 0;
            int iSeg = 0;
            // iState 0 seeks the start tag, 1 reads the tag name, 2 collects content and children,
            // 3 reads an end tag, and -1 means done; iTag marks where a tag name starts and iSeg
            // where the current content piece starts.
            int iState = 0;
            int i;

            for (i = iStart; i < strInput.Length; ++i)
            {
                // Inside a comment everything is skipped until '-->', and iSeg moves past it so
                // the comment text never joins content.
                if (bInComment) // Ignore everything, even child elements
                {
                    if (strInput[i] == '-' && (i + 2) < strInput.Length) // Found "-->"
                    {
                        if (strInput[i + 1] == '-' && strInput[i + 2] == '>') // End comment, move on
                        {
                            bInComment = false;
                            i += 2;
                            iSeg = i + 1;
                        }
                    }
                    continue;
                }
                switch (iState)
                {
                    case 0: // look for start of tag
                        // Three characters must follow '<' so the comment check can index i + 3; a
                        // shorter tail is passed over and later ends as an incomplete element.
                        if (strInput[i] == '<' && (i + 3) < strInput.Length) // Must see <!-- or <c... (character) as a minimum
                        {
                            if (strInput[i + 1] == '!' && strInput[i + 2] == '-' && strInput[i + 3] == '-') // Start comment
                            {
                                bInComment = true;
                                i += 2;
                            }
                            else
                            {
                                if (strInput[i + 1] == '/') // End tag found too early
                                {
                                    ArgumentException exc = new ArgumentException("XMLs syntax error: end-tag before start-tag.");
                                    throw exc;
                                }
                                // A '<' followed by whitespace is not a tag and is skipped.
                                if (!char.IsWhiteSpace(strInput[i + 1])) // Tag start detected
                                {
                                    iTag = i + 1; // Start after angle bracket
                                    iState = 1;
                                }
                            }
                        }
                        break;
                    case 1: // Inside the tag
                        if (strInput[i] == '>') // End tag detected
                        {
                            // For example, with '<ID>' iTag points at 'I' and i at '>', giving the
                            // tag 'ID'.
                            tag = strInput.Substring(iTag, i - iTag).Trim(); // Tag without angle brackets
                            iState = 2;
                            iSeg = i + 1;
                        }
                        break;
                    case 2: // Content and/or child elements
                        // Look for start tag or end tag
                        if (strInput[i] == '<' && (i + 3) < strInput.Length)
                        {
                            // HTML comment can contain stuff that looks like another child
                            //    <!-- example child start comment <c> example end comment <q> -->
                            if (strInput[i + 1] == '!' && strInput[i + 2] == '-' && strInput[i + 3] == '-') // Start comment
                            {
                                // Text before the comment is kept; the text after it starts a new
                                // piece once the comment closes.
                                content = content + strInput.Substring(iSeg, i - iSeg);
                                bInComment = true;
                                i += 2;
                            }
                            else if (strInput[i + 1] == '/') // End tag
                            {
                                content = content + strInput.Substring(iSeg, i - iSeg);
                                iTag = i + 2; // Point at first letter of end tag
                                iState = 3;
                            }
                            else if (!char.IsWhiteSpace(strInput[i + 1])) // Child start tag
                            {
                                // The child parses from its own '<' and returns the index of its
                                // closing '>', so iSeg moves just past it and the loop's ++i
                                // resumes after the child.
                                content = content + strInput.Substring(iSeg, i - iSeg);
                                xElement xChild = new xElement();
                                i = xChild.FromString(strInput, i);
                                if (i == -1)
                                {
                                    ArgumentException exc = new ArgumentException("XMLs syntax error: invalid start tag.");
                                    throw exc;
                                }
                                iSeg = i + 1;
                                child.Add(xChild);
                            }
                        }
                        break;
                    case 3: // Found another tag, looking for either start or complete end tag
                        if (strInput[i] == '>') // End tag detected
                        {
                            // The end-tag name must equal the start-tag name exactly; a mismatch
                            // throws rather than closing an outer element.
                            string endTag = strInput.Substring(iTag, i - iTag).Trim();
                            if (endTag != this.tag)
                            {
                                ArgumentException exc = new ArgumentException("XMLs syntax error: mis-match start/end tags. Looking for end of <" + tag + "> found start of <" + endTag + ">");
                                throw exc;
                            }
                            iState = -1;
                        }
                        break;
                } // end switch
                if (iState == -1)
                {
                    break;
                }
            } // end for

            // Running out of text before the matching end tag throws, so a successful return
            // always means a complete element.
            if (iState != -1)
            {
                ArgumentException exc = new ArgumentException("XMLs syntax error: incomplete element.");
                throw exc;
            }
            // On success i is the index of the closing '>' of this element's end tag, which the
            // parent uses to continue.
            return i; // i was advanced as we went along
        }

        /// <summary>
        /// Writes a leaf as the single line '&lt;tag&gt;content&lt;/tag&gt;' with content
        /// untouched. An element with children gets its start tag, trimmed content, each child
        /// indented by four more spaces, and its end tag, each on separate lines. For example,
        /// ToXMLe's Observer written with an empty prefix gives '&lt;Observer&gt;',
        /// four-space-indented ID, Conditions, D and R lines, then '&lt;/Observer&gt;'.
        /// </summary>
        public string ToString(string strPrefix)
        {
            // Leaf node if there are no children
            StringBuilder sb;
            char[] wSpace = { ' ', '\t', '\r', '\n' };
            if (this.child.Count == 0)
            {
                // Start of tag
                sb = new StringBuilder(strPrefix + "<" + this.tag + ">");
                sb.Append(this.content);
                sb.Append("</" + this.tag + ">\r\n");
            }
            else
            {
                // Trim pre/post content that is created by the |s between XML elements
                string strContent = this.content.Trim(wSpace);
                // The line breaks and indents that FromString gathered between children are
                // dropped here, so re-writing a parsed tree does not pile up whitespace.
                sb = new StringBuilder(strPrefix + "<" + this.tag + ">\r\n");
                if (strContent != string.Empty)
                {
                    // Content is indented to line up with the other elements in the parent
                    sb.Append(strPrefix + strContent + "\r\n");
                }
                foreach (xElement child in child)
                {
                    sb.Append(child.ToString(strPrefix + "    "));
                }
                sb.Append(strPrefix + "</" + this.tag + ">\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// puts escape sequences in a string (for XML)
        /// &amp; &gt; &lt; &quot; &apos;
        /// </summary>
        /// <param name="strSpecial"></param>
        /// <returns></returns>
        public static string ToEscape(string strSpecial)
        {
            // '&' is replaced first so the ampersands of entities added afterwards are not escaped
            // again; for example, 'a<b&c' becomes 'a&lt;b&amp;c'. Each Contains check only skips a
            // Replace that would change nothing.
            if (strSpecial.Contains("&"))
            {
                strSpecial = strSpecial.Replace("&", "&amp;");
            }
            if (strSpecial.Contains(">"))
            {
                strSpecial = strSpecial.Replace(">", "&gt;");
            }
            if (strSpecial.Contains("<"))
            {
                strSpecial = strSpecial.Replace("<", "&lt;");
            }
            if (strSpecial.Contains("\""))
            {
                strSpecial = strSpecial.Replace("\"", "&quot;");
            }
            if (strSpecial.Contains("'"))
            {
                strSpecial = strSpecial.Replace("'", "&apos;");
            }
            return strSpecial;
        }

        /// <summary>
        /// removes escape sequences from a string (for XML)
        /// &amp; &gt; &lt; &quot; &apos;
        /// </summary>
        /// <param name="strEscaped"></param>
        /// <returns></returns>
        public static string FromEscape(string strEscaped)
        {
            // Replaces each of the same five entities everywhere, in turn, &amp; last so that an
            // ampersand it restores does not start another entity; any other entity, such as a
            // numeric character reference, is left as it is.
            if (strEscaped.Contains("&gt;"))
            {
                strEscaped = strEscaped.Replace("&gt;", ">");
            }
            if (strEscaped.Contains("&lt;"))
            {
                strEscaped = strEscaped.Replace("&lt;", "<");
            }
            if (strEscaped.Contains("&quot;"))
            {
                strEscaped = strEscaped.Replace("&quot;", "\"");
            }
            if (strEscaped.Contains("&apos;"))
            {
                strEscaped = strEscaped.Replace("&apos;", "'");
            }
            if (strEscaped.Contains("&amp;"))
            {
                strEscaped = strEscaped.Replace("&amp;", "&");
            }
            return strEscaped;
        }
    } // end class

}
