using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Utils
{
    /// <summary>
    /// Line-oriented helpers split on LINE_SEPARATORS, so text joined only by "\r\n" or "\n" is
    /// treated as a single line by Range, Tail, Head, LineAmount and the LinesAfter/LinesBefore
    /// methods.
    /// </summary>
    public class ParseString : IParseString
    {
        /// <summary>
        /// The separator is the exact three-character sequence CR CR LF, not a set of alternatives;
        /// Split and IndexOf match it only as a whole.
        /// </summary>
        static string LINE_SEPARATORS = "\r\r\n";

        #region AlignKeyValuePairSB

        /// <summary>
        /// align a string builder that contains key-value pairs by spaces to align the equal signs
        /// </summary>
        /// <param name="sb">the string builder that contains ley-value pairs</param>
        public static void AlignKeyValuePairSB(ref StringBuilder sb)
        {
            // Defaults to splitting on "\n", so any "\r" stays at the end of each line and counts
            // toward its right-hand part, not the key width.
            AlignKeyValuePairSB(ref sb, "\n", "=");
        }

        /// <summary>
        /// align a string builder that contains key-value pairs by spaces to align the equal signs
        /// </summary>
        /// <param name="sb">the string builder that contains ley-value pairs</param>
        /// <param name="separator">the separator for newlines in the string builder</param>
        /// <param name="sign">the equal sign</param>
        public static void AlignKeyValuePairSB(ref StringBuilder sb, string separator, string sign)
        {
            #region checks and init

            // The separator is not checked; a null separator leaves Split with no match, so the
            // whole text is handled as one line.
            if (sb == null)
                throw new ArgumentNullException("sb");
            if (sign == null)
                throw new ArgumentNullException("sign");

            // split by the parameter
            string[] lineArray = sb.ToString().Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);

            // init bool array
            bool[] isEqualSignRowArray = new bool[lineArray.Length];
            // Widest left-hand part found so far; it stays 0 when no line holds the sign, which
            // leaves every line as it was.
            int maxProp = 0;

            #endregion checks and init

            #region find max laength left to equal sign

            // Empty lines are dropped by the split and are not written back, so alignment also
            // removes blank lines.
            for (int i = 0; i < lineArray.Length; i++)
            {
                // The Trim result is discarded, so leading and trailing spaces stay part of each
                // line and of its measured width.
                lineArray[i].Trim();
                if (lineArray[i].Contains(sign))
                {
                    isEqualSignRowArray[i] = true;
                    // Measures up to the last occurrence of the sign, so in "a=b=c" the key is
                    // "a=b" and only the final sign is aligned.
                    int index = lineArray[i].Substring(0, lineArray[i].LastIndexOf(sign)).Length;
                    if (index > maxProp)
                        maxProp = index;
                }
            }

            #endregion find max laength left to equal sign

            #region add spaces

            for (int i = 0; i < lineArray.Length; i++)
            {
                if (isEqualSignRowArray[i])
                {
                    int signPoint = lineArray[i].LastIndexOf(sign);
                    string leftPart = lineArray[i].Substring(0, signPoint);
                    string rightPart = lineArray[i].Substring(signPoint + sign.Length);

                    // Pads the sign to width maxProp - leftLength + 2, so every sign lands in the
                    // same column. Example: maxProp 5, key "ab" gives width 5 and "ab    =
                    // value"; the longest key always gets one space before the sign.
                    lineArray[i] = leftPart + string.Format("{0," + (maxProp - leftPart.Length + 2).ToString() + "}", sign) + "   " + rightPart;
                }
            }

            #endregion add spaces

            #region put it all back into the SB

            // Clears and rebuilds the caller's builder in place; AppendLine uses
            // Environment.NewLine, so the output separator can differ from the one used to split.
            sb.Remove(0, sb.Length);
            foreach (string line in lineArray)
                sb.AppendLine(line);

            #endregion
        }
        #endregion AlignKeyValuePairSB

        #region IParseString

        /// <summary>
        /// checks if a string contains a sub-string
        /// </summary>
        /// <param name="toParse">the string to be parsed</param>
        /// <param name="check">the string to be checked </param>
        /// <returns>if the string that is checked is contained the string</returns>
        public bool Contains(string toParse, string check)
        {
            #region checks and init

            // An empty input raises ArgumentNullException too; a null check string is not caught
            // here and fails inside string.Contains.
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");

            #endregion checks and init

            #region getting the sub string

            return toParse.Contains(check);

            #endregion getting the sub string
        }

        /// <summary>
        /// returns from the given string the lines between a range.
        /// NOTE:the lines are zero named.
        /// </summary>
        /// <param name="toParse"></param>
        /// <param name="bottomLineNum"></param>
        /// <param name="topLineNum"></param>
        /// <returns></returns>
        public string Range(string toParse, int bottomLineNum, int topLineNum)
        {
            #region checks and init

            // Line numbers are one-based: line 1 is lines[0].
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");
            // Only zero is rejected; negative numbers pass this check and fail later with an index
            // error.
            if ((bottomLineNum == 0) || (topLineNum == 0))
                throw new ArgumentException("Line number given in one of the arguments is: 0\nThe line number is not zero based");

            //string to be returned
            StringBuilder sb = new StringBuilder();

            //split to substrings by sep
            string[] separator = { LINE_SEPARATORS };
            // StringSplitOptions.None keeps empty lines, so numbering matches the original text
            // even when lines are blank.
            string[] lines = toParse.Split(separator, StringSplitOptions.None);

            //check if there's a point in passing this point
            if (bottomLineNum > topLineNum)
            {
                throw new ArgumentException("topLineNum (" + topLineNum + ") is smaller than bottomLineNum (" + bottomLineNum + ").");
            }
            if (bottomLineNum > lines.Length)
            {
                throw new ArgumentException("Line number given for bottomLineNum (" + bottomLineNum + ") exceeds total line amount (" + lines.Length + ").");
            }
            if (topLineNum > lines.Length)
            {
                throw new ArgumentException("Line number given for topLineNum (" + topLineNum + ") exceeds total line amount (" + lines.Length + ").");
            }
            #endregion checks and init

            #region range
            // Both bounds are included: Range(s, 2, 4) returns lines 2, 3 and 4.
            for (int i = bottomLineNum - 1; i < topLineNum; i++)
            {
                sb.Append(lines[i]);
                // Each line, including the last one returned, is followed by the separator.
                sb.Append(LINE_SEPARATORS);
            }

            //return the lower part
            return sb.ToString();

            #endregion
        }

        /// <summary>
        /// returns the last few lines of a string. NOTE:the line is zero named.
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <param name="lineNum">the wanted number of lines</param>
        /// <returns>the last few lines</returns>
        public string Tail(string toParse, int lineNum)
        {
            #region checks and init

            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");
            // lineNum is a count: Tail(s, 3) returns the last three lines.
            if (lineNum == 0)
                throw new ArgumentException("Line number given: 0\nThe line number is not zero based");

            //string to be returned
            StringBuilder sb = new StringBuilder();

            //split to substrings by sep
            string[] separator = { LINE_SEPARATORS };
            string[] lines = toParse.Split(separator, StringSplitOptions.None);

            #endregion checks and init

            #region get lines

            // check if the given line number is valid
            if (lineNum > lines.Length)
            {
                throw new ArgumentException("Line number given (" + lineNum + ") exceeds total line amount (" + lines.Length + ").");
            }

            // get the lines
            for (int i = lines.Length - lineNum; i < lines.Length; i++ )
            {
                sb.Append(lines[i]);
                sb.Append(LINE_SEPARATORS);
            }

            //return the upper part
            return sb.ToString();
            #endregion
        }

        /// <summary>
        /// returns the first few lines of a string. NOTE:the line number is zero named.
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <param name="lineNum">the wanted number of lines</param>
        /// <returns>the first few lines</returns>
        public string Head(string toParse, int lineNum)
        {
            #region checks and init

            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");
            // lineNum is a count: Head(s, 3) returns the first three lines.
            if (lineNum == 0)
                throw new ArgumentException("Line number given: 0\nThe line number is not zero based");

            //string to be returned
            StringBuilder sb = new StringBuilder();

            //split to substrings by sep
            string[] separator = { LINE_SEPARATORS };
            string[] lines = toParse.Split(separator, StringSplitOptions.None);

            #endregion checks and init

            #region get lines

            // check if the passed line number exceeds the end of the single string
            if (lineNum > lines.Length)
            {
                throw new ArgumentException("Line number given (" + lineNum + ") exceeds total line amount (" + lines.Length + ").");
            }

            // get the lines
            for (int i = 0; i < lineNum; i++)
            {
                sb.Append(lines[i]);
                sb.Append(LINE_SEPARATORS);
            }
            #endregion
            //return lower part
            return sb.ToString();
        }

        /// <summary>
        /// returns the amount of lines in a given string
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <returns>line amount in the given string</returns>
        public int LineAmount(string toParse)
        {
            #region init and checks
            // Text with no separator counts as one line, and a trailing separator adds one empty
            // line to the count.
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");

            //split to substrings by sep
            string[] separator = { LINE_SEPARATORS };
            string[] lines = toParse.Split(separator, StringSplitOptions.None);
            #endregion init

            // return the amount of lines
            return lines.Length;
        }

        #region StringAfter

        /// <summary>
        /// returns the part of the string which is located after a given string
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <param name="afterString">the string which is before the wanted substring</param>
        /// <returns>the substring which was after the passed string</returns>
        public string AfterString(string toParse, string afterString)
        {
            #region init and checks
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");
            if (string.IsNullOrEmpty(afterString))
                throw new ArgumentNullException("afterString");

            string result;
            #endregion

            #region parsing
            //get the substring after the string passed
            int afterIndex = toParse.IndexOf(afterString);
            // A missing marker gives an empty string, not an exception; only the first occurrence
            // is used.
            if (afterIndex == -1)
                result = string.Empty;
            else
                result = toParse.Substring(afterIndex + afterString.Length);
            #endregion
            return result;
        }

        /// <summary>
        /// returns the lines after the given string
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <param name="afterString">the string we go after</param>
        /// <returns>all the line after the given line</returns>
        public string[] LinesAfterString(string toParse, string afterString)
        {
            #region init and checks
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");
            if (string.IsNullOrEmpty(afterString))
                throw new ArgumentNullException("afterString");

            // Collects, for every occurrence of the marker, the text from after it up to the next
            // separator.
            List<string> lineAfter = new List<string>();
            string toLookup = toParse;
            #endregion

            #region get the lines
            // Searching resumes after the separator, so a second marker in the same line is
            // skipped; a part that is empty, such as a marker right before a separator, is not
            // added.
            string lineToAdd;
            int lookupPoint;

            // loop while there are more lines to find after the given string
            do
            {
                // init
                lineToAdd = string.Empty;

                // find the point in the line describing after the lookup string
                lookupPoint = toLookup.IndexOf(afterString);

                // if we got to point at which we got
                if (lookupPoint != -1)
                {
                    // take the string after the lookup string
                    toLookup = toLookup.Substring(lookupPoint + afterString.Length);

                    // find the index of the separator
                    int separatorPoint = toLookup.IndexOf(LINE_SEPARATORS);

                    // if the seperator was not found
                    if (separatorPoint == -1)
                    {
                        // the rest of the string is the line
                        lineToAdd = toLookup;
                    }
                    else
                    {
                        // get the string till the line seperator point
                        lineToAdd = toLookup.Substring(0, separatorPoint);

                        // cut the string to make the string after the lookup string + separator
                        toLookup = toLookup.Substring(separatorPoint + LINE_SEPARATORS.Length);
                    }
                }

                // add the line to the list
                if (!string.IsNullOrEmpty(lineToAdd))
                    lineAfter.Add(lineToAdd);
            }
            while (lookupPoint != -1);
            #endregion
            return lineAfter.ToArray();
        }

        /// <summary>
        /// returns the lines before the given string
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <param name="beforeString">the string we go before</param>
        /// <returns>all the line parts before the given string</returns>
        public string[] LinesBeforeString(string toParse, string beforeString)
        {
            #region init and checks
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");
            if (string.IsNullOrEmpty(beforeString))
                throw new ArgumentNullException("beforeString");

            List<string> lineBefore = new List<string>();
            string toLookup = toParse;
            #endregion

            #region get the lines
            // For every occurrence of the marker, collects the text between the preceding
            // separator and the marker.
            string lineToAdd, preBeforeString;
            int lookupPoint;

            // loop while there are more lines to find before the given string
            do
            {
                // init
                lineToAdd = string.Empty;

                // find the point in the line describing before the lookup string
                lookupPoint = toLookup.IndexOf(beforeString);

                // if we got to point at which we found
                if (lookupPoint != -1)
                {
                    // take the string before the lookup string
                    preBeforeString = toLookup.Substring(0, lookupPoint);
                    // The next search starts right after this marker, so two markers on one line
                    // each yield a part, the second counted from the end of the first marker.
                    toLookup = toLookup.Substring(lookupPoint + beforeString.Length);

                    // find the index of the separator
                    int separatorPoint = preBeforeString.LastIndexOf(LINE_SEPARATORS);

                    // if the seperator was not found
                    if (separatorPoint == -1)
                    {
                        // the whole string before the lookup string is the line
                        lineToAdd = preBeforeString;
                    }
                    else
                    {
                        // cut the part before the last separator + separator
                        lineToAdd = preBeforeString.Substring(separatorPoint + LINE_SEPARATORS.Length);
                    }
                }

                // add the line to the list
                if (!string.IsNullOrEmpty(lineToAdd))
                    lineBefore.Add(lineToAdd);
            }
            while (lookupPoint != -1);
            #endregion
            return lineBefore.ToArray();
        }


        /// <summary>
        /// returns the part of the string which is located before a given string
        /// </summary>
        /// <param name="toParse">the string to parse</param>
        /// <param name="beforeString">the string which is after the wanted substring</param>
        /// <returns>the substring which was before the passed string</returns>
        public string BeforeString(string toParse, string beforeString)
        {
            #region init and checks
            // A null beforeString is not checked here and fails in IndexOf; an empty one matches
            // at 0 and returns an empty string.
            if (string.IsNullOrEmpty(toParse))
                throw new ArgumentNullException("toParse");

            string result;
            #endregion

            #region parsing

            //get the substring before the string passed
            int beforeIndex = toParse.IndexOf(beforeString);
            // A missing marker returns an empty string, the same as a marker at the very start.
            if (beforeIndex == -1)
                result = string.Empty;
            else
                result = toParse.Substring(0, beforeIndex);
            #endregion

            return result;
        }
        #endregion StringAfter

        /// <summary>
        /// parses a string given from USSD and extracts the needed info
        /// </summary>
        /// <param name="InfoString">the string containing the info (parsed from the ussd info screen)</param>
        /// <param name="lookup">the substring of which we need the following info</param>
        /// <returns>the needed data</returns>
        public string parseInfoOutput(string InfoString, string lookup)
        {
            #region initialize, and return if nothing is found

            // "N/A" is the single sentinel for empty input, a missing lookup and a "Not Available"
            // value, so callers cannot tell them apart.
            if (string.IsNullOrEmpty(InfoString) || string.IsNullOrEmpty(lookup))
                return "N/A";

            // Case-insensitive, and only the first occurrence is used.
            int after = InfoString.IndexOf(lookup, StringComparison.InvariantCultureIgnoreCase);
            if (after == -1)
                return "N/A";

            after += lookup.Length;
            string newInfoString = InfoString.Substring(after, InfoString.Length - after);

            #endregion

            #region get the returned info seperated by a line break
            //find the following line break
            int separator = newInfoString.IndexOf("\r\n");

            //no line break in this case.
            if (separator < 0)
            {
                // take the first \n
                separator = newInfoString.IndexOf("\n");

                // still not found, take the whole string
                if (separator < 0)
                {
                    separator = newInfoString.Length;
                }
            }

            //finally get the info
            string result = newInfoString.Substring(0, separator);
            #endregion

            #region handle later edge cases for the result

            // trim the string for spaces
            result = result.Trim();

            // if we got the result N/A, we want to make is a bit nicer
            if (result == "Not Available")
                result = "N/A";

            #endregion

            return result;
        }

        #endregion IParseString

        #region StringReplaces

        /// <summary>
        /// Removes every "$", "(" and ")"; whitespace-only input raises ArgumentNullException.
        /// </summary>
        public static string RemoveCharsFromString(string str)
        {
            #region init and check
            if (string.IsNullOrWhiteSpace(str))
                throw new ArgumentNullException("str");
            #endregion init and check

            #region replace the chars
            string[] toBeRemoved = { "$", "(", ")" };

            foreach (string replaceStr in toBeRemoved)
                str = str.Replace(replaceStr, string.Empty);
            #endregion replace the chars

            #region done
            return str;
            #endregion done
        }
        #endregion StringReplaces

        #region GetXML

        /// <summary>
        /// return the value of the XML node that is described in the parameters
        /// </summary>
        /// <param name="node">the name of the node to take the data from</param>
        /// <param name="lookup">the lookup attribute that we want to take from the node</param>
        /// <param name="index">the index to take the data from in case of multiple nodes</param>
        /// <returns></returns>
        public static string GetXMLNodeValue(string node, string lookup, int index = 0)
        {
            // init an xml doc with no reolver
            System.Xml.XmlDocument document = new System.Xml.XmlDocument() { XmlResolver = null };
            // try to read the xml string
            using (StringReader sri = new StringReader(node))
            {
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                settings.XmlResolver = null;
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sri, settings))
                {
                    // in case of a reading problem it might  throw an exception,that needs to be cought in VSs
                    document.Load(reader);
                }
            }
            // Throws NullReferenceException when there is no element named lookup at that index;
            // InnerText joins the text of all descendants.
            return document.GetElementsByTagName(lookup).Item(index).InnerText;
        }
        #endregion GetXML
    }
}
